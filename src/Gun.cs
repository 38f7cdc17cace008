using System;
using UnityEngine;

/// <summary>
/// A gun model (pooled, from "Prefabs/Guns/TYPE") and the descriptors that give a gun its type,
/// rarity and stats. The stats (about 1 to 10) scale each type's base damage, period, spread and
/// range.
/// </summary>
public class Gun : MonoBehaviour
{
	public enum Type
	{
		INVALID,
		PISTOL,
		SMG,
		SHOTGUN,
		RIFLE
	}

	[Serializable]
	public class GunDescriptor
	{
		public Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public bool isReward;
		public float damageStat;
		public float rateOfFireStat;
		public float accuracyStat;
		public int capacity;
		public float _actualPeriod;
		public float _actualAngle;
		public float _actualRange;
		public float _actualDamage;
		public int bursts = 1;
		public bool silenced;
		public GameSound shotSound = GameSound.Gameplay_GunShot_Standard;
		public float shotVolume = 1f;
	}

	// Base values by type, indexed by (int)Type. The pistol has no capacity: it never runs dry.
	private static readonly float[] baseDamage = { 0, 12, 7, 9, 18 };
	private static readonly float[] basePeriod = { 0, 0.4f, 0.1f, 0.8f, 0.25f };
	private static readonly float[] baseAngle = { 0, 3, 8, 10, 1.5f };
	private static readonly float[] baseRange = { 0, 12, 10, 7, 18 };
	private static readonly int[] baseCapacity = { 0, 0, 150, 24, 90 };
	private const string prefabPath = "Prefabs/Guns/";

	private static GunDescriptor defaultDescriptor;

	[SerializeField]
	private ParticleSystem muzzleFlash;
	[SerializeField]
	private GunAttachment[] defaultAttachments;

	/// <summary>
	/// The plain pistol every player starts with; always the same instance.
	/// </summary>
	public static GunDescriptor DefaultDescriptor()
	{
		if (defaultDescriptor == null)
		{
			defaultDescriptor = new GunDescriptor();
			defaultDescriptor.type = Type.PISTOL;
			defaultDescriptor.damageStat = defaultDescriptor.rateOfFireStat = defaultDescriptor.accuracyStat = 2;
			ComputeActuals(defaultDescriptor);
		}
		return defaultDescriptor;
	}

	/// <summary>
	/// A random SMG, shotgun or rifle of the best rarity.
	/// </summary>
	public static GunDescriptor GenerateBonusDescriptor()
	{
		return GenerateDescriptor((Type)UnityEngine.Random.Range((int)Type.SMG, (int)Type.RIFLE + 1), Rarity.RARE);
	}

	/// <summary>
	/// Each stat is 1 to 4 plus 3 for each step of rarity; capacity grows a quarter a step. Rifles
	/// fire bursts of 3, and half of the rare guns are silenced.
	/// </summary>
	public static GunDescriptor GenerateDescriptor(Type type, Rarity rarity)
	{
		GunDescriptor descriptor = new GunDescriptor();
		descriptor.type = type;
		descriptor.rarity = rarity;
		int r = (int)rarity;
		descriptor.damageStat = UnityEngine.Random.Range(1f, 4f) + r * 3;
		descriptor.rateOfFireStat = UnityEngine.Random.Range(1f, 4f) + r * 3;
		descriptor.accuracyStat = UnityEngine.Random.Range(1f, 4f) + r * 3;
		descriptor.capacity = Mathf.RoundToInt(baseCapacity[(int)type] * (1 + r * 0.25f));
		descriptor.bursts = type == Type.RIFLE ? 3 : 1;
		descriptor.silenced = rarity == Rarity.RARE && UnityEngine.Random.value < 0.5f;
		descriptor.shotVolume = descriptor.silenced ? 0.3f : 1f;
		ComputeActuals(descriptor);
		return descriptor;
	}

	private static void ComputeActuals(GunDescriptor d)
	{
		int t = (int)d.type;
		d._actualDamage = baseDamage[t] * (0.8f + 0.05f * d.damageStat);
		d._actualPeriod = basePeriod[t] / (0.8f + 0.05f * d.rateOfFireStat);
		d._actualAngle = baseAngle[t] * (1.3f - 0.05f * d.accuracyStat);
		d._actualRange = baseRange[t] * (0.9f + 0.02f * d.accuracyStat);
	}

	/// <summary>
	/// Shots inside a burst follow at a third of the period; the last one (shotNum wrapped to 0)
	/// waits the rest, so a whole burst still takes bursts periods.
	/// </summary>
	public static float BurstPeriod(float period, Type type, int bursts, int shotNum)
	{
		float quick = period / 3f;
		return shotNum % bursts == 0 ? period * bursts - quick * (bursts - 1) : quick;
	}

	/// <summary>
	/// Null for no descriptor or a type without a model. Only the default attachments are shown,
	/// and a silencer when the descriptor is silenced.
	/// </summary>
	public static Gun CreateFromDescriptor(GunDescriptor descriptor)
	{
		if (descriptor == null || descriptor.type == Type.INVALID)
		{
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabPath + descriptor.type);
		if (prefab == null)
		{
			return null;
		}
		Gun gun = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity).GetComponent<Gun>();
		foreach (GunAttachment attachment in gun.GetComponentsInChildren<GunAttachment>(true))
		{
			attachment.gameObject.SetActive(gun.IsDefaultAttachment(attachment) || (attachment.doesSilence && descriptor.silenced));
		}
		return gun;
	}

	public void Recycle()
	{
		ObjectPoolManager.DestroyPooled(gameObject);
	}

	/// <summary>
	/// Puts the muzzle flash at the attack point and hands it back.
	/// </summary>
	public ParticleSystem MoveMuzzle(Transform attackTransform)
	{
		muzzleFlash.transform.SetParent(attackTransform, false);
		muzzleFlash.transform.localPosition = Vector3.zero;
		muzzleFlash.transform.localRotation = Quaternion.identity;
		return muzzleFlash;
	}

	public bool IsDefaultAttachment(GunAttachment attachment)
	{
		return Array.IndexOf(defaultAttachments, attachment) >= 0;
	}
}
