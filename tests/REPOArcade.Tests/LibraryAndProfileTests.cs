/*
 * Covers the library's category filter and search box, and the profile screens that play feeds:
 * achievements, statistics, XP levels and how-to-play. PlaySnakeToTheWall is the shared way to
 * record finished games. It drives Snake into the right wall one or more times and returns to the
 * hub, after which each test reads the screens or the saved stats. The level tests instead start
 * from preset saved XP through Arcade.WithStats.
 */
using System.Linq;
using Xunit;

namespace REPOArcade.Tests
{
    public class LibraryAndProfileTests
    {
        /// <summary>
        /// Opens the hub only when it is not already showing, so repeated calls on one Arcade keep
        /// adding games. Each game is a 200-tick hold of RightArrow; later games restart with NEW
        /// GAME, and BACK returns to the hub at the end.
        /// </summary>
        private static Arcade PlaySnakeToTheWall(Arcade arcade, int games = 1)
        {
            if (!arcade.Shows("YOUR ARCADE HUB")) arcade.Run("press F8");
            arcade.Run("click SNAKE", "hold RightArrow 200");
            for (int i = 1; i < games; i++) arcade.Press("NEW GAME").Run("hold RightArrow 200");
            return arcade.Press("BACK");
        }

        [Fact]
        public void LibraryFiltersByCategorySearchesByTypedTextClearsAndStartsAGameFromItsCard()
        {
            using var arcade = new Arcade();
            // Category buttons carry their game count in the label, two spaces after the name.
            arcade.Run("press F8", "click PLAY GAMES").Press("ACTION  6");
            Assert.True(arcade.Shows("6 game(s) shown"));
            Assert.True(arcade.Shows("TURBO RUN") && !arcade.Shows("MINESWEEPER"));
            // The click at (400, 117) gives the search box focus before typing.
            arcade.Press("ALL  16").Run("clickat 400 117", "type maze");
            // The query maze matches only MONSTER ESCAPE, even though the word is not in its
            // title.
            Assert.True(arcade.Shows("1 game(s) shown"), arcade.Screen);
            Assert.True(arcade.Shows("MONSTER ESCAPE"));
            arcade.Run("type zzz");
            // A query with no match shows the empty-filter message, and CLEAR then brings all 16
            // games back.
            Assert.True(arcade.Shows("No games match this filter"));
            arcade.Press("CLEAR");
            Assert.True(arcade.Shows("16 game(s) shown"));
            arcade.Run("click NUMBER MERGE");
            Assert.True(arcade.Shows("R restarts the board"));
            // Starting a game from its card counts a start for that game.
            Assert.Equal("1", arcade.Stats()["StartsNumberMerge"]);
        }

        [Fact]
        public void TypingIntoTheSearchNeedsItsFocusAndBackspaceEdits()
        {
            using var arcade = new Arcade();
            // Without focus on the search box, the typed text is ignored and all 16 games stay
            // listed.
            arcade.Run("press F8", "click PLAY GAMES", "type pong");
            Assert.True(arcade.Shows("16 game(s) shown"));
            // Backspace removes the trailing x, leaving pong as the field's text with one match.
            arcade.Run("clickat 400 117", "type pongx", "press Backspace");
            Assert.True(arcade.Shows("1 game(s) shown"));
            Assert.Equal("pong", arcade.Host.Screen.First(i => i.Kind == "textfield").Text);
        }

        [Fact]
        public void PlayUnlocksAnAchievementThatTheHubAnnouncesAndTheFiltersCount()
        {
            using var arcade = PlaySnakeToTheWall(new Arcade());
            // One finished game unlocks First Steps, and the hub announces it.
            Assert.True(arcade.Shows("ACHIEVEMENT UNLOCKED: First Steps"));
            arcade.Press("ACHIEVEMENTS");
            Assert.True(arcade.Shows("Unlocked: 1/43"));
            arcade.Press("UNLOCKED");
            // Under the UNLOCKED filter the only starred entry is First Steps. Under LOCKED it is
            // absent, and locked awards such as Arcade Regular are listed.
            Assert.Equal(new[] { "★  First Steps" }, arcade.Host.Screen.Where(i => i.Text.StartsWith("★")).Select(i => i.Text));
            arcade.Press("LOCKED");
            Assert.DoesNotContain(arcade.Host.Screen, i => i.Text.EndsWith("  First Steps"));
            Assert.True(arcade.Shows("Arcade Regular"));
        }

        [Fact]
        public void StatisticsShowTheRecordedStartsRunsAndBests()
        {
            using var arcade = PlaySnakeToTheWall(new Arcade(), 2);
            arcade.Press("STATISTICS");
            // Two snake games give two starts and two finished runs, and the per-game starts line
            // credits both to Snake.
            Assert.Equal("2", arcade.After("GAMES STARTED"));
            Assert.Equal("2", arcade.After("RUNS FINISHED"));
            Assert.Equal(arcade.Stats()["BestSnakeScore"], arcade.After("SNAKE BEST SCORE"));
            Assert.Contains("Snake 2", arcade.Item("Game starts:").Text);
        }

        [Fact]
        public void XpFromPlayRaisesTheLevelShownOnTheHub()
        {
            using var arcade = PlaySnakeToTheWall(new Arcade());
            // One game's XP stays under the first 100-XP step, so the hub shows level 1 with that
            // XP as progress.
            string xp = arcade.Stats()["ArcadeXp"];
            Assert.True(arcade.Shows("ARCADE LEVEL 1  •  " + xp + " total XP"), arcade.Screen);
            Assert.True(arcade.Shows(xp + " / 100 XP to next level"));
            // Three more games, four in all, carry the total past 100, and the hub announces level
            // 2.
            PlaySnakeToTheWall(arcade, 3);
            Assert.True(arcade.Shows("ARCADE LEVEL 2"), arcade.Screen);
            Assert.True(arcade.Shows("ARCADE LEVEL UP! Level 2 reached."));
        }

        [Theory]
        [InlineData(234, "ARCADE LEVEL 2  •  234 total XP", "134 / 135 XP to next level")]
        [InlineData(235, "ARCADE LEVEL 3  •  235 total XP", "0 / 170 XP to next level")]
        public void TheLevelIsWorkedOutFromTheSavedXpAtEachThreshold(int xp, string level, string progress)
        {
            // Level 1 spans 100 XP, level 2 the next 135 and level 3 the next 170. So 234 is 134
            // into level 2, and 235 starts level 3 at 0.
            using var arcade = Arcade.WithStats("ArcadeXp=" + xp);
            arcade.Run("press F8");
            Assert.True(arcade.Shows(level), arcade.Screen);
            Assert.True(arcade.Shows(progress));
        }

        [Fact]
        public void HowToPlayListsEachGamesControls()
        {
            using var arcade = new Arcade();
            arcade.Run("press F8").Press("HOW TO PLAY");
            Assert.True(arcade.Shows("Minesweeper: left click reveals; right click flags."));
            Assert.True(arcade.Shows("Scrap Putt: drag backward from the ball"));
            Assert.False(arcade.Shows("Local saves:"));
            // The last line of the page only comes into view after scrolling down by 20 at (640,
            // 500).
            arcade.Run("scroll 640 500 20");
            Assert.True(arcade.Shows("Local saves: BepInEx/config/REPOArcade.stats."), arcade.Screen);
        }
    }
}
