/*
 * Serialized data for one gun attachment: its slot type, the gun types it fits, stat modifiers and
 * whether it silences.
 */
using UnityEngine;

public class GunAttachment : MonoBehaviour
{
    public enum Type
    {
        OPTIC, MUZZLE, MAGAZINE, STOCK, GRIP
    }

    [SerializeField]
    private string id;
    [SerializeField]
    public Type type;

    [SerializeField]
    public Gun.Type[] supportedGunTypes;

    /// <summary>
    /// Range only clamps values entered in the Inspector; values set from code are not limited.
    /// </summary>
    [SerializeField]
    [Range(-10, 10)]
    public float damageModifier;
    [SerializeField]
    [Range(-10, 10)]
    public float rateOfFireModifier;
    [SerializeField]
    [Range(-10, 10)]
    public float accuracyModifier;

    [SerializeField]
    [Range(-100, 100)]
    public int capacityModifier;

    [SerializeField]
    public bool doesSilence;

    /// <summary>
    /// Read-only access to the serialized id.
    /// </summary>
    public string Id()
    {
        return id;
    }

}
