/*
 * Hides itself on enable when noAds is 1 or popup ads are off.
 */
using UnityEngine;

public class HideAdUI : MonoBehaviour
{
    void OnEnable()
    {
        if (AdController.noAds == 1 || !ServerSideSettings.CurrentSettings().UsePopupAds())
        {
            gameObject.SetActive(false);
        }
    }
}
