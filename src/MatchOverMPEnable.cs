/*
 * A component with no behavior of its own; it only marks its object.
 */
using UnityEngine;

public class MatchOverMPEnable : MonoBehaviour
{

}
