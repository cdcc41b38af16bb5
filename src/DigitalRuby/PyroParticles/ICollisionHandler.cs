using UnityEngine;

namespace DigitalRuby.PyroParticles
{
    /// <summary>
    /// Receives the collisions that FireCollisionForwardScript forwards; its user hands one in.
    /// </summary>
    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, Collision col);
    }
}
