// Stand-in for Photon's client library types: the property Hashtable, background calls and the debug level.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// ALL is 4 in this stub but 5 in Photon's DebugLevel, so the byte values differ.
	/// </summary>
	public enum DebugLevel : byte { OFF, ERROR, WARNING, INFO, ALL }

	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}

	public static class SupportClass
	{
		static readonly Dictionary<byte, Thread> calls = new Dictionary<byte, Thread>();
		static byte lastId;

		public static byte StartBackgroundCalls(Func<bool> myThread, int millisecondsInterval = 100, string taskName = "")
		{
			lock (calls)
			{
				byte id = ++lastId == 0 ? ++lastId : lastId;
				Thread thread = new Thread(() =>
				{
					try
					{
						while (Running(id) && myThread())
							Thread.Sleep(millisecondsInterval);
					}
					catch (ThreadInterruptedException) { }
					lock (calls) { if (calls.TryGetValue(id, out Thread t) && t == Thread.CurrentThread) calls.Remove(id); }
				});
				thread.IsBackground = true;
				thread.Name = taskName;
				calls[id] = thread;
				thread.Start();
				return id;
			}
		}

		public static bool StopBackgroundCalls(byte id)
		{
			Thread thread;
			lock (calls)
			{
				if (!calls.TryGetValue(id, out thread)) return false;
				calls.Remove(id);
			}
			thread.Interrupt();
			return true;
		}

		static bool Running(byte id)
		{
			lock (calls) return calls.ContainsKey(id);
		}

		internal static void StopAll()
		{
			List<byte> ids;
			lock (calls) ids = new List<byte>(calls.Keys);
			foreach (byte id in ids) StopBackgroundCalls(id);
		}
	}
}
