/*
 * Fills one friend row from a friend status and routes its buttons. Populate stores the status
 * that Join, ViewInfo and OnPressedRemove later pass on. ViewInfo and OnPressedRemove hand it to
 * the nearest MatchmakingPanel or MenuFriends parent.
 */
using UnityEngine.UI;
using UnityEngine;

public class FriendEntry : MonoBehaviour {

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private GameObject joinButton;

	[SerializeField]
	private Text infoText;
	
	[SerializeField]
	private Text buttonText;

	private NetworkManagerTorrinex.FriendStatus friendStatus;

	public void Populate ( NetworkManagerTorrinex.FriendStatus status )
	{
		gameObject.SetActive( true );
		friendStatus = status;
		nameText.text = status.displayName;

		if( status.Ingame() )
		{
			infoText.gameObject.SetActive( true );
			if( status.playersLeft > 0 )
			{
				infoText.text = Localizer.String( "gr_286", false, status.playersLeft.ToString() );
			} 
			else
			{
				infoText.text = string.Empty;
			}
		} 
		else
		{
			infoText.gameObject.SetActive( false );
		}

		// Runs after the in-game block, so its infoText choices override those. When the friend is
		// in no lobby, the join button keeps whatever state an earlier Populate left.
		if( status.InGameLobby() )
		{
			if( status.gameLobbyInfo.inviteOnly ||
				(status.gameLobbyInfo.occupancy >= status.gameLobbyInfo.capacity) )
			{
				joinButton.SetActive( false );
				infoText.gameObject.SetActive( true );
				infoText.text = Localizer.String( "gr_289", true );
			}
			else
			{
				joinButton.SetActive( true );
				infoText.gameObject.SetActive( false );
				buttonText.text = Localizer.String("gr_288", true);
			}
		}
	}

	public void Join()
	{
		// Checks capacity again against the stored status at press time, so a full lobby is not
		// tried.
		if( friendStatus != null && friendStatus.InGameLobby() && 
			friendStatus.gameLobbyInfo.occupancy < friendStatus.gameLobbyInfo.capacity )
		{
			LobbyManager.Instance().TryGameLobby( friendStatus.gameLobbyInfo.id, true, GameType.COUNT );
		}
	}

	public void ViewInfo()
	{
		GetComponentInParent<MatchmakingPanel>().ViewFriendInfo( friendStatus );
	}

	public void OnPressedRemove()
	{
		GetComponentInParent<MenuFriends>().PromptRemoveFriend( friendStatus );
	}
}
