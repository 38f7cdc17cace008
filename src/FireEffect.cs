/*
 * Fires the current gun repeatedly while the effect is playing. SetGunDescriptor supplies the gun
 * and caches its damage scaled by a per-type server-side multiplier, and StartEffect and
 * StopEffect switch firing on and off. Update paces shots with nextTracer and spends ammo through
 * the shooter. For each shot it casts pooled BulletTracers from attackOrigin, plays the shot sound
 * and, when allowed, the muzzle flash. An empty gun plays a dry fire instead and, for the local
 * player, tells the UI and may switch guns. Every tracer cast shares the two raycast buffers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FireEffect : MonoBehaviour
{
	[SerializeField]
	private BulletTracer tracer_standard;

	[SerializeField]
	private NetworkedPlayer shooter;
    [HideInInspector]
    public Transform attackOrigin;
    [HideInInspector]
    public ParticleSystem muzzleFlash;
    public bool isAuthority;

    private bool isPlaying = false;
	private Gun.GunDescriptor gunDescriptor = null;
	private bool isSilenced = false;
	private float shootStartTime;
	private float nextTracer;
	private float lastAimUpTime;
	/// <summary>
	/// Position within a burst; Update wraps it at gunDescriptor.bursts.
	/// </summary>
	private int shotNum;
	/// <summary>
	/// Time of the last shot or auto-switch attempt; dry fire only tries to switch guns once this
	/// is more than 2 s old.
	/// </summary>
	private float lastShootTime;

	// This keeps track of the recorded damage for the gun.
	private float damage;

	/// <summary>
	/// A fixed 10-slot hit buffer handed to every tracer cast, together with the sorted list below.
	/// </summary>
	RaycastHit[] raycastHitsArray = new RaycastHit[10];
	List<RaycastHit> raycastHitsSorted = new List<RaycastHit>();


	#region Unused Alternatives for Stock Gun FIRE

	public enum SpecialType
	{
		STANDARD,
		AREA_PROJECTILES,
		AREA_WAVE,
		SHIELD_CAPTAIN,
		SHIELD_LIMELIGHT,
		DRAIN_FABFEM,
	}

	public enum LastingEffectType
	{
		NONE,
		FIRE,
		TAR,
		HEALTH_DRAIN_GIVE,
		HEALTH_DRAIN_TAKE,
        LASER,

		COUNT
	}
	#endregion

	void Start()
	{
        // Set up tracers and ensure there are 10 raycast tracers in the object pool for the gun of this type.
        for (int i = 0; i < 10; i++)
        {
            // Creates ten pooled tracers 100 units below the origin with zero damage and range 10,
            // and casts each once before any real shot.
            GameObject instantiatedObject = ObjectPoolManager.CreatePooled(tracer_standard.gameObject, Vector3.zero + Vector3.down * 100f, Quaternion.identity);
            BulletTracer tracer = instantiatedObject.GetComponent<BulletTracer>();
            tracer.shooter = shooter;

            tracer.range = 10f;
            tracer.damage = 0;
            tracer.silenced = false;
            tracer.gunDescriptor = gunDescriptor;
            // Post refactor, only much smaller projectiles need this; it should not be needed for hitscan.
            tracer.Init();
            tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
        }
    }

	public void SetAttackOrigin(Transform origin)
	{
		this.attackOrigin = origin;
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}

	public void StartEffect()
	{
		isPlaying = true;

		// The first shot comes 0.25 s after firing starts; shootStartTime also drives the spread
		// ramp in CastProjectiles.
		nextTracer = Time.time + 0.25f;
		shootStartTime = Time.time;
		shotNum = 1;
    }

	public void StopEffect()
	{
		isPlaying = false;
		nextTracer = Time.time;
	}

	void Update()
	{
		if (isPlaying)
		{
			// Stop firing at this time.
			if (shooter.aimingUp)
			{
				// While the shooter aims up no shot fires, and firing resumes only 0.25 s after
				// aiming up stops.
				lastAimUpTime = Time.time;
				return;
			}

			if (Time.time > nextTracer && Time.time > lastAimUpTime + 0.25f)
			{
				if (gunDescriptor == null)
				{
					// With no gun set, the next check is pushed 0.1 s ahead before returning.
					nextTracer = Time.time + 0.1f;
				}

				// Just in case there's a small sync issue, since the next instruction could be nulled.
				if (gunDescriptor == null)
                {
                    return;
                }

                float period = gunDescriptor._actualPeriod;

                // Decrement ammo.
				if (shooter.SpendAmmo(gunDescriptor.type) == true)
                {
					if (gunDescriptor.bursts > 1)
                    {
                        // For bursts above 1, the wait before the next shot comes from
                        // Gun.BurstPeriod, given the shot's place in the burst.
                        period = Gun.BurstPeriod(period, gunDescriptor.type, gunDescriptor.bursts, shotNum);
					}

					CastProjectiles(gunDescriptor);
					SoundManager.PlaySoundAt(gunDescriptor.shotSound, transform.position, gunDescriptor.shotVolume);
                    // The flash plays only for unsilenced guns that have one, and only when
                    // PlayAreaWall's cull test passes for the attack origin.
                    if (!isSilenced && muzzleFlash != null && PlayAreaWall.Instance().ArCullTest(attackOrigin.position))
                    { // turn on the muzzle flash
                        muzzleFlash.Play();
					}

					shotNum++;
					lastShootTime = Time.time;
				}
				else
				{
					// Dry fire restarts the burst count and waits one full period before the next
					// try.
					shotNum = 0;
					// Takes place even against clients.
					period = gunDescriptor._actualPeriod;
					SoundManager.PlaySoundAt(GameSound.Gameplay_DryFire, transform.position, gunDescriptor.shotVolume);
                    if (shooter == NetworkedPlayer.myPlayer)
					{
						UIManager.Instance().DidDryFire(gunDescriptor.type);

                        // Auto-switch is tried only once 2 s have passed since the last shot or
                        // switch attempt, because the attempt resets lastShootTime.
                        if(Time.time > lastShootTime + 2f)
                        {
                            lastShootTime = Time.time;
                            shooter.TrySwitchGun();
                        }                        
					}
				}

				// Keeps shotNum in 0..bursts-1; e.g. with bursts 3, StartEffect's 1 becomes 2, 0,
				// 1, 2 as shots fire.
				shotNum = shotNum % gunDescriptor.bursts;
				nextTracer = Time.time + period;
            }
		}
		else
		{
			// While not playing, the burst count stays reset.
			shotNum = 0;
		}
	}

	private void CastProjectiles(Gun.GunDescriptor descriptor)
	{
		Quaternion originalRotation = transform.rotation;

		if (descriptor.type != Gun.Type.SHOTGUN)
        {
			BulletTracer prefab = tracer_standard;
			// Spread grows over the first 2 s of firing: the yaw is random within ±_actualAngle
			// times the elapsed fraction, e.g. an angle of 6 after 1 s gives ±3 degrees, and the
			// full ±6 applies from 2 s on.
			GameObject instantiatedObject = ObjectPoolManager.CreatePooled(prefab.gameObject, attackOrigin.position,
					originalRotation * Quaternion.Euler(0, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0, 2, Time.time - shootStartTime))), 0));
			BulletTracer tracer = instantiatedObject.GetComponent<BulletTracer>();
			if (tracer != null)
			{
				tracer.shooter = shooter;

				tracer.range = descriptor._actualRange;
                // This is the cached, scaled value from SetGunDescriptor, not
                // descriptor._actualDamage.
                tracer.damage = damage;
				tracer.silenced = descriptor.silenced;
                tracer.gunDescriptor = gunDescriptor;
				// Post refactor, only much smaller projectiles need this; it should not be needed for hitscan.
				tracer.Init();
				tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
			}
		}
        else
        {
			// Shotgun pellets fan out evenly: for i 0..4 the yaw is (i/4 − 0.5)·2·angle, e.g. an
			// angle of 10 gives −10, −5, 0, 5 and 10 degrees.
			for (int i = 0; i < 5; i++)
			{
				BulletTracer prefab = tracer_standard;
				GameObject instantiatedObject = ObjectPoolManager.CreatePooled(prefab.gameObject, attackOrigin.position,
						originalRotation * Quaternion.Euler(0, ((float)i / 4 - 0.5f) * descriptor._actualAngle * 2f, 0));
				BulletTracer tracer = instantiatedObject.GetComponent<BulletTracer>();
				if (tracer != null)
				{
					tracer.shooter = shooter;

					tracer.range = descriptor._actualRange;
					tracer.damage = damage;
					tracer.silenced = descriptor.silenced;
					tracer.gunDescriptor = gunDescriptor;
					// Post refactor, only much smaller projectiles need this; it should not be needed for hitscan.
					tracer.Init();
					tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
				}
			}
		}
    }


	public void SetGunDescriptor(Gun.GunDescriptor descriptor)
	{
		gunDescriptor = descriptor;
		// Cleared first, so a null or unsilenced gun does not keep the previous gun's setting.
		isSilenced = false;
		if (gunDescriptor != null && gunDescriptor.silenced)
		{
			isSilenced = true;
		}

		if (gunDescriptor != null)
		{
			// Damage section
			float damageMultiplier = 1f;
			// Types without a case keep a multiplier of 1.
			switch (gunDescriptor.type)
			{
				case Gun.Type.PISTOL:
					damageMultiplier = ServerSideSettings.CurrentSettings().pistolDamageMultiplier;
					break;
				case Gun.Type.SMG:
					damageMultiplier = ServerSideSettings.CurrentSettings().smgDamageMultiplier;
					break;
				case Gun.Type.SHOTGUN:
					damageMultiplier = ServerSideSettings.CurrentSettings().shotgunDamageMultiplier;
					break;
				case Gun.Type.RIFLE:
					damageMultiplier = ServerSideSettings.CurrentSettings().rifleDamageMultiplier;
					break;
			}

			damage = gunDescriptor._actualDamage * damageMultiplier;
		}

        // Don't want the SMG (fastest gun) to instantly trigger OOA
        lastShootTime = Time.time;
    }
}
