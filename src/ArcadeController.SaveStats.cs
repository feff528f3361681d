/*
 * Saves the arcade's records, lifetime totals, daily and weekly contract state, unlocks and
 * display settings as a plain text file of Key=value lines, one per line. SaveStats is part of the
 * controller and reads its fields directly, takes no arguments and returns nothing. It builds the
 * whole snapshot in memory, writes it to a sibling .tmp file, copies any existing save to .bak,
 * and then copies the temp file over the real path. Exceptions are caught and only logged, so
 * callers get no signal that a save failed.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController : MonoBehaviour
{
    /// <summary>
    /// The stats file is rewritten in full on each call. A sparse or partial file is never
    /// produced: every key in the array below is written each time, with its current in-memory
    /// value.
    /// </summary>
    private void SaveStats()
    {
        // Everything in this block can throw, from directory creation and file I/O to enumerating
        // the collections. The single catch below turns any such failure into a logged warning
        // instead of an exception escaping into the caller.
        try
        {
            // Save to the config folder through a temp file so a failed/partial write never
            // wipes earned progression (especially ArcadeXp).
            Directory.CreateDirectory(Paths.ConfigPath);
            // The temp file sits next to the real save, so both share a directory. A leftover .tmp
            // from an earlier failed run is simply overwritten by WriteAllLines.
            var tempPath = _statsPath + ".tmp";
            // Lines are written in this array order. Bools become "1" or "0". Best-time fields use
            // int.MaxValue to mean no time recorded and are saved as 0 instead. For example, a
            // player who has never finished Memory Match keeps _bestMemoryMatchMs at int.MaxValue,
            // and the line becomes BestMemoryMatchMs=0. Set-like collections are joined with
            // commas into a single value.
            var lines = new[]
            {
                "BestSnakeScore=" + _bestSnakeScore,
                "BestEscapeLevel=" + _bestEscapeLevel,
                "BestBrickScore=" + _bestBrickScore,
                "BestPongScore=" + _bestPongScore,
                "BestMergeScore=" + _bestMergeScore,
                "BestBlockDropScore=" + _bestBlockDropScore,
                "BestBlockDropLines=" + _bestBlockDropLines,
                "BestSpaceDefenderScore=" + _bestSpaceDefenderScore,
                "BestSpaceDefenderWave=" + _bestSpaceDefenderWave,
                "BestMemoryMatchMs=" + (_bestMemoryMatchMs == int.MaxValue ? 0 : _bestMemoryMatchMs),
                "BestDungeonFloor=" + _bestDungeonFloor,
                "BestMoleScore=" + _bestMoleScore,
                "BestTurboScore=" + _bestTurboScore,
                "BestTurboDistance=" + _bestTurboDistance,
                "BestTowerDefenseWave=" + _bestTowerDefenseWave,
                "BestTowerDefenseScore=" + _bestTowerDefenseScore,
                "BestScrapshotLevel=" + _bestScrapshotLevel,
                "BestScrapshotScore=" + _bestScrapshotScore,
                "TotalScrapshotTargetsDestroyed=" + _totalScrapshotTargetsDestroyed,
                "TotalScrapshotLevelsCleared=" + _totalScrapshotLevelsCleared,
                "TotalScrapshotStarsEarned=" + _totalScrapshotStarsEarned,
                "StartsScrapshotSiege=" + _startsScrapshotSiege,
                "BestCircleConquestTerritories=" + _bestCircleConquestTerritories,
                "BestCircleConquestScore=" + _bestCircleConquestScore,
                "TotalCircleConquestCaptures=" + _totalCircleConquestCaptures,
                "TotalCircleConquestBossesDefeated=" + _totalCircleConquestBossesDefeated,
                "StartsCircleConquest=" + _startsCircleConquest,
                "BestScrapPuttHoles=" + _bestScrapPuttHoles,
                "BestScrapPuttScore=" + _bestScrapPuttScore,
                "TotalScrapPuttHolesCompleted=" + _totalScrapPuttHolesCompleted,
                "StartsScrapPutt=" + _startsScrapPutt,
                "ChampionshipsCompleted=" + _championshipsCompleted,
                "ChampionshipPerfectRuns=" + _championshipPerfectRuns,
                "ChampionshipBestScore=" + _championshipBestScore,
                "ChampionshipBestWins=" + _championshipBestWins,
                "ChampionshipLifetimePoints=" + _championshipLifetimePoints,
                "ScrapshotLongTrajectory=" + (_scrapshotLongTrajectory ? "1" : "0"),
                "TotalTowerEnemiesDefeated=" + _totalTowerEnemiesDefeated,
                "StartsTowerDefense=" + _startsTowerDefense,
                "WeeklyGauntletRunsCompleted=" + _weeklyGauntletRunsCompleted,
                "WeeklyGauntletBestWins=" + _weeklyGauntletBestWins,
                "WeeklyGauntletPerfectRuns=" + _weeklyGauntletPerfectRuns,
                "SelectedChallengeModifier=" + _selectedChallengeModifier,
                "WeeklyLastCompletedKey=" + _weeklyLastCompletedKey,
                "WeeklyGauntletMessage=" + _weeklyGauntletMessage,
                "TotalTurboCoins=" + _totalTurboCoins,
                "StartsTurboRun=" + _startsTurboRun,
                "ArcadeXp=" + _arcadeXp,
                "TotalContractsCompleted=" + _totalContractsCompleted,
                "ContractDailyDate=" + _contractDailyDate,
                "DailyContractGamesFinished=" + _dailyContractGamesFinished,
                "DailyContractTicketsEarned=" + _dailyContractTicketsEarned,
                "DailyContractTurboDistance=" + _dailyContractTurboDistance,
                "DailyGamesContractClaimed=" + (_dailyGamesContractClaimed ? "1" : "0"),
                "DailyTicketsContractClaimed=" + (_dailyTicketsContractClaimed ? "1" : "0"),
                "DailyTurboContractClaimed=" + (_dailyTurboContractClaimed ? "1" : "0"),
                "ContractWeekKey=" + _contractWeekKey,
                "WeeklyContractGamesFinished=" + _weeklyContractGamesFinished,
                "WeeklyContractClaimed=" + (_weeklyContractClaimed ? "1" : "0"),
                "TotalDungeonFloorsCleared=" + _totalDungeonFloorsCleared,
                "TotalDungeonGoldCollected=" + _totalDungeonGoldCollected,
                "TotalMoleHits=" + _totalMoleHits,
                "StartsDungeonDelver=" + _startsDungeonDelver,
                "StartsWhackAMole=" + _startsWhackAMole,
                "DailyLastCompletedDate=" + _dailyLastCompletedDate,
                "DailyRunsCompleted=" + _dailyRunsCompleted,
                "DailyCurrentStreak=" + _dailyCurrentStreak,
                "DailyBestStreak=" + _dailyBestStreak,
                "DailyBestScore=" + _dailyBestScore,
                "Tickets=" + _tickets,
                "GamesStarted=" + _gamesStarted,
                "GamesFinished=" + _gamesFinished,
                "TotalTicketsEarned=" + _totalTicketsEarned,
                "TotalTicketsSpent=" + _totalTicketsSpent,
                "TotalEscapeLevelsCleared=" + _totalEscapeLevelsCleared,
                "TotalBlockLinesCleared=" + _totalBlockLinesCleared,
                "TotalSpaceEnemiesDefeated=" + _totalSpaceEnemiesDefeated,
                "TotalSpaceBossesDefeated=" + _totalSpaceBossesDefeated,
                "TotalMemoryPairsMatched=" + _totalMemoryPairsMatched,
                "StartsMinesweeper=" + _startsMinesweeper,
                "StartsSnake=" + _startsSnake,
                "StartsMonsterEscape=" + _startsMonsterEscape,
                "StartsBrickBreaker=" + _startsBrickBreaker,
                "StartsPong=" + _startsPong,
                "StartsNumberMerge=" + _startsNumberMerge,
                "StartsBlockDrop=" + _startsBlockDrop,
                "StartsSpaceDefender=" + _startsSpaceDefender,
                "StartsMemoryMatch=" + _startsMemoryMatch,
                "ChallengeRunsCompleted=" + _challengeRunsCompleted,
                "ChallengePerfectRuns=" + _challengePerfectRuns,
                "ChallengeRoundsWon=" + _challengeRoundsWon,
                "BestChallengeWins=" + _bestChallengeWins,
                "TotalChallengeTickets=" + _totalChallengeTickets,
                "ToggleKey=" + _toggleKey,
                "BestBeginnerMs=" + (_bestBeginnerMs == int.MaxValue ? 0 : _bestBeginnerMs),
                "BestIntermediateMs=" + (_bestIntermediateMs == int.MaxValue ? 0 : _bestIntermediateMs),
                "BestExpertMs=" + (_bestExpertMs == int.MaxValue ? 0 : _bestExpertMs),
                "UnlockedCosmetics=" + string.Join(",", _unlockedCosmetics.ToList()),
                "CompletedCosmeticCollections=" + string.Join(",", _completedCosmeticCollections.ToList()),
                "UnlockedAchievements=" + string.Join(",", _unlockedAchievements.ToList()),
                "AchievementMessage=" + _achievementMessage,
                "SelectedTheme=" + _selectedTheme,
                "SelectedBoard=" + _selectedBoard,
                "SelectedEffect=" + _selectedEffect,
                "GamepadEnabled=" + (_gamepadEnabled ? "1" : "0"),
                "HighContrast=" + (_highContrast ? "1" : "0"),
                "ReduceMotion=" + (_reduceMotion ? "1" : "0"),
                "LargeText=" + (_largeText ? "1" : "0"),
                "PerformanceMode=" + (_performanceMode ? "1" : "0"),
                "ControlLayout=" + _controlLayout
            };
            // Write to a temp file first and back up the previous save before replacing it,
            // so a crash/close during a write never leaves a truncated file that resets progression.
            File.WriteAllLines(tempPath, lines);
            // On the very first save there is no existing file, so no backup is made. Afterwards,
            // .bak always holds the save that was on disk just before this one, overwritten each
            // time.
            if (File.Exists(_statsPath))
                File.Copy(_statsPath, _statsPath + ".bak", true);
            // This copy only runs after the temp file was written completely. If WriteAllLines
            // throws, execution jumps to the catch and the existing save stays untouched. Copy
            // with overwrite is used rather than a move, so the temp file remains until it is
            // deleted on the next lines.
            File.Copy(tempPath, _statsPath, true);
            // After a successful copy the temp file still exists. Deleting it leaves only the save
            // and its .bak in the folder.
            if (File.Exists(tempPath))
                File.Delete(tempPath);
        }
        catch (Exception ex)
        {
            // This cleanup gets its own try with an empty catch. A failure to delete the temp file
            // is ignored so that it cannot replace the original exception or stop the warning
            // below from being logged.
            try
            {
                // The temp path is rebuilt here from _statsPath because the local tempPath is
                // scoped to the try block. If the failure happened before the temp file was
                // written, there is nothing to delete and the check skips it.
                if (File.Exists(_statsPath + ".tmp"))
                    File.Delete(_statsPath + ".tmp");
            }
            catch { }
            // When no logger is set, a failed save leaves no trace at all. The in-memory stats
            // remain as they were, so a later SaveStats call can still write them.
            if (_log != null)
                _log.LogWarning("Could not save arcade stats safely: " + ex.Message);
        }
    }
}
