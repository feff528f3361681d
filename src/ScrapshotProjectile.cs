using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class ScrapshotProjectile
    {
        // Type 0 is the plain Scrap Ball; the special shots come in this order in the ammo slots.
        public const int Shock = 1, Boom = 2, Splitter = 3;
        public Vector2 Position;
        public Vector2 Velocity;
        public int Type;
        public float Age;
        public bool HasSplit;
        /// <summary>
        /// Pass hasSplit true for fragments so they do not split again.
        /// </summary>
        public ScrapshotProjectile(Vector2 position, Vector2 velocity, int type, bool hasSplit = false)
        {
            Position = position;
            Velocity = velocity;
            Type = type;
            HasSplit = hasSplit;
        }
    }
}
