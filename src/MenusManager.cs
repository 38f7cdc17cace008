using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows one menu at a time: opening a menu by its MenuType closes the others and makes it the
/// current one. The start menu opens first.
/// </summary>
public class MenusManager : MonoBehaviour
{
	[SerializeField]
	private Menu[] menus;

	[SerializeField]
	private GameObject matchmakingMenu;

	static MenusManager _instance;

	MenuType curMenuType = MenuType.COUNT;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	void Start()
	{
		OpenMenu(MenuType.START);
	}

	void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// A match or the tutorial has the whole screen: every menu closes while one runs.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (FindObjectOfType<MatchManager>() != null)
		{
			OpenMenu(MenuType.COUNT);
		}
	}

	public static MenusManager Instance()
	{
		return _instance;
	}

	public MenuType GetCurMenuType()
	{
		return curMenuType;
	}

	public void OpenMenu(MenuType menuType)
	{
		foreach (Menu menu in menus)
		{
			if (menu.menuType != menuType)
			{
				menu.CloseMenu();
			}
		}
		curMenuType = menuType;
		foreach (Menu menu in menus)
		{
			if (menu.menuType == menuType)
			{
				menu.OpenMenu();
			}
		}
	}

	/// <summary>
	/// The matchmaking menu (friends and party lobby) opens on top of the current menu.
	/// </summary>
	public void OpenMatchmakingMenu()
	{
		matchmakingMenu.SetActive(true);
	}

	public void TransitionFromStartMenu()
	{
		OpenMenu(MenuType.CHARACTER);
	}
}
