/*
 * Each frame, fades this object's Text and Image colors between two endpoints along a sine wave;
 * ChangeColors replaces the endpoints.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinColor : MonoBehaviour {
	[SerializeField]
	private Color colorA;
	[SerializeField]
	private Color colorB;
	[SerializeField]
	private float speed;

	void Update()
	{
		Text[] texts = GetComponents<Text>();

		foreach (Text text in texts) {
			// Maps sine from -1..1 to 0..1, so sine 0 gives the midpoint.
			text.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1.0f) * 0.5f);
		}

		Image[] images = GetComponents<Image>();

		foreach (Image image in images) {
			image.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1.0f) * 0.5f);
		}
	}

	public void ChangeColors(Color a, Color b)
	{
		colorA = a;
		colorB = b;
	}
}
