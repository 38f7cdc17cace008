/*
 * Handles particle collision events for an object, given an array and a separate count.
 */
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public interface ICollisionHandler
	{
		void HandleCollision(GameObject obj, ParticleCollisionEvent[] collision, int collisionCount);
	}
}
