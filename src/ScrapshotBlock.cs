/*
 * Holds one breakable Scrapshot block: position, size, velocity, material code and hit flags, with
 * its starting health chosen from the material.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class ScrapshotBlock
    {
        public Vector2 Position;
        public Vector2 Size;
        public Vector2 Velocity;
        public int Material;
        public float Health, MaxHealth;
        public bool Destroyed;
        public bool WasHit;
        public ScrapshotBlock(Vector2 position, Vector2 size, int material)
        {
            Position = position;
            Size = size;
            Material = material;
            // Material 3 gives 4.6, material 1 gives 3, material 2 gives 0.8, and any other code
            // gives 1.25.
            MaxHealth = material == 3 ? 4.6f : material == 2 ? .8f : material == 1 ? 3f : 1.25f;
            Health = MaxHealth;
        }
    }
}
