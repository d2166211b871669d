/*
 * An Animal that, once Follow gives it a bear transform and starts its Follower, walks along x
 * toward followScript.targetXPosition at Bear.walkingSpeed. It starts moving only when the bear
 * lies on the same side as the target and the target is more than 0.5 units away. It stops once
 * the bear or the target is no longer on the same side. It drives the animator's "speed" float
 * from whether it is walking, and mirrors the ears every frame to match its facing.
 */
using UnityEngine;

public class WalkingCat : Animal
{

    public Transform bearTransform;
    public Transform earsTransform;

    bool isWalking = false;

    int animatorSpeedIntValue;//animator.StringToHash()

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // The hash is computed once and reused for every SetFloat call.
        animatorSpeedIntValue = Animator.StringToHash("speed");
    }

    // Update is called once per frame
    void Update()
    {
        if (state == State.Following)
        {
            Vector3 deltaVecTarget = new Vector3(followScript.targetXPosition - transform.position.x, 0, 0);
            Vector3 deltaVecBear = new Vector3(bearTransform.position.x - transform.position.x, 0, 0);

            if (isWalking)
            {
                // A positive product means the bear and the target are on the same side. For
                // example, target +2 and bear +1 gives 2 > 0. Walking goes on even within 0.5
                // units, until the cat reaches or passes either one.
                if (deltaVecBear.x * deltaVecTarget.x > 0)
                {
                    Vector3 pos = transform.position;
                    pos.x += Mathf.Sign(deltaVecBear.x) * Bear.walkingSpeed * Time.deltaTime;
                    transform.position = pos;
                }
                else
                {
                    isWalking = false;
                }
            }
            else //not walking
            {

                if (deltaVecBear.x * deltaVecTarget.x > 0)
                {
                    // The ±0.5 dead zone keeps the cat from starting to walk for tiny offsets.
                    if (deltaVecTarget.x > .5f)
                    {
                        Vector3 pos = transform.position;
                        pos.x += Bear.walkingSpeed * Time.deltaTime;
                        transform.position = pos;
                        isWalking = true;
                        // A yaw of 90 faces +x, and −90 faces −x.
                        transform.eulerAngles = Vector3.up * 90;
                    }
                    else if (deltaVecTarget.x < -.5f)
                    {
                        Vector3 pos = transform.position;
                        pos.x -= Bear.walkingSpeed * Time.deltaTime;
                        transform.position = pos;
                        isWalking = true;
                        transform.eulerAngles = Vector3.up * -90;
                    }


                }
            }

            if (isWalking)
            {
                // The speed float is only ever set to 10 or 0, depending on whether the cat is
                // walking.
                animator.SetFloat(animatorSpeedIntValue, 10);
            }
            else
            {
                animator.SetFloat(animatorSpeedIntValue, 0);
            }

        }

        //ears flip
        Vector3 earsScale = earsTransform.localScale;
        // eulerAngles.y reads back in the 0–360 range, so a yaw of −90 reads as 270 and flips the
        // ears to −1.
        earsScale.x = (transform.eulerAngles.y < 180) ? 1 : -1;
        earsTransform.localScale = earsScale;

    }

    public void Follow(Transform t)
    {
        bearTransform = t;

        // Requires a Follower component on the same object. Its FollowBear call runs before the
        // state switches to Following.
        followScript = GetComponent<Follower>();
        followScript.FollowBear();

        state = State.Following;
    }

}
