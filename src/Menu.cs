/*
 * Base class for menus that survive scene loads. Opening or closing shows or hides one menu
 * object, and opening also restores the system sleep timeout. When the app regains focus or
 * resumes, a coroutine waits one second. If this menu is still showing, it turns a pending friend
 * invite into a friend addition and goes to matchmaking through the start menu. Invite handling
 * stays off until some call passes first=true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class Menu : MonoBehaviour
{
    public MenuType menuType;
    public GameObject menuObj;

    bool firstProcessDone = false;

    protected virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public virtual void OpenMenu()
    {
        menuObj.SetActive(true);
        if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public virtual void CloseMenu()
    {
        menuObj.SetActive(false);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

	void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

    protected IEnumerator ProcessDeepLink(bool first=false)
    {
        // Focus and resume calls return here until one call with first=true has run once.
        if (!firstProcessDone)
        {
            if (!first) yield break;
            firstProcessDone = true;
        }

        yield return new WaitForSeconds(1f);

        if (!menuObj.activeSelf)
            yield break;

        string friendId, displayName;
        if (GameController.ParseFriendInvite(out friendId, out displayName))
        {
            NetworkManagerTorrinex.Instance().AddFriend(friendId, displayName);
            // The start menu is opened before matchmaking unless this menu already is the start
            // menu.
            if (!(this is MenuStart))
            {
                MenusManager.Instance().OpenMenu(MenuType.START);
            }
            MenusManager.Instance().OpenMatchmakingMenu();
        }
    }
}
