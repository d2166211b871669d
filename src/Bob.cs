using UnityEngine;

public class Bob : MonoBehaviour {

    float g;
    float v;
    public float waterLevel;
    Vector3 pos;
    float sinkProgress;

    public float outOfWaterGravity = .2f;
    public float waterGravity = .03f;
    public float height = .15f;
    public float outOfWaterDamp = 1;
    public float waterDamp = .7f;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        pos = transform.position;
        // Velocity is applied every frame, but gravity and damping change it once per fixed step,
        // without deltaTime.
        pos.y += v * Time.deltaTime;
        transform.position = pos;
    }

    private void FixedUpdate()
    {
        // 0 at the water level and 1 at height below it. Lerp clamps, so above water gravity pulls
        // down by outOfWaterGravity, turning to waterGravity pushing up at height below.
        sinkProgress = (waterLevel - transform.position.y) / height;
        g = Mathf.Lerp(-outOfWaterGravity, waterGravity, sinkProgress);
        v += g;

        if (transform.position.y > waterLevel)
        {
            v *= outOfWaterDamp;
        }
        else
        {
            v *= waterDamp;
        }

    }
}
