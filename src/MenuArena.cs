using UnityEngine;

	/// <summary>
	/// Single persistent instance reached through Instance(); the last one to wake replaces and
	/// destroys any earlier one.
	/// </summary>
	public class MenuArena : MonoBehaviour {

		static MenuArena _instance;

		public static MenuArena Instance(){
			return _instance;
		}

		void Awake(){
			DontDestroyOnLoad(this.gameObject);
			if (_instance != null && _instance != this) {
				Destroy(_instance.gameObject);
			}
			_instance = this;
		}

		public void Show(){
			this.gameObject.SetActive(true);
		}

		public void Hide(){
			this.gameObject.SetActive(false);
		}
	}
