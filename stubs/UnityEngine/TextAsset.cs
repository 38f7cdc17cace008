// Stand-in for Unity's TextAsset: a text file's contents, as Resources.Load gives them.
namespace UnityEngine {
	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}
}
