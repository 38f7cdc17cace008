/*
 * Removes its GameObject a set number of seconds after Start, returning it to ObjectPoolManager
 * when pooled or destroying it otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    [SerializeField]
    private bool pooled;
    [SerializeField]
    private float after = 1.0f;
    // Start is called before the first frame update
    void Start()
    {
        if (pooled)
        {
            ObjectPoolManager.DestroyPooled(gameObject, after);
        }
        else
        {
            Destroy(gameObject, after);
        }
    }

    /// <summary>
    /// Waits, runs the PreDestroy hook, then removes the object in the same two ways Start chooses
    /// between.
    /// </summary>
    private IEnumerator WaitThenDestroy(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        PreDestroy();
        if (pooled)
        {
            ObjectPoolManager.DestroyPooled(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Subclasses override this to act just before the coroutine removes the object.
    /// </summary>
    protected virtual void PreDestroy()
    {

    }
}
