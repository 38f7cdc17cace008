/*
 * Reuses GameObjects cloned from one prefab. Instantiate hands out a queued object if the queue
 * has one and otherwise clones Prefab. Recycle deactivates an object, parents it under this pool
 * and queues it. Awake must run before Count, Instantiate or Recycle is used, because it creates
 * the queue they share.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    private GameObject prefab;

    private Queue<GameObject> pool;

    public GameObject Prefab
    {
        get
        {
            return this.prefab;
        }
        set
        {
            this.prefab = value;
        }
    }

    public int Count
    {
        get
        {
            return this.pool.Count;
        }
    }

    public void Awake()
    {
        this.pool = new Queue<GameObject>();
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject obj;
        if (this.pool.Count < 1)
        {
            obj = UnityEngine.Object.Instantiate(this.prefab, position, rotation);
        }
        else
        {
            obj = this.pool.Dequeue();
            // Detaching undoes the parenting that Recycle applied, so the reused object is placed
            // in world space again.
            obj.transform.parent = null;
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActiveRecursively(true);
            // A fresh clone gets Unity's own Start, but a reused one does not, so Start is sent
            // again to rerun its setup.
            obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        }
        return obj;
    }

    public void Recycle(GameObject obj)
    {
        obj.active = false;
        obj.transform.parent = base.gameObject.transform;
        this.pool.Enqueue(obj);
    }
}
