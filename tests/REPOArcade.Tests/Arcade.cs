// Drives the plugin through the example program's host, in a game folder of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ArcadeHost;
using UnityEngine;
using Xunit;
using Zenmeren.REPOArcade;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace REPOArcade.Tests
{
    internal sealed class Arcade : IDisposable
    {
        public readonly string Folder;
        public readonly StringWriter Output = new StringWriter();
        public Host Host;
        public int DungeonRuns = 1;

        public Arcade(string folder = null)
        {
            Folder = folder ?? Directory.CreateTempSubdirectory("arcade").FullName;
            Host = new Host(Output);
            Host.Start(Folder);
        }

        public string StatsPath => Path.Combine(Folder, "BepInEx", "config", "REPOArcade.stats");
        public ArcadeController Controller => GameObject.Find("Zenmeren_REPOArcade_Controller").GetComponent<ArcadeController>();

        /// <summary>Runs host commands; a command that the host refuses fails the test.</summary>
        public Arcade Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                int before = Output.GetStringBuilder().Length;
                Host.Execute(command);
                string said = Output.ToString().Substring(before);
                if (said.StartsWith("error:")) throw new Xunit.Sdk.XunitException(said);
            }
            return this;
        }

        /// <summary>Clicks the button whose whole text is the given one (other items may contain it).</summary>
        public Arcade Press(string button, string click = "clickat") => Run(ClickOn(button, click));

        public string ClickOn(string button, string click = "clickat")
        {
            DrawnItem item = Host.Screen.FirstOrDefault(i => i.Kind == "button" && i.Text.Replace('\n', ' ') == button);
            if (item.Text == null) throw new Xunit.Sdk.XunitException("no button " + button + " on:\n" + Screen);
            return click + " " + (int)item.ScreenRect.center.x + " " + (int)item.ScreenRect.center.y;
        }

        /// <summary>A game's own state, read to steer it as a player who sees the board would.</summary>
        public T Game<T>(string field) => (T)typeof(ArcadeController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Controller);

        /// <summary>Runs the command that next() picks until done() holds; fails after max commands.</summary>
        public Arcade Until(Func<bool> done, Func<string> next, int max = 5000)
        {
            for (int i = 0; !done(); i++)
            {
                if (i == max) throw new Xunit.Sdk.XunitException("gave up after " + max + " commands on:\n" + Screen);
                Run(next());
            }
            return this;
        }

        /// <summary>Screen point of a cell on a board drawn at (x, y) of the content area with cells of the given size.</summary>
        public static string At(float x, float y, float cell, int column, int row) =>
            ((int)(118f + x + column * cell + cell / 2f)) + " " + ((int)(34f + y + row * cell + cell / 2f));

        /// <summary>The text drawn right after the item that reads label, as a stat card shows its value.</summary>
        public string After(string label) => Host.Screen.SkipWhile(i => i.Text != label).Skip(1).First().Text;

        /// <summary>A fresh game folder whose stats file holds these lines, started anew.</summary>
        public static Arcade WithStats(params string[] lines)
        {
            var arcade = new Arcade();
            File.WriteAllLines(arcade.StatsPath, lines);
            return arcade.Restart();
        }

        public DrawnItem Item(string text) => Host.Screen.First(i => i.Text.Contains(text));

        public string Screen => string.Join("\n", Host.Screen.Select(i => i.Text));
        public bool Shows(string text) => Host.Screen.Any(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));

        public Dictionary<string, string> Stats() => File.ReadAllLines(StatsPath).Where(l => l.Contains('='))
            .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));

        public Arcade Restart()
        {
            Host.Stop();
            Host = new Host(Output);
            Host.Start(Folder);
            return this;
        }

        public void Dispose() => Host.Stop();
    }
}
