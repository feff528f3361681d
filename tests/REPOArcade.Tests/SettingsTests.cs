/*
 * Drives the settings screen and then reads the saved stats. It covers cycling and restoring the
 * toggle key, the accessibility and performance switches, turning off the gamepad, and movement
 * layouts that steer the snake. It also covers making and confirming a manual backup, reading a
 * session back after a restart, and recovering a missing stats file from backups.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmeren.REPOArcade;

namespace REPOArcade.Tests
{
    /// <summary>The settings screen and what the stats file keeps between starts.</summary>
    public class SettingsTests
    {
        [Fact]
        public void CycledToggleKeyOpensAndClosesTheArcadeUntilF8IsRestored()
        {
            using var arcade = new Arcade();
            // One NEXT step moves the toggle key from F8 to Home, with Insert shown as the backup.
            arcade.Run("press F8").Press("SETTINGS").Press("NEXT ▶");
            Assert.True(arcade.Shows("Current: Home | Backup: Insert"));
            Assert.Equal("Home", arcade.Stats()["ToggleKey"]);
            // Home closes the arcade, F8 then does nothing, and Home opens it again on settings.
            arcade.Run("wait 30", "press Home");
            Assert.True(arcade.Shows("OPEN ARCADE  [Home]"));
            arcade.Run("wait 30", "press F8");
            Assert.True(arcade.Shows("OPEN ARCADE  [Home]"));
            arcade.Run("wait 30", "press Home");
            Assert.True(arcade.Shows("ARCADE SETTINGS"));
            // Two steps back from Home land on PageDown; RESTORE F8 brings F8 back.
            arcade.Press("◀ PREVIOUS").Press("◀ PREVIOUS");
            Assert.True(arcade.Shows("Current: PageDown"));
            arcade.Press("RESTORE F8").Run("wait 30", "press F8");
            Assert.True(arcade.Shows("OPEN ARCADE  [F8]"));
        }

        [Fact]
        public void AccessibilityAndPerformanceSwitchesRebuildTheStylesAndAreSaved()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8").Press("SETTINGS");
            // Keeps the current title style to show that each switch builds a new one.
            GUIStyle title = arcade.Game<GUIStyle>("_titleStyle");
            arcade.Press("HIGH CONTRAST: OFF");
            Assert.NotSame(title, arcade.Game<GUIStyle>("_titleStyle"));
            Assert.Equal(Color.white, arcade.Game<GUIStyle>("_titleStyle").normal.textColor);
            arcade.Press("LARGE TEXT: OFF");
            // Large text adds 4 to the title font size.
            Assert.Equal(title.fontSize + 4, arcade.Game<GUIStyle>("_titleStyle").fontSize);
            arcade.Press("REDUCE MOTION: OFF").Press("PERFORMANCE MODE: OFF");
            Assert.True(arcade.Shows("HIGH CONTRAST: ON") && arcade.Shows("LARGE TEXT: ON") && arcade.Shows("REDUCE MOTION: ON") && arcade.Shows("PERFORMANCE MODE: ON"));
            var stats = arcade.Stats();
            Assert.Equal(new[] { "1", "1", "1", "1" }, new[] { stats["HighContrast"], stats["LargeText"], stats["ReduceMotion"], stats["PerformanceMode"] });
        }

        [Fact]
        public void GamepadCanBeTurnedOffAndTheMovementLayoutSteersWithWasdOrIjkl()
        {
            using var arcade = new Arcade();
            // With the gamepad off, pad B does not leave the settings screen.
            arcade.Run("press F8").Press("SETTINGS").Press("GAMEPAD: ENABLED").Run("pad B");
            Assert.True(arcade.Shows("ARCADE SETTINGS"));
            arcade.Press("MOVEMENT: ARROWS  ▶");
            // Layout 1 is WASD, so W turns the snake toward smaller y.
            Assert.Equal("1", arcade.Stats()["ControlLayout"]);
            var snake = arcade.Game<SnakeGame>("_snake");
            arcade.Press("BACK").Run("click SNAKE", "press W", "wait 12");
            Assert.True(snake.Body[0].y < snake.Body[1].y);
            // One more step moves to IJKL, where K turns the snake toward larger y.
            arcade.Press("BACK").Press("SETTINGS").Press("MOVEMENT: WASD  ▶");
            Assert.True(arcade.Shows("MOVEMENT: IJKL"));
            arcade.Press("BACK").Run("click SNAKE", "press K", "wait 12");
            Assert.True(snake.Body[0].y > snake.Body[1].y);
        }

        [Fact]
        public void ManualBackupIsRestoredOnlyAfterItsConfirmStep()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8").Press("SETTINGS").Press("CREATE BACKUP NOW");
            // The manual backup is written beside the stats file.
            Assert.True(File.Exists(arcade.StatsPath + ".manual.bak"));
            arcade.Press("BACK").Run("click SNAKE", "hold RightArrow 200").Press("BACK").Press("SETTINGS");
            Assert.Equal("1", arcade.Stats()["GamesFinished"]);
            // The first press only asks for confirmation; the game count is still 1.
            arcade.Press("RESTORE BACKUP");
            Assert.True(arcade.Shows("Press CONFIRM RESTORE again"));
            Assert.Equal("1", arcade.Stats()["GamesFinished"]);
            arcade.Press("CONFIRM RESTORE");
            Assert.Equal("0", arcade.Stats()["GamesFinished"]);
            // Confirming brings back the backed-up count of 0 and saves the replaced stats as a
            // pre-restore backup.
            Assert.True(File.Exists(arcade.StatsPath + ".pre-restore.bak"));
            arcade.Press("BACK");
            Assert.Equal("0", arcade.After("GAMES FINISHED"));
        }

        [Fact]
        public void WhatASessionEarnsIsReadBackOnTheNextStart()
        {
            using var arcade = new Arcade();
            // Ends with high contrast on and the toggle key moved to Home, so both must be read
            // back after the restart.
            arcade.Run("press F8", "click SNAKE", "hold RightArrow 200").Press("BACK").Press("SETTINGS").Press("HIGH CONTRAST: OFF").Press("NEXT ▶");
            var before = arcade.Stats();
            arcade.Restart();
            Assert.True(arcade.Shows("OPEN ARCADE  [Home]"));
            arcade.Run("press Home");
            Assert.True(arcade.Shows("ACHIEVEMENT UNLOCKED: First Steps"), arcade.Screen);
            Assert.Equal(before["Tickets"], arcade.After("TICKETS"));
            Assert.True(arcade.Shows("Best score: " + before["BestSnakeScore"]));
            arcade.Press("SETTINGS");
            Assert.True(arcade.Shows("HIGH CONTRAST: ON"));
            // Apart from AchievementMessage, every stat read back matches the one saved before the
            // restart.
            Assert.Equal(before.Where(p => p.Key != "AchievementMessage"), arcade.Stats().Where(p => p.Key != "AchievementMessage"));
        }

        [Fact]
        public void AMissingStatsFileComesBackFromTheBackupsAndAnUnreadableLineIsSkipped()
        {
            using var arcade = new Arcade();
            // With the main file and .bak gone, the restart falls back to the manual backup.
            File.WriteAllLines(arcade.StatsPath + ".manual.bak", new[] { "Tickets=5" });
            File.Delete(arcade.StatsPath);
            File.Delete(arcade.StatsPath + ".bak");
            arcade.Restart();
            Assert.Equal("5", arcade.Stats()["Tickets"]);
            // With only .bak left, a line without "=" is skipped, a number that cannot be read
            // becomes 0, and good lines load.
            File.WriteAllLines(arcade.StatsPath + ".bak", new[] { "Tickets=9", "this line has no value", "BestSnakeScore=oops", "BestPongScore=4" });
            File.Delete(arcade.StatsPath);
            arcade.Restart().Run("press F8").Press("STATISTICS");
            var stats = arcade.Stats();
            Assert.Equal("9", stats["Tickets"]);
            Assert.Equal("0", stats["BestSnakeScore"]);
            Assert.Equal("4", stats["BestPongScore"]);
        }
    }
}
