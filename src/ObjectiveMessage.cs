/*
 * Shows an objective message in a UI Text and hides its own GameObject three seconds after each
 * time it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveMessage : MonoBehaviour
{
	[SerializeField] private Text text;

	public void SetText(string msg)
	{
		text.text = msg;
	}

	void OnEnable ()
	{
		StartCoroutine(WaitThenDisable());
	}

	private IEnumerator WaitThenDisable()
	{
		yield return new WaitForSeconds(3f);
		gameObject.SetActive(false);
	}
}
