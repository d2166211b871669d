/// <summary>
/// A state of StatePatternBear: inited when entered, updated every frame, ended when left.
/// </summary>
public interface IBearState
{
	void InitState();
	void UpdateState();
	void EndState();
}
