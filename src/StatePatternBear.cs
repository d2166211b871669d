/*
 * Holds the bear's current state, starting with bearNavState, and calls its UpdateState every
 * frame. ChangeState ends the old state and initializes the new one, and skips both calls when the
 * two are the same object.
 */
using UnityEngine;

public class StatePatternBear : MonoBehaviour
{
    public static StatePatternBear Instance;

    public BearNavState bearNavState;

    public IBearState currentState;
    public IBearState prevState;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        ChangeState(bearNavState);
    }

    public void ChangeState(IBearState nextState)
    {
        // prevState is recorded even when the state doesn't change.
        prevState = currentState;
        if (currentState != null && currentState != nextState)
		{
			currentState.EndState();
        }

		currentState = nextState;
		if (currentState != null && prevState != currentState)
		{
			currentState.InitState();
        }
    }

    void Update()
    {
        if (currentState != null)
		{
			currentState.UpdateState();
        }
    }
}
