using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Uses only the Menu base behaviour; its Start and Update bodies are empty.
/// </summary>
public class MenuLevelSelectMP : Menu {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
