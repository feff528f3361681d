/*
 * Drives eight of the library games through the Arcade test host. Each test opens the hub with F8,
 * enters the library and clicks a card, then steers the game with scripted key and click commands
 * until it reaches a result. The steering reads the live game object that Arcade.Game pulls out.
 * Arrow turns a chosen grid step into a key, and FirstStep with the Steps table gives the Monster
 * Escape bot a breadth-first path. Each test ends by checking the result text on screen and the
 * saved statistics the finished game recorded, such as tickets, bests and finished-game counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmeren.REPOArcade;

namespace REPOArcade.Tests
{
    /// <summary>The first eight games, each played through the host from its library card to its result.</summary>
    public class GameTests
    {
        /// <summary>
        /// Other test classes share this helper, and the caller owns the returned Arcade and
        /// disposes it with using. The three commands run in order, so the card click happens on
        /// the library screen that PLAY GAMES opened.
        /// </summary>
        internal static Arcade StartGame(string card)
        {
            var arcade = new Arcade();
            arcade.Run("press F8", "click PLAY GAMES", "click " + card);
            return arcade;
        }

        /// <summary>The arrow key that moves a grid game one cell by (dx, dy), where y grows downward.</summary>
        internal static string Arrow(Vector2Int step) =>
            step.x > 0 ? "RightArrow" : step.x < 0 ? "LeftArrow" : step.y < 0 ? "UpArrow" : "DownArrow";

        /// <summary>
        /// Order matters here. FirstStep explores neighbours in this order, and the bots' First and
        /// stable OrderBy calls keep it among equal scores, so ties go right, left, up, down. Since
        /// y grows downward, Vector2Int.up (0,1) maps to DownArrow in Arrow, and a zero step also
        /// falls through to DownArrow.
        /// </summary>
        internal static readonly Vector2Int[] Steps = { Vector2Int.right, Vector2Int.left, Vector2Int.up, Vector2Int.down };

        /// <summary>First step of a shortest path from start to goal over open cells, or zero when there is none.</summary>
        internal static Vector2Int FirstStep(Vector2Int start, Vector2Int goal, Func<Vector2Int, bool> open)
        {
            // Maps each reached cell to the first step of the path that reached it. The start maps
            // to zero, so a start equal to the goal returns zero, the same as an unreachable goal.
            var first = new Dictionary<Vector2Int, Vector2Int> { [start] = Vector2Int.zero };
            var queue = new Queue<Vector2Int>(new[] { start });
            while (queue.Count > 0)
            {
                Vector2Int point = queue.Dequeue();
                if (point == goal) return first[point];
                foreach (Vector2Int step in Steps)
                {
                    Vector2Int next = point + step;
                    // The goal is accepted even when open rejects it, so a goal the predicate
                    // calls closed can still be reached. Each cell is queued only once, which
                    // keeps the recorded first step on a shortest path.
                    if (first.ContainsKey(next) || (next != goal && !open(next))) continue;
                    // Neighbours of the start record their own step, and every later cell inherits
                    // its parent's. For example, with start (0,0), goal (2,0) and all cells open,
                    // (1,0) records right, (2,0) inherits right, and right is returned.
                    first[next] = point == start ? step : first[point];
                    queue.Enqueue(next);
                }
            }
            // Reached once every cell that can be reached through open cells has been visited
            // without meeting the goal.
            return Vector2Int.zero;
        }

        /// <summary>
        /// Rebuilds the minefield layout so that cell (x, y) becomes the position string Arcade.At
        /// produces for a clickat or rclickat command.
        /// </summary>
        internal static string MineCell(MinesweeperGame mines, int x, int y)
        {
            // The cell size is the smaller of 1032/width and 592/height, kept between 12 and 35.
            // The board is centred across 1044 and starts at 132, centred within 592 of height
            // when it is shorter. Beginner 9×9: min(114.7, 65.8) clamps to 35, giving origin
            // (364.5, 270.5). Expert 24×16: min(43, 37) clamps to 35, giving (102, 148).
            float cell = Mathf.Max(12f, Mathf.Min(35f, Mathf.Min(1032f / mines.Width, 592f / mines.Height)));
            return Arcade.At((1044f - cell * mines.Width) / 2f, 132f + Mathf.Max(0f, (592f - cell * mines.Height) / 2f), cell, x, y);
        }

        [Fact]
        public void MinesweeperFirstRevealIsSafeAndClearingTheFieldWinsWithABestTimeAndTickets()
        {
            using var arcade = StartGame("MINESWEEPER");
            var mines = arcade.Game<MinesweeperGame>("_mines");
            // Reveals the centre of the default 9×9 board first, and the assertion checks that
            // this first reveal neither lands on a mine nor loses.
            arcade.Run("clickat " + MineCell(mines, 4, 4));
            Assert.True(mines.IsRevealed(4, 4) && !mines.IsLost);
            // Clicks every safe cell that is still hidden. Cells already opened by an earlier
            // click's spread are skipped, and mines are never clicked, so the last safe click wins
            // the game.
            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 9; x++)
                    if (!mines.IsMine(x, y) && !mines.IsRevealed(x, y)) arcade.Run("clickat " + MineCell(mines, x, y));
            Assert.True(arcade.Shows("You cleared the minefield!"), arcade.Screen);
            var stats = arcade.Stats();
            // A win stores a positive beginner best time. The ticket and finished-game counts are
            // the exact values that one beginner win is expected to leave.
            Assert.True(int.Parse(stats["BestBeginnerMs"]) > 0);
            Assert.Equal("18", stats["Tickets"]);
            Assert.Equal("1", stats["GamesFinished"]);
        }

        [Fact]
        public void MinesweeperRightClickFlagsAndAMineLosesWithoutABestTime()
        {
            using var arcade = StartGame("MINESWEEPER");
            arcade.Press("EXPERT");
            var mines = arcade.Game<MinesweeperGame>("_mines");
            // The scans below use 24×16 indices, so they rely on EXPERT having resized the board
            // to this width.
            Assert.Equal(24, mines.Width);
            arcade.Run("clickat " + MineCell(mines, 12, 8));
            // Scans row by row, with index i giving (i % 24, i / 24). After the opening click,
            // this finds the first cell still hidden.
            Vector2Int hidden = Enumerable.Range(0, 24 * 16).Select(i => new Vector2Int(i % 24, i / 24)).First(p => !mines.IsRevealed(p.x, p.y));
            arcade.Run("rclickat " + MineCell(mines, hidden.x, hidden.y));
            Assert.True(mines.IsFlagged(hidden.x, hidden.y));
            // One flag lowers the shown mine count by one, to 98.
            Assert.True(arcade.Shows("Mines left: 98"));
            arcade.Run("clickat " + MineCell(mines, hidden.x, hidden.y));
            // A left click on a flagged cell leaves it hidden.
            Assert.False(mines.IsRevealed(hidden.x, hidden.y));
            // The chosen mine is unflagged, so the click reaches it instead of being stopped by a
            // flag.
            Vector2Int mine = Enumerable.Range(0, 24 * 16).Select(i => new Vector2Int(i % 24, i / 24)).First(p => mines.IsMine(p.x, p.y) && !mines.IsFlagged(p.x, p.y));
            arcade.Run("clickat " + MineCell(mines, mine.x, mine.y));
            Assert.True(arcade.Shows("You hit a mine."));
            // The loss counts as a finished game but leaves the expert best time at 0.
            Assert.Equal("0", arcade.Stats()["BestExpertMs"]);
            Assert.Equal("1", arcade.Stats()["GamesFinished"]);
        }

        [Fact]
        public void SnakeSteersToFoodGrowsScoresThenDiesAtTheWallAndRestarts()
        {
            using var arcade = StartGame("SNAKE");
            var snake = arcade.Game<SnakeGame>("_snake");
            // On each pass the lambda returns one command, and Until runs it until three foods are
            // eaten or the snake dies.
            arcade.Until(() => snake.Score >= 3 || snake.IsGameOver, () =>
            {
                Vector2Int head = snake.Body[0], heading = head - snake.Body[1];
                // Candidate steps exclude reversing onto the neck (the negated heading), the
                // snake's own cells and anything outside Width×Height. The rest are ordered by the
                // Manhattan distance from the new head to the food, and First throws if no step is
                // left.
                Vector2Int step = Steps.Where(s => s != Vector2Int.zero - heading && !snake.Body.Contains(head + s) && head.x + s.x >= 0 && head.x + s.x < snake.Width && head.y + s.y >= 0 && head.y + s.y < snake.Height)
                    .OrderBy(s => Math.Abs(snake.Food.x - head.x - s.x) + Math.Abs(snake.Food.y - head.y - s.y)).First();
                // Keeping the current heading needs no key, so a one-tick wait advances the snake
                // instead.
                return step == heading ? "wait 1" : "press " + Arrow(step);
            });
            Assert.Equal(3, snake.Score);
            // Six body cells after three foods means the snake grew one cell per food from a
            // length of three.
            Assert.Equal(6, snake.Body.Count);
            // Turning up and waiting 400 ends the game at the wall. The score is read afterwards
            // so the checks use whatever the run reached.
            arcade.Run("press UpArrow", "wait 400");
            int score = snake.Score;
            Assert.True(arcade.Shows("GAME OVER"));
            Assert.True(arcade.Shows("Score: " + score + " - press NEW GAME"));
            var stats = arcade.Stats();
            Assert.Equal(score.ToString(), stats["BestSnakeScore"]);
            // Tickets are 2 plus one per three points, so a score of 3 pays 3.
            Assert.Equal((2 + score / 3).ToString(), stats["Tickets"]);
            arcade.Press("NEW GAME");
            Assert.False(snake.IsGameOver);
            Assert.True(arcade.Shows("Score: 0") && arcade.Shows("Best: " + score));
        }

        [Fact]
        public void MonsterEscapeCollectsTheTreasureReachesTheExitForTheNextLevelThenTheClockEndsTheRun()
        {
            using var arcade = StartGame("MONSTER ESCAPE");
            var escape = arcade.Game<MonsterEscapeGame>("_escape");
            // Counts runs played, starting with the one already open. GamesFinished must match it
            // at the end, because each lost run and the final timed-out run both count as
            // finished.
            int runs = 1;
            arcade.Until(() => escape.CompletedLevels >= 1, () =>
            {
                // runs starts at 1, so the comparison is always true and only serves to count the
                // restart before NEW RUN is clicked.
                if (escape.IsGameOver && runs++ > 0) return arcade.ClickOn("NEW RUN");
                // Heads for the nearest treasure by Manhattan distance until enough are held, then
                // for the exit.
                Vector2Int goal = escape.TreasuresCollected >= escape.TreasuresNeeded ? escape.Exit
                    : escape.Treasures.OrderBy(t => Math.Abs(t.x - escape.Player.x) + Math.Abs(t.y - escape.Player.y)).First();
                // Danger is the Manhattan distance to the closest monster; Min throws if there are
                // no monsters.
                int Danger(Vector2Int p) => escape.Monsters.Min(m => Math.Abs(m.x - p.x) + Math.Abs(m.y - p.y));
                // Path cells must be free of walls and more than one step from every monster,
                // though FirstStep still lets the goal itself through.
                Vector2Int step = FirstStep(escape.Player, goal, p => !escape.WallAt(p.x, p.y) && Danger(p) > 1);
                // With no safe way to the goal, step to the open neighbour farthest from the monsters.
                if (step == Vector2Int.zero || Danger(escape.Player + step) <= 1)
                    step = Steps.Where(s => !escape.WallAt(escape.Player.x + s.x, escape.Player.y + s.y)).OrderByDescending(s => Danger(escape.Player + s)).First();
                return "press " + Arrow(step);
            }, 20000);
            // Clearing level 1 moves play to level 2, resets treasure to 0 of 3, and brings
            // tickets to 11.
            Assert.True(arcade.Shows("Level: 2"));
            Assert.True(arcade.Shows("Treasure: 0/3"));
            Assert.Equal("1", arcade.Stats()["TotalEscapeLevelsCleared"]);
            Assert.Equal("11", arcade.Stats()["Tickets"]);
            // Waits the level's TimeLimit times 60 plus 10 more, so the clock runs out; a limit of
            // 90 would give wait 5410.
            arcade.Run("wait " + (int)(escape.TimeLimit * 60 + 10));
            Assert.True(arcade.Shows("RUN OVER"), arcade.Screen);
            // The best level recorded is the level reached, 2, not the number of levels cleared.
            Assert.Equal("2", arcade.Stats()["BestEscapeLevel"]);
            Assert.Equal(runs.ToString(), arcade.Stats()["GamesFinished"]);
        }

        [Fact]
        public void BrickBreakerPaddleFollowsHeldArrowsAndLostBallsEndTheGameWithItsScore()
        {
            using var arcade = StartGame("BRICK BREAKER");
            var game = arcade.Game<BrickBreakerGame>("_brickBreaker");
            // Holding left for 20 ticks should bring the paddle centre under 40, and 40 ticks
            // right should carry it past 60. This shows a held key keeps the paddle moving.
            arcade.Run("hold LeftArrow 20");
            Assert.True(game.PaddleCenterX < 40f);
            arcade.Run("hold RightArrow 40");
            Assert.True(game.PaddleCenterX > 60f);
            // The paddle is left alone, and Until waits in blocks of 60 until the game is over.
            arcade.Until(() => game.IsGameOver, () => "wait 60");
            Assert.True(arcade.Shows("GAME OVER") && arcade.Shows("Lives: 0"));
            Assert.Equal(game.Score.ToString(), arcade.Stats()["BestBrickScore"]);
            // Tickets are 3 plus one per 8 points, so 40 points pays 8.
            Assert.Equal((3 + game.Score / 8).ToString(), arcade.Stats()["Tickets"]);
        }

        [Fact]
        public void PongPaddleMovesAndAnIdlePlayerLosesTheMatchToTheOpponent()
        {
            using var arcade = StartGame("PONG");
            var pong = arcade.Game<PongGame>("_pong");
            arcade.Run("hold UpArrow 60");
            // After 60 ticks of holding up, the paddle is expected at exactly 7, where a long hold
            // upward leaves it.
            Assert.Equal(7f, pong.PlayerY);
            // The player stays idle, so the opponent takes the match 7 to 0, which pays 3 tickets.
            arcade.Until(() => pong.IsGameOver, () => "wait 60");
            Assert.True(arcade.Shows("MATCH OVER"), arcade.Screen);
            Assert.True(arcade.Shows("Final score 0 - 7"));
            Assert.Equal("3", arcade.Stats()["Tickets"]);
        }

        [Fact]
        public void NumberMergeSlidesUntilNoMoveIsLeftAndKeepsTheBestScore()
        {
            using var arcade = StartGame("NUMBER MERGE");
            var merge = arcade.Game<NumberMergeGame>("_numberMerge");
            // Counts non-zero cells on the 4×4 board, with index i giving column i % 4 and row i /
            // 4. A new board starts with two tiles.
            int Tiles() => Enumerable.Range(0, 16).Count(i => merge.GetCell(i % 4, i / 4) != 0);
            Assert.Equal(2, Tiles());
            // SlideUntil plays moves until the predicate holds. When no moves are left the board
            // is full, so all 16 cells hold tiles.
            arcade.SlideUntil(() => merge.IsGameOver);
            Assert.True(arcade.Shows("NO MORE MOVES"));
            Assert.Equal(16, Tiles());
            Assert.Equal(merge.Score.ToString(), arcade.Stats()["BestMergeScore"]);
            // Tickets are 2 plus one per 256 points, so 1024 points pays 6.
            Assert.Equal((2 + merge.Score / 256).ToString(), arcade.Stats()["Tickets"]);
        }

        [Fact]
        public void BlockDropMovesRotatesAndDropsPiecesUntilTheStackTopsOut()
        {
            using var arcade = StartGame("BLOCK DROP");
            var drop = arcade.Game<BlockDropGame>("_blockDrop");
            // Gives the leftmost column of the falling piece, so a one-cell shift left reads as
            // one less.
            int Left() => drop.ActiveCells.Min(c => c.x);
            int left = Left();
            arcade.Run("press LeftArrow");
            Assert.Equal(left - 1, Left());
            // Rotates, then drops with Space. The landed piece must fill some cell of row 19
            // across the 10 columns checked.
            arcade.Run("press UpArrow", "press Space");
            Assert.Contains(Enumerable.Range(0, 10), x => drop.GetCell(x, 19) != 0);
            // Dropping piece after piece with nothing else pressed stacks them until the stack
            // reaches the top.
            arcade.Until(() => drop.IsGameOver, () => "press Space");
            Assert.True(arcade.Shows("STACK TOPPED OUT"));
            var stats = arcade.Stats();
            Assert.Equal(drop.Score.ToString(), stats["BestBlockDropScore"]);
            // After a single game, the best score and best line count both equal that game's
            // values.
            Assert.Equal(drop.LinesCleared.ToString(), stats["BestBlockDropLines"]);
            Assert.Equal("1", stats["GamesFinished"]);
        }

        [Fact]
        public void SpaceDefenderShootsDownAWaveAdvancesAndEndsWhenAnEnemyGetsThrough()
        {
            using var arcade = StartGame("SPACE DEFENDER");
            var space = arcade.Game<SpaceDefenderGame>("_spaceDefender");
            // Plays until wave 2 arrives or the ship is lost; the assertion that follows then
            // requires wave 2.
            arcade.Until(() => space.Wave >= 2 || space.IsGameOver, () =>
            {
                // Y grows downward, so the largest Y is the target closest to the ship.
                SpaceTarget lowest = space.Targets.OrderByDescending(t => t.Y).FirstOrDefault();
                // Fires when no target is left or the lowest is within 2 units of the ship's X;
                // otherwise moves one tick toward it.
                if (lowest == null || Math.Abs(lowest.X - space.PlayerX) < 2f) return "hold Space 2";
                return "hold " + (lowest.X < space.PlayerX ? "LeftArrow" : "RightArrow") + " 1";
            });
            Assert.Equal(2, space.Wave);
            // Reaching wave 2 is expected to take 5 enemies shot down.
            Assert.True(arcade.Shows("Defeated: 5"));
            // With no more input, an enemy gets through and ends the game.
            arcade.Until(() => space.IsGameOver, () => "wait 60");
            Assert.True(arcade.Shows("SHIP DESTROYED"));
            var stats = arcade.Stats();
            Assert.Equal("2", stats["BestSpaceDefenderWave"]);
            Assert.Equal(space.EnemiesDefeated.ToString(), stats["TotalSpaceEnemiesDefeated"]);
        }
    }
}
