// Stand-in for VoxelBusters' native share sheet: records and prints each share and answers that it was shared.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins {
	public enum eShareResult { CLOSED, SHARED }

	public delegate void SharingCompletion(eShareResult result);

	public class ShareSheet {
		public string Text;
		public string URL;
		public UnityEngine.Texture2D image;

		public void AttachImage(UnityEngine.Texture2D texture) {
			image = texture;
		}
	}

	public class UI {
		public void SetPopoverPointAtLastTouchPosition() {
		}
	}

	public class Sharing {
		public static readonly List<ShareSheet> shared = new List<ShareSheet>();

		public void ShowView(ShareSheet sheet, SharingCompletion onCompletion) {
			shared.Add(sheet);
			Console.WriteLine("[share] " + sheet.Text + (sheet.URL == null ? "" : " " + sheet.URL) + (sheet.image == null ? "" : " (picture)"));
			// Calls back at once, always with SHARED; the plugin itself shows a share sheet and
			// reports the player's choice.
			onCompletion(eShareResult.SHARED);
		}
	}

	public static class NPBinding {
		public static readonly UI UI = new UI();
		public static readonly Sharing Sharing = new Sharing();
	}
}
