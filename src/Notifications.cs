/*
 * Schedules and cancels local notifications through the SimpleAndroidNotifications
 * NotificationManager, using the app icon with a bell. SetUpReturnNotifications queues two
 * reminders to come back.
 */
using UnityEngine;
using System;
using Assets.SimpleAndroidNotifications;

public class Notifications : MonoBehaviour
{
	public static void RegisterForNotifications() {
		
	}

	public static void SetLocalNotification(string text, int minutes, bool withBadge = true) {
		// The text serves as both title and body. The delay is given in minutes and converted to a
		// TimeSpan.
		Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromMinutes(minutes),
                                                             text,
                                                             text,
                                                             Color.white,
                                                             NotificationIcon.Bell);
	}

	public static void CancelAllNotifications() {
		NotificationManager.CancelAll();
	}

	private static void ResetAppBadgeIcon() {
		return;
	}

	
	public static void SetUpReturnNotifications() {
		// 10080 minutes is seven days and 43200 is thirty days, so these reminders fire one week
		// and one month after scheduling.
		SetLocalNotification("Come join the fight!", 10080, false);
		SetLocalNotification("The battle waits for you! Come join the fight!", 43200, false);
	}
}
