/*
 * Passes each physics collision this object receives to an assigned handler, together with this
 * GameObject.
 */
using UnityEngine;
using Pathfinding;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Serialization;
using Pathfinding.Util;

namespace DigitalRuby.PyroParticles
{
    public class FireCollisionForwardScript : MonoBehaviour
    {
        public ICollisionHandler CollisionHandler;
		
		public void OnCollisionEnter(Collision col)
		{
			// CollisionHandler must be assigned before the first collision, because it is called
			// without a null check.
			CollisionHandler.HandleCollision(gameObject, col);
		}
    }
}
