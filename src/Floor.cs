/*
 * Turns taps and drags on the floor into bear walking and a look point, but only while the bear is
 * interactable. A drag re-aims after each 0.15 s of drag time: first on the floor in front of the
 * back wall, otherwise on the wall itself.
 */
using UnityEngine;

public class Floor : MonoBehaviour, IInteractable
{
    float timer;
    Plane floorPlane;
    Plane backWallPlane;
	private void Start()
    {
        floorPlane = new Plane(Vector3.up, Vector3.zero);
        // The back wall is the vertical plane at z = 5, which matches the z < 5 floor cutoff
        // below.
        backWallPlane = new Plane(Vector3.back, new Vector3(0, 0, 5f));
	}

    public void OnPointerDown(InputManager.MyTouch touch)
    {
        if (Bear.Instance.interactable)
        {
            LookingManager.Instance.Reset();
            LookingManager.Instance.PointOfInterest = touch.initWorldPos + Vector3.up;
            Bear.Instance.WalkToPoint(touch.initWorldPos, 1f, true, BearReachedDestination);
        }
    }

    void BearReachedDestination()
    {
        // Arrival sets the look point back to Vector3.zero.
        LookingManager.Instance.PointOfInterest = Vector3.zero;
    }

    public void OnPointerDrag(InputManager.MyTouch touch)
    {
        if (Bear.Instance.interactable)
        {
            timer += Time.deltaTime;
            if (timer > .15f)
            {
                bool hasJustHit = false;
                Vector3 hit = transform.position;
                Ray camRay = Camera.main.ScreenPointToRay(touch.position);
				float rayPosition;
				if (floorPlane.Raycast(camRay, out rayPosition))
				{
                    hit = camRay.GetPoint(rayPosition);
					// Floor hits at z 5 or beyond lie behind the wall, so the same ray is retried
					// against the wall plane.
					if (hit.z < 5f)
                    {
                        hasJustHit = true;
						LookingManager.Instance.Reset();
						LookingManager.Instance.PointOfInterest = hit + Vector3.up;
						Bear.Instance.WalkToPoint(hit, 1f, false, BearReachedDestination);
					}
				}

                if (!hasJustHit)
                {
					if (backWallPlane.Raycast(camRay, out rayPosition))
					{
						hit = camRay.GetPoint(rayPosition);
						LookingManager.Instance.Reset();
						// The look point is pulled forward to z = 1 at the wall hit's x and y.
						LookingManager.Instance.PointOfInterest = new Vector3(hit.x, hit.y, 1f);
						Bear.Instance.WalkToPoint(hit, 1f, false, BearReachedDestination);
					}
				}

				timer = 0f;
			}
        }
    }

    public void OnPointerUp(InputManager.MyTouch touch)
    {
        // The reset makes each new drag wait 0.15 s before its first re-aim.
        timer = 0f;
    }

    public void OnPointerUpAsButton(InputManager.MyTouch touch)
    {

    }
}
