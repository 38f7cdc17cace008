/*
 * Builds the coin-and-gem side of the main menu in code. BuildShop makes each feature's objects
 * under the canvas, or under the character and start menu roots taken from menuRoots, adds their
 * components, and wires fields and buttons through Build.Set and Build.Button. Rect, Stars and
 * Dinger make the pieces that repeat. Several roots are switched on with SetActive(true) only
 * after their wiring. Some wiring crosses sections: the ad controller gets the watch-again menu,
 * and the bonus-gun prompt gets the currency bar, so those sections must stay in this order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// Coins and gems: the currency bar, ads, the gem store, loot boxes, upgrades, the free-gems and
	// bonus-gun offers, the timers, social unlocks, sharing, and the store and support links.
	public static partial class Scenes {
		/// <summary>
		/// Gives a new child a RectTransform and nothing else; BuildShop uses these as bare anchor
		/// points: dinger targets and origins, and the bonus prompt's centre, scaler and limits.
		/// </summary>
		static RectTransform Rect(Transform parent, string name) {
			return Build.Obj(name, parent).AddComponent<RectTransform>();
		}

		/// <summary>
		/// Always makes five images, named name0 to name4, which is as many stars as UpgradeBar
		/// gets prices below.
		/// </summary>
		static Image[] Stars(Transform parent, string name) {
			Image[] stars = new Image[5];
			for (int i = 0; i < stars.Length; ++i) stars[i] = Build.Obj(name + i, parent).AddComponent<Image>();
			return stars;
		}

		/// <summary>
		/// isPremium is set as soon as the component is added; BuildShop passes false for the coin
		/// dinger and true for the gem dinger.
		/// </summary>
		static CoinDinger Dinger(Transform parent, string name, bool premium) {
			CoinDinger dinger = Build.Obj(name, parent, false).AddComponent<CoinDinger>();
			dinger.isPremium = premium;
			return dinger;
		}

		static partial void BuildShop(Transform canvas) {
			// The character root must already be in menuRoots; the Dictionary indexer throws
			// KeyNotFoundException when the key is missing.
			Transform character = menuRoots[MenuType.CHARACTER];
			Build.Obj("TorrinexTimer", canvas).AddComponent<TorrinexTimer>();

			// The currency bar; its first child is what the menus show and hide.
			GameObject cur = Build.Obj("Currency", canvas, false);
			cur.AddComponent<Animation>();
			cur.AddComponent<CoinUIupdate>();
			CurrencyUI currency = cur.AddComponent<CurrencyUI>();
			Transform bar = Build.Obj("Bar", cur.transform).transform;
			Build.Set(currency, "canvas", bar.gameObject);
			Build.Set(currency, "coinsText", Build.Label(bar, "Coins", ""));
			Build.Set(currency, "gemsText", Build.Label(bar, "Gems", ""));
			Build.Set(currency, "coinDingerObj", Dinger(bar, "CoinDinger", false));
			Build.Set(currency, "gemDingerObj", Dinger(bar, "GemDinger", true));
			Build.Set(currency, "coinDingerTarget", Rect(bar, "CoinTarget"));
			Build.Set(currency, "gemDingerTarget", Rect(bar, "GemTarget"));
			// Six origin points, Origin0 to Origin5, handed to dingerOrigin as one array.
			RectTransform[] origins = new RectTransform[6];
			for (int i = 0; i < origins.Length; ++i) origins[i] = Rect(bar, "Origin" + i);
			Build.Set(currency, "dingerOrigin", origins);
			Build.Set(currency, "lootPanelButton", Build.Obj("LootPanel", bar));
			// Passing true lets the search also find an inactive MenuStart; with no MenuStart
			// under the canvas yet, the field gets null.
			Build.Set(currency, "startMenuUI", canvas.GetComponentInChildren<MenuStart>(true));
			// Unity runs Awake on components of an inactive object only when the object is
			// activated, so the fields set above are in place by then.
			cur.SetActive(true);

			// Ads: rewarded videos pay by their reward, on the free-gems offer among others.
			GameObject watch = Build.Obj("WatchAgainMenu", canvas, false);
			WatchAgainMenu watchAgain = watch.AddComponent<WatchAgainMenu>();
			GameObject bg = Build.Obj("WatchAgain", watch.transform, false);
			Build.Set(watchAgain, "watchAgainBG", bg);
			Build.Set(watchAgain, "frames", new[] { Build.Obj("Frame0", bg.transform), Build.Obj("Frame1", bg.transform), Build.Obj("Frame2", bg.transform) });
			Build.Set(watchAgain, "frameEarned", Build.Obj("Earned", bg.transform, false).AddComponent<RectTransform>());
			Build.Set(watchAgain, "priceText", Build.Label(bg.transform, "Price", "0"));
			Build.Button(bg.transform, "WatchAd", "Watch a video", watchAgain.PressedWatchAd);
			Build.Button(bg.transform, "Accept", "Take the gems", watchAgain.AcceptRewardedGems);
			Build.Set(watchAgain, "closeButton", Build.Button(bg.transform, "Close", "Close", watchAgain.Dismiss).gameObject);
			// The free-gems button sits on the character menu but toggles the watch-again menu,
			// and the menu holds it in a one-element array.
			Button freeGems = Build.Button(character, "FreeGems", "Free gems", watchAgain.Toggle);
			freeGems.gameObject.AddComponent<HideAdUI>();
			Build.Set(watchAgain, "freeGemsButtons", new[] { freeGems.gameObject });
			watch.SetActive(true);

			GameObject ads = Build.Obj("Ads", canvas, false);
			AdController adController = ads.AddComponent<AdController>();
			Build.Set(adController, "ogury", ads.AddComponent<Ogury>());
			Build.Set(adController, "watchAgainMenu", watchAgain);
			ads.SetActive(true);

			// The gem store and loot boxes.
			GameObject store = Build.Obj("Purchaser", canvas, false);
			Purchaser purchaser = store.AddComponent<Purchaser>();
			GameObject gemStore = Build.Obj("GemStore", store.transform, false);
			Build.Set(purchaser, "gemStore", gemStore);
			// The sizes only name and label the buttons: BuyGems gets the index 0, 1 or 2, never
			// 20, 60 or 150.
			int[] packs = { 20, 60, 150 };
			for (int i = 0; i < packs.Length; ++i) {
				// A fresh copy per pass; a lambda capturing i itself would see its final value 3
				// on every button.
				int pack = i;
				Build.Button(gemStore.transform, "Gems" + packs[i], packs[i] + " gems", () => purchaser.BuyGems(pack));
			}
			Build.Button(gemStore.transform, "Close", "Close", purchaser.HideGems);
			store.SetActive(true);

			GameObject box = Build.Obj("LootBox", canvas, false);
			LootBoxMenuController lootBox = box.AddComponent<LootBoxMenuController>();
			Build.Set(lootBox, "itemText", Build.Label(box.transform, "Item", ""));
			Build.Button(box.transform, "Close", "Close", lootBox.Close);

			// The character menu's buttons.
			MenuCharacter menuCharacter = MenuCharacter.Instance();
			Build.Set(menuCharacter, "lootBox", lootBox);
			Build.Set(menuCharacter, "vidButton", Build.Button(character, "WatchCoinsVideo", "+20 coins", menuCharacter.PressedWatchCoinsAd).gameObject);
			Button prize = Build.Button(character, "OpenPrize", "Prize", menuCharacter.PressedOpenPrize);
			Build.Set(menuCharacter, "DisabledPrize", Build.Obj("Disabled", prize.transform));
			// t is copied for the same reason as pack, but BuyLootBox gets the 1-based number 1, 2
			// or 3.
			for (int type = 1; type <= 3; ++type) {
				int t = type;
				Build.Button(character, "LootBox" + type, "Loot box " + type, () => menuCharacter.BuyLootBox(t));
			}
			GameObject tutorial = Build.Label(character, "TutorialUpgrades", "Upgrade your soldier with gems!").gameObject;
			tutorial.SetActive(false);
			Build.Set(menuCharacter, "tutorialUpgrades", tutorial);
			GameObject offer = Build.Obj("SpecialOffer", character);
			Build.Label(offer.transform, "Timer", "").gameObject.AddComponent<SpecialOfferTimer>();

			// The upgrades: a button for each track opens its panel, where its next star is bought.
			GameObject upgrades = Build.Obj("Upgrades", character, false);
			UpgradeBar upgradeBar = upgrades.AddComponent<UpgradeBar>();
			upgradeBar.price = new[] { 5, 10, 15, 20, 25 };
			Build.Set(upgradeBar, "gemsText", Build.Label(upgrades.transform, "Gems", ""));
			// Field names are built from these: for "speed" the fields are speedStars1,
			// speedPanel, speedStars2, speedCost and speedButton.
			string[] tracks = { "speed", "armor", "ammo", "coins" };
			// open and buy are indexed in the same order as tracks, so entry i of each belongs to
			// the same track.
			UnityEngine.Events.UnityAction[] open = { upgradeBar.OpenSpeedPanel, upgradeBar.OpenArmorPanel, upgradeBar.OpenAmmoPanel, upgradeBar.OpenCoinsPanel };
			UnityEngine.Events.UnityAction[] buy = { upgradeBar.UpgradeSpeedPressed, upgradeBar.UpgradeArmorPressed, upgradeBar.UpgradeAmmoPressed, upgradeBar.UpgradeCoinPressed };
			for (int i = 0; i < tracks.Length; ++i) {
				// Capitalises only the first letter, "armor" to "Armor", for object names and
				// button labels.
				string track = char.ToUpper(tracks[i][0]) + tracks[i].Substring(1);
				Button opener = Build.Button(upgrades.transform, track, track, open[i]);
				Build.Set(upgradeBar, tracks[i] + "Stars1", Stars(opener.transform, "Star"));
				GameObject panel = Build.Obj(track + "Panel", upgrades.transform, false);
				Build.Set(upgradeBar, tracks[i] + "Panel", panel);
				Build.Set(upgradeBar, tracks[i] + "Stars2", Stars(panel.transform, "Star"));
				Build.Set(upgradeBar, tracks[i] + "Cost", Build.Label(panel.transform, "Cost", ""));
				Button upgrade = Build.Button(panel.transform, "Upgrade" + track, "Upgrade", buy[i]);
				Build.Set(upgradeBar, tracks[i] + "Button", upgrade.gameObject);
				// The coins track's flag field is coinMultEnabled; the other three follow the
				// pattern, speedEnabled, armorEnabled and ammoEnabled.
				Build.Set(upgradeBar, (i == 3 ? "coinMult" : tracks[i]) + "Enabled", Build.Obj("Affordable", upgrade.transform));
				// panel is declared inside the loop body, so each Close lambda hides its own
				// track's panel.
				Build.Button(panel.transform, "Close", "Close", () => panel.SetActive(false));
			}
			upgrades.SetActive(true);

			// The bonus-gun offer before a match: a video or one gem.
			PerkPrompt perkPrompt = PerkPrompt.Instance();
			GameObject bonus = Build.Obj("BonusPrompt", perkPrompt.transform, false);
			Build.Set(perkPrompt, "bonusPrompt", bonus);
			// The same bar object given to CurrencyUI as its canvas.
			Build.Set(perkPrompt, "currencyCanvas", bar.gameObject);
			RectTransform center = Rect(bonus.transform, "Center");
			Build.Set(perkPrompt, "bonusPrompt_centerTransform", center);
			Build.Set(perkPrompt, "bonusPrompt_scalerTransform", Rect(center, "Scaler"));
			Build.Set(perkPrompt, "bonusPrompt_weaponParentTransform", Rect(center, "WeaponParent"));
			// Four fields, bonusPrompt_leftLimit, bonusPrompt_rightLimit, bonusPrompt_bottomLimit
			// and bonusPrompt_topLimit, each with its own anchor.
			foreach (string limit in new[] { "left", "right", "bottom", "top" }) {
				Build.Set(perkPrompt, "bonusPrompt_" + limit + "Limit", Rect(bonus.transform, limit + "Limit"));
			}
			Build.Button(bonus.transform, "BonusVideo", "Watch a video", perkPrompt.PressedVideo);
			Build.Button(bonus.transform, "BonusGems", "1 gem", perkPrompt.PressedGems);
			// Declining skips the offer and goes straight to StartGame.
			Build.Button(bonus.transform, "NoThanks", "No thanks", perkPrompt.StartGame);

			// Social unlocks and sharing, for the clothing panels' locked entries.
			GameObject social = Build.Obj("Social", canvas, false);
			social.AddComponent<SocialPrize>();
			ShareSnapshot share = social.AddComponent<ShareSnapshot>();
			GameObject cam = Build.Obj("SnapshotCamera", social.transform, false);
			Build.Set(share, "snapshotCamera", cam.AddComponent<Camera>());
			// The share component and the snapshot camera point at each other: share gets the
			// Camera, and SnapshotShareCamera gets share.
			Build.Set(cam.AddComponent<SnapshotShareCamera>(), "shareSnapshot", share);
			social.SetActive(true);

			// The store page and support e-mail links.
			Transform start = menuRoots[MenuType.START];
			// Built with no action, because the StorePageButton whose OnClick it calls can only be
			// added once the button object exists.
			Button storePage = Build.Button(start, "StorePage", "Rate us", null);
			storePage.onClick.AddListener(storePage.gameObject.AddComponent<StorePageButton>().OnClick);
			GameObject mail = Build.Obj("Emailer", start, false);
			Emailer emailer = mail.AddComponent<Emailer>();
			Build.Set(emailer, "subject", "Support request");
			Build.Set(emailer, "body", "Describe the problem here.");
			// The support button below calls SendEmail on this emailer, which is switched on
			// first.
			mail.SetActive(true);
			Build.Button(start, "Support", "Support", emailer.SendEmail);
		}
	}
}
