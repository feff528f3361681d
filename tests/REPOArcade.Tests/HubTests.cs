/*
 * Checks the hub shell rather than any game. It covers how F8, Insert, Escape, the close button
 * and lost focus open and close the arcade, and how the cursor is freed while it is open and
 * locked again afterwards. It also checks that every hub card or button leads to its screen with
 * BACK returning, that the stat cards match saved stats, and that keyboard and gamepad input
 * select and activate buttons. Each test builds its own Arcade and disposes it with using.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace REPOArcade.Tests
{
    public class HubTests
    {
        [Fact]
        public void ToggleKeyLauncherEscapeAndCloseButtonOpenAndCloseTheArcadeAndRestoreTheCursor()
        {
            using var arcade = new Arcade();
            // Starts from a locked, hidden cursor so the test can see opening free it and closing
            // restore it.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            arcade.Run("press F8");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            // The 30-tick wait clears the toggle's debounce window; without it the second F8 would
            // be ignored, as the next test shows.
            arcade.Run("wait 30", "press F8");
            // Once closed, only the OPEN ARCADE launcher is left, and a click on it reopens the
            // hub.
            Assert.True(arcade.Shows("OPEN ARCADE"));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            arcade.Run("click OPEN ARCADE");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            arcade.Run("press Escape");
            Assert.False(arcade.Shows("YOUR ARCADE HUB"));
            // After the launcher reopens the hub, its CLOSE ARCADE button closes it again.
            arcade.Run("click OPEN ARCADE").Press("CLOSE ARCADE");
            Assert.False(arcade.Shows("YOUR ARCADE HUB"));
        }

        [Fact]
        public void SecondPressInTheDebounceWindowIsIgnoredInsertIsABackupAndLosingFocusCloses()
        {
            using var arcade = new Arcade();
            // The two presses come with no wait between them, so the second is dropped and the hub
            // stays open.
            arcade.Run("press F8", "press F8");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            arcade.Run("wait 30", "press Insert");
            Assert.False(arcade.Shows("YOUR ARCADE HUB"));
            arcade.Run("wait 30", "press Insert");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            // Losing window focus closes the hub.
            arcade.Run("focus off");
            Assert.False(arcade.Shows("YOUR ARCADE HUB"));
        }

        [Theory]
        [InlineData("PLAY GAMES", "GAME LIBRARY")]
        [InlineData("CHALLENGE MODE", "ARCADE CHALLENGE MODE")]
        [InlineData("DAILY CHALLENGE", "DAILY ARCADE CHALLENGE")]
        [InlineData("PRIZE ROOM", "PRIZE ROOM")]
        [InlineData("CHAMPIONSHIP", "ARCADE CHAMPIONSHIP")]
        [InlineData("ACHIEVEMENTS", "Track unlocked awards")]
        [InlineData("STATISTICS", "ARCADE STATISTICS")]
        [InlineData("WEEKLY GAUNTLET", "THIS WEEK'S GAUNTLET")]
        [InlineData("SETTINGS", "ARCADE SETTINGS")]
        [InlineData("HOW TO PLAY", "Quick reference for the arcade")]
        [InlineData("CONTRACTS Daily + Weekly", "CONTRACTS")]
        [InlineData("SNAKE", "Use the arrow keys")]
        public void EachHubCardAndButtonReachesItsScreenAndBackReturns(string card, string title)
        {
            using var arcade = new Arcade();
            arcade.Run("press F8");
            // Buttons are pressed and other cards are clicked. Line breaks in button labels become
            // spaces so a two-line label matches its single-line name in the data.
            if (arcade.Host.Screen.Any(i => i.Kind == "button" && i.Text.Replace('\n', ' ') == card)) arcade.Press(card);
            else arcade.Run("click " + card);
            Assert.True(arcade.Shows(title), arcade.Screen);
            Assert.False(arcade.Shows("YOUR ARCADE HUB"));
            arcade.Press("BACK");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
        }

        [Fact]
        public void HubStatCardsShowTicketsGamesFinishedAndAchievements()
        {
            using var arcade = new Arcade();
            // Drives one Snake game into the right wall, so the cards show one finished game and
            // the first achievement.
            arcade.Run("press F8", "click SNAKE", "hold RightArrow 200").Press("BACK");
            Assert.True(arcade.Shows("YOUR ARCADE HUB"));
            Assert.Equal("1", arcade.After("GAMES FINISHED"));
            // One achievement unlocked out of 43.
            Assert.Equal("1 / 43", arcade.After("ACHIEVEMENTS"));
            Assert.Equal(arcade.Stats()["Tickets"], arcade.After("TICKETS"));
        }

        [Fact]
        public void KeyboardArrowsAndEnterAndTheGamepadActivateTheSelectedButton()
        {
            using var arcade = new Arcade();
            // DownArrow moves the selection from the first button, PLAY GAMES, to CHALLENGE MODE,
            // which Return opens.
            arcade.Run("press F8", "press DownArrow", "press Return");
            Assert.True(arcade.Shows("ARCADE CHALLENGE MODE"), arcade.Screen);
            // After BACK the selection starts at the top again. Two downward stick pushes reach
            // the third button, DAILY CHALLENGE, and pad A opens it.
            arcade.Press("BACK").Run("stick 0 -1 2", "stick 0 -1 2", "pad A");
            Assert.True(arcade.Shows("DAILY ARCADE CHALLENGE"), arcade.Screen);
            // Pad B closes the arcade completely, leaving only the launcher.
            arcade.Run("pad B");
            Assert.True(arcade.Shows("OPEN ARCADE"));
        }
    }
}
