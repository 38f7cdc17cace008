/*
 * Turns a networked world pickup into a piece of clothing described by a JSON-serialised combo
 * descriptor. The owner or master client generates random armour through the prefab factory,
 * serialises the generated comboDescriptor and sends it to every client with the SetUp RPC. SetUp
 * rebuilds the visible model, centres it, adds colliders and registers the pickup with the arena.
 * Late joiners receive the stored descriptor from the owner, or a freshly generated one when setup
 * never happened and the server setting allows recovery. PickUp runs only on the master client and
 * forwards the descriptor to the picking player's EquipClothingWithDescriptor RPC before hiding
 * the pickup.
 */
using UnityEngine;

using UnityEngine.Profiling;

public class ClothingPickup : WorldPickup {

    [HideInInspector]
    public Clothing.ClothingComboDescriptor descriptor = null;

    [SerializeField]
    private Transform clothingParent;

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine)
        {
            if (isSetUp)
            {
                string json = JsonUtility.ToJson(descriptor);
                // Sent only to the joining player, since everyone else already received this
                // descriptor.
                photonView.RPC ("SetUp", newPlayer, json);
            }
            else if(ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
            {
                // The weights 2, 1.5 and 1 pair in order with COMMON, UNCOMMON and RARE.
                Rarity rarityChoice = Util.WeightedChoice<Rarity> (new float[]{2, 1.5f, 1}, new Rarity[]{Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE});
                Clothing.Type typeChoice = Clothing.RandomArmorType (true);
                Clothing clothingComp = PrefabFactory.Instance().CreateClothingPrefab(PrefabFactory.Instance().RandomArmorPrefabId(rarityChoice, typeChoice, true)).GetComponent<Clothing>();
                clothingComp.Generate(rarityChoice);
                photonView.RPC ("SetUp", PhotonTargets.All, JsonUtility.ToJson(clothingComp.comboDescriptor));
                // The generated prefab is only needed for its descriptor, so it is returned right
                // after serialising.
                clothingComp.Recycle ();
            }
        }
    }

    [PunRPC]
    public void SetUp(string descriptorJson)
    {
        // When the JSON yields null, the model rebuild is skipped, but the hide check, arena
        // registration and isSetUp flag still run.
        Clothing.ClothingComboDescriptor desc = JsonUtility.FromJson<Clothing.ClothingComboDescriptor> (descriptorJson);

        if (desc != null) {
            descriptor = desc;

            // Each client stamps the descriptor with this pickup's view ID, linking it to its
            // world counterpart.
            descriptor.worldCounterpartId = photonView.viewID;

            // Recycles Clothing left from an earlier SetUp so that repeated calls do not stack
            // models.
            foreach (Clothing c in GetComponentsInChildren<Clothing>()) {
                c.Recycle ();
            }

            // The pickup is temporarily unrotated so the axis-aligned bounds are taken in its
            // neutral pose; the rotation is restored after the colliders are added.
            Quaternion rot = transform.rotation;
            transform.rotation = Quaternion.identity;

            clothingParent.localPosition = Vector3.zero;

            GameObject model = Clothing.CreateWorldModelFromDescriptor (desc);
            if(model!=null)
            {
                model.transform.SetParent (clothingParent);
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
            }

            Bounds combinedBounds = new Bounds ();
            bool firstFound = true;
            MeshRenderer[] renderers = clothingParent.GetComponentsInChildren<MeshRenderer> ();
            foreach (MeshRenderer r in renderers) {
                if (firstFound) {
                    combinedBounds = r.bounds;
                    firstFound = false;
                } else {
                    combinedBounds.Encapsulate (r.bounds);
                }
            }

            // Shifts the clothing so its bounds centre sits on the pickup's pivot; with no
            // renderers the default bounds centre is zero.
            Vector3 correction = transform.position - combinedBounds.center;
            clothingParent.position += correction;

            // Each mesh gets a convex collider from its shared mesh, placed on the pickup's layer
            // rather than the model's own.
            MeshFilter[] filters = clothingParent.GetComponentsInChildren<MeshFilter> ();
            foreach (MeshFilter f in filters) {
                MeshCollider col = f.gameObject.AddComponent<MeshCollider> ();
                col.sharedMesh = f.sharedMesh;
                col.convex = true;
                col.gameObject.layer = gameObject.layer;
            }

            transform.rotation = rot;

            name = desc.type.ToString();
        }

        // Hiding after the rebuild also covers the model that was just created.
        if(isHidden)
        {
            Hide();
        }

        Arena.Current().RegisterClothingPickup(this);
        isSetUp = true;
	}

    [PunRPC]
    private void PickUp(int pickerId)
    {
        // Only the master client resolves pickups. A hidden pickup is rejected unless it belongs
        // to a crate, and the pickup hides itself only once a non-empty descriptor has been sent.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        if (isHidden && crateId == NOCRATE)
        {

            return;
        }

        PhotonView findPlayer = PhotonView.Find (pickerId);
        NetworkedPlayer player = null;
        if (findPlayer != null && NetworkedPlayer.TryGetFromPhotonView(findPlayer, out player) && player != null)
        {
            string json = JsonUtility.ToJson (descriptor);
            if(!string.IsNullOrEmpty(json))
            {
                player.photonView.RPC ("EquipClothingWithDescriptor", PhotonTargets.All, json);
                isHidden = true;
                Uncrate ();
            }
        }
    }

    /// <summary>
    /// Falls back to SHIRT while no descriptor has arrived.
    /// </summary>
    public Clothing.Type GetClothingType()
    {
        if (descriptor != null) {
            return descriptor.type;
        } else {
            return Clothing.Type.SHIRT;
        }
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        // Only the local player registers the pickup for comparison.
        if(player!=null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterClothingForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if(player!=null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterClothingForComparison(this);
        }
    }

    /// <summary>
    /// Same random generation as join recovery, without the server-setting check.
    /// </summary>
    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp)
        {
            Rarity rarityChoice = Util.WeightedChoice<Rarity>(new float[] { 2, 1.5f, 1 }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
            Clothing.Type typeChoice = Clothing.RandomArmorType(true);
            Clothing clothingComp = PrefabFactory.Instance().CreateClothingPrefab(PrefabFactory.Instance().RandomArmorPrefabId(rarityChoice, typeChoice, true)).GetComponent<Clothing>();
            clothingComp.Generate(rarityChoice);
            photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(clothingComp.comboDescriptor));
            clothingComp.Recycle();
        }
    }

    /// <summary>
    /// Rarity.COUNT means pick at random; any other value replaces the weighted pick, which is
    /// still drawn. Only the master client creates the scene object, spawned 10 units below the
    /// origin, and then broadcasts its SetUp; other clients get null.
    /// </summary>
    public static ClothingPickup CreateRandom(Rarity ofRarity = Rarity.COUNT)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return null;
        }

        float[] rarityWeights = { 2, 1.5f, 1 };
        Rarity[] raritychoices = { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE };
        Rarity rarityChoice = Util.WeightedChoice<Rarity>(rarityWeights, raritychoices);
        if (ofRarity != Rarity.COUNT)
        {
            rarityChoice = ofRarity;
        }

        Clothing.Type typeChoice = Clothing.RandomArmorType(true);

        GameObject prefab = PrefabFactory.Instance().CreateClothingPrefab(PrefabFactory.Instance().RandomArmorPrefabId(rarityChoice, typeChoice, true));

        Clothing clothingComp = prefab.GetComponent<Clothing>();

        clothingComp.Generate(rarityChoice);

        GameObject clothingPickupGo = PhotonNetwork.InstantiateSceneObject("Prefabs/ClothingPickup", Vector3.down * 10, Quaternion.identity, 0, new object[0]);
        ClothingPickup clothingPickupComp = clothingPickupGo.GetComponent<ClothingPickup>();

        if(clothingPickupComp!=null)
        {
            clothingPickupComp.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(clothingComp.comboDescriptor));
            clothingPickupComp.isHidden = false;
        }

        clothingComp.Recycle();

        return clothingPickupComp;
    }

}
