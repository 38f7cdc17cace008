// Stand-in for Photon Chat: a client and an in-process chat server for channels, private messages and friend statuses.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnected }

	public static class ChatUserStatus
	{
		public const int Offline = 0;
		public const int Online = 2;
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }

		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}
	}

	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatChannel
	{
		public readonly string Name;

		public ChatChannel(string name)
		{
			Name = name;
		}
	}

	public class ChatClient
	{
		public bool UseBackgroundWorkerForSending;
		public string ChatRegion;
		public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
		public string UserId { get; private set; }
		public ChatState State { get; private set; }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		internal readonly IChatClientListener listener;
		internal readonly HashSet<string> friends = new HashSet<string>();
		readonly Inbox inbox = new Inbox();

		public ChatClient(IChatClientListener listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// appId and appVersion are ignored, and no server is contacted. The connection completes
		/// on the next Service call, or fails if PhotonStandIn.Unreachable is set by then, whereas
		/// Photon Chat connects through its name server.
		/// </summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			UserId = authValues != null && !string.IsNullOrEmpty(authValues.UserId) ? authValues.UserId : Guid.NewGuid().ToString();
			State = ChatState.ConnectingToFrontEnd;
			Receive(() =>
			{
				if (State != ChatState.ConnectingToFrontEnd) return;
				if (PhotonStandIn.Unreachable)
				{
					State = ChatState.Disconnected;
					listener.OnChatStateChange(State);
					listener.OnDisconnected();
					return;
				}
				State = ChatState.ConnectedToFrontEnd;
				ChatServer.clients.Add(this);
				listener.OnChatStateChange(State);
				listener.OnConnected();
				ChatServer.SetStatus(UserId, ChatUserStatus.Online, null);
			});
			return true;
		}

		public void Disconnect()
		{
			if (!CanChat) return;
			ChatServer.clients.Remove(this);
			PublicChannels.Clear();
			State = ChatState.Disconnected;
			ChatServer.SetStatus(UserId, ChatUserStatus.Offline, null);
			Receive(() =>
			{
				listener.OnChatStateChange(ChatState.Disconnected);
				listener.OnDisconnected();
			});
		}

		// The game calls this each frame: answers and messages that came since are delivered here.
		public void Service()
		{
			inbox.Run(() => true);
		}

		public bool Subscribe(string[] channels)
		{
			if (!CanChat) return false;
			Receive(() =>
			{
				bool[] results = new bool[channels.Length];
				for (int i = 0; i < channels.Length; i++)
				{
					PublicChannels[channels[i]] = new ChatChannel(channels[i]);
					results[i] = true;
				}
				listener.OnSubscribed(channels, results);
			});
			return true;
		}

		public bool Unsubscribe(string[] channels)
		{
			if (!CanChat) return false;
			Receive(() =>
			{
				foreach (string channel in channels) PublicChannels.Remove(channel);
				listener.OnUnsubscribed(channels);
			});
			return true;
		}

		/// <summary>
		/// forwardAsWebhook is ignored in this stub; Photon Chat can forward the message to a
		/// configured webhook.
		/// </summary>
		public bool PublishMessage(string channelName, object message, bool forwardAsWebhook = false)
		{
			if (!CanChat) return false;
			ChatServer.Publish(channelName, UserId, message);
			return true;
		}

		/// <summary>
		/// encrypt is ignored here; Photon Chat sends the message encrypted when it is true.
		/// </summary>
		public bool SendPrivateMessage(string target, object message, bool encrypt)
		{
			if (!CanChat) return false;
			ChatServer.PrivateMessage(UserId, target, message);
			return true;
		}

		public bool AddFriends(string[] friends)
		{
			if (!CanChat) return false;
			this.friends.UnionWith(friends);
			foreach (string friend in friends)
			{
				KeyValuePair<int, object> status;
				if (ChatServer.statuses.TryGetValue(friend, out status) && status.Key != ChatUserStatus.Offline)
					StatusUpdate(friend, status);
			}
			return true;
		}

		public bool SetOnlineStatus(int status, object message)
		{
			if (!CanChat) return false;
			ChatServer.SetStatus(UserId, status, message);
			return true;
		}

		internal void StatusUpdate(string user, KeyValuePair<int, object> status)
		{
			Receive(() => listener.OnStatusUpdate(user, status.Key, status.Value != null, status.Value));
		}

		internal void Receive(Action action)
		{
			inbox.Add(action);
		}
	}

	static class ChatServer
	{
		internal static readonly List<ChatClient> clients = new List<ChatClient>();
		internal static readonly Dictionary<string, KeyValuePair<int, object>> statuses = new Dictionary<string, KeyValuePair<int, object>>();

		internal static void Reset()
		{
			clients.Clear();
			statuses.Clear();
		}

		internal static void Publish(string channelName, string sender, object message)
		{
			foreach (ChatClient client in clients)
				if (client.PublicChannels.ContainsKey(channelName))
				{
					ChatClient c = client;
					c.Receive(() => c.listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
				}
		}

		// The sender gets its own private message back too, as Photon Chat does.
		internal static void PrivateMessage(string sender, string target, object message)
		{
			string channelName = sender + ":" + target;
			foreach (ChatClient client in clients)
				if (client.UserId == target || client.UserId == sender)
				{
					ChatClient c = client;
					c.Receive(() => c.listener.OnPrivateMessage(sender, message, channelName));
				}
		}

		internal static void SetStatus(string user, int status, object message)
		{
			KeyValuePair<int, object> entry = new KeyValuePair<int, object>(status, message);
			statuses[user] = entry;
			foreach (ChatClient client in clients)
				if (client.friends.Contains(user)) client.StatusUpdate(user, entry);
		}
	}
}
