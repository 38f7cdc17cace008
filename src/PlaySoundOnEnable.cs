/*
 * Each enable plays the assigned clip, if any, at this object's position.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour
{
	[SerializeField]
	private AudioClip sound;

	private void OnEnable()
	{
		if (sound != null)
		{
			AudioSource.PlayClipAtPoint(sound, transform.position);
		}
	}
}
