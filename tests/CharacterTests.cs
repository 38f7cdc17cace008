/*
 * Checks the character screen. Heads and clothing are picked by invoking the entries' button
 * listeners directly, and each choice must reach PlayerPrefs, the SoldierStand model and, after a
 * quit and restart, the model again. A locked item must show its Lock child and leave the
 * selection unchanged.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class CharacterTests {
	/// <summary>
	/// Clicks a panel button by name (an empty reply means the click went through), runs one second
	/// so the panel can fill, then returns every component of type T found in the scene.
	/// </summary>
	static T[] Open<T>(string panelButton) where T : Component {
		Assert.Equal("", Commands.Run("click " + panelButton));
		Engine.Run(1);
		return Object.FindObjectsOfType<T>();
	}

	/// <summary>
	/// Ids of the clothing pieces on the stand model.
	/// </summary>
	static string[] Worn() {
		return SoldierStand.Instance().GetComponentsInChildren<Clothing>().Select(c => c.id).ToArray();
	}

	[Fact]
	public void ChosenHeadAndClothingStayAfterARestart() {
		Boot.Fresh();
		Engine.Step();
		Assert.Equal("", Commands.Run("click Character"));
		string shirt = Clothing.SelectedClothingId(Clothing.Type.SHIRT);
		Assert.Contains(shirt, new[] { "clothing_shirt_001", "clothing_shirt_01" });
		Assert.Contains(Clothing.SelectedClothingId(Clothing.Type.PANTS), Worn());
		Assert.Equal(Head.SelectedHeadId(), SoldierStand.Instance().GetComponentInChildren<Head>().Id());

		// Any head but the selected one, so that picking it is a visible change.
		CharacterPanelEntry head = Open<CharacterPanelEntry>("Heads").First(e => e.GetComponentInChildren<Head>().Id() != Head.SelectedHeadId());
		string headId = head.GetComponentInChildren<Head>().Id();
		head.GetComponent<Button>().onClick.Invoke();
		Engine.Step();
		Assert.Equal(headId, PlayerPrefs.GetString("selectedHead"));
		Assert.Equal(headId, SoldierStand.Instance().GetComponentInChildren<Head>().Id());

		// The other of the two shirt ids accepted above.
		string other = shirt == "clothing_shirt_001" ? "clothing_shirt_01" : "clothing_shirt_001";
		Open<ClothingPanelEntry>("SHIRT").Single(e => e.id == other).GetComponent<Button>().onClick.Invoke();
		Open<ClothingPanelEntry>("PANTS");
		Assert.Equal("", Commands.Run("click PANTSPanel/Scroll/Entries/Remove"));
		// After Remove no pants are worn, so the new shirt is the only piece left.
		Assert.Equal(new[] { other }, Worn());

		Commands.Run("quit");
		// Boot.Begin starts the game again after quit; the stand must be rebuilt from the stored
		// head and clothing.
		Boot.Begin();
		Engine.Step();
		Assert.Equal(headId, SoldierStand.Instance().GetComponentInChildren<Head>().Id());
		Assert.Equal(new[] { other }, Worn());
	}

	[Fact]
	public void LockedItemShowsItsLockAndIsRefused() {
		Boot.Fresh();
		Engine.Step();
		Assert.Equal("", Commands.Run("click Character"));
		ClothingPanelEntry locked = Open<ClothingPanelEntry>("HAT").Single(e => e.id == "clothing_hat_00");
		Assert.True(locked.transform.Find("Lock").gameObject.activeSelf);
		locked.GetComponent<Button>().onClick.Invoke();
		Engine.Step();
		// An empty id means no hat is selected.
		Assert.Equal("", Clothing.SelectedClothingId(Clothing.Type.HAT));
		Assert.Empty(SoldierStand.Instance().GetComponentsInChildren<ClothingPart>().Where(p => p.type == Clothing.Type.HAT));
	}
}
