/*
 * Each frame, writes the special-offer countdown string into this object's Text, or hides the
 * parent object once the offer is no longer available.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferTimer : MonoBehaviour
{

    Text timer;
    TorrinexTimer torrinexTimer;

    void Start()
    {
        timer = GetComponent<Text>();
        torrinexTimer = TorrinexTimer.Instance();
    }

    void Update()
    {

        if (torrinexTimer.SpecialOfferAvailable())
        {
            timer.text = TorrinexTimer.Instance().GetSOTimerString();
        }
        else
        {
            // Deactivating the parent also deactivates this object, so Update stops and the
            // countdown stays hidden unless something reactivates it.
            gameObject.transform.parent.gameObject.SetActive(false);
        }

    }

}
