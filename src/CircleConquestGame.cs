/*
 * Runs a single-player conquest game on a fixed map of 15 connected circles, where the player, a
 * rival kingdom and a boss hold territory. StartCampaign builds the map, the starting armies and
 * the resources, and must run first: with no territories, the first Tick ends the game at once.
 * Player input comes through ClickTerritory, Recruit, BuildFort and BuildMarket, which all act on
 * SelectedTerritory. Tick drives timed income and rival turns. Player and rival attacks both go
 * through ResolveAttack, which moves units, changes owners, updates the score and sets the shared
 * Message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class CircleConquestGame
    {
        /// <summary>
        /// Fixed size of the map; Positions and Names each hold exactly this many entries, indexed
        /// by territory id.
        /// </summary>
        public const int TerritoryCount = 15;
        /// <summary>
        /// Map coordinates per territory id, each component in the 0–1 range.
        /// </summary>
        private static readonly Vector2[] Positions =
        {
            new Vector2(.06f,.50f), new Vector2(.18f,.26f), new Vector2(.18f,.50f), new Vector2(.18f,.74f),
            new Vector2(.31f,.12f), new Vector2(.33f,.35f), new Vector2(.34f,.62f), new Vector2(.31f,.87f),
            new Vector2(.48f,.23f), new Vector2(.49f,.49f), new Vector2(.48f,.75f), new Vector2(.65f,.16f),
            new Vector2(.65f,.42f), new Vector2(.65f,.70f), new Vector2(.84f,.49f)
        };
        /// <summary>
        /// Undirected connections as id pairs, 23 in all, with no self-links. IsAdjacent and fog
        /// reveal depend on this list.
        /// </summary>
        private static readonly int[][] Edges =
        {
            new[]{0,1},new[]{0,2},new[]{0,3},
            new[]{1,4},new[]{1,5},new[]{2,5},new[]{2,6},new[]{3,6},new[]{3,7},
            new[]{4,8},new[]{5,8},new[]{5,9},new[]{6,9},new[]{6,10},new[]{7,10},
            new[]{8,11},new[]{8,12},new[]{9,12},new[]{9,13},new[]{10,13},
            new[]{11,14},new[]{12,14},new[]{13,14}
        };
        private static readonly string[] Names =
        {
            "Home Circle","Moss Ring","Brook Meadow","Fern Hollow","Copper Rise",
            "Old Watch","Sunfield","Tangle Grove","Iron Pass","Kingfisher Vale",
            "Amber Farm","Redoubt Peak","Goldwell","Ashen Fields","Iron Crown"
        };

        /// <summary>
        /// Indexed by territory id, because StartCampaign adds territories in id order.
        /// </summary>
        private readonly List<CircleConquestTerritory> _territories = new List<CircleConquestTerritory>();
        /// <summary>
        /// Replaced with a freshly seeded instance on every StartCampaign.
        /// </summary>
        private System.Random _rng = new System.Random();
        private float _incomeTimer;
        private float _aiTimer;
        private int _aiCycle;
        /// <summary>
        /// Zero means no challenge; a positive value adds a capture-count win condition in
        /// ResolveAttack.
        /// </summary>
        private int _challengeCaptureGoal;

        public IList<CircleConquestTerritory> Territories => _territories;
        public int SelectedTerritory { get; private set; }
        public int Food { get; private set; }
        public int Wood { get; private set; }
        public int Iron { get; private set; }
        public int Gold { get; private set; }
        public int Score { get; private set; }
        public int TerritoriesCaptured { get; private set; }
        public int BossesDefeated { get; private set; }
        public bool IsGameOver { get; private set; }
        public bool IsWon { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// Counts circles with owner 1. Tick uses a count of zero to end the game.
        /// </summary>
        public int PlayerTerritories
        {
            get
            {
                var count = 0;
                for (int i = 0; i < _territories.Count; i++)
                    if (_territories[i].Owner == 1) count++;
                return count;
            }
        }

        public static int ConnectionCount => Edges.Length;
        public static int EdgeFrom(int index) => Edges[index][0];
        public static int EdgeTo(int index) => Edges[index][1];
        /// <summary>
        /// Returns null for out-of-range ids, including the -1 that SelectedTerritory takes after a
        /// loss, so callers check for null rather than the index.
        /// </summary>
        public CircleConquestTerritory GetTerritory(int id) => id < 0 || id >= _territories.Count ? null : _territories[id];

        /// <summary>
        /// Next(6) gives 0–5, and 5 is remapped to 6. Random circles therefore never become the
        /// crown fortress type, and plains, forest, iron mine, farm, treasure and ruins are equally
        /// likely.
        /// </summary>
        private int RandomTerrainType()
        {
            var value = _rng.Next(6);
            return value == 5 ? 6 : value;
        }

        public void StartCampaign(int challengeCaptureGoal = 0)
        {
            _territories.Clear();
            // Seed mixes the tick count with the current millisecond, so two campaigns started
            // close together still get different maps.
            _rng = new System.Random(Environment.TickCount ^ (DateTime.Now.Millisecond * 7919));
            _incomeTimer = 0f;
            _aiTimer = 0f;
            _aiCycle = 0;
            _challengeCaptureGoal = Math.Max(0, challengeCaptureGoal);
            // Starting stock; it pays for one militia batch plus a fort, or a first market level,
            // straight away.
            Food = 56;
            Wood = 38;
            Iron = 22;
            Gold = 42;
            Score = 0;
            TerritoriesCaptured = 0;
            BossesDefeated = 0;
            IsGameOver = false;
            IsWon = false;
            SelectedTerritory = 0;
            Message = _challengeCaptureGoal > 0
                ? "Challenge objective: capture " + _challengeCaptureGoal + " territories."
                : "A new kingdom rises. Capture neutral circles, defeat rival kingdoms, and take the Iron Crown.";

            for (int id = 0; id < TerritoryCount; id++)
            {
                // Id 0 is always plains and the last id is always the crown fortress type; every
                // other circle is random.
                var type = id == 0 ? 0 : id == TerritoryCount - 1 ? 5 : RandomTerrainType();
                // Neutral garrison is 1–4, plus one on treasure circles (up to 5). Iron mines and
                // treasure circles have a one-in-three chance of a level-1 fort.
                var territory = new CircleConquestTerritory
                {
                    Id = id,
                    Name = Names[id],
                    MapPosition = Positions[id],
                    Type = type,
                    Owner = 0,
                    Garrison = 1 + _rng.Next(4) + (type == 4 ? 1 : 0),
                    FortLevel = (type == 2 || type == 4) && _rng.Next(3) == 0 ? 1 : 0
                };
                _territories.Add(territory);
            }

            var home = _territories[0];
            home.Owner = 1;
            // Owned circles hold units in the four army fields; Garrison is only for neutrals, so
            // it is zeroed on every starting holding.
            home.Garrison = 0;
            home.FortLevel = 1;
            home.Militia = 12;
            home.Archers = 5;
            home.Knights = 2;
            home.Siege = 0;

            // Rival starting circles; only the first one, id 5, starts with a fort.
            var rivalStarts = new[] { 5, 10, 11 };
            for (int i = 0; i < rivalStarts.Length; i++)
            {
                var rival = _territories[rivalStarts[i]];
                rival.Owner = 2;
                rival.Garrison = 0;
                rival.FortLevel = i == 0 ? 1 : 0;
                rival.Militia = 5 + _rng.Next(3);
                rival.Archers = 2 + _rng.Next(2);
                rival.Knights = _rng.Next(2);
                rival.Siege = 0;
            }

            // Id 14 is the boss. Type is set again here even though the loop already gave the last
            // id type 5.
            var crown = _territories[14];
            crown.Owner = 3;
            crown.Type = 5;
            crown.Garrison = 0;
            crown.FortLevel = 2;
            crown.Militia = 10;
            crown.Archers = 8;
            crown.Knights = 6;
            crown.Siege = 3;

            // Reveals home and its neighbours before the first frame.
            RevealFromPlayerTerritories();
        }

        /// <summary>
        /// Linear scan of the edge list, true in either direction. A circle is never adjacent to
        /// itself, because no edge links an id to itself.
        /// </summary>
        public static bool IsAdjacent(int first, int second)
        {
            for (int i = 0; i < Edges.Length; i++)
                if ((Edges[i][0] == first && Edges[i][1] == second) ||
                    (Edges[i][0] == second && Edges[i][1] == first))
                    return true;
            return false;
        }

        public void ClickTerritory(int targetId, bool sendAll)
        {
            ClickTerritory(targetId, sendAll, false);
        }

        /// <summary>
        /// Routes a click. On an owned circle it either moves troops (move mode with a different
        /// owned selection) or changes the selection. On any other circle it attacks from the
        /// selection, sending everything or about half.
        /// </summary>
        public void ClickTerritory(int targetId, bool sendAll, bool moveArmy)
        {
            if (IsGameOver) return;
            var target = GetTerritory(targetId);
            if (target == null) return;
            var selected = GetTerritory(SelectedTerritory);

            if (target.Owner == 1)
            {
                // Only a move between two different owned circles counts. Clicking the selected
                // circle again, or clicking with nothing owned selected, falls through to plain
                // selection.
                if (moveArmy && selected != null && selected.Owner == 1 && selected.Id != target.Id)
                {
                    if (!IsAdjacent(selected.Id, target.Id))
                    {
                        Message = "Army movement requires a connecting owned circle.";
                        return;
                    }
                    TransferArmy(selected, target, sendAll);
                    return;
                }

                SelectedTerritory = targetId;
                Message = target.Name + " selected. Recruit, build, or choose an adjacent territory.";
                return;
            }

            // Move mode never attacks, so clicks on enemy or neutral circles are rejected here.
            if (moveArmy)
            {
                Message = "Move mode is active. Choose an adjacent owned circle, or switch back to Attack mode.";
                return;
            }

            // Covers a selection of -1 after the home circle falls and a selected circle that a
            // rival has since taken.
            if (selected == null || selected.Owner != 1)
            {
                Message = "Select one of your own teal circles first.";
                return;
            }
            if (!IsAdjacent(selected.Id, target.Id))
            {
                Message = "That circle is not connected to " + selected.Name + ". Capture a connecting circle first.";
                return;
            }

            // The 0.52 ratio gives a partial send in TakeUnits. A ratio of 1 reaches its ≥0.99
            // branch and empties the source.
            ResolveAttack(selected, target, 1, sendAll ? 1f : .52f);
        }

        /// <summary>
        /// Moves each unit type separately. The selection follows the troops so that a further move
        /// can chain onward. If nothing moves, neither circle changes.
        /// </summary>
        private void TransferArmy(CircleConquestTerritory source, CircleConquestTerritory target, bool sendAll)
        {
            var movedMilitia = TakeTransferUnits(ref source.Militia, sendAll);
            var movedArchers = TakeTransferUnits(ref source.Archers, sendAll);
            var movedKnights = TakeTransferUnits(ref source.Knights, sendAll);
            var movedSiege = TakeTransferUnits(ref source.Siege, sendAll);
            var moved = movedMilitia + movedArchers + movedKnights + movedSiege;
            if (moved <= 0)
            {
                Message = "No troops can be moved from " + source.Name + ".";
                return;
            }

            target.Militia += movedMilitia;
            target.Archers += movedArchers;
            target.Knights += movedKnights;
            target.Siege += movedSiege;
            SelectedTerritory = target.Id;
            Message = "Moved " + moved + " troops from " + source.Name + " to " + target.Name + ".";
        }

        /// <summary>
        /// With sendAll false it takes half, rounded down and at least one, but always leaves one
        /// behind. 5 moves 2 and keeps 3; 2 moves 1 and keeps 1; 1 moves none.
        /// </summary>
        private static int TakeTransferUnits(ref int available, bool sendAll)
        {
            if (available <= 0) return 0;
            int moving;
            if (sendAll)
                moving = available;
            else
            {
                moving = available <= 1 ? 0 : Math.Max(1, Mathf.FloorToInt(available * .5f));
                moving = Math.Min(moving, Math.Max(0, available - 1));
            }
            available -= moving;
            return moving;
        }

        /// <summary>
        /// Type codes: 0 militia (two per purchase), 1 archer, 2 knight, 3 siege. Resources are
        /// checked in full before any is spent, so a failed purchase costs nothing. New units go to
        /// the selected owned circle.
        /// </summary>
        public bool Recruit(int type)
        {
            if (IsGameOver) return false;
            var city = GetTerritory(SelectedTerritory);
            if (city == null || city.Owner != 1)
            {
                Message = "Select an owned circle before recruiting.";
                return false;
            }
            switch (type)
            {
                case 0:
                    if (Food < 12 || Wood < 4) { Message = "Militia costs 12 food and 4 wood."; return false; }
                    Food -= 12; Wood -= 4; city.Militia += 2; Message = "Recruited two militia in " + city.Name + "."; return true;
                case 1:
                    if (Food < 12 || Wood < 10) { Message = "Archers cost 12 food and 10 wood."; return false; }
                    Food -= 12; Wood -= 10; city.Archers += 1; Message = "Recruited an archer in " + city.Name + "."; return true;
                case 2:
                    if (Food < 20 || Iron < 12 || Gold < 10) { Message = "Knights cost 20 food, 12 iron, and 10 gold."; return false; }
                    Food -= 20; Iron -= 12; Gold -= 10; city.Knights += 1; Message = "Recruited a knight in " + city.Name + "."; return true;
                case 3:
                    if (Wood < 18 || Iron < 15 || Gold < 12) { Message = "Siege units cost 18 wood, 15 iron, and 12 gold."; return false; }
                    Wood -= 18; Iron -= 15; Gold -= 12; city.Siege += 1; Message = "Recruited a siege unit in " + city.Name + "."; return true;
            }
            Message = "Unknown unit type.";
            return false;
        }

        /// <summary>
        /// Fort levels run 0–3 at a flat cost per level. Forts raise defence by 3 per level in
        /// ResolveAttack and AiTurn.
        /// </summary>
        public bool BuildFort()
        {
            if (IsGameOver) return false;
            var city = GetTerritory(SelectedTerritory);
            if (city == null || city.Owner != 1)
            {
                Message = "Select an owned circle before building.";
                return false;
            }
            if (city.FortLevel >= 3)
            {
                Message = "This circle already has a maximum-level fort.";
                return false;
            }
            if (Wood < 22 || Iron < 8)
            {
                Message = "A fort upgrade costs 22 wood and 8 iron.";
                return false;
            }
            Wood -= 22;
            Iron -= 8;
            city.FortLevel += 1;
            Message = "Fort upgraded in " + city.Name + " to level " + city.FortLevel + ".";
            return true;
        }

        public bool BuildMarket()
        {
            if (IsGameOver) return false;
            var city = GetTerritory(SelectedTerritory);
            if (city == null || city.Owner != 1)
            {
                Message = "Select an owned circle before building a market.";
                return false;
            }
            if (city.MarketLevel >= 3)
            {
                Message = "This circle's market is already level 3.";
                return false;
            }
            // Cost grows with the current level: level 0→1 costs 18 wood and 12 gold, 1→2 costs 28
            // and 20, and 2→3 costs 38 and 28.
            var woodCost = 18 + (city.MarketLevel * 10);
            var goldCost = 12 + (city.MarketLevel * 8);
            if (Wood < woodCost || Gold < goldCost)
            {
                Message = "Market upgrade costs " + woodCost + " wood and " + goldCost + " gold.";
                return false;
            }
            Wood -= woodCost;
            Gold -= goldCost;
            city.MarketLevel += 1;
            Message = "Market in " + city.Name + " upgraded to level " + city.MarketLevel + ". Resource income increased.";
            return true;
        }

        public void Tick(float delta)
        {
            if (IsGameOver) return;
            // Clamping to 0.08 s keeps a long frame or pause from firing many income or rival
            // turns at once. The timer stays below 2.48 before the subtraction, so the loop body
            // runs at most once per call.
            delta = Mathf.Clamp(delta, 0f, .08f);
            _incomeTimer += delta;
            while (_incomeTimer >= 2.4f)
            {
                _incomeTimer -= 2.4f;
                CollectIncome();
            }
            _aiTimer += delta;
            // A rival turn every 7.5 s of clamped time; the leftover carries over rather than
            // resetting.
            if (_aiTimer >= 7.5f)
            {
                _aiTimer -= 7.5f;
                AiTurn();
            }
            // Checked after the rival turn, so a capture of the last circle ends the game in the
            // same tick. A selection of -1 makes every later GetTerritory lookup return null.
            if (PlayerTerritories <= 0)
            {
                IsGameOver = true;
                IsWon = false;
                SelectedTerritory = -1;
                Message = "Your last circle fell. The rivals have claimed your kingdom.";
            }
        }

        /// <summary>
        /// Sums income over player circles only. Each gives 1 food and 1 + 2×market gold, plus a
        /// terrain bonus. For example, a forest at market level 1 yields 1 food, 3 gold and 4 wood.
        /// Each stock is capped at 999.
        /// </summary>
        private void CollectIncome()
        {
            int food = 0, wood = 0, iron = 0, gold = 0;
            for (int i = 0; i < _territories.Count; i++)
            {
                var territory = _territories[i];
                if (territory.Owner != 1) continue;
                food += 1;
                gold += 1 + territory.MarketLevel * 2;
                switch (territory.Type)
                {
                    case 1:
                        wood += 3 + territory.MarketLevel;
                        break;
                    case 2:
                        iron += 2 + territory.MarketLevel;
                        gold += 2;
                        break;
                    case 3:
                        food += 3 + territory.MarketLevel;
                        break;
                    case 4:
                        gold += 4 + territory.MarketLevel * 2;
                        break;
                    case 5:
                        gold += 3;
                        break;
                    case 6:
                        iron += 1 + territory.MarketLevel;
                        gold += 2 + territory.MarketLevel;
                        break;
                }
            }
            Food = Math.Min(999, Food + food);
            Wood = Math.Min(999, Wood + wood);
            Iron = Math.Min(999, Iron + iron);
            Gold = Math.Min(999, Gold + gold);
        }

        /// <summary>
        /// First grows every rival circle, with unit caps based on UnitCount and extra archers,
        /// knights and forts on every 3rd, 4th and 5th cycle; forts stop at level 2. Then it picks
        /// a single attack.
        /// </summary>
        private void AiTurn()
        {
            _aiCycle++;
            for (int i = 0; i < _territories.Count; i++)
            {
                var territory = _territories[i];
                if (territory.Owner != 2) continue;
                if (territory.UnitCount < 24) territory.Militia += 1;
                if (_aiCycle % 3 == 0 && territory.UnitCount < 20) territory.Archers += 1;
                if (_aiCycle % 4 == 0 && territory.UnitCount < 22) territory.Knights += 1;
                if (_aiCycle % 5 == 0 && territory.FortLevel < 2) territory.FortLevel += 1;
            }

            CircleConquestTerritory bestSource = null;
            CircleConquestTerritory bestTarget = null;
            float bestScore = -1f;
            // Pass 0 considers only neutral targets. Pass 1, on player circles, runs only if pass
            // 0 found nothing scoring above -1. The boss circle is never a target.
            for (int pass = 0; pass < 2 && bestTarget == null; pass++)
            {
                for (int s = 0; s < _territories.Count; s++)
                {
                    var source = _territories[s];
                    if (source.Owner != 2) continue;
                    for (int t = 0; t < _territories.Count; t++)
                    {
                        var target = _territories[t];
                        if (target.Owner != (pass == 0 ? 0 : 1) || !IsAdjacent(source.Id, target.Id)) continue;
                        // Same defence formula as ResolveAttack minus the boss bonus. Example:
                        // with an army strength of 0, a plains neutral with garrison 2 defends at
                        // 2.7, so a source of strength 10 scores 7.5 - 1.134 ≈ 6.37.
                        var defense = target.ArmyStrength + target.Garrison * 1.35f + target.FortLevel * 3.0f + TerrainDefenseBonus(target.Type);
                        var terrainReward = target.Type == 4 ? 7f : target.Type == 2 ? 5f : target.Type == 6 ? 4f : target.Type == 1 ? 2f : 0f;
                        var value = source.ArmyStrength * .75f + terrainReward - defense * .42f;
                        if (target.Owner == 1) value += 1.5f;
                        if (value > bestScore)
                        {
                            bestScore = value;
                            bestSource = source;
                            bestTarget = target;
                        }
                    }
                }
            }
            if (bestSource != null && bestTarget != null)
                ResolveAttack(bestSource, bestTarget, 2, .56f);
            // Re-run after a rival capture, although reveal only ever adds, so lost circles stay
            // visible.
            RevealFromPlayerTerritories();
        }

        /// <summary>
        /// Shared combat for player (owner 1) and rival (owner 2). It takes part of the source
        /// army, compares randomised attack and defence, and then either hurts the defenders and
        /// sends part of the attackers back, or hands the target over with part of the attackers as
        /// occupiers. Units not returned or placed are lost.
        /// </summary>
        private void ResolveAttack(CircleConquestTerritory source, CircleConquestTerritory target, int attackerOwner, float sendRatio)
        {
            var attackMilitia = TakeUnits(ref source.Militia, sendRatio);
            var attackArchers = TakeUnits(ref source.Archers, sendRatio);
            var attackKnights = TakeUnits(ref source.Knights, sendRatio);
            var attackSiege = TakeUnits(ref source.Siege, sendRatio);
            // Weights: militia 1, archer 1.35, knight 2, siege 2.4. For example, 5 militia, 2
            // archers and 1 knight give 9.7, and 9.94 against a neutral with the archer bonus.
            // Against any fort each siege unit counts 3.55.
            var attackPower = attackMilitia + attackArchers * 1.35f + attackKnights * 2.0f + attackSiege * 2.4f;
            if (target.FortLevel > 0) attackPower += attackSiege * 1.15f;
            if (target.Owner == 0) attackPower += attackArchers * .12f;
            // The units were already taken out of source, but an empty attack takes nothing, so no
            // state changes except the message.
            if (attackPower <= .01f)
            {
                Message = "No troops were available in " + source.Name + ". Recruit an army before attacking.";
                return;
            }

            var defensePower = target.ArmyStrength + target.Garrison * 1.35f + target.FortLevel * 3.0f + TerrainDefenseBonus(target.Type);
            if (target.Owner == 3) defensePower += 10f;

            // Attack varies by ±12% and defence by ±10%, and defence is floored at 1 so an empty
            // target still needs a real attack.
            var attackRoll = attackPower * (.88f + (float)_rng.NextDouble() * .24f);
            var defenseRoll = Mathf.Max(1f, defensePower) * (.9f + (float)_rng.NextDouble() * .2f);
            if (attackRoll < defenseRoll)
            {
                // Defender losses grow with how close the attack came. A neutral loses at least
                // one garrison while it has any. Owned defenders lose 8–40% of each unit type.
                var lossRatio = Mathf.Clamp01((attackPower / Mathf.Max(1f, defensePower)) * .30f);
                if (target.Owner == 0)
                    target.Garrison = Math.Max(0, target.Garrison - Math.Max(1, Mathf.RoundToInt(target.Garrison * lossRatio)));
                else ApplyLosses(target, Mathf.Clamp(lossRatio * .45f, .08f, .40f));
                // attackRoll is below defenseRoll here, so the raw ratio is 0.18–0.44 and the
                // clamp caps it at 0.43. Returning units are rounded down.
                var retreatRatio = Mathf.Clamp(.18f + (attackRoll / Mathf.Max(1f, defenseRoll)) * .26f, .18f, .43f);
                source.Militia += Mathf.FloorToInt(attackMilitia * retreatRatio);
                source.Archers += Mathf.FloorToInt(attackArchers * retreatRatio);
                source.Knights += Mathf.FloorToInt(attackKnights * retreatRatio);
                source.Siege += Mathf.FloorToInt(attackSiege * retreatRatio);
                Message = (attackerOwner == 1 ? "Attack repelled at " : "Rival attack repelled at ") + target.Name + ". Defenders took casualties; some attackers retreated to " + source.Name + ".";
                return;
            }

            var loser = target.Owner;
            target.Owner = attackerOwner;
            target.Garrison = 0;
            // A capture knocks the fort down one level, not below 0, and any garrison is removed.
            target.FortLevel = Math.Max(0, target.FortLevel - 1);
            target.Militia = 0;
            target.Archers = 0;
            target.Knights = 0;
            target.Siege = 0;
            // Share of the attackers that occupy the target. The margin term is between 0 and 1,
            // so the raw range is 0.45–0.77 before the clamp. Example: attackRoll 12 against 6
            // gives 0.45 + 0.5×0.32 = 0.61, so 5 militia become round(3.05) = 3.
            var occupyUnits = Mathf.Clamp(.45f + ((attackRoll - defenseRoll) / Mathf.Max(1f, attackRoll)) * .32f, .42f, .76f);
            target.Militia = Mathf.RoundToInt(attackMilitia * occupyUnits);
            target.Archers = Mathf.RoundToInt(attackArchers * occupyUnits);
            target.Knights = Mathf.RoundToInt(attackKnights * occupyUnits);
            target.Siege = Mathf.RoundToInt(attackSiege * occupyUnits);
            // Rounding can leave no units at all; one militia is placed so the new owner holds the
            // circle with a unit.
            if (target.UnitCount == 0) target.Militia = 1;

            if (attackerOwner == 1)
            {
                TerritoriesCaptured++;
                // Score rises with terrain type, plus 45 for a rival circle and 300 for the boss.
                // Taking a rival treasure circle gives 80 + 60 + 45 = 185.
                Score += 80 + target.Type * 15 + (loser == 2 ? 45 : 0) + (loser == 3 ? 300 : 0);
                SelectedTerritory = target.Id;
                RevealFromPlayerTerritories();
                Message = "Victory! " + target.Name + " is now yours. Captured circles: " + TerritoriesCaptured + ".";
                // Taking the boss circle wins at once. The challenge goal is only checked when
                // this capture is not the boss.
                if (target.Id == 14 || loser == 3)
                {
                    BossesDefeated++;
                    IsWon = true;
                    IsGameOver = true;
                    Message = "The Iron Crown has fallen. Your kingdom has conquered the realm!";
                }
                else if (_challengeCaptureGoal > 0 && TerritoriesCaptured >= _challengeCaptureGoal)
                {
                    IsWon = true;
                    IsGameOver = true;
                    Message = "Challenge objective complete: " + TerritoriesCaptured + " territories captured.";
                }
            }
            else
            {
                Message = "The rival kingdom captured " + target.Name + ".";
                // Only the home circle clears the selection. Another selected circle taken by the
                // rival stays selected, and the owner checks elsewhere reject actions from it.
                if (target.Id == 0 && target.Owner == 2) SelectedTerritory = -1;
            }
        }

        private static float TerrainDefenseBonus(int type)
        {
            switch (type)
            {
                case 1: return 2f;
                case 2: return 1f;
                case 4: return 2.5f;
                case 5: return 7f;
                case 6: return 1.5f;
                default: return 0f;
            }
        }

        /// <summary>
        /// Same rule as TakeTransferUnits with a variable ratio. At 0.52, 10 units send 5 and keep
        /// 5; a ratio of 0.99 or more sends everything.
        /// </summary>
        private static int TakeUnits(ref int available, float ratio)
        {
            if (available <= 0) return 0;
            int moving;
            if (ratio >= .99f)
                moving = available;
            else
            {
                moving = available <= 1 ? 0 : Math.Max(1, Mathf.FloorToInt(available * ratio));
                moving = Math.Min(moving, Math.Max(0, available - 1));
            }
            available -= moving;
            return moving;
        }

        /// <summary>
        /// Each type is scaled down and rounded down separately. A single unit survives any ratio
        /// below 1, since floor(1 × 0.6) = 0 only when the ratio is above 0... so a lone unit is
        /// removed whenever the ratio is positive.
        /// </summary>
        private void ApplyLosses(CircleConquestTerritory territory, float lossRatio)
        {
            territory.Militia = Mathf.Max(0, Mathf.FloorToInt(territory.Militia * (1f - lossRatio)));
            territory.Archers = Mathf.Max(0, Mathf.FloorToInt(territory.Archers * (1f - lossRatio)));
            territory.Knights = Mathf.Max(0, Mathf.FloorToInt(territory.Knights * (1f - lossRatio)));
            territory.Siege = Mathf.Max(0, Mathf.FloorToInt(territory.Siege * (1f - lossRatio)));
        }

        /// <summary>
        /// Marks every player circle and its neighbours as revealed. It never hides anything, so
        /// areas once seen stay visible after a circle is lost.
        /// </summary>
        private void RevealFromPlayerTerritories()
        {
            for (int i = 0; i < _territories.Count; i++)
            {
                var owned = _territories[i];
                if (owned.Owner != 1) continue;
                owned.Revealed = true;
                for (int j = 0; j < _territories.Count; j++)
                    if (IsAdjacent(owned.Id, j)) _territories[j].Revealed = true;
            }
        }

        /// <summary>
        /// Display names for the terrain codes used across the game; any unknown code counts as
        /// plains.
        /// </summary>
        public static string TerrainName(int type)
        {
            switch (type)
            {
                case 1: return "Forest";
                case 2: return "Iron Mine";
                case 3: return "Farm";
                case 4: return "Treasure Circle";
                case 5: return "Iron Crown Fortress";
                case 6: return "Ancient Ruins";
                default: return "Plains";
            }
        }

        /// <summary>
        /// One-character map labels per terrain code, with plains as the fallback.
        /// </summary>
        public static string TerritoryGlyph(int type)
        {
            switch (type)
            {
                case 1: return "F";
                case 2: return "I";
                case 3: return "A";
                case 4: return "$";
                case 5: return "B";
                case 6: return "R";
                default: return "P";
            }
        }

        /// <summary>
        /// Owner codes: 0 neutral, 1 player, 2 rival, 3 boss. Any other value shows as neutral.
        /// </summary>
        public static string OwnerName(int owner)
        {
            switch (owner)
            {
                case 1: return "Your Kingdom";
                case 2: return "Rival Kingdom";
                case 3: return "Iron Crown Boss";
                default: return "Neutral";
            }
        }
    }
}
