/*
 * Each frame, shifts the main texture offset of every renderer under this object by the set speeds
 * times the frame time.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour {

    [SerializeField]
    private float verticalSpeed;
    [SerializeField]
    private float horizontalSpeed = 1;

    private void Update()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            // Renderer.material gives each renderer its own material instance, so the shared
            // material is not shifted.
            r.material.mainTextureOffset += new Vector2(horizontalSpeed * Time.deltaTime, verticalSpeed * Time.deltaTime);
        }
    }
}
