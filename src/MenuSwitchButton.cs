using UnityEngine;

/// <summary>
/// A button that switches to the menu of its menuType.
/// </summary>
public class MenuSwitchButton : MonoBehaviour
{
	[SerializeField]
	private MenuType menuType;

	public void OnClick()
	{
		MenusManager.Instance().OpenMenu(menuType);
	}
}
