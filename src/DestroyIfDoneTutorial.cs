/*
 * Removes its GameObject on enable once the didTutorial preference key exists.
 */
using UnityEngine;

public class DestroyIfDoneTutorial : MonoBehaviour
{
    void OnEnable()
    {
        if (PlayerPrefs.HasKey("didTutorial") == true)
        {
            Destroy(gameObject);
        }
    }
    
}
