using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar over a player's head that follows the player's health; team games number and colour it.
/// </summary>
public class HealthBar : MonoBehaviour
{
	[SerializeField]
	private Image fill;
	[SerializeField]
	private Text numberText;

	private NetworkedPlayer player;

	void Awake()
	{
		player = GetComponentInParent<NetworkedPlayer>();
	}

	void LateUpdate()
	{
		fill.fillAmount = player.healthTarget;
	}

	public void MarkAsTeamMember(int number, Color color)
	{
		numberText.text = number.ToString();
		numberText.color = color;
		fill.color = color;
	}
}
