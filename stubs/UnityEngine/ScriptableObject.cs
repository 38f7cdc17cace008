// Stand-in for Unity's ScriptableObject: a data object outside the scene.
namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}
}
