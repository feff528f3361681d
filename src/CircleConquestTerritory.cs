/*
 * Holds one territory's state as public fields, and recomputes two totals from the four unit
 * counts on every read.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class CircleConquestTerritory
    {
        public int Id;
        public string Name;
        public Vector2 MapPosition;
        public int Type;
        public int Owner;
        public int Militia;
        public int Archers;
        public int Knights;
        public int Siege;
        public int Garrison;
        public int FortLevel;
        public int MarketLevel;
        public bool Revealed;

        public int UnitCount { get { return Militia + Archers + Knights + Siege; } }
        /// <summary>
        /// Example: 10 militia, 10 archers and 5 knights give 10 + 13.5 + 10 = 33.5.
        /// </summary>
        public float ArmyStrength { get { return Militia + Archers * 1.35f + Knights * 2.0f + Siege * 2.4f; } }
    }
}
