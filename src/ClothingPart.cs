/*
 * Marks a clothing piece with its clothing type and male flag.
 */
using UnityEngine;

public class ClothingPart : MonoBehaviour {

    [SerializeField]
    public Clothing.Type type;

    [SerializeField]
    public bool male = false;
}
