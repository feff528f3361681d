/*
 * Starts the plugin in a temporary game folder that holds a prepared stats file. It checks that
 * the plugin component and controller exist, that F8 opens the arcade menu, and that the saved
 * ticket count is shown.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace REPOArcade.Tests
{
    public class PluginStartTests
    {
        [Fact]
        public void PluginStartsAsTheHostStartsItAndReadsTheStatsFile()
        {
            string folder = Directory.CreateTempSubdirectory("arcade").FullName;
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            File.WriteAllLines(Path.Combine(folder, "BepInEx", "config", "REPOArcade.stats"), new[] { "Tickets=77", "BestSnakeScore=12" });
            using var arcade = new Arcade(folder);
            Assert.Contains(GameObject.All, g => g.Components.Any(c => c.GetType().Name == "REPOArcadePlugin"));
            Assert.NotNull(arcade.Controller);
            Assert.True(arcade.Shows("OPEN ARCADE"));
            arcade.Run("press F8");
            Assert.True(arcade.Shows("R.E.P.O. ARCADE"));
            Assert.Contains("77", arcade.After("TICKETS"));
        }
    }
}
