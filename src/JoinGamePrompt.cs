/*
 * Prompt stores the info and sets a deadline showTime seconds ahead, Update clears the prompt at
 * that deadline or when the info reports itself expired, and each Clear that hides a shown prompt
 * tells the controller prompting is done. Accept reads the info before clearing, then joins the
 * friend's lobby when it has a lobby id, otherwise the room by name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of JoinGamePromptController's prompts: offers a newly opened room, a friend's room or a
/// friend's lobby for a few seconds, until it is accepted, cleared or expires.
/// </summary>
public class JoinGamePrompt : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private float showTime = 5f;

    private JoinGamePromptController.PromptInfo promptInfo;
    private float hideTime;

    public void Prompt(JoinGamePromptController.PromptInfo info)
    {
        promptInfo = info;
        nameText.text = info.friend ? info.friendDisplayName : string.Empty;
        hideTime = Time.time + showTime;
        panel.SetActive(true);
    }

    public void Clear()
    {
        // A second Clear finds promptInfo null and returns, so DonePrompting is reported once per
        // shown prompt.
        if (promptInfo == null)
            return;
        promptInfo = null;
        panel.SetActive(false);
        JoinGamePromptController.Instance().DonePrompting();
    }

    public void Clear(string roomName)
    {
        // Clears only when the shown prompt is for that room; a lobby prompt with no roomInfo
        // stays up.
        if (promptInfo != null && promptInfo.roomInfo != null && string.Equals(promptInfo.roomInfo.Name, roomName))
            Clear();
    }

    public void Accept()
    {
        // Kept in a local because Clear sets promptInfo to null.
        JoinGamePromptController.PromptInfo info = promptInfo;
        Clear();
        if (info == null)
            return;
        if (!string.IsNullOrEmpty(info.lobbyId))
            LobbyManager.Instance().TryGameLobby(info.lobbyId, true, GameType.COUNT);
        else
            NetworkManagerTorrinex.Instance().JoinGame(info.roomInfo.Name, false, info.friend, null);
    }

    private void Update()
    {
        if (promptInfo != null && (Time.time >= hideTime || promptInfo.Expired()))
            Clear();
    }
}
