/*
 * Covers contracts and the Prize Room through the host. Finished games feed daily and weekly
 * contract progress, and a claim pays only once. Contract periods reset when their stored date or
 * week is out of date. Ticket purchases equip cosmetics, shortfalls are refused, the creator vault
 * stays locked, and a completed collection pays its bonus once. Tests that need a starting balance
 * or old contract state seed the stats file with Arcade.WithStats.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace REPOArcade.Tests
{
    /// <summary>Contracts and the Prize Room.</summary>
    public class RewardTests
    {
        [Fact]
        public void ContractsTrackGamesFromPlayAndClaimPaysTicketsAndXpOnce()
        {
            using var arcade = new Arcade();
            // Three snake games, each ended by holding right, give 3/3 on the daily games contract
            // and 3/12 on the weekly one.
            arcade.Run("press F8", "click SNAKE", "hold RightArrow 200");
            for (int i = 1; i < 3; i++) arcade.Press("NEW GAME").Run("hold RightArrow 200");
            arcade.Press("BACK").Run("click CONTRACTS Daily").Run(arcade.ClickOn("IN PROGRESS"));
            // Full progress alone does not complete a contract; only the claim does.
            Assert.Equal("0", arcade.Stats()["TotalContractsCompleted"]);
            Assert.True(arcade.Shows("3/3"));
            Assert.True(arcade.Shows("3/12"));
            int tickets = int.Parse(arcade.Stats()["Tickets"]), xp = int.Parse(arcade.Stats()["ArcadeXp"]);
            arcade.Press("CLAIM REWARD");
            Assert.True(arcade.Shows("Contract claimed: +60 tickets and +40 XP."));
            Assert.True(arcade.Shows("CLAIMED"));
            // Pressing CLAIMED again must pay nothing; the totals below show a single +60 tickets
            // and +40 XP.
            arcade.Press("CLAIMED");
            var stats = arcade.Stats();
            Assert.Equal(tickets + 60, int.Parse(stats["Tickets"]));
            Assert.Equal(xp + 40, int.Parse(stats["ArcadeXp"]));
            Assert.Equal("1", stats["TotalContractsCompleted"]);
            Assert.Equal(stats["DailyContractTicketsEarned"], (tickets).ToString());
        }

        [Fact]
        public void ContractPeriodsRollOverByDateAndWeek()
        {
            // A date a week old puts both the daily date and the week key in earlier periods.
            string lastWeek = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using var arcade = Arcade.WithStats("ContractDailyDate=" + lastWeek, "DailyContractGamesFinished=3", "DailyGamesContractClaimed=1",
                "DailyContractTurboDistance=500", "ContractWeekKey=" + lastWeek, "WeeklyContractGamesFinished=12", "WeeklyContractClaimed=1");
            arcade.Run("press F8", "click CONTRACTS Daily");
            // All four contracts are back to IN PROGRESS, and the turbo target restarts at 0 of
            // 450.
            Assert.Equal(4, arcade.Host.Screen.Count(i => i.Text == "IN PROGRESS"));
            Assert.True(arcade.Shows("0 m/450 m"));
            var stats = arcade.Stats();
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), stats["ContractDailyDate"]);
            Assert.Equal("0", stats["WeeklyContractGamesFinished"]);
        }

        [Fact]
        public void PrizeRoomBuysWithTicketsEquipsAThemeBoardAndEffectAndRebuildsTheStyles()
        {
            using var arcade = Arcade.WithStats("Tickets=300");
            arcade.Run("press F8", "click PRIZE ROOM").Press("BOARDS");
            // The boards tab lists no themes.
            Assert.DoesNotContain(arcade.Host.Screen, i => i.Text.Contains("·  Theme"));
            arcade.Press("BUY 25");
            Assert.True(arcade.Shows("TICKETS: 275"));
            Assert.Equal("25", arcade.Stats()["TotalTicketsSpent"]);
            // A purchase equips the new board at once; the first EQUIP button then belongs to the
            // standard board.
            Assert.Equal("circuit_board", arcade.Stats()["SelectedBoard"]);
            arcade.Press("EQUIP");
            Assert.Equal("default_board", arcade.Stats()["SelectedBoard"]);
            // Keeps the current snake board texture to show that a theme purchase replaces it.
            var texture = arcade.Game<UnityEngine.Texture2D>("_snakeBoardTexture");
            arcade.Press("THEMES").Press("BUY 40");
            Assert.NotSame(texture, arcade.Game<UnityEngine.Texture2D>("_snakeBoardTexture"));
            Assert.Equal("neon_theme", arcade.Stats()["SelectedTheme"]);
            arcade.Press("EFFECTS");
            var effect = arcade.Host.Screen.First(i => i.Kind == "button" && i.Text.StartsWith("BUY "));
            arcade.Press(effect.Text);
            Assert.NotEqual("none", arcade.Stats()["SelectedEffect"]);
            arcade.Press("OWNED");
            // Five owned items remain across both button states.
            Assert.Equal(5, arcade.Host.Screen.Count(i => i.Kind == "button" && (i.Text == "EQUIPPED" || i.Text == "EQUIP")));
            arcade.Press("BACK");
            Assert.True(arcade.Shows("Equipped: Neon Night  /  Standard Board  /  "), arcade.Screen);
        }

        [Fact]
        public void PrizeRoomRefusesTooFewTicketsAndKeepsTheCreatorVaultLocked()
        {
            // Seeds a saved selection of a creator vault theme; the Prize Room still shows Classic
            // Arcade as equipped.
            using var arcade = Arcade.WithStats("Tickets=30", "SelectedTheme=sovereign_eclipse_theme");
            arcade.Run("press F8", "click PRIZE ROOM");
            Assert.True(arcade.Shows("Equipped: Classic Arcade"));
            arcade.Press("BUY 40");
            // 40 − 30 = 10 tickets short.
            Assert.True(arcade.Shows("Not enough tickets for Neon Night. Earn 10 more."));
            Assert.True(arcade.Shows("TICKETS: 30"));
            // Scrolls the board list to reach the vault item.
            arcade.Press("BOARDS").Run("scroll 600 400 10");
            Assert.True(arcade.Shows("Prismatic Nexus  ·  Board"));
            arcade.Press("CREATOR ONLY");
            Assert.True(arcade.Shows("CREATOR'S VAULT: reserved for the creator account."));
            Assert.Equal("default_board", arcade.Stats()["SelectedBoard"]);
            Assert.DoesNotContain("prismatic_nexus", arcade.Stats()["UnlockedCosmetics"]);
        }

        [Fact]
        public void CollectionCatalogueCountsTheSetAndCompletingItPaysTheBonusOnce()
        {
            using var arcade = Arcade.WithStats("Tickets=1000");
            arcade.Run("press F8", "click PRIZE ROOM").Press("COLLECTIONS");
            Assert.True(arcade.Shows("Progress: 0/4  •  Completion: +220 tickets, +120 XP"));
            arcade.Run(arcade.ClickOn("VIEW ITEMS"));
            int spent = 0;
            // Buys every item shown with a BUY button, reading each price from the text after "BUY
            // ".
            while (arcade.Host.Screen.Any(i => i.Kind == "button" && i.Text.StartsWith("BUY ")))
            {
                string buy = arcade.Host.Screen.First(i => i.Kind == "button" && i.Text.StartsWith("BUY ")).Text;
                spent += int.Parse(buy.Substring(4));
                arcade.Press(buy);
            }
            var stats = arcade.Stats();
            // Expected balance: 1000 minus what was spent plus the 220 bonus, paid once and
            // unchanged after a restart.
            Assert.Equal((1000 - spent + 220).ToString(), stats["Tickets"]);
            Assert.NotEqual("", stats["CompletedCosmeticCollections"]);
            arcade.Press("COLLECTIONS");
            Assert.True(arcade.Shows("Progress: 4/4"), arcade.Screen);
            arcade.Restart().Run("press F8");
            Assert.Equal((1000 - spent + 220).ToString(), arcade.Stats()["Tickets"]);
        }
    }
}
