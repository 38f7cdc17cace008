using UnityEngine;

/// <summary>
/// Both doors slide along local x from their start positions; the left one's position alone decides
/// when movement ends.
/// </summary>
public class SlidingDoor : MonoBehaviour {

	/// <summary> Layermask of objects to check for </summary>
	[SerializeField] private LayerMask triggerMask; 
	/// <summary> Trigger radius </summary>
	[SerializeField] private float triggerRadius; 
	/// <summary> Door on the right, pulls towards negative x </summary>
	[SerializeField] private Transform rightDoor; 
	/// <summary> Door on the left, pulls towards positive x </summary>
	[SerializeField] private Transform leftDoor;
	/// <summary> Max distance doors are moved apart </summary>
	[SerializeField] private float moveAmount; 
	/// <summary> Time to move doors appart or together </summary>
	[SerializeField] private float moveTime;
	
	/// <summary> Local x position doors start at </summary>
	private float rPos, lPos;
	/// <summary> Whether objects are within range and the doors are trying to open </summary>
	private bool isTriggered;
	/// <summary> Whether the doors are currently moving or fully closed/opened </summary>
	private bool isMoving;

	/// <summary>
	/// Start positions are captured once, so doors must be closed when the scene begins.
	/// </summary>
	void Start () {
		// Store initial positions
		rPos = rightDoor.localPosition.x;
		lPos = leftDoor.localPosition.x;
	}
	
	void Update () {
		// Previous frame's state, so a change in presence restarts movement even mid-slide,
		// reversing the doors.
		bool tg = isTriggered;
		// Check for objects whithin range to set variables
		isTriggered = Physics.CheckSphere(transform.position, triggerRadius, triggerMask);
		// Start moving doors if needed
		if (tg != isTriggered) isMoving = true;
		// If door is un/moving, move doors and stop when door reaches limit
		if (isMoving) {
			if (isTriggered) { // Open
				// Speed is moveAmount / moveTime per second, clamped at the limit, e.g. moveAmount
				// 2 and moveTime 0.5 move 4 units per second and stop at rPos - 2.
				rightDoor.localPosition = new Vector3(Mathf.Max(rightDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, (rPos - moveAmount)), rightDoor.localPosition.y, rightDoor.localPosition.z);
				leftDoor.localPosition = new Vector3(Mathf.Min(leftDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, (lPos + moveAmount)), leftDoor.localPosition.y, leftDoor.localPosition.z);
				// Exact float equality works because Min clamps to the same limit expression once
				// it is passed.
				if (leftDoor.localPosition.x == lPos + moveAmount) isMoving = false; // Stop
			} else { // Close
				// Closing clamps back to the stored start positions rather than overshooting.
				rightDoor.localPosition = new Vector3(Mathf.Min(rightDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, rPos), rightDoor.localPosition.y, rightDoor.localPosition.z);
				leftDoor.localPosition = new Vector3(Mathf.Max(leftDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, lPos), leftDoor.localPosition.y, leftDoor.localPosition.z);
				if (leftDoor.localPosition.x == lPos) isMoving = false; // Stop
			}
		}
	}
}
