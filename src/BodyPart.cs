/*
 * Holds a serialized id that keys a PlayerPrefs entry recording whether the part is unlocked;
 * Start reads the entry and Unlock writes it. CreateRandom builds a random head through the prefab
 * factory and prepares it for display on the UI layer. Subclasses can override Start and Select.
 */
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    [SerializeField]
    protected string id;
    protected bool unlocked = false;

    void Awake()
    {
    }

    protected virtual void Start()
    {
        // A stored value of 1 means unlocked; a missing key or any other stored value reads as
        // locked.
        if (PlayerPrefs.HasKey(this.id))
        {
            this.unlocked = (PlayerPrefs.GetInt(this.id) == 1);
        }
        else
        {
            this.unlocked = false;
        }
    }

    public static BodyPart CreateRandom()
    {
        BodyPart bodyPart = Head.Create(PrefabFactory.Instance().RandomHeadPrefabId());
        // Every child mesh stops casting and receiving shadows before the whole hierarchy is moved
        // to the layer named "UI".
        foreach (MeshRenderer r in bodyPart.GetComponentsInChildren<MeshRenderer>())
        {
            r.receiveShadows = false;
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        Util.SetLayerRecursively(bodyPart.gameObject, LayerMask.NameToLayer("UI"));
        bodyPart.name = "RandomBodyPart";
        return bodyPart;
    }

    public string Id()
    {
        return this.id;
    }

    public bool IsUnlocked()
    {
        return true;
    }

    public static bool IsUnlocked(string id)
    {
        return true;
    }

    public void Unlock()
    {
        this.unlocked = true;
        // The unlock is saved under the same id key that Start reads back.
        PlayerPrefs.SetInt(this.id, 1);
    }

    public virtual bool Select()
    {
        return false;
    }

    public Color GetGibsColor()
    {
        return Color.red;
    }

    public void StopAnimations()
    {
        // Only an Animator on this object itself is disabled; animators on child objects keep
        // running.
        Animator animator = base.gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
        }
    }
}
