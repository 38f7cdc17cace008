namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		/// <summary>
		/// Bell is 0, so it is the default for an unset field.
		/// </summary>
		Bell,
		Clock,
		Event,
		Heart,
		Message,
		Star
	}
}
