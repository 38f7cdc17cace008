/*
 * Copies the shown game code to the clipboard, then fades the code out, fades a message in and
 * out, and fades the code back.
 */
using UnityEngine;
using System.Collections;

public class GameCodeButton : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup codeGroup;
	[SerializeField]
	private CanvasGroup messageGroup;

	public void Copy()
	{
		UniClipboard.SetText( codeGroup.GetComponent<UnityEngine.UI.Text>().text );
		// Stopping first keeps a repeat press from running two fades on the same groups. The new
		// run starts from the current alpha values.
		StopAllCoroutines();
		StartCoroutine( ShowCopyMessage() );
	}

	private IEnumerator ShowCopyMessage()
	{
		float speed = 9f;

		while( codeGroup.alpha > 0.05f )
		{
			// Each frame moves 9 × deltaTime of the remaining gap, so the fade slows near its end.
			// The 0.05 and 0.95 cut-offs stop it, and the alpha is then set exactly.
			codeGroup.alpha = Mathf.Lerp( codeGroup.alpha, 0f, speed * Time.deltaTime );
			yield return null;
		}
		codeGroup.alpha = 0f;

		while( messageGroup.alpha < 0.95f )
		{
			messageGroup.alpha = Mathf.Lerp( messageGroup.alpha, 1f, speed * Time.deltaTime );
			yield return null;
		}
		messageGroup.alpha = 1f;

		while( messageGroup.alpha > 0.05f )
		{
			messageGroup.alpha = Mathf.Lerp( messageGroup.alpha, 0f, speed * Time.deltaTime );
			yield return null;
		}
		messageGroup.alpha = 0f;

		while( codeGroup.alpha < 0.95f )
		{
			codeGroup.alpha = Mathf.Lerp( codeGroup.alpha, 1f, speed * Time.deltaTime );
			yield return null;
		}
		codeGroup.alpha = 1f;
	}
}
