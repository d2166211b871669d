/*
 * Turns the bear's head and eyes toward a look target each frame and makes it blink at random.
 * LateUpdate picks the target in order of priority: an assigned transform first, then a nonzero
 * PointOfInterest, then random look-around points refreshed on a timer. SmoothLookAt then eases
 * the head and eyes toward that target within clamped angles. Other code steers the bear through
 * the Instance singleton by setting PointOfInterest and by calling Reset, SmoothTiltHead, OpenEyes
 * or CloseEyes; the blink coroutine respects the eyesClosed flag that the last two set.
 */
using UnityEngine;
using System.Collections;

public class LookingManager : MonoBehaviour {

    public static LookingManager Instance;

    public Transform mainObjectOfInterest;
    public float lookingAroundMinFrequency = 2, lookingAroundMaxFrequency = 4;
    public Vector3 lookingAtPoint = Vector3.zero;
    /// <summary>
    /// Vector3.zero means "no point", so the world origin itself can never be used as a target.
    /// </summary>
    private Vector3 pointOfInterest = Vector3.zero;
    /// <summary>
    /// Setting it resets the look-around timer to -1, so once the point is cleared the next
    /// LateUpdate picks a random point immediately.
    /// </summary>
    public Vector3 PointOfInterest {
        get {
            return pointOfInterest;
        }
        set {
            pointOfInterest = value;
            lookingAroundTimer = -1;
        }
    }
    private float lookingAroundTimer = -1;

    public Transform bearsHead;
    public Transform eyeR, eyeL; // pivot points for aiming eyes
    public Renderer openEyeRRenderer;
    public Renderer openEyeLRenderer;
    public Renderer closedEyeLRenderer;
    public Renderer closedEyeRRenderer;

    public Transform headTiltGimbal;
    private float targetHeadTiltAngle = 0;
    private float currentHeadTiltAngle = 0;
    private float tiltVelocity;

    private bool eyesClosed = false;

    void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
        currAngles = defaultHeadAngles;
        StartCoroutine(OccasionalBlink());
    }

    /// <summary>
    /// The resting head pose: the starting angles, and blended into every look target.
    /// </summary>
    private Vector3 defaultHeadAngles = new Vector3(7, 0, 0);
    Vector3 velocity = Vector3.zero;
    Vector3 currAngles;

    // Update is called once per frame
    public void LateUpdate()
    {

        if (mainObjectOfInterest != null)
        {
            lookingAtPoint = mainObjectOfInterest.position;
        }
        else if (pointOfInterest != Vector3.zero)
        {
            lookingAtPoint = pointOfInterest;
        }
        else {
            lookingAroundTimer -= Time.deltaTime;
            if (lookingAroundTimer < 0)
            {
                lookingAtPoint = GetNewRandomLookAroundPoint();
                lookingAroundTimer = Random.Range(lookingAroundMinFrequency, lookingAroundMaxFrequency);
            }
        }

        SmoothLookAt(lookingAtPoint);

        // Tilt eases toward its target over about 0.3 seconds on the separate gimbal's z axis,
        // apart from the look rotation on bearsHead.
        currentHeadTiltAngle = Mathf.SmoothDamp(currentHeadTiltAngle, targetHeadTiltAngle, ref tiltVelocity, 0.3f);
        headTiltGimbal.localEulerAngles = new Vector3(0, 0, currentHeadTiltAngle);
    }

    void OnDrawGizmos()
    {
        DebugExtension.DrawPoint(lookingAtPoint, 0.5f);
    }

    void SmoothLookAt(Vector3 targetPoint)
    {
        // LookAt only produces the raw angles; they are read back, softened and clamped, and the
        // smoothed result overwrites the rotation in LateUpdate, before the frame renders.
        bearsHead.LookAt(targetPoint);

        Vector3 angles = bearsHead.localEulerAngles;

        // "clamp" them as every 359 = 1, 361 = -1

        angles = Geometry.EulerAnglesToHumanAngles(angles);

        // Weights the look angles 2 to 1 against the rest pose, so a pitch of 30 becomes
        // (30+30+7)/3 ≈ 22.3 degrees before the clamp.
        angles = (angles + angles + defaultHeadAngles) / 3;

        angles.x = Mathf.Clamp(angles.x, -35, 35);
        angles.y = Mathf.Clamp(angles.y, -35, 35);
        angles.z = Mathf.Clamp(angles.z, -5, 5);

        currAngles = Vector3.SmoothDamp(currAngles, angles, ref velocity, 0.3f);

        bearsHead.localEulerAngles = currAngles;

        //BEAR'S EYES
        eyeR.LookAt(targetPoint);
        eyeL.LookAt(targetPoint);

        Vector3 anglesR = eyeR.localEulerAngles;
        Vector3 anglesL = eyeL.localEulerAngles;

        // "clamp" them as every 359 = 1, 361 = -1

        anglesR = Geometry.EulerAnglesToHumanAngles(anglesR);
        anglesL = Geometry.EulerAnglesToHumanAngles(anglesL);

        anglesR.x = Mathf.Clamp(anglesR.x, -35, 35);
        anglesR.y = Mathf.Clamp(anglesR.y, -35, 35);
        anglesR.z = Mathf.Clamp(anglesR.z, -5, 5);

        anglesL.x = Mathf.Clamp(anglesL.x, -35, 35);
        anglesL.y = Mathf.Clamp(anglesL.y, -35, 35);
        anglesL.z = Mathf.Clamp(anglesL.z, -5, 5);

        // Within 0.5 squared distance, about 0.71 units from the right eye, both eyes take the
        // averaged angle instead of aiming separately.
        float sqrDist = (eyeR.transform.position - targetPoint).sqrMagnitude;

        if (sqrDist < 0.5f)
        {
            //CONVERGE EYES
            Vector3 avgAngle = (anglesL + anglesR) * 0.5f;

            eyeR.localEulerAngles = avgAngle;
            eyeL.localEulerAngles = avgAngle;
        }
        else
        {
            eyeR.localEulerAngles = anglesR;
            eyeL.localEulerAngles = anglesL;
        }
    }

    Vector3 GetNewRandomLookAroundPoint()
    {
        // One chance in five to look at the camera, because the integer Range excludes 5;
        // otherwise a point 2 units ahead, 0 to 2 units above and up to 2 units to either side.
        if (Random.Range(0, 5) == 0)
        {
            //look at camera
            return Camera.main.transform.position;
        }

        return transform.position + transform.forward * 2 + Vector3.up + Vector3.up * Random.Range(-1.0f, 1.0f) + transform.right * Random.Range(-2.0f, 2.0f);
    }

    IEnumerator OccasionalBlink()
    {

        while (true)
        {
            // While the eyes are held closed the blink is skipped, but the random wait still runs.
            if (!eyesClosed)
            {
                openEyeLRenderer.enabled = false;
                openEyeRRenderer.enabled = false;
                closedEyeLRenderer.enabled = true;
                closedEyeRRenderer.enabled = true;

                yield return new WaitForSeconds(0.05f);

                // CloseEyes during the blink keeps them closed.
                if (!eyesClosed)
                {
                    openEyeLRenderer.enabled = true;
                    openEyeRRenderer.enabled = true;
                    closedEyeLRenderer.enabled = false;
                    closedEyeRRenderer.enabled = false;
                }

            }

            // A one-in-five 0.1 second pause gives a quick double blink; otherwise the wait is 4
            // to 10 seconds.
            if (Random.Range(0, 5) == 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else {
                yield return new WaitForSeconds(Random.Range(4.0f, 10.0f));
            }
        }
    }

    /// <summary>
    /// Clears both targets so LateUpdate falls back to looking around; the timer is not reset, so
    /// the next random point comes when the current one runs out.
    /// </summary>
    public void Reset()
    {
        mainObjectOfInterest = null;
        pointOfInterest = Vector3.zero;
    }

    public void SmoothTiltHead(float angle)
    {
        targetHeadTiltAngle = angle;
    }

    /// <summary>
    /// Clears the flag and shows the open eyes at once, so blinking resumes on the coroutine's next
    /// pass.
    /// </summary>
    public void OpenEyes()
    {
        eyesClosed = false;

        openEyeLRenderer.enabled = true;
        openEyeRRenderer.enabled = true;
        closedEyeLRenderer.enabled = false;
        closedEyeRRenderer.enabled = false;
    }

    public void CloseEyes()
    {
        eyesClosed = true;
        openEyeLRenderer.enabled = false;
        openEyeRRenderer.enabled = false;
        closedEyeLRenderer.enabled = true;
        closedEyeRRenderer.enabled = true;
    }
}
