/*
 * Declares the views the arcade can switch between: home, library, each game, progress and prize
 * screens, settings and help. It also holds one identity string constant.
 */
namespace Zenmeren.REPOArcade
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting one renumbers every
    /// member after it.
    /// </summary>
    internal enum ArcadeView
    {
        Home,
        GamesLibrary,
        Minesweeper,
        Snake,
        MonsterEscape,
        BrickBreaker,
        Pong,
        NumberMerge,
        BlockDrop,
        SpaceDefender,
        MemoryMatch,
        Achievements,
        Statistics,
        PrizeRoom,
        ChallengeMode,
        DailyChallenge,
        DungeonDelver,
        WhackAMole,
        TurboRun,
        TowerDefense,
        ScrapshotSiege,
        ScrapPutt,
        CircleConquest,
        ArcadeChampionship,
        WeeklyGauntlet,
        Contracts,
        Settings,
        Help
    }

    internal static class CreatorVaultIdentity
    {
        internal const string SteamId64Sha256 = "CREATOR_STEAMID64_SHA256_PLACEHOLDER";
    }
}
