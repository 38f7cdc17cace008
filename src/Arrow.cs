/*
 * Points an arrow toward the play zone, or else toward the safe zone, whenever the local player
 * stands outside that zone's radius, and hides it otherwise. LateUpdate chooses the mode each
 * frame and shows or hides the visual. When the mode changes, it clears the message and sets the
 * pointer flash, then turns the arrow toward the target. In AR mode the arrow floats beside the
 * player, while outside AR FixScreenPositioning returns it to the screen spot recorded in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour {
	public enum Mode { OFF, SAFE, PLAY};

	[SerializeField] private Text arrowMessageText;
	[SerializeField] private GameObject visual;
	[SerializeField] private Material pointerMat;

	private Vector3 targetPoint;
	private float targetRadius;
	private Mode mode = Mode.OFF;

	private Vector3 desiredScreenPoint;
	private float desiredScreenDist;

	private static Arrow _instance;

	private Vector3 targetVector;
	private Mode lastMode;

	/// <summary>
	/// Records the arrow's screen point and 67% of its distance from the camera, which
	/// FixScreenPositioning uses to place it back along the same screen ray. This needs Camera.main
	/// to exist at Awake.
	/// </summary>
	void Awake() {
		_instance = this;
		desiredScreenPoint = Camera.main.WorldToScreenPoint(this.transform.position);
		desiredScreenDist = Vector3.Distance(Camera.main.transform.position,this.transform.position)*0.67f;
	}

	public static Arrow Instance() {
		return _instance;
	}

	public void FixScreenPositioning() {
		if (!GameController.arMode) {
			transform.position = Camera.main.ScreenPointToRay(desiredScreenPoint).GetPoint(desiredScreenDist);
		}
	}

	void Start () {
        visual.SetActive(false);
        arrowMessageText.text = string.Empty;
		pointerMat.SetInt("_Flash", 0);
	}

	void LateUpdate () {
        if (NetworkedPlayer.myPlayer == null) {
            mode = Mode.OFF;
        } else {
            bool active = false;
            if (PlayAreaWall.playZoneActive && PlayAreaWall.playZoneRadius > 0f) {
                targetPoint = PlayAreaWall.playZoneCenter;
                // The target is moved to the player's height, so only horizontal distance counts
                // against the radius.
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.playZoneRadius;

                targetVector = targetPoint - NetworkedPlayer.myPlayer.transform.position;
                if (targetVector.magnitude > targetRadius) {
                    mode = Mode.PLAY;
                    active = true;
                }
            }
            // The safe zone is checked only when the play zone did not already activate the arrow,
            // so the play zone wins when the player is outside both.
            if (!active && PlayAreaWall.safeZoneActive && PlayAreaWall.safeZoneRadius > 0f) {
                targetPoint = PlayAreaWall.safeZoneCenter;
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.safeZoneRadius;
                
                targetVector = targetPoint - NetworkedPlayer.myPlayer.transform.position;
                if (targetVector.magnitude > targetRadius) {
                    mode = Mode.SAFE;
                    active = true;
                }
            }

            if(!active) {
                mode = Mode.OFF;
            }
        }


        switch (mode) {
            case Mode.OFF:
                if (visual.activeSelf) {
                    visual.SetActive(false);
                }
                // lastMode starts at OFF, the enum's first value, so a first frame with no player
                // changes nothing here.
                if (lastMode != mode) {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt("_Flash", 1);
                }
                lastMode = mode;
                // Returning here skips positioning and rotation while the arrow is hidden.
                return;

            case Mode.PLAY:
                if (!visual.activeSelf) {
                    visual.SetActive(true);
                }

                if (lastMode != mode) {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt("_Flash", 1);
                }
            break;

            case Mode.SAFE:
                if (!visual.activeSelf) {
                    visual.SetActive(true);
                }

                // _Flash is written only on a mode change: 1 for OFF and PLAY, and 0 for SAFE.
                // Start sets it to 0.
                if (lastMode != mode) {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt("_Flash", 0);
                }
            break;
        }
		
		if (GameController.arMode) {
			// Places the arrow 2 units above the player and 3 units toward the target. myPlayer is
			// non-null here, because a null player always leads to the OFF return.
			transform.position = NetworkedPlayer.myPlayer.transform.position + Vector3.up * 2f + targetVector.normalized * 3f;
		}

        // targetVector comes from the zone check that activated the arrow, so the arrow faces that
        // zone's centre at player height.
        transform.rotation = Quaternion.LookRotation(targetVector, Vector3.up);

        lastMode = mode;
    }

}
