/*
 * Rigs and drives a character model: head, gun and clothing are parented under named pivot
 * transforms found by a recursive name search, and skin parts are recolored to the head's skin
 * color. Each frame, Update eases the body and legs back to their start positions, the damage head
 * tilt back to rest and the arm toward its aim target. RigAimUpPivot has to run before RigGun,
 * since RigGun parents the gun under the pivots it creates and then picks the attack transform and
 * passes the gun's muzzle flash to the player's FireEffect. Ragdollify hands the limbs to a
 * ragdoll and clears the pivots so Update stops moving them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Body : BodyPart {

	public enum Sex {
		MALE,
		FEMALE,
		NON_BINARY
	}

	/// <summary>
	/// Chosen by ResolveAttackTransform as the highest-priority AttackTransform under this body;
	/// null when there is none.
	/// </summary>
	[HideInInspector] public Transform attackTransform;

	public Transform headPivot;
	public Transform bodyPivot;
	public Transform legsPivot;
	[SerializeField] private GameObject[] rightArmParts;
	[SerializeField] private Transform rightArmPivot;
	[SerializeField] private Transform leftArmPivot;
	[SerializeField] private Transform rightLegPivot;
	[SerializeField] private Transform leftLegPivot;
	/// <summary>
	/// Picks the gun arm name in RigAimUpPivot and the healing sound, and is passed on to clothing
	/// rigging.
	/// </summary>
	[SerializeField] private bool male;

	private Animator anim;

	private Head head;

	/// <summary>
	/// Captured in Start; Update eases the pivots back toward these after anything moves them.
	/// </summary>
	private Vector3 defaultBodyPosition;
	private Vector3 defaultLegsPosition;

	/// <summary>
	/// Rest rotation of the damage pivot; TakeDamage tilts from it and Update rotates back to it.
	/// </summary>
	private Quaternion defaultHeadRotation;
	/// <summary>
	/// Goal rotation for the aim-up pivot: AimUp sets -90 degrees about X, AimDown returns to
	/// identity.
	/// </summary>
	private Quaternion aimUpTarget = Quaternion.identity;
	/// <summary>
	/// Extra transform between headPivot and the head, so damage tilts never change headPivot
	/// itself.
	/// </summary>
	private Transform headPivot_damage;

	private Transform aimUpPivot;
	private Transform aimUpPivot_gun;

	/// <summary>
	/// Guards Blueify and UnBlueify so a tint fade is not started twice in the same direction.
	/// </summary>
	private bool isBlue;

	[HideInInspector] public SurfaceType surfaceType = SurfaceType.Grass;
	/// <summary>
	/// Flipped after each footstep so consecutive steps alternate between two sounds.
	/// </summary>
	private bool stepTick;

	protected override void Start() {
		base.Start();

		// Positionals
		if (bodyPivot != null)
			defaultBodyPosition = bodyPivot.transform.localPosition;

		if (legsPivot != null)
			defaultLegsPosition = legsPivot.transform.localPosition;
	}

	//========================================================================================
	//==================================== Getters & Setters =================================
	//========================================================================================

	private void Awake() {
		// Used by ResetPickup and Landed.
		anim = GetComponent<Animator>();
	}

	// Old set head. Maintaining for NPCs.
	public void SetHead(Head h) {
		// Does the same work as RigHead.
		head = h;

		if (head != null) {
			// The damage pivot is only built when the model has a head_pivot_anim child, but it is
			// parented to the headPivot field, not to that child.
			Transform animated_head_transform = FindDeepChild(transform, "head_pivot_anim");
			if (animated_head_transform != null) {

				// Head gets parented to a transform that handles damage-rotation.
				GameObject newPivotGo = new GameObject("head_pivot_damage");
				headPivot_damage = newPivotGo.transform;
				headPivot_damage.SetParent(headPivot);
				headPivot_damage.localPosition = Vector3.zero;
				headPivot_damage.localRotation = Quaternion.identity;
				headPivot_damage.localScale = Vector3.one;
				defaultHeadRotation = headPivot_damage.localRotation;

				// Put th head in there.
				head.transform.SetParent(headPivot_damage);
				head.transform.localPosition = Vector3.zero;
				head.transform.localScale = Vector3.one;
				head.transform.localRotation = Quaternion.identity;
			}

			// The first SkinPart makes the colored material and every later part shares it, so all
			// skin uses one material.
			Material coloredSkinMaterial = null;
			SkinPart[] commonSkinParts = GetComponentsInChildren<SkinPart>(true);
			foreach (SkinPart part in commonSkinParts) {
				if (coloredSkinMaterial == null) {
					coloredSkinMaterial = part.Colorize(head.skinColor);
				} else {
					part.ShareMaterial(coloredSkinMaterial);
				}
			}
		}
	}

	public void RigAimUpPivot() {
		// Puts a new pivot between the right arm and its children, so rotating that pivot raises
		// everything held on the arm.
		Transform arm = FindDeepChild(transform, "arm_right_pivot");
		if (arm != null) {

			// Children are collected first so the reparenting loop does not change the children it
			// is walking over.
			List<Transform> childList = new List<Transform>();
			foreach (Transform t in arm) {
				if (t != arm) childList.Add(t);
			}


			GameObject go = new GameObject("aim_up_pivot");
			aimUpPivot = go.transform;
			aimUpPivot.SetParent(arm);
			aimUpPivot.localPosition = Vector3.zero;
			aimUpPivot.localScale = Vector3.one;
			aimUpPivot.localRotation = Quaternion.identity;

			foreach (Transform t in childList) {
				// Keeping world position leaves each child exactly where it was.
				t.SetParent(aimUpPivot, true);
			}
		}

		// Males use the same arm as above, females a separate arm; if the first lookup failed,
		// aimUpPivot is null and the gun pivot ends up at the scene root.
		arm = FindDeepChild(transform, male ? "arm_right_pivot" : "arm_right_female");
		if (arm != null) {
			GameObject go = new GameObject("aim_up_pivot_gun");
			aimUpPivot_gun = go.transform;
			aimUpPivot_gun.SetParent(arm);
			aimUpPivot_gun.localPosition = Vector3.zero;
			aimUpPivot_gun.localScale = Vector3.one;
			aimUpPivot_gun.localRotation = Quaternion.identity;

			// The gun pivot ends up under the aim-up pivot, keeping its world pose, so it rotates
			// with the arm.
			aimUpPivot_gun.SetParent(aimUpPivot, true);
		}

		MeshRenderer[] meshRends = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer rend in meshRends) {
			// Every mesh renderer under the body stops receiving shadows.
			rend.receiveShadows = false;
		}
	}

	public void RigGun(Gun g) {

		// Needs RigAimUpPivot to have run; the gun pivot sits under aimUpPivot, so the previously
		// rigged gun is found and recycled here.
		Gun[] currentGuns = aimUpPivot.GetComponentsInChildren<Gun>();
		foreach (Gun gun in currentGuns) {
			gun.Recycle();
		}

		g.transform.SetParent(aimUpPivot_gun);
		g.transform.localScale = Vector3.one;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localPosition = Vector3.zero;

		LaserPointer[] lp = g.GetComponentsInChildren<LaserPointer>();
		foreach (LaserPointer l in lp) {
			l.Show();
		}

		// Runs after parenting so the new gun's AttackTransform components are among the
		// candidates.
		ResolveAttackTransform();
	}

	public void RigHead(Head head) {
		this.head = head;

		if (this.head != null) {
			Transform animated_head_transform = FindDeepChild(transform, "head_pivot_anim");
			if (animated_head_transform != null) {

				// Head gets parented to a transform that handles damage-rotation.
				GameObject newPivotGo = new GameObject("head_pivot_damage");
				headPivot_damage = newPivotGo.transform;
				headPivot_damage.SetParent(headPivot);
				headPivot_damage.localPosition = Vector3.zero;
				headPivot_damage.localRotation = Quaternion.identity;
				headPivot_damage.localScale = Vector3.one;
				defaultHeadRotation = headPivot_damage.localRotation;

				// Put th head in there.
				head.transform.SetParent(headPivot_damage);
				head.transform.localPosition = Vector3.zero;
				head.transform.localScale = Vector3.one;
				head.transform.localRotation = Quaternion.identity;
			}

			Material coloredSkinMaterial = null;
			SkinPart[] commonSkinParts = GetComponentsInChildren<SkinPart>(true);
			foreach (SkinPart part in commonSkinParts) {
				if (coloredSkinMaterial == null) {
					coloredSkinMaterial = part.Colorize(head.skinColor);
				} else {
					part.ShareMaterial(coloredSkinMaterial);
				}
			}
		}
	}

	public void ShowNormalHead() {
		if (head != null) {
			head.ShowNormalHead();
		}
	}

	public void ShowShootingHead() {
		if (head != null) {
			head.ShowShootingHead();
		}
	}

	//========================================================================================
	//============================== Rendering, Limbs, Clothing ==============================
	//========================================================================================

	public void Ragdollify(Transform ragdollTransform, Vector3 velocity) {
		if (transform == null)
			return;

		// START OF HACK (sometimes the actual transforms don't follow.)

		ragdollTransform.SetParent(transform);
		// Snapping the ragdoll under this body and matching the body rotation before detaching it
		// with its world pose kept makes the ragdoll start where the character stands.
		ragdollTransform.localPosition = Vector3.zero;
		ragdollTransform.localScale = Vector3.one;
		if (bodyPivot != null)
			ragdollTransform.rotation = bodyPivot.rotation;

		// END OF HACK (sometimes the actual transforms don't follow.)

		ragdollTransform.SetParent(null, true);

		// Detach the limbs and sync to the ragdoll's limb.
		Transform ragdollLimb = FindDeepChild(ragdollTransform, "leg_left_pivot");
		// For each limb found in both hierarchies, the character's limb is moved under the ragdoll
		// limb and snapped to its origin so it follows the physics; the ragdoll limb must carry a
		// Rigidbody, which gets the given velocity.
		Transform characterLimb = FindDeepChild(transform, "leg_left_pivot");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity;
		}

		ragdollLimb = FindDeepChild(ragdollTransform, "leg_right_pivot");
		characterLimb = FindDeepChild(transform, "leg_right_pivot");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity;
		}

		ragdollLimb = FindDeepChild(ragdollTransform, "head_pivot_anim");
		characterLimb = FindDeepChild(transform, "head_pivot_anim");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			// The head gets 10% more speed, e.g. a velocity of (0, 5, 0) becomes (0, 5.5, 0).
			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity * 1.1f;
		}
			
		ragdollLimb = FindDeepChild(ragdollTransform, "arm_left_pivot");
		characterLimb = FindDeepChild(transform, "arm_left_pivot");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity;
		}

		ragdollLimb = FindDeepChild(ragdollTransform, "arm_right_pivot");
		characterLimb = FindDeepChild(transform, "arm_right_pivot");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity;
		}

		ragdollLimb = FindDeepChild(ragdollTransform, "body_pivot");
		characterLimb = FindDeepChild(transform, "body_pivot");
		if (ragdollLimb != null && characterLimb != null) {
			characterLimb.SetParent(ragdollLimb, true);
			characterLimb.localPosition = Vector3.zero;
			characterLimb.localRotation = Quaternion.identity;
			characterLimb.localScale = Vector3.one;

			ragdollLimb.GetComponent<Rigidbody>().velocity = velocity;
		}

		// Clean body.
		bodyPivot = null;
		// With these pivots cleared, Update no longer eases them and TakeDamage no longer tilts
		// the head.
		legsPivot = null;

		if (headPivot_damage != null) {
			headPivot_damage.localRotation = Quaternion.identity;
		}
		headPivot_damage = null;

		// The arm pivot is reset before being dropped so the arm is not left raised.
		if (aimUpPivot != null) {
			aimUpPivot.localRotation = Quaternion.identity;
		}
		
		aimUpPivot = null;

	}

	IEnumerator ApplyForceOverTime(Rigidbody rb, Vector3 force, Vector3 torque, float timeout) {

		// Force and torque are added once per rendered frame, so the total push depends on frame
		// rate; it stops early if the Rigidbody is destroyed.
		float timeoutTime = Time.time + timeout;

		while (rb != null && Time.time < timeoutTime) {
			rb.AddForce(force);
			rb.AddTorque(torque);
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator WaitThenFixRagdoll(Transform[] transforms) {
		// Waits for the end of the frame, then snaps each remaining transform to its parent's
		// origin, skipping destroyed ones.
		yield return new WaitForEndOfFrame();

		for (int i = 0; i < transforms.Length; i++) {
			if (transforms[i] != null) {
				transforms[i].localPosition = Vector3.zero;
				transforms[i].localRotation = Quaternion.identity;
				transforms[i].localScale = Vector3.one;
			}
		}
	}

	public static Transform FindDeepChild(Transform t, string tName) {
		// Looks at direct children first, then searches each child's subtree depth-first and
		// returns the first match, or null. For example, a target under child B of the root is
		// missed by the root's lookup and found when the search reaches B.
		Transform result = t.Find(tName);
		if (result != null) {
			return result;
		}
		foreach (Transform tr in t) {
			if (tr != t) {
				result = FindDeepChild(tr, tName);
			}
			if (result != null) {
				return result;
			}
		}
		return null;
	}

	public override bool Select() {
		// A locked body is not selected; an unlocked one saves its id under "selectedBody".
		if (!unlocked) {
			return false;
		}
		PlayerPrefs.SetString("selectedBody", id);
		return true;
	}

	public void Blueify(float overTime) {
		if (!isBlue) {
			StartCoroutine(BlueifyOverTime(overTime));
			// The flag is set at once, so calls made while the fade runs are ignored until
			// UnBlueify clears it.
			isBlue = true;
		}
	}

	IEnumerator BlueifyOverTime(float time) {

		// Only active renderers are found; setting the color through material gives each renderer
		// its own material.
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		// A zero or negative duration snaps straight to cyan, which also avoids dividing by zero
		// below.
		if (time <= 0) {
			for (int i = 0; i < meshRenderers.Length; i++) {
				meshRenderers[i].material.color = Color.cyan;
			}
			yield break;
		}

		float t = 0;
		// For example, a time of 0.5 gives a delta of 2, so at 60 frames per second t grows by
		// about 0.033 a frame and the fade takes about 30 frames.
		float delta = 1/time;
		while (t < 1) {
			for (int i = 0; i < meshRenderers.Length; i++) {
				if (meshRenderers[i] != null) {
					meshRenderers[i].material.color = Color.Lerp(Color.white, Color.cyan, t);
				}
			}
			t += Time.deltaTime * delta;
			yield return new WaitForEndOfFrame();
		}

		// The loop's last step used a t below 1, so the final color is set exactly here.
		for (int i = 0; i < meshRenderers.Length; i++) {
			if (meshRenderers[i] != null) {
				meshRenderers[i].material.color = Color.cyan;
			}
		}
	}

	public void ResumeAnimations() {
		// Forwards to the NetworkedPlayer above this body, if there is one.
		NetworkedPlayer player = GetComponentInParent<NetworkedPlayer>();
		if (player != null) {
			player.ResumeAnimations();
		}
	}

	public void ResetPickup() {
		anim.SetBool("PickingUp", false);
	}

	public void Landed() {
		anim.SetBool("InAir", false);
	}

	public void UnBlueify(float overTime) {
		// Mirror of Blueify: fades from cyan back to white and clears the flag at once.
		if (isBlue) {
			StartCoroutine(UnBlueifyOverTime(overTime));
			isBlue = false;
		}
	}

	IEnumerator UnBlueifyOverTime(float time) {

		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		// As in BlueifyOverTime, a zero or negative time snaps to the end color and avoids
		// dividing by zero.
		if (time <= 0) {
			for (int i = 0; i < meshRenderers.Length; i++) {
				meshRenderers[i].material.color = Color.white;
			}
			yield break;
		}

		float t = 0;
		float delta = 1/time;
		while (t < 1) {
			for (int i = 0; i < meshRenderers.Length; i++) {
				if (meshRenderers[i] != null) {
					meshRenderers[i].material.color = Color.Lerp(Color.cyan, Color.white, t);
				}
			}
			t += Time.deltaTime * delta;
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < meshRenderers.Length; i++) {
			if (meshRenderers[i] != null) {
				meshRenderers[i].material.color = Color.white;
			}
		}
	}

	public static Body Create(bool male) {
		Body newBody = null;
		// Returns null when the factory gives no prefab or the prefab has no Body component.
		GameObject go = PrefabFactory.Instance().CreateBodyPrefab(male);
		if (go != null) {
			newBody = go.GetComponent<Body>();
			if (newBody != null) {

				return newBody;
			}
		}
		return newBody;
	}

	public void PlayFootStep() {
		// Plays the sound for the current surface at 80% volume, then flips the tick so the next
		// step uses the other sound.
		SoundManager.PlaySoundAt(FootstepZone.SurfaceToGameSound(surfaceType, stepTick), transform.position, 0.8f);
		stepTick = !stepTick;
	}

	public void PlayParachuteSound() {
		SoundManager.PlaySoundAt(GameSound.Gameplay_ParachuteClose, transform.position, 1f);
	}

	public void PlayHealingSound() {
		if (male) {
			SoundManager.PlaySoundAt(GameSound.Gameplay_MaleHealing, transform.position, 1f);
		} else {
			SoundManager.PlaySoundAt(GameSound.Gameplay_FemaleHealing, transform.position, 1f);
		}
	}

	private void ResolveAttackTransform() {
		attackTransform = null;
		int currentPriority = -1;
		// Inactive children are included. The test is strictly greater, so ties keep the first one
		// found and negative priorities are never chosen; for example, priorities 1, 3, 3 pick the
		// first 3.
		AttackTransform[] attackTransforms = GetComponentsInChildren<AttackTransform>(true);

		foreach (AttackTransform at in attackTransforms) {
			if (at.priority > currentPriority) {
				attackTransform = at.transform;
				currentPriority = at.priority;
			}
		}

		if (attackTransform != null) {
			Gun gun = attackTransform.GetComponentInParent<Gun>();
			if (gun != null) {
				// The gun's muzzle is moved to the chosen transform, and the muzzle flash it
				// returns is handed to the player's FireEffect.
				ParticleSystem muzzleFlash = gun.MoveMuzzle(attackTransform);
				NetworkedPlayer player = GetComponentInParent<NetworkedPlayer>();
				if (player != null) {
					FireEffect fe = player.GetComponentInChildren<FireEffect>();
					if (fe != null) {
						fe.muzzleFlash = muzzleFlash;
					}
				}
			}
		}
	}

	//========================================================================================
	//======================================== Effects =======================================
	//========================================================================================

	public void TakeDamage(float damage, Vector3 direction) {

		// Immediately shake the head
		if (headPivot_damage != null) {
			// Resets to rest before tilting, so repeated hits do not add up.
			headPivot_damage.localRotation = defaultHeadRotation;
			// Tilts about the axis at right angles to the hit direction and up. For example,
			// damage 10 gives 0.5 and a -7.5 degree tilt, damage 1 is clamped up to 0.1 for -1.5
			// degrees, and damage 40 is capped at -15 degrees. A straight vertical hit gives a
			// zero axis and no tilt.
			headPivot_damage.Rotate(Vector3.Cross(direction, Vector3.up).normalized * Mathf.Clamp(Mathf.InverseLerp(0, 20, damage), 0.1f, 1) * -15, Space.World);
		}
	}

	private void Update() {
		if (bodyPivot != null && bodyPivot.localPosition != defaultBodyPosition) {
			// The pivots return at 2 units per second.
			bodyPivot.localPosition = Vector3.MoveTowards(bodyPivot.localPosition, defaultBodyPosition, 2 * Time.deltaTime);
		}

		if (legsPivot != null && legsPivot.localPosition != defaultLegsPosition) {
			legsPivot.localPosition = Vector3.MoveTowards(legsPivot.localPosition, defaultLegsPosition, 2 * Time.deltaTime);
		}

		if (headPivot_damage != null && headPivot_damage.localRotation != defaultHeadRotation) {
			// At 120 degrees per second, a full 15 degree tilt settles in 0.125 seconds.
			headPivot_damage.localRotation = Quaternion.RotateTowards(headPivot_damage.localRotation, defaultHeadRotation, 120 * Time.deltaTime);
		}
		
		if (aimUpPivot != null && aimUpPivot.localRotation != aimUpTarget) {
			// At 900 degrees per second, going between 0 and -90 degrees takes 0.1 seconds.
			aimUpPivot.localRotation = Quaternion.RotateTowards(aimUpPivot.localRotation, aimUpTarget, 900 * Time.deltaTime);
		}
	}

	public void AimUp() {
		aimUpTarget = Quaternion.Euler(-90, 0, 0);
	}

	public void AimDown() {
		aimUpTarget = Quaternion.identity;
	}

	public Transform RightArmPivot() {
		// Searches by name on each call, so it returns the transform in the hierarchy, not the
		// serialized rightArmPivot field.
		return FindDeepChild(transform, "arm_right_pivot");
	}

	public void ClearClothing() {
		ClothingPart[] currentClothes = GetComponentsInChildren<ClothingPart>(true);
		foreach (ClothingPart clothingPart in currentClothes) {
			// Inactive clothing parts are destroyed as well.
			Destroy(clothingPart.gameObject);
		}
	}

	public void RigClothing(Clothing clothing, bool purgeExistingItems, bool inGame = true) {

		// In game, a starter hat is changed to head armor on the passed Clothing object itself, so
		// the change stays for later uses of it.
		if (inGame && clothing.isStarterItem) {
			switch (clothing.type) {
			case Clothing.Type.HAT:
				clothing.type = Clothing.Type.HEAD_ARMOR;
				break;
			}
			// In game, a starter hat is rigged as head armor.
		}

		if (head != null) {
			// With a head but no damage pivot, nothing is rigged. Otherwise the tilt is zeroed so
			// clothing fits an unrotated head, then put back.
			if (headPivot_damage != null) {
				
				Quaternion temp = headPivot_damage.localRotation;
				headPivot_damage.localRotation = Quaternion.identity;
				// The arm passed is the aim-up pivot when it exists, else the serialized right arm
				// pivot.
				clothing.Rig(headPivot, head.NormalTransform(), head.ShootingTransform(), bodyPivot, (aimUpPivot != null ? aimUpPivot : rightArmPivot), leftArmPivot, rightLegPivot, leftLegPivot, male, purgeExistingItems, false);
				headPivot_damage.localRotation = temp;
			}
		} else {
			// Without a head yet, rigging is retried once one is set.
			StartCoroutine(WaitForHeadThenRigClothing(clothing, purgeExistingItems, inGame));
		}
	}

	IEnumerator WaitForHeadThenRigClothing(Clothing clothing, bool purgeExistingItems, bool inGame) {
		// Checks once per frame; the retry only happens after RigHead or SetHead gives a head.
		while (head == null) {
			yield return new WaitForEndOfFrame();
		}
		RigClothing(clothing, purgeExistingItems, inGame);
	}

}
