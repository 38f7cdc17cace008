using UnityEngine;

public class PlatformSpecificUI : MonoBehaviour 
{
	public enum Platform 
	{
		ANDROID,
		AMAZON,
		IPHONE
	}

	[SerializeField] private Platform[] supportedPlatforms;

	private void Start()
	{
		Platform currPlatform = Platform.IPHONE;

#if UNITY_ANDROID
#if AMAZON
        currPlatform = Platform.AMAZON;
#else
		currPlatform = Platform.ANDROID;
#endif
#endif

		foreach (Platform p in supportedPlatforms)
		{
			if (p == currPlatform)
			{
				return;
			}
		}

		Destroy(this.gameObject);
		return;
	}
}
