// Stand-in for Unity's Android Java bridge: this program runs in no Android activity, so static fields read as null.
namespace UnityEngine {
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject {
		public void Call(string method, params object[] args) {
		}

		public T CallStatic<T>(string method, params object[] args) {
			return default(T);
		}

		public T GetStatic<T>(string field) {
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {
		}
	}
}
