/*
 * Turns, slides and resizes a visual shape to face the observer in
 * NetworkedPlayer.observerTransform. Start records the shape's rest scale, rotation, forward
 * direction and two side anchors. Update measures the observer's offset on the horizontal plane
 * each frame. It hides the shape beyond 12 units or when the observer is on the far side, and
 * otherwise eases scale, rotation and position toward targets derived from distance and view
 * angle. Distant shapes only recheck every 0.5 to 0.6 seconds.
 */
using UnityEngine;

public class VisPort : MonoBehaviour {

	[SerializeField]
    Transform visShape;

    private const float minDist = 0f;
    private const float maxDist = 5f;
    
    private Vector3 noSize;
    private Vector3 fullSize;

    private Vector3 straight;
    private Quaternion straightRot;
    private float sizeParam;
    private float angle;

    private Vector3 leftPosition;
    private Vector3 rightPosition;
    private int prevLeftIndex = -1;
    private int prevRightIndex = -1;
    private const float largeShift = 1.2f;
    private const float smallShift = 1f;
    private float leftAngle;
    private float rightAngle;
    private Quaternion angleTarget;
    private Vector3 scaleTarget;

    private bool prevHidden;
    private bool hidden;
    private float dist;
    private float viewAngle;
    [SerializeField] bool large = true;

    /// <summary>
    /// Squared horizontal distance limit; 144 corresponds to 12 world units.
    /// </summary>
    private const float maxSqrDist = 144f;

    private float nextScreenCheck;
    private bool offScreen;
    private float screenCheckCadence;

    void Start()
    {
        fullSize = visShape.transform.localScale;
        // Narrowest visible scale: x at 30% and z at 40% of the rest scale, with y unchanged.
        noSize = new Vector3(fullSize.x*0.3f, fullSize.y, fullSize.z*0.4f);
        straightRot = visShape.transform.localRotation;

        // Forward direction and side anchors are captured once in world space, so they don't
        // follow later movement of the object.
        straight = visShape.forward;
        sizeParam = 0f;
        if(large)
        {
            // Side anchors sit 1.2 units (large) or 1 unit (small) left and right of the starting
            // position, and the shape slides between them by view angle.
            leftPosition = visShape.transform.position - visShape.transform.right*largeShift;
            rightPosition = visShape.transform.position + visShape.transform.right*largeShift;
        }
        else
        {
            leftPosition = visShape.transform.position - visShape.transform.right*smallShift;
            rightPosition = visShape.transform.position + visShape.transform.right*smallShift;
        }

        // Randomised per instance so sleeping shapes don't all recheck on the same frame.
        screenCheckCadence = Random.Range(0.5f,0.6f);
    }

	
	// Update is called once per frame
	void Update ()
    {
        if(NetworkedPlayer.observerTransform == null)
            return;

        // While far away, the shape is held at zero scale and distance is only re-evaluated once
        // the check time passes.
        if(hidden && offScreen)
        {
            if(Time.time < nextScreenCheck)
            {
                if(visShape.localScale != Vector3.zero)
                    visShape.localScale = Vector3.zero;

                return;
            }
            else
            {
                nextScreenCheck = Time.time + screenCheckCadence;
            }
        }

        prevHidden = hidden;
        hidden = false;
        // Squared distance on the horizontal plane only, so height differences are ignored.
        dist = Vector2.SqrMagnitude(new Vector2(NetworkedPlayer.observerTransform.position.x - visShape.position.x, NetworkedPlayer.observerTransform.position.z - visShape.position.z));
        // scalar determined by dist (close = 1, far = 0)
        if(dist > maxSqrDist)
        {
            hidden = true;
            offScreen = true;
            nextScreenCheck = Time.time + screenCheckCadence;
        }
        else
        {
            offScreen = false;
            // Dot of the flat observer-to-shape direction with the stored forward. It is 1 when
            // the observer is lined up behind the forward axis and negative when the observer is
            // on the far side, which hides the shape.
            sizeParam = Vector3.Dot(new Vector3(visShape.position.x - NetworkedPlayer.observerTransform.position.x, 0, visShape.position.z - NetworkedPlayer.observerTransform.position.z).normalized, straight);
            if(sizeParam < 0f)
            {
                sizeParam = 0f;
                hidden = true;
            }
            else
            {
                // Shrinks with distance: an aligned observer 4 units away gives 1 × (1 − 0.4) =
                // 0.6. Beyond 10 units the value turns negative, and Vector3.Lerp clamps it, so
                // the target becomes the narrow size.
                sizeParam *= 1f - Mathf.Sqrt(dist)/10f;
            }
        }

        if(!hidden)
        {
            // Negated signed angle about world up between the observer direction and forward. It
            // rotates the rest rotation around Y and chooses the slide position.
            viewAngle = -Util.AngleSigned(new Vector3(visShape.position.x - NetworkedPlayer.observerTransform.position.x, 0f, visShape.position.z - NetworkedPlayer.observerTransform.position.z), straight, Vector3.up);
            angleTarget = Quaternion.Euler(0, viewAngle, 0) * straightRot;
            scaleTarget = Vector3.Lerp(noSize, fullSize, sizeParam);

            visShape.localScale = Vector3.Lerp(visShape.localScale, scaleTarget, 5f*Time.deltaTime);
            // Coming out of hidden, the rotation snaps to its target instead of easing; position
            // eases in both branches.
            if(prevHidden)
            {
                visShape.localRotation = angleTarget;
                // InverseLerp(90, −90) maps a view angle of 90 to the left anchor, −90 to the
                // right anchor and 0 to the midpoint.
                visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition,rightPosition, Mathf.InverseLerp(90f, -90f, viewAngle)), 5f*Time.deltaTime);
            }
            else
            {
                visShape.localRotation = Quaternion.Slerp(visShape.localRotation, angleTarget, 5f*Time.deltaTime);
                visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition,rightPosition, Mathf.InverseLerp(90f, -90f, viewAngle)), 5f*Time.deltaTime);
            }
        }
        else
        {
            if(visShape.localScale != Vector3.zero)
            {
                // Hidden shapes shrink toward zero at twice the easing rate used for the visible
                // case.
                visShape.localScale = Vector3.Lerp(visShape.localScale, Vector3.zero, 10f*Time.deltaTime);
            }
        }
	}

    /// <summary>
    /// Has an empty body, and Precompute only calls it.
    /// </summary>
    public void Clear()
    {
        
    }

    public void Precompute()
    {
        Clear();
    }
}
