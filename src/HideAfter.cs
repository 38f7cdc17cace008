/*
 * Turns its object off `after` seconds after each enable; the timer restarts with every enable.
 */
using System.Collections;
using UnityEngine;

public class HideAfter : MonoBehaviour
{

    [SerializeField]
    float after;

    void OnEnable()
    {
        StartCoroutine(WaitThenHide(after));
    }

    IEnumerator WaitThenHide(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        gameObject.SetActive(false);
    }
}
