/*
 * Marks a transform as an attack point; Body picks the highest priority.
 */
using UnityEngine;

public class AttackTransform : MonoBehaviour {
	[SerializeField] public int priority;



}
