/*
 * Holds helpers that read live game state through arcade.Game<T> and the host screen, then return
 * the next host command as a string or drive a game to its end. DungeonStep, CircleAt,
 * MarchOnTheCrown and PuttStep each choose moves for one game. FinishGame switches on the current
 * ArcadeView and plays that game until the view changes. The returned commands feed Arcade.Until
 * or Run, so most helpers are called once per step.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenmeren.REPOArcade;
using static REPOArcade.Tests.GameTests;

namespace REPOArcade.Tests
{
    /// <summary>
    /// Plays the game on the screen to its end through the host, as a player who can see the board
    /// would: used for the rounds that challenges, the daily, the weekly and the championship launch.
    /// </summary>
    internal static class Players
    {
        /// <summary>
        /// Every cell of a 17 by 11 grid in row order: index i maps to (i % 17, i / 17), so 20
        /// gives (3, 1).
        /// </summary>
        private static readonly Vector2Int[] DungeonCells = Enumerable.Range(0, 17 * 11).Select(i => new Vector2Int(i % 17, i / 17)).ToArray();

        /// <summary>Next command in Dungeon Delver: toward a reachable monster when hunting, else relics, the exit and the next floor.</summary>
        public static string DungeonStep(Arcade arcade, bool hunt)
        {
            var dungeon = arcade.Game<DungeonDelverGame>("_dungeonDelver");
            // Counts each restart on arcade.DungeonRuns before returning the TRY AGAIN click.
            if (dungeon.IsGameOver) { arcade.DungeonRuns++; return arcade.ClickOn("TRY AGAIN"); }
            if (dungeon.FloorCleared) return arcade.ClickOn("NEXT FLOOR  »");
            Vector2Int player = dungeon.Player;
            // When hunting, takes the first step of a path toward the first monster that yields
            // one. A zero step means no step, so monsters that give zero are skipped.
            Vector2Int step = !hunt ? Vector2Int.zero : DungeonCells.Where(p => dungeon.IsMonster(p.x, p.y))
                .Select(m => FirstStep(player, m, p => !dungeon.IsWall(p.x, p.y))).FirstOrDefault(s => s != Vector2Int.zero);
            if (step != Vector2Int.zero) return "press " + Arrow(step);
            // A monster one Steps offset away is attacked with Space instead of being walked
            // toward.
            if (Steps.Any(s => dungeon.IsMonster(player.x + s.x, player.y + s.y))) return "press Space";
            // Heads for the exit once the relic goal is met; otherwise it picks the nearest
            // remaining relic by Manhattan distance.
            Vector2Int goal = dungeon.TreasuresCollected >= dungeon.TreasureGoal ? dungeon.Exit
                : DungeonCells.Where(p => dungeon.IsTreasure(p.x, p.y)).OrderBy(p => Math.Abs(p.x - player.x) + Math.Abs(p.y - player.y)).First();
            return "press " + Arrow(FirstStep(player, goal, p => !dungeon.IsWall(p.x, p.y)));
        }

        public static string CircleAt(Arcade arcade, int territory)
        {
            var items = arcade.Host.Screen.ToList();
            // Circle buttons follow the GOLD label, one every second item, so territory t sits at
            // index first + 2t. For example, with GOLD at index 5, territory 3 is at index 12.
            int first = items.FindIndex(i => i.Text.StartsWith("GOLD  ")) + 1;
            Vector2 center = items[first + 2 * territory].ScreenRect.center;
            return "clickat " + (int)center.x + " " + (int)center.y;
        }

        /// <summary>Marches the strongest owned circle's army, sent whole, along a path of attacks to the Iron Crown.</summary>
        public static void MarchOnTheCrown(Arcade arcade)
        {
            var conquest = arcade.Game<CircleConquestGame>("_circleConquest");
            // Switches the option off SEND HALF when that label shows, so each march moves the
            // whole army.
            if (arcade.Shows("SEND HALF")) arcade.Press("SEND HALF");
            arcade.Until(() => conquest.IsGameOver, () =>
            {
                // Marches from the owned circle with the most units; the first command selects it
                // when it is not already selected.
                int from = Enumerable.Range(0, 15).Where(t => conquest.GetTerritory(t).Owner == 1).OrderByDescending(t => conquest.GetTerritory(t).UnitCount).First();
                if (conquest.SelectedTerritory != from) return CircleAt(arcade, from);
                // The target is the unowned neighbour with the largest map x, so the march keeps
                // pushing one way; 40 is the limit passed to Until.
                int next = Enumerable.Range(0, 15).Where(t => conquest.GetTerritory(t).Owner != 1 && CircleConquestGame.IsAdjacent(from, t))
                    .OrderByDescending(t => conquest.GetTerritory(t).MapPosition.x).First();
                return CircleAt(arcade, next);
            }, 40);
        }

        /// <summary>Slides Number Merge's tiles left, down, right and up in turn until done() holds.</summary>
        public static Arcade SlideUntil(this Arcade arcade, Func<bool> done)
        {
            int turn = 0;
            string[] keys = { "press LeftArrow", "press DownArrow", "press RightArrow", "press UpArrow" };
            // The shared counter cycles the four keys: turn 5 gives index 1, DownArrow.
            return arcade.Until(done, () => keys[turn++ % 4]);
        }

        public static Arcade FinishGame(this Arcade arcade)
        {
            var view = arcade.Game<ArcadeView>("_view");
            // The game counts as finished as soon as the view stored on the arcade differs from
            // the one seen at the start.
            bool Done() => arcade.Game<ArcadeView>("_view") != view;
            switch (view)
            {
                case ArcadeView.Minesweeper:
                    var mines = arcade.Game<MinesweeperGame>("_mines");
                    // Clicks the middle cell first, then clicks the first mine in row order, which
                    // ends the game.
                    arcade.Run("clickat " + MineCell(mines, mines.Width / 2, mines.Height / 2));
                    Vector2Int mine = Enumerable.Range(0, mines.Width * mines.Height).Select(i => new Vector2Int(i % mines.Width, i / mines.Width)).First(p => mines.IsMine(p.x, p.y));
                    return arcade.Run("clickat " + MineCell(mines, mine.x, mine.y));
                case ArcadeView.Snake: return arcade.Until(Done, () => "hold RightArrow 30");
                case ArcadeView.NumberMerge: return arcade.SlideUntil(Done);
                case ArcadeView.BlockDrop: return arcade.Until(Done, () => "press Space");
                case ArcadeView.MemoryMatch:
                    var memory = arcade.Game<MemoryMatchGame>("_memoryMatch");
                    var cards = arcade.Host.Screen.Where(i => i.Kind == "button" && i.Text == "?").Select(i => i.ScreenRect.center).ToList();
                    // Groups the 16 card indices by their hidden labels and clicks both cards of
                    // each group together, so every turn is a match.
                    foreach (var pair in Enumerable.Range(0, 16).GroupBy(memory.GetCardLabel))
                        foreach (int card in pair) arcade.Run("clickat " + (int)cards[card].x + " " + (int)cards[card].y);
                    return arcade;
                case ArcadeView.DungeonDelver:
                    // With health set to 1, the first monster strike ends the run.
                    typeof(DungeonDelverGame).GetProperty("Health").SetValue(arcade.Game<DungeonDelverGame>("_dungeonDelver"), 1);
                    return arcade.Until(Done, () => DungeonStep(arcade, true), 5000);
                case ArcadeView.CircleConquest:
                    var conquest = arcade.Game<CircleConquestGame>("_circleConquest");
                    // 400 knights on home make it the strongest circle for the march.
                    conquest.GetTerritory(0).Knights = 400;
                    MarchOnTheCrown(arcade);
                    return arcade;
                case ArcadeView.ScrapshotSiege:
                    return arcade.Until(Done, () =>
                    {
                        var siege = arcade.Game<ScrapshotSiegeGame>("_scrapshot");
                        // Waits while a shot is in flight. When the selected ammo is empty, it
                        // switches to the first ammo button whose count does not end in x0.
                        if (siege.HasActiveProjectile) return "wait 60";
                        if (siege.AmmoFor(siege.SelectedProjectile) == 0)
                            return arcade.ClickOn(arcade.Host.Screen.First(i => i.Kind == "button" && i.Text.Contains("  x") && !i.Text.EndsWith("x0")).Text);
                        return "drag 246 606 226 616";
                    });
                case ArcadeView.ScrapPutt:
                    return arcade.Until(Done, () => PuttStep(arcade), 300);
                // Any other game just waits, up to 200 times.
                default: return arcade.Until(Done, () => "wait 300", 200);
            }
        }

        /// <summary>Next command in Scrap Putt: a putt straight at the cup, as hard as its distance needs.</summary>
        public static string PuttStep(Arcade arcade)
        {
            var putt = arcade.Game<ScrapPuttGame>("_scrapPutt");
            if (!putt.CanShoot) return "wait 20";
            // Screen maps putt world coordinates to the screen: x is scaled and offset by 118 plus
            // a centring margin, and y is flipped from 560. World (0, 560) lands at about (148,
            // 170).
            const float scale = 551f / 560f;
            Vector2 Screen(Vector2 world) => new Vector2(118f + (1044f - 1000f * scale) / 2f + world.x * scale, 34f + 136f + (560f - world.y) * scale);
            Vector2 toCup = putt.HolePosition - putt.BallPosition;
            // The pull grows with the distance d to the cup as (0.72·d + 15) / LaunchStrength and
            // is capped at MaxPullDistance; d = 200 gives 159 / LaunchStrength.
            float pull = Mathf.Min(ScrapPuttGame.MaxPullDistance, (0.72f * toCup.magnitude + 15f) / ScrapPuttGame.LaunchStrength);
            // The release point lies behind the ball on the line away from the cup, and the drag
            // runs from the ball to that point.
            Vector2 ball = Screen(putt.BallPosition), release = Screen(putt.BallPosition - toCup.normalized * pull);
            return "drag " + (int)ball.x + " " + (int)ball.y + " " + (int)release.x + " " + (int)release.y;
        }
    }
}
