// Stand-in for UniClipboard: the clipboard is a board kept in this program.
public class UniClipboard {
	internal class ProgramBoard : IBoard {
		public string text = "";

		public void SetText(string str) {
			text = str;
		}

		public string GetText() {
			return text;
		}
	}

	internal static IBoard board = new ProgramBoard();

	public static void SetText(string str) {
		board.SetText(str);
	}

	public static string GetText() {
		return board.GetText();
	}
}
