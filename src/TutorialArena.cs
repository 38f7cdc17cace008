/*
 * Arena subclass adding no members, so it behaves exactly as Arena.
 */
using UnityEngine;

public class TutorialArena : Arena
{

}
