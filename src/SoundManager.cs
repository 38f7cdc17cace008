using UnityEngine;

/// <summary>
/// Plays the game's sounds: clips holds one clip for each GameSound value, in its order. 2D sounds
/// play on effectsSource; the menu music and the wind loop take turns on loopSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
	[SerializeField]
	private AudioClip[] clips;

	[SerializeField]
	private AudioClip menuMusic;

	[SerializeField]
	private AudioSource effectsSource;

	[SerializeField]
	private AudioSource loopSource;

	static SoundManager _instance;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public static void PlaySound2D(GameSound sound, float volume = 1f)
	{
		_instance.effectsSource.PlayOneShot(_instance.clips[(int)sound], volume);
	}

	public static void PlaySoundAt(GameSound sound, Vector3 position, float volume = 1f)
	{
		AudioSource.PlayClipAtPoint(_instance.clips[(int)sound], position, volume);
	}

	public static void PlayMenuSoundStatic(bool forward)
	{
		PlaySound2D(forward ? GameSound.Menu_Forward : GameSound.Menu_Back);
	}

	public static void PlayMenuMusic()
	{
		PlayLoop(_instance.menuMusic);
	}

	public static void StopMenuMusic()
	{
		_instance.loopSource.Stop();
	}

	public static void PlayWindLoop()
	{
		PlayLoop(_instance.clips[(int)GameSound.Menu_WindLoop]);
	}

	static void PlayLoop(AudioClip clip)
	{
		_instance.loopSource.clip = clip;
		_instance.loopSource.loop = true;
		_instance.loopSource.Play();
	}
}
