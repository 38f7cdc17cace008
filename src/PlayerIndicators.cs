/*
 * Shows an edge-of-screen marker toward the player in the static topDog field while that player is
 * off screen, and fades or hides it otherwise. Each Update projects a point one unit above topDog
 * into viewport fractions and casts a ray from the screen centre against four edge planes. The
 * indicator is anchored where that ray leaves the screen and turned to point from myPlayer's
 * screen position toward the target. Start must run first, since it caches the screen size and
 * builds the planes.
 */
using UnityEngine;

public class PlayerIndicators : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup fadeGroup;
	[SerializeField]
	private RectTransform indicator;
	[SerializeField]
	private RectTransform crown;

	/// <summary>
	/// Shared by every instance and only read here; while either is null the indicator fades out.
	/// </summary>
	public static NetworkedPlayer myPlayer;
	public static NetworkedPlayer topDog;

	private const float fadeSpeed = 10.0F;

	private Plane leftPlane;
	private Plane topPlane;
	private Plane rightPlane;
	private Plane bottomPlane;

	private float pixelWidth;
	private float pixelHeight;

	private Vector3 edgePt;
	private Vector3 farPt;
	private Vector3 leftCrossing;
	private Vector3 topCrossing;
	private Vector3 rightCrossing;
	private Vector3 bottomCrossing;

	private Vector3 farVector;
	private Ray farRay;
	private float dist;

	private bool invalid;

	private Vector3 centerPoint;
	private Vector3 centerPoint_pixels;

	private Vector3 targetAnchor;
	private Quaternion targetRotation;

	/// <summary>
	/// Target seen on the previous frame; a different target makes the indicator jump instead of
	/// glide, and clearing it forces the next frame to snap.
	/// </summary>
	private NetworkedPlayer lastTopDog;

	private bool newIndicator;

	private void Start()
	{
		pixelWidth = Camera.main.pixelWidth;
		pixelHeight = Camera.main.pixelHeight;

		centerPoint = new Vector3(0.5F, 0.5F, 0.0F);
		centerPoint_pixels = new Vector3(centerPoint.x * pixelWidth, centerPoint.y * pixelHeight, 0.0F);

		// Each plane is one viewport edge with an inward normal: left x = 0, top y = 1, right x =
		// 1, bottom y = 0. Only x and y matter, so the depth carried in the rays does not move the
		// crossings.
		leftPlane = new Plane(Vector3.right, Vector3.up * 0.5F);
		topPlane = new Plane(Vector3.down, Vector3.up + Vector3.right * 0.5F);
		rightPlane = new Plane(Vector3.left, Vector3.up * 0.5F + Vector3.right);
		bottomPlane = new Plane(Vector3.up, Vector3.right * 0.5F);

		fadeGroup.alpha = 0.0F;
	}

	private void Update()
	{
		// The indicator hides when there is no local player or no target, when the target is owned
		// here with a negative AI view id, or when the target is dead. An active indicator fades
		// at fadeSpeed, so a full fade takes 0.1 s, and is deactivated at zero; an inactive one
		// just has alpha forced to zero.
		if (myPlayer == null
			|| topDog == null
			|| (topDog.photonView.isMine && topDog.AiPhotonViewId() < 0)
			|| !topDog.IsAlive())
		{
			if (indicator.gameObject.activeSelf)
			{
				if (fadeGroup.alpha != 0.0F)
				{
					fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 0.0F, fadeSpeed * Time.deltaTime);
				}

				if (fadeGroup.alpha == 0.0F)
				{
					indicator.gameObject.SetActive(false);
				}
			}
			else
			{
				if (fadeGroup.alpha != 0.0F)
				{
					fadeGroup.alpha = 0.0F;
				}
			}

			return;
		}

		// On reactivation the indicator starts from alpha 0 and snaps into place; later frames
		// fade it in.
		if (!indicator.gameObject.activeSelf)
		{
			indicator.gameObject.SetActive(true);
			fadeGroup.alpha = 0.0F;

			newIndicator = true;
		}
		else
		{
			if (fadeGroup.alpha != 1.0F)
			{
				fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 1.0F, fadeSpeed * Time.deltaTime);
			}

			newIndicator = false;
		}

		// WorldToScreenPoint returns pixels plus depth in z; dividing by the size cached in Start
		// gives the viewport fractions used by centerPoint and the planes.
		farPt = Camera.main.WorldToScreenPoint(topDog.transform.position + Vector3.up);

		farPt.x = farPt.x / pixelWidth;
		farPt.y = farPt.y / pixelHeight;

		// Behind the camera (negative depth) the projection comes out mirrored through the centre,
		// so it is flipped back and never counts as on screen.
		if (farPt.z < 0.0F)
		{
			farPt.x = 1.0F - farPt.x;
			farPt.y = 1.0F - farPt.y;
		}

		farVector = farPt - centerPoint;

		// A target in front of the camera and strictly inside the viewport needs no marker, so the
		// indicator is switched off at once without fading; the next off-screen frame reactivates
		// it from alpha 0.
		if (farPt.z > 0.0F && farPt.x > 0.0F && farPt.x < 1.0F && farPt.y > 0.0F && farPt.y < 1.0F)
		{
			if (indicator.gameObject.activeSelf)
			{
				indicator.gameObject.SetActive(false);
			}

			return;
		}

		// Example: farPt (1.5, 0.75) gives an xy direction of (1, 0.25), which meets the right
		// edge at y = 0.625, so edgePt is (1, 0.625). For farPt (2, 3) the right crossing is at y
		// ≈ 1.33, out of range, so the top crossing (0.8, 1) is used.
		farVector = (farPt - centerPoint).normalized;

		farRay = new Ray(centerPoint, farVector);
		invalid = false;
		// Plane.Raycast succeeds only for a hit ahead of the ray, so the right edge is tested only
		// when the direction points right and the left edge only when it points left; a vertical
		// direction falls through to top and bottom.
		if (rightPlane.Raycast(farRay, out dist))
		{
			rightCrossing = centerPoint + farVector * dist;
			if (rightCrossing.y >= 0.0F && rightCrossing.y <= 1.0F)
			{
				edgePt = rightCrossing;
			}
			else if (topPlane.Raycast(farRay, out dist))
			{
				topCrossing = centerPoint + farVector * dist;
				if (topCrossing.x >= 0.0F && topCrossing.x <= 1.0F)
				{
					edgePt = topCrossing;
				}
				else
				{
					// The crossing lies beyond both edges, so the marker is pinned to that corner.
					edgePt = new Vector3(1.0F, 1.0F, 0.0F);
				}
			}
			else if (bottomPlane.Raycast(new Ray(centerPoint, farVector), out dist))
			{
				bottomCrossing = centerPoint + farVector * dist;
				if (bottomCrossing.x >= 0.0F && bottomCrossing.x <= 1.0F)
				{
					edgePt = bottomCrossing;
				}
				else
				{
					edgePt = new Vector3(1.0F, 0.0F, 0.0F);
				}
			}
			else
			{
				invalid = true;
			}
		}
		else if (leftPlane.Raycast(farRay, out dist))
		{
			leftCrossing = centerPoint + farVector * dist;
			if (leftCrossing.y >= 0.0F && leftCrossing.y <= 1.0F)
			{
				edgePt = leftCrossing;
			}
			else if (topPlane.Raycast(farRay, out dist))
			{
				topCrossing = centerPoint + farVector * dist;
				if (topCrossing.x >= 0.0F && topCrossing.x <= 1.0F)
				{
					edgePt = topCrossing;
				}
				else
				{
					edgePt = new Vector3(0.0F, 1.0F, 0.0F);
				}
			}
			else if (bottomPlane.Raycast(new Ray(centerPoint, farVector), out dist))
			{
				bottomCrossing = centerPoint + farVector * dist;
				if (bottomCrossing.x >= 0.0F && bottomCrossing.x <= 1.0F)
				{
					edgePt = bottomCrossing;
				}
				else
				{
					edgePt = new Vector3(0.0F, 0.0F, 0.0F);
				}
			}
			else
			{
				invalid = true;
			}
		}
		else if (topPlane.Raycast(farRay, out dist))
		{
			topCrossing = centerPoint + farVector * dist;
			if (topCrossing.x >= 0.0F && topCrossing.x <= 1.0F)
			{
				edgePt = topCrossing;
			}
			else if (leftPlane.Raycast(farRay, out dist))
			{
				leftCrossing = centerPoint + farVector * dist;
				if (leftCrossing.y >= 0.0F && leftCrossing.y <= 1.0F)
				{
					edgePt = leftCrossing;
				}
				else
				{
					edgePt = new Vector3(0.0F, 1.0F, 0.0F);
				}
			}
			else if (rightPlane.Raycast(new Ray(centerPoint, farVector), out dist))
			{
				rightCrossing = centerPoint + farVector * dist;
				if (rightCrossing.y >= 0.0F && rightCrossing.y <= 1.0F)
				{
					edgePt = rightCrossing;
				}
				else
				{
					edgePt = new Vector3(1.0F, 1.0F, 0.0F);
				}
			}
			else
			{
				invalid = true;
			}
		}
		else if (bottomPlane.Raycast(farRay, out dist))
		{
			bottomCrossing = centerPoint + farVector * dist;
			if (bottomCrossing.x >= 0.0F && bottomCrossing.x <= 1.0F)
			{
				edgePt = bottomCrossing;
			}
			else if (leftPlane.Raycast(farRay, out dist))
			{
				leftCrossing = centerPoint + farVector * dist;
				if (leftCrossing.y >= 0.0F && leftCrossing.y <= 1.0F)
				{
					edgePt = leftCrossing;
				}
				else
				{
					edgePt = new Vector3(0.0F, 0.0F, 0.0F);
				}
			}
			else if (rightPlane.Raycast(new Ray(centerPoint, farVector), out dist))
			{
				rightCrossing = centerPoint + farVector * dist;
				if (rightCrossing.y >= 0.0F && rightCrossing.y <= 1.0F)
				{
					edgePt = rightCrossing;
				}
				else
				{
					edgePt = new Vector3(1.0F, 0.0F, 0.0F);
				}
			}
			else
			{
				invalid = true;
			}
		}

		// With no settled edge point the indicator fades out as in the hide case, and lastTopDog
		// is cleared so the next valid frame snaps.
		if (invalid)
		{
			if (indicator.gameObject.activeSelf)
			{
				if (fadeGroup.alpha != 0.0F)
				{
					fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 0.0F, fadeSpeed * Time.deltaTime);
				}

				if (fadeGroup.alpha == 0.0F)
				{
					indicator.gameObject.SetActive(false);
				}
			}
			else
			{
				if (fadeGroup.alpha != 0.0F)
				{
					fadeGroup.alpha = 0.0F;
				}
			}

			lastTopDog = null;
			return;
		}

		targetAnchor = new Vector2(edgePt.x, edgePt.y);
		// Signed angle about the view axis from screen right to the pixel-space vector from
		// myPlayer's screen position to the target's.
		targetRotation = Quaternion.Euler(0.0F, 0.0F, Util.AngleSigned(Vector3.right, new Vector3(farPt.x * pixelWidth, farPt.y * pixelHeight, 0) - Camera.main.WorldToScreenPoint(myPlayer.transform.position + Vector3.up), Vector3.forward));

		if (indicator.gameObject.activeSelf)
		{
			// Snap on a fresh activation or a changed target. Otherwise each frame glides by 8 ×
			// deltaTime of the remaining gap, about 13 % at 60 frames per second, and anchorMin
			// follows anchorMax to keep a point anchor.
			if (newIndicator || topDog != lastTopDog)
			{
				indicator.anchorMax = targetAnchor;
				indicator.anchorMin = targetAnchor;
				indicator.rotation = targetRotation;
			}
			else
			{
				indicator.anchorMax = Vector2.Lerp(indicator.anchorMax, targetAnchor, (8.0F * Time.deltaTime));
				indicator.anchorMin = indicator.anchorMax;
				indicator.rotation = Quaternion.Slerp(indicator.rotation, targetRotation, (8.0F * Time.deltaTime));
			}

			// Resets the crown's world rotation so it stays upright while the indicator turns.
			crown.rotation = Quaternion.identity;
		}

		lastTopDog = topDog;
	}
}
