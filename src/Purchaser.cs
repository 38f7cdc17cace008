using Billing;
using UnityEngine;

/// <summary>
/// The gem store: each pack is bought through the store's billing, and only a paid purchase
/// gives its gems.
/// </summary>
public class Purchaser : MonoBehaviour {
	[SerializeField] GameObject gemStore;
	[SerializeField] int[] gemPacks = { 20, 60, 150 };

	static Purchaser purchaser;

	void Awake() {
		purchaser = this;
	}

	public static Purchaser Instance() {
		return purchaser;
	}

	public void ShowGems() {
		gemStore.SetActive(true);
	}

	public void HideGems() {
		gemStore.SetActive(false);
	}

	public void BuyGems(int pack) {
		int gems = gemPacks[pack];
		Store.Purchase("gems_" + gems, () => {
			gemStore.SetActive(false);
			CurrencyUI.Instance().GiveRewardedGems(gems);
		}, () => SoundManager.PlaySound2D(GameSound.Menu_Error, 1f));
	}
}
