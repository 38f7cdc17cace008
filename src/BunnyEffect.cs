/*
 * Flies a pooled projectile from the shooter to the target along an arc, then spawns a pooled
 * explosion and plays a sound where it lands. DoEffect and the coroutine both check that both
 * players exist and are alive before the flight starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BunnyEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject projectile;
    [SerializeField]
    private GameObject explosion;

    [SerializeField]
    private AnimationCurve arc;

    [SerializeField]
    private AudioSource explosionSound;

    public void DoEffect(NetworkedPlayer target, NetworkedPlayer shooter)
    {
        if (target != null && shooter != null && target.IsAlive() && shooter.IsAlive())
        {
            StartCoroutine(EffectCoroutine(target, shooter));
        }
    }

    /// <summary>
    /// While the target lives, the landing point follows it each frame. If the target dies or goes
    /// away, the projectile finishes at the target's last known position.
    /// </summary>
    private IEnumerator EffectCoroutine(NetworkedPlayer target, NetworkedPlayer shooter)
    {
        if (target == null || shooter == null || !target.IsAlive() || !shooter.IsAlive()) yield break;

        Vector3 endPos = target.transform.position;
        Vector3 startPos = shooter.transform.position;
        Vector3 heightOffset = Vector3.up * 0.5f;
        Vector3 curPos = startPos;

        float t = 0f;

        GameObject proj = ObjectPoolManager.CreatePooled(projectile, startPos + heightOffset, Quaternion.LookRotation(endPos - startPos));
        while (t < 1f)
        {
            yield return new WaitForEndOfFrame();
            if (target != null && target.IsAlive())
            {
                endPos = target.transform.position;
            }
            // t rises by 1.2 per second, so the flight lasts about 0.83 seconds.
            t += Time.deltaTime * 1.2f;
            curPos = Vector3.Lerp(startPos, endPos, t);

            float totalDist = Vector3.Distance(startPos, endPos);
            float curDist = Vector3.Distance(startPos, curPos);
            // curPos is a straight lerp, so curDist / totalDist equals t clamped to 1 and the arc
            // is sampled over 0 to 1. The sample is scaled by 6 and lifted by 0.5: an arc value of
            // 0 gives 0.5 units up, and 1 gives 6.5.
            heightOffset = (arc.Evaluate(curDist / totalDist) * 6f + 0.5f) * Vector3.up;

            proj.transform.position = curPos+heightOffset;
        }
        ObjectPoolManager.DestroyPooled(proj);

        // The explosion spawns at the projectile's last position, height offset included.
        ObjectPoolManager.CreatePooled(explosion, curPos + heightOffset, Quaternion.identity);

        if (explosionSound != null)
        {
            explosionSound.Play();
        }
    }
}
