/// <summary>
/// Implementers serialize their view state through a PhotonStream, given the message info.
/// </summary>
public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
