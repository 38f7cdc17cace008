using UnityEngine;

/// <summary>
/// A gun lying in the world. The master client creates it and sends its descriptor to everyone
/// through SetUp; picking it up hands the descriptor to the player.
/// </summary>
public class GunPickup : WorldPickup
{
    [HideInInspector]
    public Gun.GunDescriptor gunDescriptor = null;

    [SerializeField]
    private Transform gunParent;

    private bool isDefault;

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine)
        {
            if (isSetUp)
            {
                photonView.RPC("SetUp", newPlayer, JsonUtility.ToJson(gunDescriptor), isDefault);
            }
            else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
            {
                RecoverSetup();
            }
        }
    }

    [PunRPC]
    public void SetUp(string descriptorJson, bool isDefault)
    {
        Gun.GunDescriptor desc = JsonUtility.FromJson<Gun.GunDescriptor>(descriptorJson);
        if (desc != null)
        {
            // The descriptor points back at this pickup, so a dropped gun finds its world copy.
            desc.worldCounterpartId = photonView.viewID;
            gunDescriptor = desc;

            foreach (Gun g in gunParent.GetComponentsInChildren<Gun>())
            {
                g.Recycle();
            }
            Gun model = Gun.CreateFromDescriptor(desc);
            if (model != null)
            {
                model.transform.SetParent(gunParent);
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
            }
            name = desc.type.ToString();
        }

        if (isHidden)
        {
            Hide();
        }

        this.isDefault = isDefault;
        if (isDefault)
        {
            Arena.Current().RegisterDefaultGunPickup(this);
        }
        else
        {
            Arena.Current().RegisterGunPickup(this);
        }
        isSetUp = true;
    }

    [PunRPC]
    private void PickUp(int pickerId)
    {
        // Only the master resolves pickups; a hidden pickup outside a crate is already taken.
        if (!PhotonNetwork.isMasterClient || (isHidden && crateId == NOCRATE))
        {
            return;
        }

        PhotonView view = PhotonView.Find(pickerId);
        NetworkedPlayer player;
        if (view != null && NetworkedPlayer.TryGetFromPhotonView(view, out player) && player != null && gunDescriptor != null)
        {
            player.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(gunDescriptor));
            isHidden = true;
            Uncrate();
        }
    }

    public Gun.Type GetGunType()
    {
        return gunDescriptor != null ? gunDescriptor.type : Gun.Type.INVALID;
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterGunForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterGunForComparison(this);
        }
    }

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp)
        {
            photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(Gun.GenerateDescriptor(RandomType(), RandomRarity())), false);
        }
    }

    static Rarity RandomRarity()
    {
        return Util.WeightedChoice(new float[] { 2, 1.5f, 1 }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
    }

    static Gun.Type RandomType()
    {
        return Util.WeightedChoice(new float[] { 1, 1, 1, 1 }, new Gun.Type[] { Gun.Type.PISTOL, Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE });
    }

    /// <summary>
    /// Rarity.COUNT means a weighted random rarity. The gun type is random.
    /// </summary>
    public static GunPickup CreateRandom(Rarity ofRarity = Rarity.COUNT)
    {
        return Create(Gun.GenerateDescriptor(RandomType(), ofRarity == Rarity.COUNT ? RandomRarity() : ofRarity), false);
    }

    /// <summary>
    /// A hidden default pistol, kept for a player's starting gun to drop into the world.
    /// </summary>
    public static GunPickup CreateDefault()
    {
        GunPickup pickup = Create(Gun.DefaultDescriptor(), true);
        if (pickup != null)
        {
            pickup.isHidden = true;
        }
        return pickup;
    }

    public static GunPickup CreateSMG()
    {
        return Create(Gun.GenerateDescriptor(Gun.Type.SMG, RandomRarity()), false);
    }

    public static GunPickup CreateFromDescriptor(Gun.GunDescriptor descriptor)
    {
        return Create(descriptor, false);
    }

    static GunPickup Create(Gun.GunDescriptor descriptor, bool isDefault)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }

        // Spawned below the world as a scene object; callers place it with Drop.
        GunPickup pickup = PhotonNetwork.InstantiateSceneObject("Prefabs/GunPickup", Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<GunPickup>();
        if (pickup != null)
        {
            pickup.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(descriptor), isDefault);
            pickup.isHidden = false;
        }
        return pickup;
    }
}
