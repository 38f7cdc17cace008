/*
 * Moves one pooled coin from a slightly jittered start point to a target with SmoothDamp. On
 * arrival it plays a coin sound, returns the coin to the pool and calls the completion callback.
 */
using UnityEngine;

public class CoinDinger : MonoBehaviour {

	private float timeToGo;
	private Vector3 startPoint;
	private Vector3 endPoint;
	public bool isPremium;
	
	private System.Action onComplete;

	/// <summary>
	/// Velocity state that SmoothDamp needs to carry between frames.
	/// </summary>
	private Vector3 vel;

	public void Go( Vector3 startPoint, Vector3 endPoint, System.Action onComplete ) {
		// The start point is offset randomly by up to 0.2 on X and Y, so coins launched together
		// spread out.
		this.startPoint = startPoint + new Vector3( Random.Range( -0.2f, 0.2f ), Random.Range( -0.2f, 0.2f ), 0 );
		this.endPoint = endPoint;
		transform.position = this.startPoint;
		this.timeToGo = 0.5f;
		this.onComplete = onComplete;
	}

	void Update () {
		if ( Vector3.Distance( transform.position, endPoint ) > 0.01f ) {
			// The smoothing time starts at 0.5 and drops by the frame time each frame, so the coin
			// speeds up as it flies.
			transform.position = Vector3.SmoothDamp( transform.position, endPoint, ref vel, timeToGo );
			timeToGo -= Time.deltaTime;
		} else {
			// An arrival within 0.01 units counts as finished. Premium coins play a different
			// sound.
			SoundManager.PlaySound2D( isPremium ? GameSound.Menu_Coin_ChaChing : GameSound.Menu_CoinEarn, 1.0f );
			ObjectPoolManager.DestroyPooled( gameObject );
			if ( onComplete != null ) {
				onComplete();
			}
		}

	}
}
