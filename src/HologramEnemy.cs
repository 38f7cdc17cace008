/*
 * Plays a spawn effect and sound at the object's start, and a death effect and sound on Hit before
 * turning the object off.
 */
using UnityEngine;

public class HologramEnemy : MonoBehaviour {

    [SerializeField]
    GameObject spawnEffect;

    [SerializeField]
    GameObject dieEffect;

    [SerializeField]
    AudioClip spawnSound;

    [SerializeField]
    AudioClip dieSound;

    void Start()
    {
        Instantiate(spawnEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(spawnSound, transform.position);
    }

    public void Hit()
    {
        Instantiate(dieEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(dieSound, transform.position);
        // Start runs only once, so re-enabling plays no spawn effect.
        gameObject.SetActive(false);
    }
}
