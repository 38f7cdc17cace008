using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// Unlocks the share item once a snapshot of the screen has gone through the share sheet. The
/// snapshot camera renders one frame, and its OnPostRender hands the frame to ProcessSnapshot.
/// </summary>
public class ShareSnapshot : MonoBehaviour {
	[SerializeField] Camera snapshotCamera;
	[SerializeField] string shareText = "Look at my new gear!";

	static ShareSnapshot shareSnapshot;
	ClothingPanelEntry entry;

	void Awake() {
		shareSnapshot = this;
	}

	public static ShareSnapshot Instance() {
		return shareSnapshot;
	}

	public void Share(ClothingPanelEntry entry) {
		this.entry = entry;
		snapshotCamera.gameObject.SetActive(true);
	}

	public void ProcessSnapshot() {
		snapshotCamera.gameObject.SetActive(false);
		Texture2D snapshot = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		snapshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		snapshot.Apply();

		ShareSheet shareSheet = new ShareSheet();
		shareSheet.Text = shareText;
		shareSheet.AttachImage(snapshot);
		NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
	}

	// The share sheet does not tell whether the user shared or only closed it, so either unlocks.
	void FinishedSharing(eShareResult result) {
		entry.Unlock();
		SoundManager.PlaySound2D(GameSound.Menu_Tada, 1f);
		GameController.Save();
	}
}
