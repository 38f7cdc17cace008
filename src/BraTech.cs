/*
 * Tints every child mesh, active or inactive, with one shared colored material, and destroys
 * renderer materials when the object is destroyed.
 */
using UnityEngine;

public class BraTech : MonoBehaviour {

    public Material Colorize(Color color)
    {
        Material mat = null;
        foreach (MeshRenderer rend in GetComponentsInChildren<MeshRenderer>(true))
        {
            if (mat != null)
            {
                rend.sharedMaterial = mat;
            }
            else
            {
                // Reading material gives the first renderer its own instance, so the tint does not
                // change the asset. Later renderers share that instance, and null is returned when
                // there are no renderers.
                rend.material.color = color;
                mat = rend.material;
            }
        }

        return mat;
    }

    void OnDestroy()
    {
        foreach (MeshRenderer rend in GetComponentsInChildren<MeshRenderer>(true))
        {
            Destroy(rend.material);
        }
    }
}
