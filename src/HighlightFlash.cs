/*
 * Each time the object is enabled, it stays visible for waitTime seconds and then hides.
 */
using System.Collections;
using UnityEngine;

public class HighlightFlash : MonoBehaviour
{

    [SerializeField]
    float waitTime = 0.5f;

    void Start()
    {
        // OnEnable runs before Start, so this also stops the first coroutine.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        StartCoroutine(HoldOn());
    }

    IEnumerator HoldOn()
    {
        yield return new WaitForSeconds(waitTime);
        gameObject.SetActive(false);
    }
}
