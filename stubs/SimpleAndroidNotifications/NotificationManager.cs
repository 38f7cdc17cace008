// Stand-in for Simple Android Notifications: records and prints the notifications scheduled and how often all were cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications {
	public static class NotificationManager {
		public class Scheduled {
			public TimeSpan delay;
			public string title, message;
		}

		public static readonly List<Scheduled> scheduled = new List<Scheduled>();
		public static int cancelled;

		public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon) {
			scheduled.Add(new Scheduled { delay = delay, title = title, message = message });
			Console.WriteLine("[notification] in " + delay.TotalDays + " days: " + message);
		}

		public static void CancelAll() {
			scheduled.Clear();
			cancelled++;
			Console.WriteLine("[notifications cancelled]");
		}
	}
}
