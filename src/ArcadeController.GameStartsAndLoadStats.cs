/*
 * Handles input for some minigames, starting every minigame, counting starts and finishes,
 * unlocking achievements, scoring Minesweeper wins and loading saved stats from a key=value file.
 * Each Start method resets or starts its game object, clears that game's result-recorded flags,
 * switches _view, and ends with TrackGameStarted, which bumps the start counters, unlocks
 * "first_steps" and saves. Finishes go through TrackGameFinished, which adds XP and contract
 * progress and saves. The input readers that offer an R restart refuse it while a challenge or
 * championship is active. LoadStats fills the same fields that the rest of the class updates and
 * saves, and recovers the file from a backup when it is missing.
 */
using System;
using System.IO;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Only one action runs per call because the checks are chained with else-if, in the order
        /// left, right, up, down, R. Once the game is over, only R is read, and only outside
        /// challenges and championships, so a challenge or championship round cannot be replayed
        /// from this screen.
        /// </summary>
        private void ReadNumberMergeInput()
        {
            if (_numberMerge.IsGameOver)
            {
                if (ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive)
                {
                    StartNumberMerge();
                }
                return;
            }
            // Arrow keys pass the matching Vector2Int unchanged here: Up sends Vector2Int.up.
            // Snake and Dungeon Delver swap up and down instead.
            if (ArcadeKeyDown(KeyCode.LeftArrow)) _numberMerge.Move(Vector2Int.left);
            else if (ArcadeKeyDown(KeyCode.RightArrow)) _numberMerge.Move(Vector2Int.right);
            else if (ArcadeKeyDown(KeyCode.UpArrow)) _numberMerge.Move(Vector2Int.up);
            else if (ArcadeKeyDown(KeyCode.DownArrow)) _numberMerge.Move(Vector2Int.down);
            else if (ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive) StartNumberMerge();
        }
        /// <summary>
        /// Every call raises _gamesStarted, even for an id missing from the switch. Only the listed
        /// ids also raise a per-game counter. Ids must match exactly; for example "Snake" counts as
        /// a start but not as a snake start.
        /// </summary>
        private void TrackGameStarted(string gameId)
        {
            _gamesStarted++;
            switch (gameId)
            {
                case "mines": _startsMinesweeper++; break;
                case "snake": _startsSnake++; break;
                case "escape": _startsMonsterEscape++; break;
                case "brick": _startsBrickBreaker++; break;
                case "pong": _startsPong++; break;
                case "merge": _startsNumberMerge++; break;
                case "blockdrop": _startsBlockDrop++; break;
                case "space": _startsSpaceDefender++; break;
                case "memory": _startsMemoryMatch++; break;
                case "dungeon": _startsDungeonDelver++; break;
                case "mole": _startsWhackAMole++; break;
                case "turbo": _startsTurboRun++; break;
                case "tower": _startsTowerDefense++; break;
                case "scrapshot": _startsScrapshotSiege++; break;
                case "circle": _startsCircleConquest++; break;
                case "putt": _startsScrapPutt++; break;
            }
            // After the first start, UnlockAchievement returns early because the id is already in
            // the set, so no XP is given again. The first start can call SaveStats twice, once
            // inside the unlock and once below.
            UnlockAchievement("first_steps");
            SaveStats();
        }
        /// <summary>
        /// EnsureContractPeriods runs before the daily and weekly contract counters are raised, so
        /// its period handling happens before this game is counted. Each finish gives 25 XP.
        /// </summary>
        private void TrackGameFinished()
        {
            EnsureContractPeriods();
            _gamesFinished++;
            _dailyContractGamesFinished++;
            _weeklyContractGamesFinished++;
            AddArcadeXp(25, "Game finished");
            // The check uses >= rather than ==, so every finish after the tenth calls
            // UnlockAchievement again; those calls return at once because the id is already
            // present.
            if (_gamesFinished >= 10) UnlockAchievement("ten_runs");
            SaveStats();
        }
        /// <summary>
        /// Null or empty ids are ignored. A duplicate id stops at the Add call, which returns false
        /// when the id is already present, so XP, the message and the save happen once per
        /// achievement.
        /// </summary>
        private void UnlockAchievement(string id)
        {
            if (string.IsNullOrEmpty(id) || !_unlockedAchievements.Add(id)) return;
            // A linear search finds the display title. An id with no definition still unlocks, but
            // the message shows the raw id with different capitalisation.
            AchievementInfo info = null;
            for (int i = 0; i < AchievementDefinitions.Length; i++)
            {
                if (AchievementDefinitions[i].Id == id) { info = AchievementDefinitions[i]; break; }
            }
            // _achievementMessage holds only the latest unlock, so an earlier message is
            // overwritten. LoadStats also restores it from the AchievementMessage key.
            _achievementMessage = info == null ? "Achievement unlocked: " + id : "ACHIEVEMENT UNLOCKED: " + info.Title;
            if (_log != null) _log.LogInfo(_achievementMessage);
            // Each new achievement gives 10 XP, added before the save so the saved stats include
            // it.
            AddArcadeXp(10, "Achievement unlocked");
            SaveStats();
        }
        private void ReadBlockDropInput(float delta)
{
    if (_blockDrop.IsGameOver)
    {
        if (ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive) StartBlockDrop();
        return;
    }
    // Left and right exclude each other, but rotate, soft drop and hard drop are separate ifs. One
    // call can move, rotate and drop together, for example Left plus Up plus Space in the same
    // frame.
    if (ArcadeKeyDown(KeyCode.LeftArrow)) _blockDrop.MoveHorizontal(-1);
    else if (ArcadeKeyDown(KeyCode.RightArrow)) _blockDrop.MoveHorizontal(1);
    if (ArcadeKeyDown(KeyCode.UpArrow)) _blockDrop.RotatePiece();
    // Soft drop uses ArcadeKeyHeld, so it repeats on every call while Down is held. The other
    // actions use key-down and fire once per press.
    if (ArcadeKeyHeld(KeyCode.DownArrow)) _blockDrop.SoftDrop();
    if (ArcadeKeyDown(KeyCode.Space)) _blockDrop.HardDrop();
}

private void StartBlockDrop()
{
    // Reset comes before the flag is cleared and TrackGameStarted runs, so the counters are saved
    // for a game that is already reset.
    _blockDrop.Reset();
    _blockDropResultRecorded = false;
    _view = ArcadeView.BlockDrop;
    TrackGameStarted("blockdrop");
}

private void StartSpaceDefender()
{
    _spaceDefender.Reset();
    _spaceDefenderResultRecorded = false;
    _view = ArcadeView.SpaceDefender;
    TrackGameStarted("space");
}
        /// <summary>
        /// Once the run is over this returns before anything, so R does not restart a finished
        /// Dungeon Delver run from here. While a floor is cleared, R still works, but movement and
        /// attack are blocked.
        /// </summary>
        private void ReadDungeonDelverInput()
        {
            if (_dungeonDelver.IsGameOver) return;
            if (!_challengeActive && !_championshipActive && ArcadeKeyDown(KeyCode.R)) { StartDungeonDelver(); return; }
            if (_dungeonDelver.FloorCleared) return;
            // Up sends Vector2Int.down and Down sends Vector2Int.up, so pressing Up lowers the
            // player's y coordinate in the game's grid.
            if (ArcadeKeyDown(KeyCode.UpArrow)) _dungeonDelver.MovePlayer(Vector2Int.down);
            else if (ArcadeKeyDown(KeyCode.DownArrow)) _dungeonDelver.MovePlayer(Vector2Int.up);
            else if (ArcadeKeyDown(KeyCode.LeftArrow)) _dungeonDelver.MovePlayer(Vector2Int.left);
            else if (ArcadeKeyDown(KeyCode.RightArrow)) _dungeonDelver.MovePlayer(Vector2Int.right);
            else if (ArcadeKeyDown(KeyCode.Space)) _dungeonDelver.Attack();
        }
        private void StartDungeonDelver()
        {
            _dungeonDelver.StartRun();
            _dungeonResultRecorded = false;
            // _dungeonRewardedFloors is set back to 0 together with the result flag, so floor
            // rewards counted in the last run do not carry over.
            _dungeonRewardedFloors = 0;
            _view = ArcadeView.DungeonDelver;
            TrackGameStarted("dungeon");
        }

        private void StartWhackAMole()
        {
            _whackAMole.Reset();
            _moleResultRecorded = false;
            _view = ArcadeView.WhackAMole;
            TrackGameStarted("mole");
        }
        private void StartTurboRun()
        {
            _turboRun.Reset();
            _turboRunResultRecorded = false;
            _view = ArcadeView.TurboRun;
            TrackGameStarted("turbo");
        }

        /// <summary>
        /// A challenge on another game, or a championship, falls through to the 12-wave limit,
        /// because only a tower challenge is checked.
        /// </summary>
        private void StartTowerDefense()
        {
            // Inside a tower challenge the wave limit grows with difficulty, for example
            // difficulty 2 gives 3 + 4 = 7. Outside a challenge it is 12.
            int waveLimit = _challengeActive && _challengeCurrentGame == "tower"
                ? 3 + _challengeDifficulty * 2
                : 12;
            _towerDefense.StartRun(waveLimit);
            _towerDefenseResultRecorded = false;
            // Selection goes back to tower type 0 so a new run does not keep the last run's
            // choice.
            _towerSelectedType = 0;
            _towerStatusMessage = "Choose a tower, then click an empty tile to build. Click an existing tower to upgrade it.";
            _view = ArcadeView.TowerDefense;
            TrackGameStarted("tower");
        }
        private void StartCircleConquest()
{
    // Inside a circle challenge the capture goal is 3 + 2 × difficulty territories. Otherwise it is
    // 0, no goal.
    int captureGoal = _challengeActive && _challengeCurrentGame == "circle"
        ? 3 + _challengeDifficulty * 2 : 0;
    // A challenge that is running a different game also gets a goal of 0. Send-all and move mode
    // are switched off so the new campaign starts in the default single-attack mode.
    _circleConquest.StartCampaign(captureGoal);
    _circleConquestResultRecorded = false;
    _circleSendAll = false;
    _circleMoveMode = false;
    _circleUiMessage = "Select one of your circles, recruit troops, then attack an adjacent circle.";
    _view = ArcadeView.CircleConquest;
    TrackGameStarted("circle");
}


private void StartScrapshotSiege()
{
    // Unlike most Start methods, this clears three Scrapshot flags as well as aiming: the run
    // result, the per-level reward and the finish tracking. A leftover value from the last run
    // could otherwise block or repeat a reward.
    _scrapshot.StartCampaign();
    _scrapshotResultRecorded = false;
    _scrapshotLevelRewardRecorded = false;
    _scrapshotFinishTracked = false;
    _scrapshotAiming = false;
    _view = ArcadeView.ScrapshotSiege;
    TrackGameStarted("scrapshot");
}

/// <summary>
/// Retrying a level does not change the view or call TrackGameStarted, so it does not count as a
/// new start. It clears the same flags, so the retried level can be rewarded and finished again.
/// </summary>
private void RestartScrapshotLevel()
{
    _scrapshot.RetryLevel();
    _scrapshotResultRecorded = false;
    _scrapshotLevelRewardRecorded = false;
    _scrapshotFinishTracked = false;
    _scrapshotAiming = false;
}

/// <summary>
/// Flags are cleared and stats saved only when AdvanceLevel returns true. On false, nothing here
/// changes and no save happens.
/// </summary>
private void AdvanceScrapshotLevel()
{
    if (_scrapshot.AdvanceLevel())
    {
        _scrapshotLevelRewardRecorded = false;
        _scrapshotResultRecorded = false;
        _scrapshotFinishTracked = false;
        _scrapshotAiming = false;
        SaveStats();
    }
}

private void StartScrapPutt()
{
    // The campaign is told whether a challenge or championship is active. Any other state is left
    // to ScrapPuttGame.
    _scrapPutt.StartCampaign(_challengeActive || _championshipActive);
    _scrapPuttResultRecorded = false;
    _scrapPuttHoleRewardRecorded = false;
    _scrapPuttAiming = false;
    _view = ArcadeView.ScrapPutt;
    TrackGameStarted("putt");
}
        private void StartMemoryMatch()
        {
            _memoryMatch.Reset();
            _memoryMatchResultRecorded = false;
            _view = ArcadeView.MemoryMatch;
            TrackGameStarted("memory");
        }
        private void StartBrickBreaker()
        {
            _brickBreaker.Reset();
            _brickResultRecorded = false;
            _view = ArcadeView.BrickBreaker;
            TrackGameStarted("brick");
        }
        private void StartPong()
        {
            _pong.Reset();
            _pongResultRecorded = false;
            _view = ArcadeView.Pong;
            TrackGameStarted("pong");
        }
        private void StartNumberMerge()
        {
            _numberMerge.Reset();
            _mergeResultRecorded = false;
            _view = ArcadeView.NumberMerge;
            TrackGameStarted("merge");
        }
        private void ReadSnakeInput()
        {
            if (_snake.IsGameOver) return;
            // Snake has no restart key here, and nothing is read after game over. Direction
            // changes are only requests passed to the game. As in Dungeon Delver, Up maps to
            // Vector2Int.down.
            if (ArcadeKeyDown(KeyCode.UpArrow)) _snake.RequestDirection(Vector2Int.down);
            else if (ArcadeKeyDown(KeyCode.DownArrow)) _snake.RequestDirection(Vector2Int.up);
            else if (ArcadeKeyDown(KeyCode.LeftArrow)) _snake.RequestDirection(Vector2Int.left);
            else if (ArcadeKeyDown(KeyCode.RightArrow)) _snake.RequestDirection(Vector2Int.right);
        }
        private void StartMinesweeper(int difficulty)
        {
            // Difficulty 1 uses the arguments 16, 16, 40, 1 and difficulty 2 uses 24, 16, 99, 2.
            // Any other value, including 0 or a negative number, falls back to 9, 9, 10, 0.
            if (difficulty == 1) _mines.Reset(16, 16, 40, 1);
            else if (difficulty == 2) _mines.Reset(24, 16, 99, 2);
            else _mines.Reset(9, 9, 10, 0);
            _mineResultRecorded = false;
            _view = ArcadeView.Minesweeper;
            TrackGameStarted("mines");
        }
        private void StartSnake()
        {
            _snake.Reset();
            _snakeResultRecorded = false;
            _view = ArcadeView.Snake;
            TrackGameStarted("snake");
        }
        private void RecordMinesweeperResult()
        {
            // Elapsed seconds are turned into rounded milliseconds and clamped at 0. For example,
            // 75.4 s becomes 75400 ms.
            int milliseconds = Mathf.Max(0, Mathf.RoundToInt(_mines.Elapsed * 1000f));
            bool record = false;
            // A record needs a strictly lower time, so a tie does not count. Best times start at
            // int.MaxValue when nothing is saved, so the first win at a difficulty is always a
            // record. Only one record at most can be set per call, since exactly one difficulty
            // matches.
            if (_mines.Difficulty == 0 && milliseconds < _bestBeginnerMs) { _bestBeginnerMs = milliseconds; record = true; }
            if (_mines.Difficulty == 1 && milliseconds < _bestIntermediateMs) { _bestIntermediateMs = milliseconds; record = true; }
            if (_mines.Difficulty == 2 && milliseconds < _bestExpertMs) { _bestExpertMs = milliseconds; record = true; }
            if (record) AddArcadeXp(15, "New Minesweeper personal record");
            // The base reward is 10, 20 or 35 tickets, and any difficulty other than 0 or 1 pays
            // 35. A clear under 60 s adds 8 and under 120 s adds 4. For example, an intermediate
            // clear in 75.4 s gives 20 + 4 = 24 tickets.
            int reward = _mines.Difficulty == 0 ? 10 : _mines.Difficulty == 1 ? 20 : 35;
            if (_mines.Elapsed < 60f) reward += 8;
            else if (_mines.Elapsed < 120f) reward += 4;
            AwardTickets(reward, "Minesweeper cleared");
            SaveStats();
        }
        private string BestMineSummary()
        {
            // This takes the fastest time across all three difficulties, not just the current one.
            // Only when all three are still int.MaxValue does it report no wins. For example,
            // 83500 ms becomes 83.5 s and is shown as "01:23".
            int best = Math.Min(_bestBeginnerMs, Math.Min(_bestIntermediateMs, _bestExpertMs));
            return best == int.MaxValue ? "No wins yet" : FormatTime(best / 1000f);
        }
        private static string FormatTime(float seconds)
        {
            // Seconds are floored and negative values become 0. Minutes are not capped, so 3725 s
            // gives "62:05". ToString("00") pads to two digits but allows more, so 6000 s gives
            // "100:00".
            int total = Mathf.Max(0, Mathf.FloorToInt(seconds));
            return (total / 60).ToString("00") + ":" + (total % 60).ToString("00");
        }
        private void LoadStats()
        {
            try
            {
                // When the stats file is missing, the automatic backup is tried first, then the
                // manual one, and the chosen backup is copied over _statsPath. With neither
                // present, the method returns and the in-memory values stay as they are.
                if (!File.Exists(_statsPath))
                {
                    string autoBackup = _statsPath + ".bak";
                    string manualBackup = _statsPath + ".manual.bak";
                    if (File.Exists(autoBackup))
                        File.Copy(autoBackup, _statsPath, true);
                    else if (File.Exists(manualBackup))
                        File.Copy(manualBackup, _statsPath, true);
                    else
                        return;

                    if (_log != null) _log.LogWarning("Arcade stats file was missing; recovered it from a local backup.");
                }
                // Lines are read in file order, and each key simply overwrites its field. If a key
                // appears twice, the later line wins.
                foreach (string raw in File.ReadAllLines(_statsPath))
                {
                    // The split happens at the first '=' only, so a value may itself contain '='.
                    // Lines without '=' are skipped. Keys are compared exactly, with case, after
                    // trimming.
                    string[] pair = raw.Split(new[] { '=' }, 2);
                    if (pair.Length != 2) continue;
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    int number;
                    // The three id-list keys clear their set and then refill it, so a later
                    // duplicate line replaces an earlier one rather than merging. Empty entries
                    // are dropped; for example "a,,b" gives the set {a, b}.
                    if (key == "UnlockedCosmetics")
                    {
                        _unlockedCosmetics.Clear();
                        string[] ids = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < ids.Length; i++) _unlockedCosmetics.Add(ids[i].Trim());
                        continue;
                    }
                    if (key == "CompletedCosmeticCollections")
                    {
                        _completedCosmeticCollections.Clear();
                        string[] ids = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < ids.Length; i++) _completedCosmeticCollections.Add(ids[i].Trim());
                        continue;
                    }
                    if (key == "UnlockedAchievements")
                    {
                        _unlockedAchievements.Clear();
                        string[] ids = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < ids.Length; i++) _unlockedAchievements.Add(ids[i].Trim());
                        continue;
                    }
                    // String keys are copied as-is and have no continue, so they fall through to
                    // the integer parse below. They match none of the integer keys, so no field is
                    // set twice.
                    if (key == "AchievementMessage") _achievementMessage = value;
                    if (key == "SelectedTheme") _selectedTheme = value;
                    if (key == "SelectedBoard") _selectedBoard = value;
                    if (key == "SelectedEffect") _selectedEffect = value;
                    if (key == "DailyLastCompletedDate") _dailyLastCompletedDate = value;
                    if (key == "ContractDailyDate") _contractDailyDate = value;
                    if (key == "ContractWeekKey") _contractWeekKey = value;
                    if (key == "WeeklyLastCompletedKey") _weeklyLastCompletedKey = value;
                    if (key == "WeeklyGauntletMessage") _weeklyGauntletMessage = value;
                    // Flags are true for "1" or for "true" in any case. Any other text, such as
                    // "yes" or "0", sets them to false rather than leaving the old value.
                    if (key == "DailyGamesContractClaimed")
                        _dailyGamesContractClaimed = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "DailyTicketsContractClaimed")
                        _dailyTicketsContractClaimed = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "DailyTurboContractClaimed")
                        _dailyTurboContractClaimed = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "WeeklyContractClaimed")
                        _weeklyContractClaimed = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);

                    if (key == "ToggleKey")
                    {
                        KeyCode loadedToggle;
                        // Enum.TryParse ignores case and also accepts numeric strings. A parsed
                        // key is kept only if the plugin marks it as configurable; otherwise the
                        // current toggle key stays.
                        if (Enum.TryParse(value, true, out loadedToggle) && REPOArcadePlugin.IsConfigurableToggleKey(loadedToggle))
                            _toggleKey = loadedToggle;
                    }
                    if (key == "GamepadEnabled")
                        _gamepadEnabled = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "HighContrast")
                        _highContrast = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "ReduceMotion")
                        _reduceMotion = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "LargeText")
                        _largeText = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    if (key == "PerformanceMode")
                        _performanceMode = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    // The layout is clamped to 0..2, so a saved 5 becomes 2 and -1 becomes 0.
                    if (key == "ControlLayout" && int.TryParse(value, out number))
                        _controlLayout = Mathf.Clamp(number, 0, 2);

                    // Any value that is not an integer ends processing of that line here, so
                    // numeric fields never see bad text.
                    if (!int.TryParse(value, out number)) continue;
                    // Most counters are clamped to at least 0; for example, Tickets=-3 loads as 0.
                    // The millisecond best times treat 0 or less as int.MaxValue, meaning no time
                    // yet. BestScrapshotLevel is capped at ScrapshotSiegeGame.CampaignLevels,
                    // ChampionshipBestWins at 5, and SelectedChallengeModifier at 3.
                    // ScrapshotLongTrajectory is true for any nonzero value.
                    if (key == "BestSnakeScore") _bestSnakeScore = Math.Max(0, number);
                    else if (key == "BestEscapeLevel") _bestEscapeLevel = Math.Max(0, number);
                    else if (key == "BestBrickScore") _bestBrickScore = Math.Max(0, number);
                    else if (key == "BestPongScore") _bestPongScore = Math.Max(0, number);
                    else if (key == "BestMergeScore") _bestMergeScore = Math.Max(0, number);
                    else if (key == "BestBlockDropScore") _bestBlockDropScore = Math.Max(0, number);
                    else if (key == "BestBlockDropLines") _bestBlockDropLines = Math.Max(0, number);
                    else if (key == "BestSpaceDefenderScore") _bestSpaceDefenderScore = Math.Max(0, number);
                    else if (key == "BestSpaceDefenderWave") _bestSpaceDefenderWave = Math.Max(0, number);
                    else if (key == "BestMemoryMatchMs") _bestMemoryMatchMs = number > 0 ? number : int.MaxValue;
                    else if (key == "BestDungeonFloor") _bestDungeonFloor = Math.Max(0, number);
                    else if (key == "BestMoleScore") _bestMoleScore = Math.Max(0, number);
                    else if (key == "BestTurboScore") _bestTurboScore = Math.Max(0, number);
                    else if (key == "BestTurboDistance") _bestTurboDistance = Math.Max(0, number);
                    else if (key == "BestTowerDefenseWave") _bestTowerDefenseWave = Math.Max(0, number);
                    else if (key == "BestTowerDefenseScore") _bestTowerDefenseScore = Math.Max(0, number);
                    else if (key == "BestScrapshotLevel") _bestScrapshotLevel = Mathf.Clamp(number, 0, ScrapshotSiegeGame.CampaignLevels);
                    else if (key == "BestScrapshotScore") _bestScrapshotScore = Math.Max(0, number);
                    else if (key == "TotalScrapshotTargetsDestroyed") _totalScrapshotTargetsDestroyed = Math.Max(0, number);
                    else if (key == "TotalScrapshotLevelsCleared") _totalScrapshotLevelsCleared = Math.Max(0, number);
                    else if (key == "TotalScrapshotStarsEarned") _totalScrapshotStarsEarned = Math.Max(0, number);
                    else if (key == "StartsScrapshotSiege") _startsScrapshotSiege = Math.Max(0, number);
                    else if (key == "BestCircleConquestTerritories") _bestCircleConquestTerritories = Math.Max(0, number);
                    else if (key == "BestCircleConquestScore") _bestCircleConquestScore = Math.Max(0, number);
                    else if (key == "TotalCircleConquestCaptures") _totalCircleConquestCaptures = Math.Max(0, number);
                    else if (key == "TotalCircleConquestBossesDefeated") _totalCircleConquestBossesDefeated = Math.Max(0, number);
                    else if (key == "StartsCircleConquest") _startsCircleConquest = Math.Max(0, number);
                    else if (key == "BestScrapPuttHoles") _bestScrapPuttHoles = Math.Max(0, number);
                    else if (key == "BestScrapPuttScore") _bestScrapPuttScore = Math.Max(0, number);
                    else if (key == "TotalScrapPuttHolesCompleted") _totalScrapPuttHolesCompleted = Math.Max(0, number);
                    else if (key == "StartsScrapPutt") _startsScrapPutt = Math.Max(0, number);
                    else if (key == "ChampionshipsCompleted") _championshipsCompleted = Math.Max(0, number);
                    else if (key == "ChampionshipPerfectRuns") _championshipPerfectRuns = Math.Max(0, number);
                    else if (key == "ChampionshipBestScore") _championshipBestScore = Math.Max(0, number);
                    else if (key == "ChampionshipBestWins") _championshipBestWins = Mathf.Clamp(number, 0, 5);
                    else if (key == "ChampionshipLifetimePoints") _championshipLifetimePoints = Math.Max(0, number);
                    else if (key == "ScrapshotLongTrajectory") _scrapshotLongTrajectory = number != 0;
                    else if (key == "TotalTowerEnemiesDefeated") _totalTowerEnemiesDefeated = Math.Max(0, number);
                    else if (key == "StartsTowerDefense") _startsTowerDefense = Math.Max(0, number);
                    else if (key == "WeeklyGauntletRunsCompleted") _weeklyGauntletRunsCompleted = Math.Max(0, number);
                    else if (key == "WeeklyGauntletBestWins") _weeklyGauntletBestWins = Math.Max(0, number);
                    else if (key == "WeeklyGauntletPerfectRuns") _weeklyGauntletPerfectRuns = Math.Max(0, number);
                    else if (key == "SelectedChallengeModifier") _selectedChallengeModifier = Mathf.Clamp(number, 0, 3);
                    else if (key == "TotalTurboCoins") _totalTurboCoins = Math.Max(0, number);
                    else if (key == "StartsTurboRun") _startsTurboRun = Math.Max(0, number);
                    else if (key == "ArcadeXp") _arcadeXp = Math.Max(0, number);
                    else if (key == "TotalContractsCompleted") _totalContractsCompleted = Math.Max(0, number);
                    else if (key == "DailyContractGamesFinished") _dailyContractGamesFinished = Math.Max(0, number);
                    else if (key == "DailyContractTicketsEarned") _dailyContractTicketsEarned = Math.Max(0, number);
                    else if (key == "DailyContractTurboDistance") _dailyContractTurboDistance = Math.Max(0, number);
                    else if (key == "WeeklyContractGamesFinished") _weeklyContractGamesFinished = Math.Max(0, number);
                    else if (key == "TotalDungeonFloorsCleared") _totalDungeonFloorsCleared = Math.Max(0, number);
                    else if (key == "TotalDungeonGoldCollected") _totalDungeonGoldCollected = Math.Max(0, number);
                    else if (key == "TotalMoleHits") _totalMoleHits = Math.Max(0, number);
                    else if (key == "StartsDungeonDelver") _startsDungeonDelver = Math.Max(0, number);
                    else if (key == "StartsWhackAMole") _startsWhackAMole = Math.Max(0, number);
                    else if (key == "DailyRunsCompleted") _dailyRunsCompleted = Math.Max(0, number);
                    else if (key == "DailyCurrentStreak") _dailyCurrentStreak = Math.Max(0, number);
                    else if (key == "DailyBestStreak") _dailyBestStreak = Math.Max(0, number);
                    else if (key == "DailyBestScore") _dailyBestScore = Math.Max(0, number);
                    else if (key == "Tickets") _tickets = Math.Max(0, number);
                    else if (key == "GamesStarted") _gamesStarted = Math.Max(0, number);
                    else if (key == "GamesFinished") _gamesFinished = Math.Max(0, number);
                    else if (key == "TotalTicketsEarned") _totalTicketsEarned = Math.Max(0, number);
                    else if (key == "TotalTicketsSpent") _totalTicketsSpent = Math.Max(0, number);
                    else if (key == "TotalEscapeLevelsCleared") _totalEscapeLevelsCleared = Math.Max(0, number);
                    else if (key == "TotalBlockLinesCleared") _totalBlockLinesCleared = Math.Max(0, number);
                    else if (key == "TotalSpaceEnemiesDefeated") _totalSpaceEnemiesDefeated = Math.Max(0, number);
                    else if (key == "TotalSpaceBossesDefeated") _totalSpaceBossesDefeated = Math.Max(0, number);
                    else if (key == "TotalMemoryPairsMatched") _totalMemoryPairsMatched = Math.Max(0, number);
                    else if (key == "StartsMinesweeper") _startsMinesweeper = Math.Max(0, number);
                    else if (key == "StartsSnake") _startsSnake = Math.Max(0, number);
                    else if (key == "StartsMonsterEscape") _startsMonsterEscape = Math.Max(0, number);
                    else if (key == "StartsBrickBreaker") _startsBrickBreaker = Math.Max(0, number);
                    else if (key == "StartsPong") _startsPong = Math.Max(0, number);
                    else if (key == "StartsNumberMerge") _startsNumberMerge = Math.Max(0, number);
                    else if (key == "StartsBlockDrop") _startsBlockDrop = Math.Max(0, number);
                    else if (key == "StartsSpaceDefender") _startsSpaceDefender = Math.Max(0, number);
                    else if (key == "StartsMemoryMatch") _startsMemoryMatch = Math.Max(0, number);
                    else if (key == "ChallengeRunsCompleted") _challengeRunsCompleted = Math.Max(0, number);
                    else if (key == "ChallengePerfectRuns") _challengePerfectRuns = Math.Max(0, number);
                    else if (key == "ChallengeRoundsWon") _challengeRoundsWon = Math.Max(0, number);
                    else if (key == "BestChallengeWins") _bestChallengeWins = Math.Max(0, number);
                    else if (key == "TotalChallengeTickets") _totalChallengeTickets = Math.Max(0, number);
                    else if (key == "BestBeginnerMs") _bestBeginnerMs = number > 0 ? number : int.MaxValue;
                    else if (key == "BestIntermediateMs") _bestIntermediateMs = number > 0 ? number : int.MaxValue;
                    else if (key == "BestExpertMs") _bestExpertMs = number > 0 ? number : int.MaxValue;
                }
                // Cosmetic selections are checked only after the whole file is read, so the result
                // does not depend on where UnlockedCosmetics appears. The defaults "classic",
                // "default_board" and "none" are kept without calling CanRetainCosmeticSelection.
                // These checks are skipped when an exception ends the loop early.
                if (_selectedTheme != "classic" && !CanRetainCosmeticSelection(_selectedTheme)) _selectedTheme = "classic";
                if (_selectedBoard != "default_board" && !CanRetainCosmeticSelection(_selectedBoard)) _selectedBoard = "default_board";
                if (_selectedEffect != "none" && !CanRetainCosmeticSelection(_selectedEffect)) _selectedEffect = "none";
            }
            catch (Exception exception)
            {
                // A failure only logs the exception message and is not rethrown. Fields already
                // assigned before the failure keep their loaded values, and later lines are not
                // read.
                if (_log != null) _log.LogWarning("Could not read arcade stats: " + exception.Message);
            }
        }
    }
}
