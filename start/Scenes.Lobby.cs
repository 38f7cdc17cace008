using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The first scene's party lobby, matchmaking menu, friends and invites.
	public static partial class Scenes {
		/// <summary>
		/// One hidden label per string, named Divider0, Divider1 and so on. The array keeps the
		/// order of the labels, and callers index into it by that order.
		/// </summary>
		static GameObject[] Dividers(Transform parent, params string[] labels) {
			GameObject[] a = new GameObject[labels.Length];
			for (int i = 0; i < a.Length; ++i) {
				a[i] = Build.Label(parent, "Divider" + i, labels[i]).gameObject;
				a[i].SetActive(false);
			}
			return a;
		}

		static partial void BuildLobby(Transform canvas) {
			// These are found, not made, so the objects holding them must exist before this runs.
			// If either is null, the lines that take their methods throw.
			LobbyManager lobby = Object.FindObjectOfType<LobbyManager>();
			NetworkManagerTorrinex network = Object.FindObjectOfType<NetworkManagerTorrinex>();

			// The matchmaking menu: a new lobby of each type, a lobby's code, the friends and the invite link.
			Transform mm = Build.Obj("Matchmaking", canvas, false).transform;
			Build.Set(MenusManager.Instance(), "matchmakingMenu", mm.gameObject);
			Build.Button(mm, "Solos", "Solos", lobby.CreateSolosLobby);
			Build.Button(mm, "Duos", "Duos", lobby.CreateDuosLobby);
			Build.Button(mm, "Squads", "Squads", lobby.CreateSquadsLobby);
			Build.Button(mm, "InviteFriend", "Invite a friend", network.InviteFriend);
			Back(mm, "Close", "Close", 2, () => mm.gameObject.SetActive(false));
			// menuRoots is filled by NewMenu, so BuildMenus must have run first.
			Build.Button(menuRoots[MenuType.START], "Party", "Party", MenusManager.Instance().OpenMatchmakingMenu);

			GameCodePanel codePanel = Build.Obj("GameCode", mm).AddComponent<GameCodePanel>();
			InputField code = Build.Input(codePanel.transform, "Code", codePanel.OnEndEdit);
			code.onValueChanged.AddListener(codePanel.OnValueChanged);
			// Each typed character passes through FilterGameLobbyIdInput, and the character it
			// returns is what the field inserts.
			code.onValidateInput = (text, i, c) => lobby.FilterGameLobbyIdInput(c);
			Build.Set(codePanel, "input", code);
			Button join = Build.Button(codePanel.transform, "Join", "Join", codePanel.Join);
			// A child of Join with no action, kept by the panel as its cover.
			Build.Set(codePanel, "buttonCover", Build.Button(join.transform, "Cover", "", null).gameObject);
			Build.Button(codePanel.transform, "Paste", "Paste", codePanel.Paste);

			// The panel's list (contents) holds the entries, their prototype and the dividers, which
			// RefreshList rebuilds; "No friends yet" stands beside it.
			MatchmakingPanel friends = Build.Obj("Friends", mm, false).AddComponent<MatchmakingPanel>();
			Transform fc = Build.Obj("List", friends.transform).transform;
			Build.Set(friends, "contents", fc);
			// The prototype sits inside the list, among the entries it is cloned into.
			Build.Set(friends, "prototypeEntry", FriendEntryProto(fc));
			GameObject[] d = Dividers(fc, "IN A LOBBY", "ONLINE", "IN A MATCH", "OFFLINE", "OTHER VERSION");
			// These must follow the same order as the labels above: names[i] gets d[i].
			string[] names = { "divider_lobby", "divider_online", "divider_ingame", "divider_offline", "divider_version" };
			for (int i = 0; i < names.Length; ++i) Build.Set(friends, names[i], d[i]);
			GameObject noFriends = Build.Label(friends.transform, "NoFriends", "No friends yet").gameObject;
			noFriends.SetActive(false);
			Build.Set(friends, "defaultText", noFriends);
			GameObject info = Build.Obj("FriendInfo", mm, false);
			Build.Set(friends, "friendInfoPanel", info);
			Build.Set(friends, "infoFriendNameText", Build.Label(info.transform, "Name", ""));
			// The remove prompt is a child of the info panel, so closing the info panel hides it
			// too.
			GameObject remove = Build.Obj("RemovePrompt", info.transform, false);
			Build.Button(info.transform, "Remove", "Remove", () => remove.SetActive(true));
			Back(info.transform, "Close", "Close", 3, () => info.SetActive(false));
			Build.Set(friends, "removeFriendPanel", remove);
			Build.Set(friends, "removeFriendText", Build.Label(remove.transform, "Message", ""));
			Build.Button(remove.transform, "Yes", "Yes", friends.RemoveInfoFriend);
			Build.Button(remove.transform, "No", "No", () => remove.SetActive(false));
			friends.gameObject.SetActive(true);

			// The lobby's screen (made by the network part): players, ready, code, covers, chat, options, invites.
			GameLobbyMenu menu = canvas.Find("GameLobby").GetComponent<GameLobbyMenu>();
			Transform gl = menu.transform;
			// Reparented under the matchmaking menu, so the lobby screen shows and hides with that
			// menu.
			gl.SetParent(mm);
			Build.Set(menu, "matchmakingMenu", mm.gameObject);
			Build.Set(menu, "gameTypeText", Build.Label(gl, "GameType", ""));
			GameCodeButton codeButton = Build.Obj("GameCode", gl, false).AddComponent<GameCodeButton>();
			Text codeText = Build.Label(codeButton.transform, "Code", "");
			Build.Set(menu, "gameCodeText", codeText);
			Build.Set(codeButton, "codeGroup", codeText.gameObject.AddComponent<CanvasGroup>());
			Build.Set(codeButton, "messageGroup", Build.Label(codeButton.transform, "Copied", "Copied").gameObject.AddComponent<CanvasGroup>());
			Build.Button(codeButton.transform, "Copy", "Copy", codeButton.Copy);
			codeButton.gameObject.SetActive(true);
			Build.Set(menu, "occupancyText", Build.Label(gl, "Occupancy", ""));
			Build.Set(menu, "readyText", Build.Label(gl, "Ready", ""));
			Transform players = Build.Obj("Players", gl).transform;
			Build.Set(menu, "contents", players);
			GameLobbyPlayerEntry player = Build.Obj("Player", players, false).AddComponent<GameLobbyPlayerEntry>();
			Build.Set(player, "text", Build.Label(player.transform, "Name", ""));
			Build.Set(player, "checkMark", Build.Label(player.transform, "Check", "READY").gameObject);
			Build.Set(player, "addFriendButton", Build.Button(player.transform, "AddFriend", "Add friend", player.AddFriend).gameObject);
			Build.Set(menu, "prototypeEntry", player);
			Button ready = Build.Button(gl, "ReadyButton", "", lobby.ReadyUnready);
			Build.Set(menu, "readyButton", ready.gameObject);
			// Find returns null if the button has no child named "Text", and GetComponent would
			// then throw.
			Build.Set(menu, "readyButtonText", ready.transform.Find("Text").GetComponent<Text>());
			Build.Set(menu, "readyButtonImage", ready.GetComponent<Image>());
			// Each switch's "ON" mark stands just after its button (show prints a button's first Text
			// only), hidden until the lobby says the switch is on.
			Build.Button(gl, "InviteOnly", "Invite only", lobby.ToggleInviteOnly);
			Build.Set(menu, "inviteOnlyCheck", Mark(gl, "InviteOnlyCheck"));
			Build.Button(gl, "BotsOnly", "Bots only", lobby.ToggleBotsOnly);
			Build.Set(menu, "botsOnlyCheck", Mark(gl, "BotsOnlyCheck"));
			Build.Button(gl, "Leave", "Leave", () => lobby.LeaveGameLobby(false));

			Transform chat = Build.Obj("Chat", gl).transform;
			Build.Set(menu, "chatScroll", chat.gameObject.AddComponent<ScrollRect>());
			Build.Set(menu, "chatContent", chat);
			Text line = Build.Label(chat, "Line", "");
			// The prototype line stays hidden, so only its clones show in the chat.
			line.gameObject.SetActive(false);
			Build.Set(menu, "chatEntryProto", line);
			Build.Set(menu, "chatEntryInput", Build.Input(gl, "ChatInput", null));
			Build.Button(gl, "Send", "Send", menu.SendChatMessage);

			// The field names are built from these words: fullMessageCover, fullMessageText,
			// partialMessageCover and partialMessageText. Renaming a field breaks the lookup.
			foreach (string cover in new[] { "full", "partial" }) {
				GameObject c = Build.Obj(cover + "Cover", gl, false);
				Build.Set(menu, cover + "MessageCover", c);
				Build.Set(menu, cover + "MessageText", Build.Label(c.transform, "Message", ""));
			}

			// Friends to invite into the lobby: the list (contents) as in the matchmaking menu, with the
			// "invited" message and Close beside it.
			GameInvitePanel invites = Build.Obj("Invites", gl, false).AddComponent<GameInvitePanel>();
			Build.Set(menu, "inviteButton", Build.Button(gl, "Invite", "Invite", () => invites.gameObject.SetActive(true)).gameObject);
			Transform ic = Build.Obj("List", invites.transform).transform;
			Build.Set(invites, "contents", ic);
			GameInviteEntry invite = Build.Obj("Friend", ic, false).AddComponent<GameInviteEntry>();
			Build.Set(invite, "nameText", Build.Label(invite.transform, "Name", ""));
			Build.Set(invite, "inviteButton", Build.Button(invite.transform, "Invite", "Invite", invite.Invite).gameObject);
			Build.Set(invites, "prototypeEntry", invite);
			// d is reused. Here it holds four dividers, index 0 to 3, in the order of these
			// labels.
			d = Dividers(ic, "IN THE LOBBY", "AVAILABLE", "UNAVAILABLE", "OTHER VERSION");
			Build.Set(invites, "divider_joined", d[0]);
			Build.Set(invites, "divider_available", d[1]);
			Build.Set(invites, "divider_unavailable", d[2]);
			Build.Set(invites, "divider_version", d[3]);
			Build.Set(invites, "invitedText", Build.Label(invites.transform, "Invited", ""));
			Back(invites.transform, "Close", "Close", 3, () => invites.gameObject.SetActive(false));

			// The friends menu: its entries' remove button and the prompt.
			MenuFriends menuFriends = canvas.Find("FriendsMenu").GetComponent<MenuFriends>();
			Transform fm = menuFriends.menuObj.transform;
			// The true flag includes inactive children. That is needed because the prototype lives
			// under the menu's Content, which is built inactive. This needs BuildMenus to have
			// made it.
			FriendEntry proto = fm.GetComponentInChildren<FriendEntry>(true);
			Build.Button(proto.transform, "Remove", "Remove", proto.OnPressedRemove);
			Build.Set(menuFriends, "instructionsText", Build.Label(fm, "Instructions", "Share your invite link to add friends.").gameObject);
			GameObject prompt = Build.Obj("Prompt", fm, false);
			Build.Set(menuFriends, "prompt", prompt);
			Build.Set(menuFriends, "promptText", Build.Label(prompt.transform, "Message", ""));
			Build.Button(prompt.transform, "Yes", "Yes", menuFriends.OnPromptYes);
			Build.Button(prompt.transform, "No", "No", menuFriends.OnPromptNo);
		}

		/// <summary>
		/// An "ON" label that starts hidden.
		/// </summary>
		static GameObject Mark(Transform parent, string name) {
			GameObject mark = Build.Label(parent, name, "ON").gameObject;
			mark.SetActive(false);
			return mark;
		}

		/// <summary>
		/// Join starts hidden. The entry keeps both the button and its Text.
		/// </summary>
		static FriendEntry FriendEntryProto(Transform parent) {
			FriendEntry e = Build.Obj("Friend", parent, false).AddComponent<FriendEntry>();
			Build.Set(e, "nameText", Build.Label(e.transform, "Name", ""));
			Build.Set(e, "infoText", Build.Label(e.transform, "Info", ""));
			Button join = Build.Button(e.transform, "Join", "Join", e.Join);
			join.gameObject.SetActive(false);
			Build.Set(e, "joinButton", join.gameObject);
			Build.Set(e, "buttonText", join.transform.Find("Text").GetComponent<Text>());
			Build.Button(e.transform, "Info", "Info", e.ViewInfo);
			return e;
		}
	}
}
