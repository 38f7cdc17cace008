/*
 * Pooled popup that shows one pickup icon with a "+amount" label and plays a grab animation. After
 * three seconds it hides every icon and returns itself to the object pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AmmoPickupUI : MonoBehaviour {
    [SerializeField]
    private GameObject health;
    [SerializeField]
    private GameObject grenade;
    [SerializeField]
    private GameObject smg;
    [SerializeField]
    private GameObject shotgun;
    [SerializeField]
    private GameObject rifle;
    public enum IndicatorType {
        HEALTH,
        GRENADE,
        SMG,
        SHOTGUN,
        RIFLE
    }
    public void Indicate(IndicatorType type, int amount) {
        health.SetActive(false);
        grenade.SetActive(false);
        smg.SetActive(false);
        shotgun.SetActive(false);
        rifle.SetActive(false);
        switch (type) {
            case IndicatorType.HEALTH:
                health.SetActive(true);
                break;
            case IndicatorType.GRENADE:
                grenade.SetActive(true);
                break;
            case IndicatorType.SMG:
                smg.SetActive(true);
                break;
            case IndicatorType.SHOTGUN:
                shotgun.SetActive(true);
                break;
            case IndicatorType.RIFLE:
                rifle.SetActive(true);
                break;
        }

        // Only texts under active objects are updated, which includes the icon just enabled. For
        // amount 30 they read "+30".
        foreach (Text text in GetComponentsInChildren<Text>(false)) {
            text.text = string.Format("+{0}", amount);
        }

        // Uses the first Animator found under this object.
        GetComponentInChildren<Animator>().SetTrigger("Grab");
        StartCoroutine(WaitThenRecycle(3f));
    }

    IEnumerator WaitThenRecycle(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        // Clears the icons before pooling, so a reused popup starts with none showing.
        health.SetActive(false);
        grenade.SetActive(false);
        smg.SetActive(false);
        shotgun.SetActive(false);
        rifle.SetActive(false);
        ObjectPoolManager.DestroyPooled(gameObject);
    }
}
