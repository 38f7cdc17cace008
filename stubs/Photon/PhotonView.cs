// Stand-in for PUN's PhotonView and its helpers: network ids, ownership, RPCs by name and observed components.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum PhotonTargets { All, MasterClient, AllBuffered, OthersBuffered }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView photonView)
	{
		this.sender = sender;
		this.timestamp = timestamp;
		this.photonView = photonView;
	}
}

public class PhotonStream
{
	readonly List<object> data = new List<object>();
	int read;

	public PhotonStream(bool write)
	{
		isWriting = write;
	}

	public bool isWriting { get; private set; }
	public bool isReading { get { return !isWriting; } }

	public void SendNext(object obj)
	{
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		return data[read++];
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView pvCache;

		public PhotonView photonView
		{
			get
			{
				if (pvCache == null) pvCache = GetComponent<PhotonView>();
				return pvCache;
			}
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] int viewIdField;
	public int ownerId;
	public object[] instantiationData;
	public ViewSynchronization synchronization;
	public List<Component> ObservedComponents = new List<Component>();
	bool didAwake;

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			if (didAwake) PhotonNetwork.Unregister(this);
			viewIdField = value;
			if (didAwake) PhotonNetwork.Register(this);
		}
	}

	public bool isSceneView { get { return ownerId == 0; } }

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.inRoom && ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null; }
	}

	// The owner's, or the master client's while the owner is not in the room (scene views).
	public bool isMine
	{
		get { return owner != null || PhotonNetwork.isMasterClient; }
	}

	void Awake()
	{
		didAwake = true;
		PhotonNetwork.Register(this);
	}

	void OnDestroy()
	{
		PhotonNetwork.Unregister(this);
	}

	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork.FindView(viewID);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// Only OthersBuffered skips the local call; nothing is buffered for later joiners, since
		// no other player exists.
		PhotonNetwork.RPC(this, methodName, target != PhotonTargets.OthersBuffered, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer != null && targetPlayer.IsLocal, parameters);
	}

	internal void Serialize()
	{
		if (synchronization == ViewSynchronization.Off) return;
		// Observed components write into a stream that nothing reads; components that are not
		// MonoBehaviours, such as a Transform, are skipped, whereas PUN syncs an observed
		// Transform.
		PhotonStream stream = new PhotonStream(true);
		PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		foreach (Component component in ObservedComponents)
			if (component is UnityEngine.MonoBehaviour && component != null)
				PhotonNetwork.Call(component, "OnPhotonSerializeView", new object[] { stream, info });
	}
}
