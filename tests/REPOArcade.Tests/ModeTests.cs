/*
 * Plays the four multi-round modes from start to finish: a Challenge run, the Daily Challenge, the
 * Weekly Gauntlet and the Championship. Rounds is the shared loop. It finishes each round's game
 * with FinishGame, checks the round's status line and presses the next-round button, then counts
 * cleared rounds from the status lines. Tests read private controller state, such as the active
 * modifier, the challenge flag and the championship deck, through Arcade.Game. They then check the
 * run totals, streaks and achievements that end up in the saved stats.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;
using Zenmeren.REPOArcade;

namespace REPOArcade.Tests
{
    /// <summary>Challenge Mode, the Daily Challenge, the Weekly Gauntlet and the Arcade Championship, played round by round.</summary>
    public class ModeTests
    {
        /// <summary>
        /// Status lines read 'Round r/count • game • …', and the number of lines marked CLEAR is
        /// the number of wins. The next-round button is not pressed after the last round.
        /// </summary>
        private static int Rounds(Arcade arcade, int count, string next = "NEXT ROUND  »")
        {
            for (int round = 1; round <= count; round++)
            {
                arcade.FinishGame();
                Assert.True(arcade.Shows("Round " + round + "/" + count + " • "), arcade.Screen);
                if (round < count) arcade.Press(next);
            }
            return arcade.Host.Screen.Count(i => i.Text.StartsWith("Round ") && i.Text.Contains(" • CLEAR • "));
        }

        [Fact]
        public void ChallengeRunPlaysThreeRoundsWithTheChosenDifficultyAndModifierAndPaysItsRewards()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8", "click CHALLENGE MODE").Press("GOLD").Press("SPEED DEMON").Press("START CHALLENGE RUN");
            // Picking GOLD difficulty and the SPEED DEMON modifier is expected to store modifier
            // 2.
            Assert.Equal(2, arcade.Game<int>("_challengeModifier"));
            int wins = Rounds(arcade, 3);
            Assert.True(arcade.Shows("Run ended: " + wins + "/3 rounds won."), arcade.Screen);
            var stats = arcade.Stats();
            Assert.Equal("1", stats["ChallengeRunsCompleted"]);
            Assert.Equal(wins.ToString(), stats["BestChallengeWins"]);
            Assert.Contains("challenge_complete", stats["UnlockedAchievements"]);
            // A lower bound on tickets of 8, plus 8 per win, plus 20; two wins must leave at least
            // 44.
            Assert.True(int.Parse(stats["Tickets"]) >= 8 + wins * 8 + 20);
            Assert.True(arcade.Shows("START ANOTHER RUN"));
        }

        [Fact]
        public void OneLifeEndsTheRunAtTheFirstFailedRoundAndAbandoningBetweenRoundsGoesHome()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8", "click CHALLENGE MODE").Press("ONE LIFE").Press("START CHALLENGE RUN");
            // Plays while the run is active. In ONE LIFE, a failed round must coincide with the
            // run-over message, and the next-round button shows only while the run continues.
            for (int round = 1; arcade.Game<bool>("_challengeActive"); round++)
            {
                arcade.FinishGame();
                bool failed = arcade.Shows("Round " + round + "/3 • ") && arcade.Item("Round " + round + "/3 • ").Text.Contains("FAILED");
                Assert.Equal(failed, arcade.Shows("ONE LIFE RUN OVER"));
                if (arcade.Shows("NEXT ROUND  »")) arcade.Press("NEXT ROUND  »");
            }
            // Starts a CLASSIC run from whichever start button the screen offers, then abandons it
            // after one round.
            arcade.Press("CLASSIC").Press(arcade.Shows("START ANOTHER RUN") ? "START ANOTHER RUN" : "START CHALLENGE RUN").FinishGame();
            arcade.Press("ABANDON RUN");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            arcade.Run("click CHALLENGE MODE");
            Assert.True(arcade.Shows("Challenge abandoned. Your earned tickets and scores are kept."));
            Assert.False(arcade.Game<bool>("_challengeActive"));
        }

        [Theory]
        [InlineData(1, 4)]
        [InlineData(2, 1)]
        public void DailyChallengePlaysTodaysSeededSequenceOnceAndExtendsOrRestartsTheStreak(int daysSinceLastRun, int streak)
        {
            // A saved streak of 3 that last ran a day ago extends to 4, while a two-day gap
            // restarts it at 1. The best streak stays at least 3.
            string last = DateTime.Today.AddDays(-daysSinceLastRun).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using var arcade = Arcade.WithStats("DailyLastCompletedDate=" + last, "DailyCurrentStreak=3", "DailyBestStreak=3", "DailyRunsCompleted=3");
            arcade.Run("press F8", "click DAILY CHALLENGE");
            // Reads today's three listed games, dropping the 4-character 'n.  ' prefix, so the
            // rounds can later be checked to play them in that order.
            string[] sequence = Enumerable.Range(1, 3).Select(n => arcade.Item(n + ".  ").Text.Substring(4)).ToArray();
            arcade.Press("START TODAY'S CHALLENGE");
            Rounds(arcade, 3);
            Assert.Equal(sequence, arcade.Host.Screen.Where(i => i.Text.StartsWith("Round ")).Select(i => i.Text.Split(" • ")[1]));
            var stats = arcade.Stats();
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), stats["DailyLastCompletedDate"]);
            Assert.Equal(streak.ToString(), stats["DailyCurrentStreak"]);
            Assert.Equal(Math.Max(3, streak).ToString(), stats["DailyBestStreak"]);
            Assert.Contains("daily_first", stats["UnlockedAchievements"]);
            arcade.Press("VIEW DAILY RESULTS");
            Assert.True(arcade.Shows("TODAY'S REWARD ALREADY CLAIMED"));
            // The Completed count is the three preset runs plus today's.
            Assert.True(arcade.Shows("Completed: 4 • Best score: " + stats["DailyBestScore"] + " • Current streak: " + streak));
            // Once today's reward is claimed the start button is gone, so the challenge can be run
            // once per day.
            Assert.False(arcade.Shows("START TODAY'S CHALLENGE"));
        }

        [Fact]
        public void WeeklyGauntletPlaysTheWeeksFixedSequenceWithItsModifierAndRecordsTheWeek()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8").Press("WEEKLY GAUNTLET");
            // The week key is the 10 characters after 'WEEK OF ', and it must match the key saved
            // on completion.
            string week = arcade.Item("WEEK OF ").Text.Substring(8, 10);
            // Weekly entries have a single space after the number, so the prefix is 3 characters.
            string[] sequence = Enumerable.Range(1, 3).Select(n => arcade.Host.Screen.First(i => i.Text.StartsWith(n + ". ")).Text.Substring(3)).ToArray();
            arcade.Press("START WEEKLY GAUNTLET");
            // The gauntlet is expected to set one of modifiers 0 to 3.
            Assert.Contains(arcade.Game<int>("_challengeModifier").ToString(), "0123");
            int wins = Rounds(arcade, 3);
            Assert.Equal(sequence, arcade.Host.Screen.Where(i => i.Text.StartsWith("Round ")).Select(i => i.Text.Split(" • ")[1]));
            var stats = arcade.Stats();
            Assert.Equal("1", stats["WeeklyGauntletRunsCompleted"]);
            Assert.Equal(week, stats["WeeklyLastCompletedKey"]);
            Assert.Equal(wins.ToString(), stats["WeeklyGauntletBestWins"]);
            arcade.Press("BACK");
            Assert.True(arcade.Shows("Completed this week: YES • Runs: 1"), arcade.Screen);
            // Challenge Mode still opens to its own screen after a gauntlet run.
            arcade.Press("BACK").Run("click CHALLENGE MODE");
            Assert.True(arcade.Shows("ARCADE CHALLENGE MODE"), arcade.Screen);
        }

        [Fact]
        public void ChampionshipPlaysFiveRoundsAcrossCategoriesAndAwardsAMedal()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8").Press("CHAMPIONSHIP");
            // This seed draws Tower Defense, Scrapshot Siege, Turbo Run, Dungeon Delver and Memory Match.
            typeof(ArcadeController).GetField("_challengeRng", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(arcade.Controller, new Random(4));
            arcade.Press("START CHAMPIONSHIP");
            var deck = arcade.Game<System.Collections.Generic.List<string>>("_championshipDeck");
            // The deck holds five distinct games, one per round, with memory last.
            Assert.Equal(5, deck.Distinct().Count());
            Assert.Equal("memory", deck[4]);
            for (int round = 1; round <= 5; round++)
            {
                arcade.FinishGame();
                // The last round has no status check or NEXT ROUND press, since the summary
                // follows straight away.
                if (round == 5) break;
                Assert.True(arcade.Shows("ROUND " + round + "/5"), arcade.Screen);
                arcade.Press("NEXT ROUND  »");
            }
            int wins = arcade.Game<int>("_championshipWins");
            // Medals by wins: 5 is MASTER, 4 GOLD, 3 SILVER, fewer BRONZE. For example, 3 wins
            // should read SILVER MEDAL • 3/5 round wins.
            string medal = wins >= 5 ? "MASTER" : wins >= 4 ? "GOLD" : wins >= 3 ? "SILVER" : "BRONZE";
            Assert.True(arcade.Shows("CHAMPIONSHIP COMPLETE • " + medal + " MEDAL • " + wins + "/5 round wins"), arcade.Screen);
            // All five round slots read FINISHED, no upcoming game is shown, and the fifth slot
            // names Memory Match.
            Assert.Equal(5, arcade.Host.Screen.Count(i => i.Text == "FINISHED"));
            Assert.False(arcade.Shows("UP NEXT") || arcade.Shows("Arcade Game"), arcade.Screen);
            Assert.True(arcade.Shows("5.  Memory Match"), arcade.Screen);
            var stats = arcade.Stats();
            Assert.Equal("1", stats["ChampionshipsCompleted"]);
            Assert.Equal(wins.ToString(), stats["ChampionshipBestWins"]);
            Assert.Contains("championship_first", stats["UnlockedAchievements"]);
            Assert.True(arcade.Shows("CHAMPIONSHIPS 1"));
        }
    }
}
