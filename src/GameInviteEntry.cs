/*
 * Shows one friend row in the invite list and sends a game invite, with a button shown only for
 * friends who are free, online and on a matching version, plus a three-second cooldown between
 * invites.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInviteEntry : MonoBehaviour {
	[SerializeField]
	private Text nameText;

	[SerializeField]
	private GameObject inviteButton;

	private float nextInviteTime;

	public void Populate(NetworkManagerTorrinex.FriendStatus status) {
		gameObject.SetActive(true);
		friendStatus = status;
		nameText.text = status.displayName;
		inviteButton.SetActive(!status.InGameLobby() && !status.Ingame() && status.isOnline && status.VersionMatch());

		// Resetting the cooldown here lets a repopulated row invite at once.
		nextInviteTime = Time.time;
	}

	private NetworkManagerTorrinex.FriendStatus friendStatus;
	public void Invite() {
		if (Time.time < nextInviteTime) {
			// prevent too many clicks
			return;
		}

		// Rechecks the friend's status because it may have changed since Populate.
		if (friendStatus != null && !friendStatus.InGameLobby() && !friendStatus.Ingame() && friendStatus.isOnline) {
			LobbyManager.Instance().InviteFriend(friendStatus.friendId);
			nextInviteTime = Time.time + 3.0f;
			GetComponentInParent<GameInvitePanel>().ShowInvite(friendStatus.displayName);
		}
	}
}
