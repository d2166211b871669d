/*
 * Multiplies Unity's global time scale by a factor or restores it to 1; a factor of 0 freezes time
 * until ResetTimescale.
 */
using UnityEngine;

public class TimeBooster : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void MultiplyTimescale(float value )
    {
        Time.timeScale *= value;
    }

    public void ResetTimescale()
    {
        Time.timeScale = 1;
    }

}
