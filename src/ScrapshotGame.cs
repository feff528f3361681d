using UnityEngine;

namespace Zenmeren.REPOArcade
{
    /// <summary>
    /// A breakable block; the material sets its health. Material 3 is toughest at 4.6, 2 is weakest
    /// at 0.8, and unknown values get 1.25.
    /// </summary>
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
            MaxHealth = material == 3 ? 4.6f : material == 2 ? .8f : material == 1 ? 3f : 1.25f;
            Health = MaxHealth;
        }
    }

    internal sealed class ScrapshotTarget
    {
        public Vector2 Position;
        public Vector2 Size;
        public Vector2 Velocity;
        public float Health, MaxHealth;
        public bool Destroyed;
        public bool IsBoss;
        public ScrapshotTarget(Vector2 position, bool isBoss, int level = 1)
        {
            Position = position;
            IsBoss = isBoss;
            Size = isBoss ? new Vector2(3.5f, 3.8f) : new Vector2(2.55f, 2.65f);
            // Boss health uses integer division: levels 1 to 9 give 3, 10 to 14 give 4, 15 give 5.
            // Normal targets always have 1.
            MaxHealth = isBoss ? 3 + Mathf.Max(0, level / 5 - 1) : 1;
            Health = MaxHealth;
        }
    }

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
