/*
 * Three seconds after starting, shrinks a UI element to half scale over 0.8 seconds while sliding
 * it to anchored y zero and keeping its x. Disabling the element stops the animation and snaps it
 * to that end state. Because Start runs only once, the element stays at the end state afterward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PingProblemScaler : MonoBehaviour 
{
	[SerializeField] private RectTransform rectTransform;

	private Vector3 endScale;
	private Vector2 endPos;

	private IEnumerator Start()
	{
		endScale = Vector3.one * 0.5f;

		Vector2 startPos = rectTransform.anchoredPosition;
		endPos = startPos;
		endPos.y = 0f;

		yield return new WaitForSeconds(3f);

		float startScaleTime = Time.time;
		float endScaleTime = startScaleTime + 0.8f;

		Vector3 startScale = rectTransform.localScale;

		while (Time.time <= endScaleTime)
		{
			rectTransform.localScale = Vector3.Lerp(startScale, endScale,
				Mathf.InverseLerp(startScaleTime, endScaleTime, Time.time));
			rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos,
				Mathf.InverseLerp(startScaleTime, endScaleTime, Time.time));
			
			yield return null;
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines ();
		rectTransform.localScale = endScale;
		rectTransform.anchoredPosition = endPos;
	}
}
