/*
 * Decides before a match whether to offer a bonus gun, then moves on to mode or difficulty
 * selection. TryShowPerk counts down offerCountdown. When the count reaches zero and a rewarded
 * video is available, it builds a random gun, fits it inside the prompt's limit markers and shows
 * the prompt; otherwise it starts the game at once. The gem button spends one gem and calls
 * RewardWithBonusGun. That method stores the gun descriptor as JSON in PlayerPrefs, and a stored
 * descriptor blocks all later offers.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerkPrompt : MonoBehaviour 
{
	[SerializeField] private GameObject bonusPrompt;
	[SerializeField] private RectTransform bonusPrompt_centerTransform;
	[SerializeField] private RectTransform bonusPrompt_weaponParentTransform;
	[SerializeField] private RectTransform bonusPrompt_scalerTransform;
	[SerializeField] private RectTransform bonusPrompt_leftLimit;
	[SerializeField] private RectTransform bonusPrompt_rightLimit;
	[SerializeField] private RectTransform bonusPrompt_bottomLimit;
	[SerializeField] private RectTransform bonusPrompt_topLimit;
	[SerializeField] private MenuMatchOverMP deathMenu;
	[SerializeField] private GameObject currencyCanvas;

	/// <summary>
	/// Set in Awake, so Instance returns whichever PerkPrompt woke most recently.
	/// </summary>
	public static PerkPrompt perkPrompt;

	private bool inDM;

	private Gun.GunDescriptor bonusGunDescriptor;

	private int offerCountdown = 1;


	private void Awake () 
	{
		perkPrompt = this;

		// Integer Random.Range excludes its upper bound. The countdown is therefore 1 or 2 before
		// any match has run, and 0 to 2 afterward, where 0 lets the very next call offer.
		if (GameController.matchesRun == 0)
		{
			offerCountdown = Random.Range(1, 3);
		}
		else
		{
			offerCountdown = Random.Range(0, 3);
		}
	}

	public static PerkPrompt Instance()
	{
		return perkPrompt;
	}

	public void TryShowPerk(bool inDeathMenu = false)
	{
		inDM = inDeathMenu;

		bool shownBonus;
		// Each call that does not offer lowers the count by one. Starting from 2, the third call
		// is the first that can offer. If no video is ready the count keeps going below zero, so
		// the first call with a video available offers.
		if (offerCountdown <= 0 && AdController.Instance().IsRewardedVideoAvailable())
		{
			shownBonus = PresentStartBonusPrompt();

			// This reset also happens when PresentStartBonusPrompt refuses because a bonus is
			// already stored.
			offerCountdown = Random.Range(1, 4);
		}
		else
		{
			offerCountdown--;
			shownBonus = false;
		}

		// With no prompt shown, the game continues at once; otherwise StartGame waits for a button
		// press.
		if (!shownBonus)
		{
			StartGame();
		}
	}

	public void PressedVideo()
	{
		AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.POWER_UP);
	}

	public void PressedGems()
	{
		// With no gems the press does nothing and the prompt stays open.
		if (GameController.numGems >= 1)
		{
			GameController.GetGems(-1);
			SoundManager.PlaySound2D(GameSound.Menu_GemCollect, 1f);
			CurrencyUI.Instance().UpdateUI();

			RewardWithBonusGun();
		}
	}

	public bool PresentStartBonusPrompt()
	{
		if (PlayerPrefs.HasKey("StartBonusDescriptor"))
		{
			return false;
		}

		bonusPrompt.SetActive(true);
		currencyCanvas.SetActive(false);
		AdController.vidOffered = true;

		bonusGunDescriptor = Gun.GenerateBonusDescriptor();

		Gun bonusWeapon = Gun.CreateFromDescriptor(bonusGunDescriptor);
		GameObject bonusWeaponObject = bonusWeapon.gameObject;

		//get rid of extra weapons if any
		foreach (var g in bonusPrompt_weaponParentTransform.GetComponentsInChildren<Gun>())
		{
			g.Recycle();
		}
		foreach (var lp in bonusWeaponObject.GetComponentsInChildren<LaserPointer>())
		{
			lp.Hide();
		}

		// The scaler and weapon parent are reset under the center's parent on each call, so the
		// scale and offset from an earlier prompt don't add up.
		bonusPrompt_scalerTransform.SetParent(bonusPrompt_centerTransform.parent);
		bonusPrompt_scalerTransform.localScale = Vector3.one;
		bonusPrompt_scalerTransform.localPosition = Vector3.zero;
		bonusPrompt_scalerTransform.localRotation = Quaternion.identity;

		bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_centerTransform.parent);
		bonusPrompt_weaponParentTransform.localPosition = Vector3.zero;

		bonusWeaponObject.transform.SetParent(bonusPrompt_weaponParentTransform);
		bonusWeaponObject.transform.localScale = Vector3.one;
		bonusWeaponObject.transform.localRotation = Quaternion.identity;
		bonusWeaponObject.transform.localPosition = Vector3.zero;

		List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

		foreach (MeshRenderer meshRenderer in bonusWeaponObject.GetComponentsInChildren<MeshRenderer>(true))
		{
			GunAttachment gunAttachment = meshRenderer.GetComponentInParent<GunAttachment>();
			// A mesh counts toward the bounds if it has no attachment, belongs to an active
			// attachment that isn't a magazine, or belongs to the gun's default magazine. Meshes
			// on inactive objects are collected here but skipped in the next loop.
			if (gunAttachment == null || (gunAttachment.isActiveAndEnabled && gunAttachment.type != GunAttachment.Type.MAGAZINE) ||
				(gunAttachment.type == GunAttachment.Type.MAGAZINE && bonusWeapon.IsDefaultAttachment(gunAttachment)))
			{
				meshRenderers.Add(meshRenderer);
			}
		}

		Bounds b = new Bounds();

		// The first box is copied rather than encapsulated. Growing a default Bounds would pull
		// the world origin into the box.
		bool firstBounds = true;

		foreach (var meshRenderer in meshRenderers)
		{
			if (!meshRenderer.gameObject.activeSelf)
			{
				continue;
			}

			if (firstBounds)
			{
				b = meshRenderer.bounds;
				firstBounds = false;
			}
			else
			{
				b.Encapsulate(meshRenderer.bounds);
			}
		}

		meshRenderers.Clear();

		// Moving the weapon parent by the gap between the center marker and the bounds center puts
		// the middle of the visible gun on the marker.
		Vector3 dif = bonusPrompt_centerTransform.position-b.center;
		bonusPrompt_weaponParentTransform.position = bonusPrompt_weaponParentTransform.position + dif;

		float totalX = bonusPrompt_rightLimit.position.x - bonusPrompt_leftLimit.position.x;
		float totalY = bonusPrompt_topLimit.position.y - bonusPrompt_bottomLimit.position.y;

		float totalScaleToFit = 1f;
		// Width is fitted first, then shrunk further only if the width-scaled height still
		// overflows. For example, a 4 by 2 gun in a 2 by 0.5 area gives 0.5 first; the height of 1
		// still exceeds 0.5, so the factor becomes 0.25.
		if (b.size.x > totalX)
		{
			totalScaleToFit = totalX/b.size.x;
		}
		if (b.size.y * totalScaleToFit > totalY)
		{
			//get remainder scale after total scale in either dimension
			float remainder = totalY/(b.size.y*totalScaleToFit);
			totalScaleToFit *= remainder;
		}
		// Keeping world position preserves the centering, so scaling the scaler then shrinks the
		// gun about the scaler's origin.
		bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_scalerTransform, true);
		bonusPrompt_scalerTransform.localScale = Vector3.one * totalScaleToFit;

		Util.SetLayerRecursively(bonusWeaponObject, LayerMask.NameToLayer("UI"));

		return true;
	}

	public void RewardWithBonusGun()
	{
		// A null descriptor or empty JSON leaves PlayerPrefs unchanged, but the game still starts.
		if (bonusGunDescriptor != null)
		{
			string serializedJson = JsonUtility.ToJson(bonusGunDescriptor);
			if (!string.IsNullOrEmpty(serializedJson))
			{
				PlayerPrefs.SetString("StartBonusDescriptor", serializedJson);
			}
		}

		StartGame();
	}

	public void StartGame()
	{
		currencyCanvas.SetActive(true);
		bonusPrompt.SetActive(false);
		
		// From the death menu, offline play opens difficulty select and online play replays
		// through the match-over menu. Outside the death menu, both modes open game-mode select.
		if (NetworkManagerTorrinex.IsInOfflineMode())
		{	
			if (inDM)
				DifficultySelect.Instance().Show(true);
			else
				GameModeSelect.Instance().Show();
		}
		else
		{
			if (inDM)
				deathMenu.PlayAgain(null, false);
			else
				GameModeSelect.Instance().Show();
		}
	}
}
