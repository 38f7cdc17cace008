/*
 * Awake builds the tip pool from localized strings. Enabling wraps CycleTips over a copy of the
 * pool in a new Job, and disabling kills that Job. CycleTips shuffles the copy, then shows each
 * tip for up to nine seconds, fades it, waits one second and moves on, going through the shuffled
 * list ten times. Cycle sets a flag that cuts the current tip short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class manages the tips window. It outputs a random tip from the pool every few seconds.
/// </summary>
public class TipsManager : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Text tipsText;

    private Job cycleJob;
    private string[] tips;
    /// <summary>
    /// Set by Cycle and cleared after each tip, so one call skips only the tip being shown.
    /// </summary>
    private bool cycle;

    private void Awake()
    {
        tips = new string[]{ Localizer.String("gr_113"),
                Localizer.String("gr_114"),
                Localizer.String("gr_115"),
                Localizer.String("gr_116"),
                Localizer.String("gr_117"),
                Localizer.String("gr_118"),
                Localizer.String("gr_119"),
                Localizer.String("gr_120"),
                Localizer.String("gr_121"),
                Localizer.String("gr_122"),
                Localizer.String("gr_123"),
                Localizer.String("gr_124"),
                Localizer.String("gr_125"),
                Localizer.String("gr_126"),
                Localizer.String("gr_127"),
                Localizer.String("gr_128"),
				Localizer.String("gr_129"),
				Localizer.String("gr_130")};
    }

    private void OnEnable()
    {
        if (cycleJob != null)
        {
            cycleJob.Kill();
        }
        // Any earlier Job is killed before a new one is made, and the Job gets a copy of the pool
        // so the shuffle never reorders the tips array itself.
        cycleJob = new Job(CycleTips(new List<string>(tips)), true);
    }

    private void OnDisable()
    {
        if (cycleJob != null)
        {
            cycleJob.Kill();
        }
        cycleJob = null;
    }

    // Performs random shuffle of tips and displays them for an interval
    private IEnumerator CycleTips(List<string> tips)
    {
        if (tips == null || tips.Count == 0)
        {
            yield break;
        }

        // Fisher–Yates shuffle: each position swaps with a random position at or after it, and
        // Random.Range on ints excludes its upper bound, so rand always stays inside the list.
        for (int i = 0; i < tips.Count; i++)
        {
            string t = tips[i];
            int rand = Random.Range(i, tips.Count);
            tips[i] = tips[rand];
            tips[rand] = t;
        }

        // Ten passes over the list, so 18 tips give 180 displays; after that the coroutine ends
        // and no more tips appear.
        for (int i = 0; i < tips.Count * 10; i++)
        {
            ShowTip(tips[i % tips.Count]);
            float waitTime = Time.time + 9;
            // Waits frame by frame instead of with WaitForSeconds, so a Cycle call can end the
            // nine seconds early.
            while (Time.time < waitTime && !cycle)
            {
                yield return new WaitForEndOfFrame();
            }
            cycle = false;
            HideTip();
            yield return new WaitForSeconds(1f);
        }
    }

    private void ShowTip(string tip) {
        // The label prefix is chosen at random between two localized strings, since
        // Random.Range(0, 2) returns 0 or 1.
        tipsText.text = string.Format("{0}: {1}", Random.Range(0, 2) == 0 ? Localizer.String("gr_112", true) : Localizer.String("gr_193", true), tip);
        animator.SetTrigger("Reset");
    }

    private void HideTip()
    {
        animator.SetTrigger("Fade");
    }

    /// <summary>
    /// Switches the cycle to the next tip.
    /// </summary>
    public void Cycle()
    {
        // Read during the display wait; a call made during the one-second gap makes the next tip
        // hide as soon as it is shown.
        cycle = true;
    }
}
