/*
 * Keeps one listener object alive across scene loads and lets any code move it by a static call.
 * Move does nothing until one has woken.
 */
using UnityEngine;

public class PersistentAudioListener : MonoBehaviour
{
	private static PersistentAudioListener pal;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		pal = this;
	}

	public static void Move(Vector3 pos)
	{
		if (!pal)
		{
			return;
		}

		pal.transform.position = pos;
	}
}
