/*
 * Settles the local player's name on each enable by filtering the stored name and applying it at
 * once. Until a flag is saved, a coroutine also waits up to five seconds for platform sign-in and
 * then replaces the name with the signed-in user name. Every name passes through OnValueEntered,
 * which writes the result to PlayerPrefs, the input field and the Photon player name.
 */
using Crosstales.BadWord;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameSetter : MonoBehaviour
{
	[SerializeField]
	private InputField inputField;

	private string[] badWordSources = new string[] { "english", "_global", "iana" };

	private void OnEnable()
	{
		SetupName();
	}

	public void SetupName()
	{
		if (!PlayerPrefs.HasKey("setPlayerName"))
		{
			StartCoroutine(WaitForAuthentication());
		}

		string playerName = PlayerPrefs.GetString("playerName");
		// A stored name longer than the field's limit is swapped for a random one before
		// filtering.
		if (playerName.Length > inputField.characterLimit)
		{
			playerName = GameController.RandomName(false);
		}
		OnValueEntered(playerName);
	}

	private IEnumerator WaitForAuthentication()
	{
		float timeout = Time.time + 5.0F;
		while ((Social.Active == null || Social.Active.localUser == null || !Social.Active.localUser.authenticated) && Time.time < timeout)
		{
			yield return new WaitForEndOfFrame();
		}

		if (Social.Active != null && Social.Active.localUser != null && Social.Active.localUser.authenticated && !string.Equals(Social.Active.localUser.id, "1000") && !string.Equals(Social.Active.localUser.userName, "Lerpz"))
		{
			PlayerPrefs.SetString("playerName", Social.Active.localUser.userName);
			// Saving this flag stops later enables from starting the wait again.
			PlayerPrefs.SetInt("setPlayerName", 1);

			OnValueEntered(PlayerPrefs.GetString("playerName"));
		}
	}

	public void OnValueEntered(string name)
	{
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);

		// A replacement can expose a new tag, so the whole set runs three times: "<sizecolor"
		// becomes "<color" on the first pass and "<" on the second.
		for (int i = 0; i < 3; i++)
		{
			name = name.Replace("<color", "<");
			name = name.Replace("</color>", "<>");
			name = name.Replace("<size", "<");
			name = name.Replace("</size>", "<>");
			name = name.Replace("<b>", "<>");
			name = name.Replace("</b>", "<>");
			name = name.Replace("<i>", "<>");
			name = name.Replace("</i>", "<>");
		}

		// A result that is empty or made only of spaces gets a random name instead.
		if (name.Replace(" ", string.Empty) == string.Empty)
		{
			name = GameController.RandomName(false);
		}

		PlayerPrefs.SetString("playerName", name);
		inputField.text = name;
		PhotonNetwork.playerName = name;
		NetworkManagerTorrinex.Instance().UpdateStatus(null);
	}
}
