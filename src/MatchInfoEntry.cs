/*
 * A scoreboard row that serves as its own template. MakeCopy clones this object under the same
 * parent, copies the player and AI view id from a ScoreboardEntry, and calls RefreshVisuals on the
 * copy. SetLayerRecursively sets a layer on an object and all its descendants.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchInfoEntry : MonoBehaviour
{
    [SerializeField] Transform visualTransform;

    [SerializeField] Text nameText;
    [SerializeField] Text killsText;
    [SerializeField] Text deathsText;
    [SerializeField] Text aiText;
    [SerializeField] Text pingText;

    public PhotonPlayer player;
    public int aiPhotonViewId;

    public MatchInfoEntry MakeCopy(ScoreboardEntry se)
    {
        MatchInfoEntry clone = Instantiate(gameObject).GetComponent<MatchInfoEntry>();
        clone.transform.SetParent(transform.parent);

        // SetParent keeps world position by default, so local position and scale are copied
        // afterwards to match the template. SetActive(true) makes the clone show even when the
        // template is kept inactive.
        clone.transform.localPosition = transform.localPosition;
        clone.transform.localScale = transform.localScale;
        clone.gameObject.SetActive(true);

        clone.player = se.player;
        clone.aiPhotonViewId = se.aiPhotonViewId;
        clone.RefreshVisuals();

        return clone;
    }

    public void RefreshVisuals()
    {
    }

    /// <summary>
    /// Recurses depth first through child transforms, skipping a null object or child rather than
    /// failing.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
