/*
 * Plays a sheen at random intervals by toggling the animator's Swipe flag in unscaled time. The
 * first swipe after enabling waits 2–6 seconds and later ones wait 1–3; Update restarts the timer,
 * which clears the flag at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISheen : MonoBehaviour
{
    [SerializeField]
    private Animator anim;
    private float startDelay;

    private void OnEnable()
    {
        startDelay = Random.Range(1f, 3f);
        StartCoroutine(WaitTimer());
    }

    private void Update()
    {
        if (anim.GetBool("Swipe"))
        {
            StartCoroutine(WaitTimer());
        }
    }

    private IEnumerator WaitTimer()
    {
        anim.SetBool("Swipe", false);
        yield return new WaitForSecondsRealtime(Random.Range(1 + startDelay, 3 + startDelay));
        startDelay = 0;
        anim.SetBool("Swipe", true);
    }
}
