/*
 * Swings the object about its local z axis as a damped spring. FixedUpdate pulls angular velocity
 * toward zero angle and damps it, and Update turns that velocity into rotation. Punch adds
 * velocity, and SetAngle places the object at rest at an angle.
 */
using UnityEngine;

public class Swing : MonoBehaviour
{
    public float frequency = 1;
    [Range( 0,1)]
    public float damp = 0.1f;
    private float angularVelocity = 0;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 angle = transform.localEulerAngles;
        angle.x = 0;
        angle.y = 0;
        angle.z += angularVelocity * Time.deltaTime;
        transform.localEulerAngles = angle;
    }

    void FixedUpdate ()
    {
        float angle = transform.localEulerAngles.z;
        // Euler z is read in the 0 to 360 range, so 350 becomes -10 and the pull takes the shorter
        // way back to zero.
        while( angle > 180 )
        {
            angle -= 360;
        }
        angularVelocity -= angle * 0.05f * frequency;
        angularVelocity = angularVelocity * (1 - damp);
    }

    public void Punch( float amount )
    {
        angularVelocity += amount;
    }

    public void SetAngle( float angle )
    {
        transform.localEulerAngles = Vector3.forward * angle;
        angularVelocity = 0;
    }
}
