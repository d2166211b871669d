/*
 * A tappable object that sends the bear walking to it; on arrival it may release a flying insect,
 * and it shakes. The spawn chance rises by 0.1 after each miss and returns to the inspector value
 * after a spawn. The chance and the last insect index are static, so all instances share them.
 * While an insect is out the collider is disabled; the insect's return-home event shakes the
 * object again and re-enables the collider.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class Surprise : MonoBehaviour, IInteractable
{
    /// <summary>
    /// Shared by every Surprise; at -1 no index can match, so the first roll takes any insect.
    /// </summary>
    private static int lastRoll = -1;
    private Collider coll;
    private bool shaking;
    [Range( 0, 1 )]
    public float insectSpawnChance = 0.5f;
    public GameObject[] flyingInsectPrefabs;
    public UnityEvent onDisturb;
    private static float dynamicSpawnChance;

    private void Start()
    {
        coll = GetComponent<Collider>();

        if( coll == null )
        {
            // A default sphere is added so coll is never null for the enable and disable calls
            // later.
            coll = gameObject.AddComponent<SphereCollider>();
            SphereCollider sphereCollider = (SphereCollider)coll;
            sphereCollider.radius = 6;
            sphereCollider.center = new Vector3( -0.3f, 3.2f, 0.56f );
        }

        // Each Start overwrites the shared chance, so the last instance to start sets it for all.
        dynamicSpawnChance = insectSpawnChance;
    }

    public void OnPointerDown( InputManager.MyTouch touch )
    {
        Debug.Log( "OnPointerDown(" + touch.position + ")" );
        if( Bear.Instance.interactable)
        {
            LookingManager.Instance.Reset();
            LookingManager.Instance.mainObjectOfInterest = gameObject.transform;
            Bear.Instance.WalkToPoint(transform.position, 1.5f, true, BearApproached);
        }
    }

    public void BearApproached()
    {
        // Arrivals during a running shake are ignored entirely, with no event and no roll.
        if (shaking)
            return;
        onDisturb.Invoke();

        // With insectSpawnChance 0.5, three misses raise the chance to about 0.8; after six misses
        // it is about 1.1, and the next arrival always spawns.
        if (Random.Range(0, 1f) < dynamicSpawnChance)
        {

            // Picks an insect index different from the last one spawned by any Surprise, since the
            // field is static; a single prefab is taken again.
            int roll = lastRoll;
            while (roll == lastRoll)
            {
                roll = Random.Range(0, flyingInsectPrefabs.Length);
                if (flyingInsectPrefabs.Length == 1) break;

            }

            lastRoll = roll;
            GameObject insectInstance = Instantiate(flyingInsectPrefabs[roll]);
            insectInstance.transform.position = transform.position;
            FlyingInsect flyingInsect = insectInstance.GetComponent<FlyingInsect>();
            flyingInsect.home = transform;
            // When the insect returns home, the object shakes again and Reset re-enables the
            // collider disabled below.
            flyingInsect.insectReturnedHome.AddListener(Shake);
            flyingInsect.insectReturnedHome.AddListener(Reset);
            flyingInsect.Disturb();
            // With the collider off, raycasts can't hit the object until the insect comes back.
            coll.enabled = false;
            dynamicSpawnChance = insectSpawnChance;
        }
        else
        {
            dynamicSpawnChance += 0.1f;
        }
        // Runs on every arrival, whether or not an insect spawned.
        Shake();
    }

    public void Reset()
    {
        coll.enabled = true;
    }

    public void Shake()
    {
        if(!shaking)
        {
            StartCoroutine(ShakeAnim());
        }
    }

    IEnumerator ShakeAnim()
    {
        shaking = true;
        MusicManager.Instance.PlayClip("grass_bit_01",1);

        Quaternion initLocalRotation = transform.localRotation;
        // Tilts 30 degrees first; the three relative tweens then step through -20, 10 and 0
        // degrees before the saved rotation is restored exactly.
        transform.Rotate(Vector3.back, 30f);

        yield return StartCoroutine(AnimRotation(transform, -50f, Vector3.back, 0.3f));
        yield return StartCoroutine(AnimRotation(transform, 30f, Vector3.back, 0.3f));
        yield return StartCoroutine(AnimRotation(transform, -10, Vector3.back, 0.3f));
        transform.localRotation = initLocalRotation;
        shaking = false;
    }

    IEnumerator AnimRotation(Transform targetTrasnform, float angle, Vector3 axis, float duration)
    {
        float time = 0;
        Quaternion initLocalRotation = targetTrasnform.localRotation;
        // Uses scaled deltaTime, so the shake stalls while the time scale is zero; time can pass
        // duration on the last frame, and ShakeAnim restores the rotation afterwards.
        while(time < duration)
        {
            time += Time.deltaTime;
            float t = Tween.QuadInOut(time, 0, 1, duration);
            float rotateValue = Mathf.Lerp(0, angle, t);
            // Each frame the rotation is rebuilt from the starting rotation, so angles don't
            // accumulate across frames.
            targetTrasnform.localRotation = initLocalRotation;
            targetTrasnform.Rotate(axis, rotateValue);
            yield return null;
        }
   
    }
    /// <summary>
    /// Only pointer-down reacts; these remaining interface callbacks do nothing.
    /// </summary>
    public void OnPointerDrag( InputManager.MyTouch touch )
    {
    }

    public void OnPointerUp( InputManager.MyTouch touch )
    {
    }

    public void OnPointerUpAsButton( InputManager.MyTouch touch )
    {
    }
}
