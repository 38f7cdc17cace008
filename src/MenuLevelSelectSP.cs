	using UnityEngine;
using UnityEngine.UI;
	using UnityEngine.SceneManagement;


/// <summary>
/// Uses only the Menu base behaviour; its Start and Update bodies are empty.
/// </summary>
public class MenuLevelSelectSP : Menu {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
