using UnityEngine;

/// <summary>
/// Third-person camera that damps toward a point behind and above the target, snaps behind it while
/// Fire2 is held, and pulls in when geometry blocks the view.
/// </summary>
[AddComponentMenu("Third Person Camera/Spring Follow Camera")]
public class SpringFollowCamera : MonoBehaviour
{
    public UnityEngine.Transform target;
	private bool isSnapping = false; // are we doing snapping or damping?
	


	public float distance = 4.0f; // distance between camera and character
        public float height = 1.0f; // height of camera above the ground plane



	public float smoothLag = 0.2f; // Play with it yourself.
        // If your character moves jerky, please increase this number!
    private Vector3 headOffset = Vector3.zero; // automatically calculated
    private Vector3 centerOffset = Vector3.zero; // automatically calculated
	private Vector3 velocity = Vector3.zero;	// used for damping
	private float targetHeight = 100000.0f; // how high above the center of the character we're aiming - in world units
	public float maxSpeed = 10.0f; // maximum speed at which the camera can move

	private ThirdPersonController controller; // determined from the target

	public float snapLag = 0.3f; // how long does it take to snap step?

	public float clampHeadPositionScreenSpace = 0.75f;


	public LayerMask lineOfSightMask = 0;


	void  Awake (){
		DidChangeTarget ();
	}



    /// <summary>
    /// Offsets come from the target collider's bounds: the center offset, and the head offset,
    /// which uses the bounds top for its height.
    /// </summary>
    void DidChangeTarget()
    {
        if (target)
        {
            Collider c = target.GetComponent<Collider>();
            if (c)
            {
                centerOffset = c.bounds.center - target.position;
                headOffset = centerOffset;
                headOffset.y = c.bounds.max.y - target.position.y;
            }
            if (target)
                controller = target.GetComponent<ThirdPersonController>();
            if (controller == null)
                Debug.Log("Please assign a target to the camera that has a super mario controller.");

        }
    }
	void  Apply ( Transform dummyTarget ,   Vector3 dummyCenter  )
	{
        Vector3 targetCenter = target.position + centerOffset;
		Vector3 targetHead = target.position + headOffset;

        // Needs a ThirdPersonController on the target; without one, controller is null and this
        // throws every frame.
        if (controller.IsJumping())
        {
            // When jumping up we don't want to center the character immediately in the 
            // screen. This is important for the 2.5D mode where you want to really see where 
            // the character is jumping to.

            // Thus we speed up filling out the height a bit while keeping the same approximate speed 
            // at all times.
            float h = (targetCenter.y + height);
            // While jumping, the aim height only drops, or rises when it trails by more than 5
            // units, so small hops do not move the camera up.
            if (h < targetHeight || (h - targetHeight) > 5)
            {
                targetHeight = targetCenter.y + height;
            }

        }
        else
        {
            targetHeight = targetCenter.y + height;
        }

        // When pressing Fire2 the camera will snap to the target direction real quick.
        // It will stop snapping when it reaches the target
        if (Input.GetButton("Fire2") == true && !isSnapping)
        {
            velocity = Vector3.zero;
            isSnapping = true;
        }

        // When snapping is on, we do not use the usual smoothing etc.
        if (isSnapping)
            ApplySnapping(targetCenter);
        else
            ApplyPositionDamping(new Vector3(targetCenter.x, targetHeight, targetCenter.z));

		SetUpRotation (targetCenter, targetHead);

	}


	void  LateUpdate (){
        // Early out if we don't have a target
        if (target)
	        	Apply(null, Vector3.zero);
    }



    void ApplySnapping(Vector3 targetCenter)
    {
        // current position
        Vector3 cur = transform.position;
        // Only the horizontal distance to the target is damped; height is handled separately
        // below.
        Vector3 pos = cur - targetCenter;
        pos.y = 0;

        float ppDistance = pos.magnitude;

        // target values
        Vector3 targ = target.eulerAngles;
        float targetAngleY = targ.y;

        // current values
        Vector3 rot = transform.eulerAngles;
        float currentAngleY = rot.y;

        // damp the step
        currentAngleY = Mathf.SmoothDampAngle(currentAngleY, targetAngleY, ref velocity.x, snapLag);
        ppDistance = Mathf.SmoothDamp(ppDistance, distance, ref velocity.z, snapLag);

        // calculate new position
        Vector3 newpos = targetCenter;
        newpos += (Quaternion.Euler(0, currentAngleY, 0)) * (Vector3.back) * ppDistance;
        newpos.y = Mathf.SmoothDamp(cur.y, targetCenter.y + height, ref velocity.y, smoothLag, maxSpeed);
        // If geometry on lineOfSightMask blocks the view, the camera moves to the hit point and
        // its velocity resets.
        newpos = AdjustLineOfSight(newpos, targetCenter);

        transform.position = newpos;

         

        // Snapping ends once the yaw is within 3 degrees of the target's yaw.
        if (this.AngleDistance(currentAngleY, targetAngleY) < 3)
        {
            isSnapping = false;
            velocity = Vector3.zero;
        }
    }

    Vector3 AdjustLineOfSight(Vector3 newPosition, Vector3 target)
    {
        RaycastHit _hit;
        if (Physics.Linecast(target, newPosition, out _hit, lineOfSightMask.value))
        {
            velocity = Vector3.zero;
            return _hit.point;
        }

        return newPosition;
    }

    void ApplyPositionDamping(Vector3 targetCenter)
    {
        // current position
        Vector3 cur = transform.position;
        Vector3 pos = cur - targetCenter;
        pos.y = 0;
        
        // our ideal position
        Vector3 idealPos = pos.normalized * distance + targetCenter;

        // new position
        Vector3 newpos;
        newpos.x = Mathf.SmoothDamp(cur.x, idealPos.x, ref velocity.x, smoothLag, maxSpeed);
		newpos.z = Mathf.SmoothDamp(cur.z, idealPos.z, ref velocity.z, smoothLag, maxSpeed);
        newpos.y = Mathf.SmoothDamp(cur.y, targetCenter.y, ref velocity.y, smoothLag, maxSpeed);
        newpos = AdjustLineOfSight(newpos, targetCenter);

        transform.position = newpos;
	}

    void SetUpRotation(Vector3 centerPos, Vector3 headPos)
    {
        Vector3 cur = transform.position;

        // calculate look direction
        Vector3 lookDir = centerPos - cur;
        Quaternion targetRotationWide = Quaternion.LookRotation(new Vector3(lookDir.x, 0, lookDir.z));

        // Tilts the camera down by the angle of a forward-distance and down-height vector; with
        // distance 4 and height 1, about 14 degrees.
        Vector3 up = Vector3.forward * distance + Vector3.down * height;
        transform.rotation = targetRotationWide * Quaternion.LookRotation(up);

        Ray r_center = GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 1));
        Ray r_top = GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, clampHeadPositionScreenSpace, 1));


        Vector3 centerRayPos = r_center.GetPoint(distance);
        Vector3 topRayPos = r_top.GetPoint(distance);

        float camDifferenceAngle = Vector3.Angle(r_center.direction, r_top.direction);

        // Converts the vertical gap between the center and clamp rays at the set distance into
        // degrees per world unit.
        float heightToAngle = camDifferenceAngle / (centerRayPos.y - topRayPos.y);
        var extraLookAngle = heightToAngle * (centerRayPos.y - centerPos.y);
        // Pitches further down only when the target's center drops below the clamp line, so the
        // head stays within the clamped screen area.
        if (extraLookAngle < camDifferenceAngle)
        {
           extraLookAngle = 0;
        }
        else
        {
            extraLookAngle = extraLookAngle - camDifferenceAngle;
            transform.rotation *= Quaternion.Euler(-extraLookAngle, 0, 0);
        }

    }
	/// <summary>
	/// Wraps both angles into 0 to 360 and takes the shorter way around, so 359 and 1 give 2.
	/// </summary>
	float AngleDistance (float a  ,float b )
	{



		a = Mathf.Repeat (a, 360);
		b = Mathf.Repeat (b, 360);

		return Mathf.Min(Mathf.Abs(b - a), 360 - Mathf.Abs(b - a));
	}


    Vector3 GetCenterOffset()
    {
        return centerOffset;
    }


	// This is used to set the camera's desired target and snap to it immediately.
	// This is useful for scene changes or anytime you need to do a hard reset of the
	// camera
	public void  SetTarget ( Transform t ){
		target = t;
		DidChangeTarget (); // we need to bump up our head and center offsets accordingly
	}
}
