/*
 * Plays eight arcade games end to end through the test host. Each test opens a game from its
 * library card with StartGame and sends host commands such as clickat, press, drag and wait. It
 * then checks the screen text, the game object's public state read with arcade.Game<T> by field
 * name, and the saved stats. Several games are steered by Players helpers that pick the next
 * command from the live board. A few tests set game state directly (health, garrison, knights) so
 * that a random outcome becomes certain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmeren.REPOArcade;
using static REPOArcade.Tests.GameTests;

namespace REPOArcade.Tests
{
    /// <summary>The other eight games, each played through the host from its library card to its result.</summary>
    public class MoreGameTests
    {
        [Fact]
        public void MemoryMatchTurnsCardsKeepsPairsTurnsBackMismatchesAndRecordsTheTime()
        {
            using var arcade = StartGame("MEMORY MATCH");
            // Takes the centre of every face-down card button; the order of this list fixes each
            // card's index for the rest of the test.
            var cards = arcade.Host.Screen.Where(i => i.Kind == "button" && i.Text == "?").Select(i => i.ScreenRect.center).ToList();
            Assert.Equal(16, cards.Count);
            // known maps a card index to the face last seen on it; matched holds the indices
            // already paired.
            var known = new Dictionary<int, string>();
            var matched = new HashSet<int>();
            // Clicks a card's centre, reads the text of the button now under that point and
            // records it as the card's face.
            string Turn(int card)
            {
                arcade.Run("clickat " + (int)cards[card].x + " " + (int)cards[card].y);
                return known[card] = arcade.Host.Screen.First(i => i.Kind == "button" && i.ScreenRect.Contains(cards[card])).Text;
            }
            while (matched.Count < 16)
            {
                // Prefers two cards already seen with the same face and not yet matched; turning
                // both gives an immediate match.
                var pair = known.Where(k => !matched.Contains(k.Key)).GroupBy(k => k.Value).FirstOrDefault(g => g.Count() == 2);
                // With no known pair, turns the lowest-numbered card not yet seen.
                int first = pair != null ? pair.First().Key : Enumerable.Range(0, 16).First(c => !known.ContainsKey(c));
                string face = Turn(first);
                // The second card is the known pair's partner, else an earlier unmatched card with
                // the same face, else the next unseen card. The first card was just recorded, so
                // it is not unseen. Example: card 3 showed "A" before, and card 7 now shows "A",
                // so card 3 is chosen.
                int second = pair != null ? pair.Last().Key
                    : known.Where(k => k.Value == face && k.Key != first && !matched.Contains(k.Key)).Select(k => k.Key)
                        .Concat(Enumerable.Range(0, 16).Where(c => !known.ContainsKey(c))).First();
                // A match records both cards and skips the wait and the turned-back check.
                if (Turn(second) == face) { matched.Add(first); matched.Add(second); continue; }
                // After a mismatch the test waits and then expects the first card to show "?"
                // again.
                arcade.Run("wait 60");
                Assert.Equal("?", arcade.Host.Screen.First(i => i.Kind == "button" && i.ScreenRect.Contains(cards[first])).Text);
            }
            Assert.True(arcade.Shows("ALL PAIRS FOUND!"));
            Assert.True(arcade.Shows("Pairs: 8/8"));
            var stats = arcade.Stats();
            // The best time is kept in milliseconds and must be positive after a finished board.
            Assert.True(int.Parse(stats["BestMemoryMatchMs"]) > 0);
            Assert.Equal("8", stats["TotalMemoryPairsMatched"]);
        }

        [Fact]
        public void DungeonDelverFightsCollectsRelicsClearsTheFloorBuysAndDescendsUntilHealthRunsOut()
        {
            using var arcade = StartGame("DUNGEON DELVER");
            var dungeon = arcade.Game<DungeonDelverGame>("_dungeonDelver");
            // Collects relics and heads for the exit without hunting until one floor is cleared;
            // 20000 is the limit passed to Until.
            arcade.Until(() => dungeon.FloorsCleared >= 1, () => Players.DungeonStep(arcade, false), 20000);
            Assert.True(arcade.Shows("FLOOR CLEARED!"));
            int gold = dungeon.Gold, maxHealth = dungeon.MaxHealth;
            // Buys the health upgrade only when gold covers its 25 cost, and checks for exactly +1
            // max health and −25 gold.
            if (gold >= 25) { arcade.Press("MAX HP +1  (25 G)"); Assert.Equal(maxHealth + 1, dungeon.MaxHealth); Assert.Equal(gold - 25, dungeon.Gold); }
            arcade.Press("NEXT FLOOR  »");
            Assert.True(arcade.Shows("FLOOR: 2"));
            // A monster strikes the player who steps up beside it; with one health left that ends the run.
            typeof(DungeonDelverGame).GetProperty("Health").SetValue(dungeon, 1);
            // Hunting now, so DungeonStep walks toward reachable monsters and attacks beside them
            // until the run ends.
            arcade.Until(() => dungeon.IsGameOver, () => Players.DungeonStep(arcade, true), 20000);
            Assert.True(arcade.Shows("RUN OVER"), arcade.Screen);
            var stats = arcade.Stats();
            Assert.Equal(dungeon.Floor.ToString(), stats["BestDungeonFloor"]);
            // DungeonRuns is the test-side counter that DungeonStep raises on each TRY AGAIN, and
            // the finished-games stat must agree with it.
            Assert.Equal(arcade.DungeonRuns.ToString(), stats["GamesFinished"]);
        }

        [Fact]
        public void WhackAMoleHitsScoreGoldenMoreDecoysAndMissesCostUntilTheTimerEnds()
        {
            using var arcade = StartGame("WHACK-A-MOLE");
            var mole = arcade.Game<WhackAMoleGame>("_whackAMole");
            arcade.Until(() => mole.IsGameOver, () =>
            {
                // Looks for a mole or golden mole button; when there is none, FirstOrDefault
                // yields a default item whose Text is null.
                var target = arcade.Host.Screen.FirstOrDefault(i => i.Kind == "button" && (i.Text == "MOLE  +5" || i.Text == "GOLD  +10"));
                // With no target up, the command clicks the first empty hole shown as ●, so the
                // run also takes misses.
                var hole = target.Text != null ? target : arcade.Host.Screen.First(i => i.Text == "●");
                return "clickat " + (int)hole.ScreenRect.center.x + " " + (int)hole.ScreenRect.center.y;
            });
            Assert.True(arcade.Shows("TIME'S UP! SCORE " + mole.Score));
            // The bound allows 5 per hit less 1 per miss: 12 hits and 3 misses need a score of at
            // least 57.
            Assert.True(mole.SuccessfulHits > 10 && mole.Score >= 5 * mole.SuccessfulHits - mole.Misses);
            var stats = arcade.Stats();
            Assert.Equal(mole.Score.ToString(), stats["BestMoleScore"]);
            Assert.Equal(mole.SuccessfulHits.ToString(), stats["TotalMoleHits"]);
        }

        [Fact]
        public void TurboRunChangesLanesCountsDistanceEndsInACrashAndRestartsWithR()
        {
            using var arcade = StartGame("TURBO RUN");
            var turbo = arcade.Game<TurboRunGame>("_turboRun");
            // From the start lane one LeftArrow reaches lane 0, and two RightArrows from there
            // reach lane 2.
            arcade.Run("press LeftArrow");
            Assert.Equal(0, turbo.PlayerLane);
            arcade.Run("press RightArrow", "press RightArrow");
            Assert.Equal(2, turbo.PlayerLane);
            // No further steering; it waits until the runner crashes.
            arcade.Until(() => turbo.IsGameOver, () => "wait 30");
            Assert.True(turbo.DistanceMeters > 0);
            var stats = arcade.Stats();
            Assert.Equal(turbo.DistanceMeters.ToString(), stats["BestTurboDistance"]);
            // After one run, both the best distance and the daily contract distance equal that
            // run's distance.
            Assert.Equal(turbo.DistanceMeters.ToString(), stats["DailyContractTurboDistance"]);
            Assert.True(arcade.Shows("BEST: " + turbo.DistanceMeters + "m"));
            // R starts a new run with the crash cleared and the distance reset to 0.
            arcade.Run("press R");
            Assert.False(turbo.IsGameOver);
            Assert.Equal(0, turbo.DistanceMeters);
        }

        /// <summary>
        /// Formats the screen point of tower grid cell (x, y) for a clickat command, using
        /// Arcade.At with this board's fixed layout numbers.
        /// </summary>
        private static string TowerTile(int x, int y) => Arcade.At(2f, 130f, 55f, x, y);

        [Fact]
        public void TowerDefenseBuildsOnGrassUpgradesOnClickAndWavesLeakLivesUntilTheRunEnds()
        {
            using var arcade = StartGame("MINI TOWER DEFENSE");
            var tower = arcade.Game<TowerDefenseGame>("_towerDefense");
            // Selects the sniper and clicks cell (0, 2), which the game rejects as not empty
            // grass.
            arcade.Press("SNIPER  $80").Run("clickat " + TowerTile(0, 2));
            Assert.True(arcade.Shows("Towers must be built on empty grass"));
            // Cell (2, 1) takes the tower. Money is 70 after building and 10 after clicking the
            // same cell again, so the level 2 upgrade cost 60.
            arcade.Run("clickat " + TowerTile(2, 1));
            Assert.True(arcade.Shows("Sniper tower built."));
            Assert.Equal(70, tower.Money);
            arcade.Run("clickat " + TowerTile(2, 1));
            Assert.True(arcade.Shows("Tower upgraded to level 2."));
            Assert.Equal(10, tower.Money);
            // With one tower only, the waves run on until the game is over, leaking lives.
            arcade.Until(() => tower.IsGameOver, () => "wait 120");
            Assert.True(tower.Leaks > 0);
            Assert.False(tower.IsWon);
            var stats = arcade.Stats();
            Assert.Equal(tower.HighestWave.ToString(), stats["BestTowerDefenseWave"]);
            Assert.Equal(tower.EnemiesDefeated.ToString(), stats["TotalTowerEnemiesDefeated"]);
            Assert.True(tower.EnemiesDefeated > 0);
        }

        /// <summary>
        /// Screen point where every slingshot drag starts.
        /// </summary>
        private const string Sling = "246 606";

        [Fact]
        public void ScrapshotSiegeAimsByDragClearsALevelWithStarsAdvancesAndRunsOutOfAmmo()
        {
            using var arcade = StartGame("SCRAPSHOT SIEGE");
            var siege = arcade.Game<ScrapshotSiegeGame>("_scrapshot");
            // Each shot drags from the sling to a release point and then waits 400 for it to play
            // out. The first shot leaves one target, and the second clears level 1.
            arcade.Run("drag " + Sling + " 155 636", "wait 400");
            Assert.Equal(1, siege.RemainingTargets);
            arcade.Run("drag " + Sling + " 161 646", "wait 400");
            Assert.True(arcade.Shows("LEVEL CLEAR! +3 stars."), arcade.Screen);
            var stats = arcade.Stats();
            Assert.Equal("1", stats["TotalScrapshotLevelsCleared"]);
            Assert.Equal("3", stats["TotalScrapshotStarsEarned"]);
            arcade.Press("NEXT LEVEL  »");
            Assert.True(arcade.Shows("LEVEL 2/20"));
            // Empties each ammo type in turn with the same drag; the assertions that follow show
            // that level 2 stays uncleared.
            foreach (string ammo in new[] { "Scrap Ball  x4", "Shock Orb  x1", "Boom Canister  x1", "Splitter  x1" })
            {
                arcade.Press(ammo);
                while (siege.AmmoFor(siege.SelectedProjectile) > 0 && !siege.IsGameOver) arcade.Run("drag " + Sling + " 226 616", "wait 300");
            }
            Assert.True(siege.IsGameOver && !siege.IsLevelCleared);
            Assert.Equal(0, siege.AmmoRemaining);
            Assert.Equal("1", arcade.Stats()["GamesFinished"]);
            arcade.Press("RETRY LEVEL (R)");
            // Retrying refills the 4 + 1 + 1 + 1 = 7 shots listed above.
            Assert.Equal(7, siege.AmmoRemaining);
        }

        [Fact]
        public void CircleConquestRecruitsAttacksMovesCapturesAndTakesTheIronCrownToEndTheCampaign()
        {
            using var arcade = StartGame("CIRCLE CONQUEST");
            var conquest = arcade.Game<CircleConquestGame>("_circleConquest");
            // Territory 0 is the player's home; owner 1 is the player in the checks below.
            var home = conquest.GetTerritory(0);
            // The map is random; a lightly held neighbour keeps the first capture off a losing streak of rolls.
            conquest.GetTerritory(2).Garrison = 1;
            conquest.GetTerritory(2).FortLevel = 0;
            // Selects home, then recruits; the checks expect 14 militia and food 44 afterwards.
            arcade.Run(Players.CircleAt(arcade, 0)).Press("MILITIA +2");
            Assert.Equal(14, home.Militia);
            Assert.True(arcade.Shows("FOOD  44"));
            // Clicking territory 2 with home selected attacks it. Either the territory falls, or
            // home's unit count drops below 21.
            arcade.Run(Players.CircleAt(arcade, 2));
            Assert.True(conquest.GetTerritory(2).Owner == 1 || home.UnitCount < 21, conquest.Message);
            // Clicks territory 2 again, up to 20 commands, until the first capture; once territory
            // 2 is owned, the command goes to home instead.
            arcade.Until(() => conquest.TerritoriesCaptured >= 1, () => Players.CircleAt(arcade, conquest.GetTerritory(2).Owner == 1 ? 0 : 2), 20);
            Assert.True(arcade.Shows("CAPTURED 1"));
            // In move mode, units sent from home to territory 2 only change places, so the two
            // circles' total stays the same.
            int before = conquest.GetTerritory(2).UnitCount + home.UnitCount;
            arcade.Press("ATTACK MODE").Run(Players.CircleAt(arcade, 0), Players.CircleAt(arcade, 2));
            Assert.True(arcade.Shows("MOVE MODE"));
            Assert.Equal(before, conquest.GetTerritory(2).UnitCount + home.UnitCount);
            Assert.StartsWith("Moved", conquest.Message);
            arcade.Press("MOVE MODE");
            // 400 knights make territory 2 the strongest owned circle, so MarchOnTheCrown sets out
            // from there.
            conquest.GetTerritory(2).Knights = 400;
            Players.MarchOnTheCrown(arcade);
            // Territory 14 holds the Iron Crown; taking it wins the campaign.
            Assert.Equal(1, conquest.GetTerritory(14).Owner);
            Assert.True(conquest.IsGameOver && conquest.IsWon);
            var stats = arcade.Stats();
            Assert.Equal("1", stats["TotalCircleConquestBossesDefeated"]);
            Assert.Equal(conquest.TerritoriesCaptured.ToString(), stats["BestCircleConquestTerritories"]);
            Assert.InRange(conquest.TerritoriesCaptured, 5, 9);
            // After a short wait, the 10-territory achievement is still locked, which fits the 5
            // to 9 captures above.
            arcade.Run("wait 5");
            Assert.DoesNotContain("circle_territories_10", arcade.Stats()["UnlockedAchievements"]);
        }

        [Fact]
        public void ScrapPuttPuttsByDragCountsStrokesAgainstParAndPlaysTheNextHole()
        {
            using var arcade = StartGame("SCRAP PUTT");
            var putt = arcade.Game<ScrapPuttGame>("_scrapPutt");
            for (int hole = 1; hole <= 2; hole++)
            {
                // Putts straight at the cup until the hole is complete; 200 is the limit passed to
                // Until.
                arcade.Until(() => putt.IsHoleComplete, () => Players.PuttStep(arcade), 200);
                Assert.True(putt.Strokes > 0);
                // The line starting "Course: " must show both the stroke count and the par for the
                // hole.
                Assert.Contains("Strokes " + putt.Strokes, arcade.Item("Course: ").Text);
                Assert.Contains("Par " + putt.Par, arcade.Item("Course: ").Text);
                // Only the first hole moves on, so the loop ends with hole 2 complete and still
                // shown.
                if (hole == 1) arcade.Press("NEXT HOLE  »");
            }
            Assert.True(arcade.Shows("HOLE 2/18"));
            Assert.Equal(putt.HolesCompleted.ToString(), arcade.Stats()["TotalScrapPuttHolesCompleted"]);
        }
    }
}
