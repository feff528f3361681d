/*
 * Holds one Scrapshot target; a boss gets a larger box and health that grows with the level.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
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
            // Integer division means a boss has 3 health below level 10 and 4 from level 10 to 14,
            // rising one more every five levels; a normal target has 1.
            MaxHealth = isBoss ? 3 + Mathf.Max(0, level / 5 - 1) : 1;
            Health = MaxHealth;
        }
    }
}
