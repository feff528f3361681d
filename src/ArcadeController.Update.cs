/*
 * Runs the arcade's per-frame update: at most once per frame it polls the gamepad into synthetic
 * key sets, closes the arcade on Escape, and clamps the frame time. It then ticks only the game
 * that matches the current view. When a run ends, a per-game "recorded" flag makes sure bests,
 * totals, tickets, XP, achievements and the finished-game count are applied once before stats are
 * saved. The same file opens and closes the arcade, saves and restores the cursor state, and
 * debounces toggle requests across sources. It also maps keyboard layouts and gamepad buttons onto
 * the arrow, Space, Return and Escape key codes that every game reads.
 */
using System;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Everything below depends on _lastProcessedFrame, so a second call in the same frame
        /// returns at once. This keeps games from ticking twice and results from being counted
        /// twice.
        /// </summary>
        public void ProcessUpdate()
        {
            int frame = Time.frameCount;
            if (_lastProcessedFrame == frame)
            {
                return;
            }
            _lastProcessedFrame = frame;

            // The gamepad is polled before the visibility and focus check, so the pad's edge flags
            // stay current even while the arcade is closed.
            PollGamepadInput();

            bool focused = Application.isFocused;
            // When the arcade is hidden or the application is unfocused, nothing ticks. Games stay
            // frozen, and challenge and championship rounds are not resolved.
            if (!_visible || !focused)
            {
                return;
            }

            // ArcadeKeyDown also sees the gamepad B button as Escape, so either input closes the
            // arcade. Resetting the input axes afterward stops the same press from reaching
            // anything else.
            if (ArcadeKeyDown(KeyCode.Escape))
            {
                CloseArcade();
                Input.ResetInputAxes();
                return;
            }

            // Unscaled time keeps games running when the host changes time scale. The 0.05 cap
            // means one long frame advances a game by at most 50 ms.
            float deltaTime = Mathf.Clamp(Time.unscaledDeltaTime, 0f, 0.05f);
            // Challenge modifier 2 speeds play by 25%. A capped 0.05 becomes 0.0625, and the
            // second clamp keeps that as the new ceiling.
            if (_challengeActive && _challengeModifier == 2)
            {
                deltaTime = Mathf.Clamp(deltaTime * 1.25f, 0f, 0.0625f);
            }

            switch (_view)
            {
                case ArcadeView.TurboRun:
                    if (_turboRun.IsGameOver)
                    {
                        // Restarting with R is blocked during a challenge or championship, so a
                        // run in those modes cannot be replayed for a better result.
                        if (ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive)
                        {
                            StartTurboRun();
                        }
                    }
                    else
                    {
                        // Lane changes use key presses rather than held keys, so each press moves
                        // one step. If both arrows are pressed in the same frame, left wins.
                        int direction = 0;
                        if (ArcadeKeyDown(KeyCode.LeftArrow))
                        {
                            direction = -1;
                        }
                        else if (ArcadeKeyDown(KeyCode.RightArrow))
                        {
                            direction = 1;
                        }

                        _turboRun.Tick(deltaTime, direction);
                    }

                    // Results are checked on every frame after the tick, including frames where
                    // the game was already over, but the recorded flag lets this block run only
                    // once per run.
                    if (_turboRun.IsGameOver && !_turboRunResultRecorded)
                    {
                        bool highScore = _turboRun.Score > _bestTurboScore;
                        bool distance = _turboRun.DistanceMeters > _bestTurboDistance;
                        if (highScore)
                        {
                            _bestTurboScore = _turboRun.Score;
                        }
                        if (distance)
                        {
                            _bestTurboDistance = _turboRun.DistanceMeters;
                        }
                        _totalTurboCoins += _turboRun.CoinsCollected;
                        EnsureContractPeriods();
                        _dailyContractTurboDistance = Math.Max(_dailyContractTurboDistance, _turboRun.DistanceMeters);

                        if (_turboRun.DistanceMeters >= 500)
                        {
                            UnlockAchievement("turbo_500");
                        }
                        // Integer division sets the ticket amount. With score 120 and 5 coins, the
                        // award is 3 + 3 + 10 = 16.
                        AwardTickets(3 + (_turboRun.Score / 40) + (_turboRun.CoinsCollected * 2), "Turbo Run complete");
                        // Beating either the score or the distance record earns one XP award, not
                        // two.
                        if (highScore || distance)
                        {
                            AddArcadeXp(15, "Turbo Run personal record");
                        }

                        TrackGameFinished();
                        _turboRunResultRecorded = true;
                        SaveStats();
                    }

                    break;

                case ArcadeView.Minesweeper:
                    _mines.Tick(deltaTime);
                    if ((_mines.IsWon || _mines.IsLost) && !_mineResultRecorded)
                    {
                        // Only a win calls RecordMinesweeperResult and checks achievements; a loss
                        // just counts as a finished game. Difficulty 2 unlocks expert_miner, and a
                        // win under 60 seconds of Elapsed unlocks quick_sweeper.
                        if (_mines.IsWon)
                        {
                            RecordMinesweeperResult();
                            if (_mines.Difficulty == 2)
                            {
                                UnlockAchievement("expert_miner");
                            }
                            if (_mines.Elapsed < 60f)
                            {
                                UnlockAchievement("quick_sweeper");
                            }
                        }

                        TrackGameFinished();
                        _mineResultRecorded = true;
                    }
                    break;

                case ArcadeView.Snake:
                    // Input is read before Tick, so a turn pressed this frame applies to this
                    // frame's movement.
                    ReadSnakeInput();
                    _snake.Tick(deltaTime);
                    if (_snake.IsGameOver && !_snakeResultRecorded)
                    {
                        if (_snake.Score > _bestSnakeScore)
                        {
                            _bestSnakeScore = _snake.Score;
                            AddArcadeXp(15, "New Snake personal record");
                        }
                        // With score 10, the award is 2 + 10/3 = 5 tickets. Scores 0 to 2 still
                        // earn the base 2.
                        AwardTickets(2 + (_snake.Score / 3), "Snake run complete");
                        if (_snake.Score >= 25)
                        {
                            UnlockAchievement("snake_25");
                        }
                        if (_snake.Score >= 100)
                        {
                            UnlockAchievement("snake_100");
                        }
                        TrackGameFinished();
                        _snakeResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.MonsterEscape:
                    // Tick runs before ReadEscapeInput here, which is the reverse of the order
                    // used by Snake, Brick Breaker and Pong.
                    _escape.Tick(deltaTime);
                    ReadEscapeInput();
                    // A while loop is used so that every newly completed level is rewarded, even
                    // if CompletedLevels rises by more than one between frames.
                    // _escapeRewardedLevels tracks how many have been paid.
                    while (_escape.CompletedLevels > _escapeRewardedLevels)
                    {
                        _escapeRewardedLevels++;
                        _totalEscapeLevelsCleared++;
                        // The reward grows with the level count. Level 1 pays 11 tickets, level 2
                        // pays 14, and level 5 pays 23.
                        int levelReward = 8 + (_escapeRewardedLevels * 3);
                        AwardTickets(levelReward, "Escaped level " + _escapeRewardedLevels);
                        if (_escape.Level > _bestEscapeLevel)
                        {
                            _bestEscapeLevel = _escape.Level;
                        }
                        if (_escape.CompletedLevels >= 3)
                        {
                            UnlockAchievement("escape_3");
                        }
                        if (_escape.CompletedLevels >= 5)
                        {
                            UnlockAchievement("escape_5");
                        }
                        SaveStats();
                    }
                    // Level rewards are paid during play, so the game-over block only updates the
                    // best level and counts the finish.
                    if (_escape.IsGameOver && !_escapeResultRecorded)
                    {
                        if (_escape.Level > _bestEscapeLevel)
                        {
                            _bestEscapeLevel = _escape.Level;
                        }
                        TrackGameFinished();
                        SaveStats();
                        _escapeResultRecorded = true;
                    }
                    break;

                case ArcadeView.BrickBreaker:
                    ReadBrickBreakerInput(deltaTime);
                    _brickBreaker.Tick(deltaTime);
                    if (_brickBreaker.IsGameOver && !_brickResultRecorded)
                    {
                        if (_brickBreaker.Score > _bestBrickScore)
                        {
                            _bestBrickScore = _brickBreaker.Score;
                            AddArcadeXp(15, "New Brick Breaker personal record");
                        }
                        // A win adds a flat 12. Score 100 with a clear pays 3 + 12 + 12 = 27
                        // tickets.
                        int reward = 3 + (_brickBreaker.Score / 8) + (_brickBreaker.IsWon ? 12 : 0);
                        AwardTickets(reward, _brickBreaker.IsWon ? "Brick Breaker cleared" : "Brick Breaker run complete");
                        if (_brickBreaker.IsWon)
                        {
                            UnlockAchievement("brick_clear");
                        }
                        TrackGameFinished();
                        _brickResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.Pong:
                    // Paddle input takes deltaTime, which suggests movement is scaled by the same
                    // clamped frame time the game uses.
                    ReadPongInput(deltaTime);
                    _pong.Tick(deltaTime);
                    if (_pong.IsGameOver && !_pongResultRecorded)
                    {
                        if (_pong.PlayerScore > _bestPongScore)
                        {
                            _bestPongScore = _pong.PlayerScore;
                            AddArcadeXp(15, "New Pong personal record");
                        }
                        // Each point the player scores is worth 2 tickets. A 5-point win pays 3 +
                        // 10 + 12 = 25.
                        int reward = 3 + (_pong.PlayerScore * 2) + (_pong.PlayerWon ? 12 : 0);
                        AwardTickets(reward, _pong.PlayerWon ? "Pong match won" : "Pong match complete");
                        if (_pong.PlayerWon)
                        {
                            UnlockAchievement("pong_champion");
                        }
                        TrackGameFinished();
                        _pongResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.NumberMerge:
                    ReadNumberMergeInput();
                    _numberMerge.Tick(deltaTime);
                    if (_numberMerge.IsGameOver && !_mergeResultRecorded)
                    {
                        if (_numberMerge.Score > _bestMergeScore)
                        {
                            _bestMergeScore = _numberMerge.Score;
                            AddArcadeXp(15, "New Number Merge personal record");
                        }
                        // Score is divided by 256, so small scores add little. A 3000-point run
                        // that reached 2048 pays 2 + 11 + 25 = 38.
                        int reward = 2 + (_numberMerge.Score / 256) + (_numberMerge.Reached2048 ? 25 : 0);
                        AwardTickets(reward, _numberMerge.Reached2048 ? "Number Merge reached 2048" : "Number Merge run complete");
                        if (_numberMerge.Reached2048)
                        {
                            UnlockAchievement("merge_2048");
                        }
                        TrackGameFinished();
                        _mergeResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.BlockDrop:
                    ReadBlockDropInput(deltaTime);
                    _blockDrop.Tick(deltaTime);
                    if (_blockDrop.IsGameOver && !_blockDropResultRecorded)
                    {
                        // Score and line records are checked separately and both bests update, but
                        // any record earns a single 15 XP award.
                        bool recordScore = _blockDrop.Score > _bestBlockDropScore;
                        bool recordLines = _blockDrop.LinesCleared > _bestBlockDropLines;
                        if (recordScore)
                        {
                            _bestBlockDropScore = _blockDrop.Score;
                        }
                        if (recordLines)
                        {
                            _bestBlockDropLines = _blockDrop.LinesCleared;
                        }
                        if (recordScore || recordLines)
                        {
                            AddArcadeXp(15, "New Block Drop personal record");
                        }
                        // The lifetime line total is updated before the blockdrop_10 check, so
                        // this run's lines count toward it.
                        _totalBlockLinesCleared += _blockDrop.LinesCleared;
                        if (_totalBlockLinesCleared >= 10)
                        {
                            UnlockAchievement("blockdrop_10");
                        }
                        // Score 1200 with 8 lines pays 2 + 2 + 8 = 10... plus nothing else, so 12
                        // tickets in total: 2 base, 2 from score, 8 from lines.
                        AwardTickets(2 + (_blockDrop.Score / 500) + _blockDrop.LinesCleared, "Block Drop run complete");
                        TrackGameFinished();
                        _blockDropResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.SpaceDefender:
                    // While the game is over, the else branch keeps running, so Tick is still
                    // called each frame until R restarts. The recorded flag stops the result from
                    // being applied again.
                    if (_spaceDefender.IsGameOver && ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive)
                    {
                        StartSpaceDefender();
                    }
                    else
                    {
                        // Held keys are summed, so holding both arrows gives a direction of 0 and
                        // the ship stays still. Space held is passed in as the fire input.
                        int direction = 0;
                        if (ArcadeKeyHeld(KeyCode.LeftArrow))
                        {
                            direction -= 1;
                        }
                        if (ArcadeKeyHeld(KeyCode.RightArrow))
                        {
                            direction += 1;
                        }
                        _spaceDefender.Tick(deltaTime, direction, ArcadeKeyHeld(KeyCode.Space));
                        if (_spaceDefender.IsGameOver && !_spaceDefenderResultRecorded)
                        {
                            bool recordScore = _spaceDefender.Score > _bestSpaceDefenderScore;
                            bool recordWave = _spaceDefender.Wave > _bestSpaceDefenderWave;
                            if (recordScore)
                            {
                                _bestSpaceDefenderScore = _spaceDefender.Score;
                            }
                            if (recordWave)
                            {
                                _bestSpaceDefenderWave = _spaceDefender.Wave;
                            }
                            if (recordScore || recordWave)
                            {
                                AddArcadeXp(15, "New Space Defender personal record");
                            }
                            _totalSpaceEnemiesDefeated += _spaceDefender.EnemiesDefeated;
                            _totalSpaceBossesDefeated += _spaceDefender.BossesDefeated;
                            if (_spaceDefender.BossesDefeated > 0)
                            {
                                UnlockAchievement("space_boss");
                            }
                            // Each boss is worth 15 tickets. Score 450 with one boss pays 3 + 4 +
                            // 15 = 22.
                            AwardTickets(3 + (_spaceDefender.Score / 100) + (_spaceDefender.BossesDefeated * 15), "Space Defender run complete");
                            TrackGameFinished();
                            _spaceDefenderResultRecorded = true;
                            SaveStats();
                        }
                    }
                    break;

                case ArcadeView.MemoryMatch:
                    _memoryMatch.Tick(deltaTime);
                    // This game has no separate loss state. Only a win records a result, and
                    // memory_master unlocks on every win.
                    if (_memoryMatch.IsWon && !_memoryMatchResultRecorded)
                    {
                        // Elapsed is rounded to milliseconds and raised to at least 1. This keeps
                        // a zero reading out of the best time.
                        int elapsedMilliseconds = Mathf.Max(1, Mathf.RoundToInt(_memoryMatch.Elapsed * 1000f));
                        if (elapsedMilliseconds < _bestMemoryMatchMs)
                        {
                            _bestMemoryMatchMs = elapsedMilliseconds;
                            AddArcadeXp(15, "New Memory Match personal record");
                        }
                        _totalMemoryPairsMatched += _memoryMatch.PairsMatched;
                        UnlockAchievement("memory_master");
                        // The time bonus loses 1 ticket per 2 seconds and floors at 0. At 30.4 s
                        // it is 45 - 15 = 30, for 40 tickets. At 100 s or more only the base 10 is
                        // paid.
                        int reward = 10 + Mathf.Max(0, 45 - Mathf.FloorToInt(_memoryMatch.Elapsed / 2f));
                        AwardTickets(reward, "Memory Match cleared");
                        TrackGameFinished();
                        _memoryMatchResultRecorded = true;
                        SaveStats();
                    }
                    break;
                case ArcadeView.DungeonDelver:
                    // This view reads input but calls no Tick here. Floor and game-over state are
                    // read straight after the input step.
                    ReadDungeonDelverInput();
                    // This follows the same catch-up pattern as Monster Escape. Floor n pays 5 +
                    // 3n, so floor 1 pays 8 tickets and floor 3 pays 14.
                    while (_dungeonDelver.FloorsCleared > _dungeonRewardedFloors)
                    {
                        _dungeonRewardedFloors++;
                        _totalDungeonFloorsCleared++;
                        int floorReward = 5 + (_dungeonRewardedFloors * 3);
                        AwardTickets(floorReward, "Dungeon floor " + _dungeonRewardedFloors + " cleared");
                        if (_dungeonDelver.Floor >= 5)
                        {
                            UnlockAchievement("dungeon_5");
                        }
                        SaveStats();
                    }
                    // dungeon_5 is checked here as well as in the floor loop, so a run that ends
                    // on floor 5 or deeper without a new clear still unlocks it.
                    if (_dungeonDelver.IsGameOver && !_dungeonResultRecorded)
                    {
                        if (_dungeonDelver.Floor > _bestDungeonFloor)
                        {
                            _bestDungeonFloor = _dungeonDelver.Floor;
                            AddArcadeXp(15, "New Dungeon Delver personal record");
                        }
                        _totalDungeonGoldCollected += _dungeonDelver.Gold;
                        // Gold 50 with 3 floors cleared pays 2 + 4 + 3 = 9 tickets, on top of the
                        // per-floor rewards already paid.
                        int reward = 2 + (_dungeonDelver.Gold / 12) + _dungeonDelver.FloorsCleared;
                        AwardTickets(reward, "Dungeon Delver run ended");
                        if (_dungeonDelver.Floor >= 5)
                        {
                            UnlockAchievement("dungeon_5");
                        }
                        TrackGameFinished();
                        _dungeonResultRecorded = true;
                        SaveStats();
                    }
                    break;
                case ArcadeView.TowerDefense:
                    if (_towerDefense.IsGameOver && ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive)
                    {
                        StartTowerDefense();
                    }
                    else
                    {
                        _towerDefense.Tick(deltaTime);
                    }
                    // These achievements are checked every frame, not only at game end, so they
                    // unlock as soon as the condition is met during a run.
                    if (_towerDefense.HighestWave >= 5)
                    {
                        UnlockAchievement("tower_wave5");
                    }
                    if (_towerDefense.BossesDefeated > 0)
                    {
                        UnlockAchievement("tower_boss");
                    }
                    if (_towerDefense.IsGameOver && !_towerDefenseResultRecorded)
                    {
                        // The record flag is computed before the Math.Max updates. Otherwise the
                        // updated bests would hide the improvement.
                        bool record = _towerDefense.HighestWave > _bestTowerDefenseWave || _towerDefense.Score > _bestTowerDefenseScore;
                        _bestTowerDefenseWave = Math.Max(_bestTowerDefenseWave, _towerDefense.HighestWave);
                        _bestTowerDefenseScore = Math.Max(_bestTowerDefenseScore, _towerDefense.Score);
                        _totalTowerEnemiesDefeated += _towerDefense.EnemiesDefeated;
                        if (record)
                        {
                            AddArcadeXp(20, "New Mini Tower Defense personal record");
                        }
                        if (_towerDefense.IsWon)
                        {
                            UnlockAchievement("tower_clear");
                        }
                        // Score 400 with one boss and a win pays 4 + 5 + 12 + 20 = 41 tickets.
                        AwardTickets(4 + (_towerDefense.Score / 80) + (_towerDefense.BossesDefeated * 12) + (_towerDefense.IsWon ? 20 : 0), _towerDefense.IsWon ? "Mini Tower Defense cleared" : "Mini Tower Defense ended");
                        TrackGameFinished();
                        _towerDefenseResultRecorded = true;
                        SaveStats();
                    }
                    break;
                case ArcadeView.CircleConquest:
                    _circleConquest.Tick(deltaTime);
                    // circle_first and circle_boss are checked every frame during play, like Tower
                    // Defense. The boss check is repeated at game end for circle_victory.
                    if (_circleConquest.TerritoriesCaptured >= 1)
                    {
                        UnlockAchievement("circle_first");
                    }
                    // Adds the lifetime total to this run's live count until the run's captures
                    // join the total at game end, so they are not counted twice after that.
                    if (_totalCircleConquestCaptures + (_circleConquestResultRecorded ? 0 : _circleConquest.TerritoriesCaptured) >= 10)
                    {
                        UnlockAchievement("circle_territories_10");
                    }
                    if (_circleConquest.BossesDefeated > 0)
                    {
                        UnlockAchievement("circle_boss");
                    }
                    if (_circleConquest.IsGameOver && !_circleConquestResultRecorded)
                    {
                        // As in Tower Defense, a record in either captures or score is detected
                        // before the bests are raised.
                        bool record = _circleConquest.TerritoriesCaptured > _bestCircleConquestTerritories
                            || _circleConquest.Score > _bestCircleConquestScore;
                        _bestCircleConquestTerritories = Math.Max(_bestCircleConquestTerritories, _circleConquest.TerritoriesCaptured);
                        _bestCircleConquestScore = Math.Max(_bestCircleConquestScore, _circleConquest.Score);
                        _totalCircleConquestCaptures += _circleConquest.TerritoriesCaptured;
                        _totalCircleConquestBossesDefeated += _circleConquest.BossesDefeated;
                        if (record)
                        {
                            AddArcadeXp(20, "New Circle Conquest personal record");
                        }
                        if (_circleConquest.BossesDefeated > 0)
                        {
                            UnlockAchievement("circle_victory");
                            AddArcadeXp(80, "Iron Crown conquered");
                        }
                        // Three captures, one boss and a win pay 4 + 12 + 45 + 20 = 81 tickets. A
                        // boss defeat also gives the separate 80 XP award above.
                        AwardTickets(
                            4 + (_circleConquest.TerritoriesCaptured * 4)
                            + (_circleConquest.BossesDefeated * 45)
                            + (_circleConquest.IsWon ? 20 : 0),
                            _circleConquest.IsWon ? "Circle Conquest victory" : "Circle Conquest campaign ended");
                        TrackGameFinished();
                        _circleConquestResultRecorded = true;
                        SaveStats();
                    }
                    break;
                case ArcadeView.ScrapshotSiege:
                    // R restarts only the current level, and only after a loss. A won campaign
                    // cannot be restarted this way, and restarts are blocked during a challenge or
                    // championship.
                    if (_scrapshot.IsGameOver && !_scrapshot.IsWon && ArcadeKeyDown(KeyCode.R) && !_challengeActive && !_championshipActive)
                    {
                        RestartScrapshotLevel();
                    }
                    else
                    {
                        _scrapshot.Tick(deltaTime);
                        // Each cleared level is rewarded once through
                        // _scrapshotLevelRewardRecorded. Level 4 with 3 stars pays 8 + 8 + 15 = 31
                        // tickets and 8 + 15 = 23 XP.
                        if (_scrapshot.IsLevelCleared && !_scrapshotLevelRewardRecorded)
                        {
                            _totalScrapshotLevelsCleared++;
                            _totalScrapshotStarsEarned += _scrapshot.LevelStars;
                            _totalScrapshotTargetsDestroyed += _scrapshot.TargetsDestroyedThisLevel;
                            _bestScrapshotLevel = Math.Max(_bestScrapshotLevel, _scrapshot.Level);
                            _bestScrapshotScore = Math.Max(_bestScrapshotScore, _scrapshot.Score);
                            int levelReward = 8 + (_scrapshot.Level * 2) + (_scrapshot.LevelStars * 5);
                            AwardTickets(levelReward, "Scrapshot Siege level " + _scrapshot.Level + " cleared (" + _scrapshot.LevelStars + " stars)");
                            AddArcadeXp(8 + (_scrapshot.LevelStars * 5), "Scrapshot Siege level cleared");
                            UnlockAchievement("scrapshot_first");
                            if (_totalScrapshotLevelsCleared >= 10)
                            {
                                UnlockAchievement("scrapshot_10");
                            }
                            if (_scrapshot.LevelStars >= 3)
                            {
                                UnlockAchievement("scrapshot_three_star");
                            }
                            if (_scrapshot.IsWon)
                            {
                                UnlockAchievement("scrapshot_campaign");
                            }
                            // In a challenge, the finish is tracked at the first level clear, and
                            // _scrapshotFinishTracked stops the game-over block from tracking it
                            // again.
                            if (_challengeActive && !_scrapshotFinishTracked)
                            {
                                TrackGameFinished();
                                _scrapshotFinishTracked = true;
                            }
                            _scrapshotLevelRewardRecorded = true;
                            SaveStats();
                        }
                        if (_scrapshot.IsGameOver && !_scrapshotResultRecorded)
                        {
                            _bestScrapshotLevel = Math.Max(_bestScrapshotLevel, _scrapshot.Level);
                            _bestScrapshotScore = Math.Max(_bestScrapshotScore, _scrapshot.Score);
                            // A won campaign gets this bonus on top of the last level's reward.
                            // scrapshot_campaign may already have been unlocked in the level
                            // block.
                            if (_scrapshot.IsWon)
                            {
                                AwardTickets(60, "Scrapshot Siege campaign completed");
                                AddArcadeXp(100, "Scrapshot Siege campaign completed");
                                UnlockAchievement("scrapshot_campaign");
                            }
                            if (!_scrapshotFinishTracked)
                            {
                                TrackGameFinished();
                                _scrapshotFinishTracked = true;
                            }
                            _scrapshotResultRecorded = true;
                            SaveStats();
                        }
                    }
                    break;
                case ArcadeView.ScrapPutt:
                    _scrapPutt.Tick(deltaTime);
                    // Hole rewards are recorded once per hole through
                    // _scrapPuttHoleRewardRecorded. A hole that is complete but not won sets the
                    // flag and saves stats, but earns nothing.
                    if (_scrapPutt.IsHoleComplete && !_scrapPuttHoleRewardRecorded)
                    {
                        if (_scrapPutt.HoleWon)
                        {
                            _totalScrapPuttHolesCompleted++;
                            // Tickets use par + 2 and XP uses par + 1, both floored at 0. On a par
                            // 4 in 3 strokes this gives 4 + 3×2 = 10 tickets and 5 + 2×2 = 9 XP.
                            // In 7 strokes it gives only the bases, 4 and 5.
                            AwardTickets(4 + Mathf.Max(0, _scrapPutt.Par + 2 - _scrapPutt.Strokes) * 2, "Scrap Putt hole cleared");
                            AddArcadeXp(5 + Mathf.Max(0, _scrapPutt.Par + 1 - _scrapPutt.Strokes) * 2, "Scrap Putt hole cleared");
                            UnlockAchievement("scrapputt_first");
                        }
                        _scrapPuttHoleRewardRecorded = true;
                        SaveStats();
                    }
                    if (_scrapPutt.IsGameOver && !_scrapPuttResultRecorded)
                    {
                        _bestScrapPuttHoles = Math.Max(_bestScrapPuttHoles, _scrapPutt.HolesCompleted);
                        _bestScrapPuttScore = Math.Max(_bestScrapPuttScore, _scrapPutt.Score);
                        if (_scrapPutt.HolesCompleted >= 18)
                        {
                            UnlockAchievement("scrapputt_18");
                        }
                        if (_scrapPutt.IsCampaignComplete)
                        {
                            // Each stroke under total par adds 3 tickets. Par 72 in 68 strokes
                            // pays 50 + 12 = 62. An over-par campaign still pays the base 50, but
                            // scrapputt_underpar needs strictly fewer strokes than par.
                            AwardTickets(50 + Mathf.Max(0, _scrapPutt.TotalPar - _scrapPutt.TotalStrokes) * 3, "Scrap Putt campaign completed");
                            AddArcadeXp(75 + _scrapPutt.Score / 120, "Scrap Putt campaign completed");
                            if (_scrapPutt.TotalStrokes < _scrapPutt.TotalPar)
                            {
                                UnlockAchievement("scrapputt_underpar");
                            }
                        }
                        TrackGameFinished();
                        _scrapPuttResultRecorded = true;
                        SaveStats();
                    }
                    break;

                case ArcadeView.WhackAMole:
                    _whackAMole.Tick(deltaTime);
                    if (_whackAMole.IsGameOver && !_moleResultRecorded)
                    {
                        if (_whackAMole.Score > _bestMoleScore)
                        {
                            _bestMoleScore = _whackAMole.Score;
                            AddArcadeXp(15, "New Whack-a-Mole personal record");
                        }
                        _totalMoleHits += _whackAMole.SuccessfulHits;
                        // Score 40 with 20 hits pays 3 + 8 + 5 = 16 tickets.
                        AwardTickets(3 + (_whackAMole.Score / 5) + (_whackAMole.SuccessfulHits / 4), "Whack-a-Mole run complete");
                        if (_whackAMole.Score >= 30)
                        {
                            UnlockAchievement("mole_30");
                        }
                        TrackGameFinished();
                        _moleResultRecorded = true;
                        SaveStats();
                    }
                    break;

                // Menu-style views have nothing to tick. Listing them keeps the switch explicit,
                // and control still goes on to the round checks.
                case ArcadeView.GamesLibrary:
                case ArcadeView.ArcadeChampionship:
                case ArcadeView.WeeklyGauntlet:
                case ArcadeView.Contracts:
                    break;
            }

            // Both round resolvers run every visible, focused frame after the active game's tick.
            // This lets a round see the result recorded in this same frame.
            TryResolveChallengeRound();
            TryResolveChampionshipRound();
        }

        /// <summary>
        /// Logs the queued request, then goes through the same debounce as direct hotkeys under the
        /// source label "main-thread queue".
        /// </summary>
        public void ToggleFromBackgroundWatcher(string keyName)
        {
            if (_log != null)
            {
                _log.LogInfo(
                    "ArcadeController received queued toggle request for " + keyName + ". " +
                    "Current visibility=" + _visible + ".");
            }

            HandleToggleHotkey("main-thread queue", keyName);
        }

        /// <summary>
        /// Two guards drop repeated toggles. The first catches a second request in the same frame.
        /// The second ignores any request within 0.4 s of the last accepted one, whatever its
        /// source. A toggle at t = 10.0 makes one at 10.3 a no-op, while 10.5 is accepted. Real
        /// time since startup is used so time scale has no effect.
        /// </summary>
        private void HandleToggleHotkey(string inputSource, string keyName)
        {
            float realtime = Time.realtimeSinceStartup;
            if (_lastToggleFrame == Time.frameCount)
            {
                if (_log != null)
                {
                    _log.LogDebug(
                        "Ignored duplicate " + keyName + " toggle in frame " +
                        Time.frameCount + " from " + inputSource + ".");
                }
                return;
            }

            if (realtime - _lastToggleRealtime < 0.4f)
            {
                if (_log != null)
                {
                    _log.LogDebug(
                        "Ignored duplicate " + keyName + " toggle within cross-source debounce window from " +
                        inputSource + ". Last key=" + _lastToggleKeyName + ".");
                }
                return;
            }

            // The frame, time and key are stored only for accepted toggles. Ignored requests
            // therefore do not extend the debounce window.
            _lastToggleFrame = Time.frameCount;
            _lastToggleRealtime = realtime;
            _lastToggleKeyName = keyName;
            ToggleArcade();
            if (_log != null)
            {
                _log.LogInfo((_visible ? "Arcade opened with " : "Arcade closed with ") + keyName + " (source: " + inputSource + ").");
            }
            // Resetting the axes stops the toggle key press from also acting inside the arcade or
            // the game behind it.
            Input.ResetInputAxes();
        }

        private void ToggleArcade()
        {
            if (_visible)
            {
                CloseArcade();
                return;
            }

            OpenArcade();
        }

        /// <summary>
        /// The cursor state is captured before it is changed, and _savedCursor marks that there is
        /// something to restore. The cursor is then unlocked and shown so the arcade can be used
        /// with the mouse.
        /// </summary>
        private void OpenArcade()
        {
            _previousLockState = Cursor.lockState;
            _previousCursorVisible = Cursor.visible;
            _savedCursor = true;
            _visible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Input.ResetInputAxes();
        }

        /// <summary>
        /// The cursor is restored only if OpenArcade saved it, and the flag is then cleared. A
        /// second close therefore leaves the cursor as it is.
        /// </summary>
        private void CloseArcade()
        {
            _visible = false;

            if (_savedCursor)
            {
                Cursor.lockState = _previousLockState;
                Cursor.visible = _previousCursorVisible;
                _savedCursor = false;
            }

            Input.ResetInputAxes();
        }

        /// <summary>
        /// The arcade is closed first so the cursor is restored before the textures are destroyed.
        /// </summary>
        public void Shutdown()
        {
            if (_visible)
            {
                CloseArcade();
            }
            DestroyTextures();
        }

        /// <summary>
        /// Losing focus while open closes the arcade, which restores the saved cursor state.
        /// </summary>
        public void NotifyApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && _visible)
            {
                CloseArcade();
            }
        }

        /// <summary>
        /// Turns one stick direction into held and pressed keys with auto-repeat. A new press fires
        /// at once and schedules a repeat after 0.28 s. Held input then repeats every 0.17 s: a
        /// press at 1.00 fires again at 1.28, 1.45 and 1.62. Release pushes repeatAt ahead, but a
        /// fresh press still fires at once because wasDown is false.
        /// </summary>
        private void AddGamepadDirection(KeyCode key, bool down, ref bool wasDown, ref float repeatAt)
        {
            if (down)
            {
                _gamepadHeldKeys.Add(key);
            }

            float time = Time.unscaledTime;
            if (down)
            {
                if (!wasDown || time >= repeatAt)
                {
                    _gamepadPressedKeys.Add(key);
                    repeatAt = time + (wasDown ? 0.17f : 0.28f);
                }
            }
            else
            {
                repeatAt = time + 0.28f;
            }

            wasDown = down;
        }

        /// <summary>
        /// It keeps its own frame guard apart from ProcessUpdate's, and both sets are cleared at
        /// the start of each poll. Stale presses therefore never last into a later frame.
        /// </summary>
        private void PollGamepadInput()
        {
            if (_lastGamepadPollFrame == Time.frameCount)
            {
                return;
            }
            _lastGamepadPollFrame = Time.frameCount;
            _gamepadPressedKeys.Clear();
            _gamepadHeldKeys.Clear();

            // Clearing every edge flag when disabled or unfocused means a button still held when
            // focus returns counts as a new press.
            if (!_gamepadEnabled || !Application.isFocused)
            {
                _padLeftWasDown = _padRightWasDown = _padUpWasDown = _padDownWasDown = false;
                _padAWasDown = _padBWasDown = _padStartWasDown = false;
                return;
            }

            try
            {
                string[] names = Input.GetJoystickNames();
                bool connected = false;
                // A pad counts as connected only if at least one reported name is non-empty. Empty
                // entries can stay in the list after a pad is unplugged.
                if (names != null)
                {
                    for (int index = 0; index < names.Length; index++)
                    {
                        if (!string.IsNullOrEmpty(names[index]))
                        {
                            connected = true;
                            break;
                        }
                    }
                }

                if (!connected)
                {
                    _padLeftWasDown = _padRightWasDown = _padUpWasDown = _padDownWasDown = false;
                    _padAWasDown = _padBWasDown = _padStartWasDown = false;
                    return;
                }

                float horizontal = 0f;
                float vertical = 0f;
                // The empty catch leaves both axes at 0 if reading them throws. Unity does this
                // when an axis name is not set up in the input manager.
                try
                {
                    horizontal = Input.GetAxisRaw("Horizontal");
                    vertical = Input.GetAxisRaw("Vertical");
                }
                catch
                {
                }

                // 0.55 is the deflection threshold. Positive vertical is up, so up and down test
                // opposite signs.
                AddGamepadDirection(KeyCode.LeftArrow, horizontal < -0.55f, ref _padLeftWasDown, ref _padLeftRepeatAt);
                AddGamepadDirection(KeyCode.RightArrow, horizontal > 0.55f, ref _padRightWasDown, ref _padRightRepeatAt);
                AddGamepadDirection(KeyCode.UpArrow, vertical > 0.55f, ref _padUpWasDown, ref _padUpRepeatAt);
                AddGamepadDirection(KeyCode.DownArrow, vertical < -0.55f, ref _padDownWasDown, ref _padDownRepeatAt);

                // Button 0 (A) maps to Space plus both Enter keys, button 1 (B) maps to Escape,
                // and button 7 (Start) maps to both Enter keys. Each gives a held key every frame
                // and a pressed key only on the frame it goes down.
                bool aDown = Input.GetKey(KeyCode.JoystickButton0);
                bool bDown = Input.GetKey(KeyCode.JoystickButton1);
                bool startDown = Input.GetKey(KeyCode.JoystickButton7);

                bool aWasDown = _padAWasDown;
                if (aDown)
                {
                    _gamepadHeldKeys.Add(KeyCode.Space);
                    _gamepadHeldKeys.Add(KeyCode.Return);
                    _gamepadHeldKeys.Add(KeyCode.KeypadEnter);
                }
                if (aDown && !aWasDown)
                {
                    _gamepadPressedKeys.Add(KeyCode.Space);
                    _gamepadPressedKeys.Add(KeyCode.Return);
                    _gamepadPressedKeys.Add(KeyCode.KeypadEnter);
                }
                _padAWasDown = aDown;

                bool bWasDown = _padBWasDown;
                if (bDown)
                {
                    _gamepadHeldKeys.Add(KeyCode.Escape);
                }
                if (bDown && !bWasDown)
                {
                    _gamepadPressedKeys.Add(KeyCode.Escape);
                }
                _padBWasDown = bDown;

                bool startWasDown = _padStartWasDown;
                if (startDown)
                {
                    _gamepadHeldKeys.Add(KeyCode.Return);
                    _gamepadHeldKeys.Add(KeyCode.KeypadEnter);
                }
                if (startDown && !startWasDown)
                {
                    _gamepadPressedKeys.Add(KeyCode.Return);
                    _gamepadPressedKeys.Add(KeyCode.KeypadEnter);
                }
                _padStartWasDown = startDown;
            }
            catch (Exception ex)
            {
                if (!_gamepadPollWarningLogged && _log != null)
                {
                    _gamepadPollWarningLogged = true;
                    _log.LogWarning(
                        "Gamepad polling failed; keyboard and mouse remain available. " +
                        ex.GetType().Name + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Layout 1 maps arrows to W, A, S and D, and layout 2 maps them to I, J, K and L. Any
        /// other layout, and any non-arrow key, returns the key unchanged, which callers treat as
        /// "no alternate".
        /// </summary>
        private KeyCode AlternativeMovementKey(KeyCode key)
        {
            if (key == KeyCode.LeftArrow)
            {
                if (_controlLayout == 1) return KeyCode.A;
                if (_controlLayout == 2) return KeyCode.J;
            }
            else if (key == KeyCode.RightArrow)
            {
                if (_controlLayout == 1) return KeyCode.D;
                if (_controlLayout == 2) return KeyCode.L;
            }
            else if (key == KeyCode.UpArrow)
            {
                if (_controlLayout == 1) return KeyCode.W;
                if (_controlLayout == 2) return KeyCode.I;
            }
            else if (key == KeyCode.DownArrow)
            {
                if (_controlLayout == 1) return KeyCode.S;
                if (_controlLayout == 2) return KeyCode.K;
            }

            return key;
        }

        /// <summary>
        /// This is true on a frame where the key, its layout alternate, or a matching gamepad press
        /// went down. Gamepad presses count only while _gamepadEnabled is set, even though the sets
        /// are also emptied when it is off.
        /// </summary>
        private bool ArcadeKeyDown(KeyCode key)
        {
            if (Input.GetKeyDown(key))
            {
                return true;
            }

            KeyCode alternateKey = AlternativeMovementKey(key);
            if (alternateKey != key && Input.GetKeyDown(alternateKey))
            {
                return true;
            }

            return _gamepadEnabled && _gamepadPressedKeys.Contains(key);
        }

        /// <summary>
        /// This is the held counterpart of ArcadeKeyDown, using Input.GetKey and the gamepad held
        /// set. Games that need continuous movement or firing use it.
        /// </summary>
        private bool ArcadeKeyHeld(KeyCode key)
        {
            if (Input.GetKey(key))
            {
                return true;
            }

            KeyCode alternateKey = AlternativeMovementKey(key);
            if (alternateKey != key && Input.GetKey(alternateKey))
            {
                return true;
            }

            return _gamepadEnabled && _gamepadHeldKeys.Contains(key);
        }

        /// <summary>
        /// The list includes some playable games, such as Minesweeper, Memory Match, Whack-a-Mole,
        /// Tower Defense, Scrapshot Siege and Circle Conquest, alongside pure menus. Views not
        /// listed here, such as Snake or Turbo Run, return false.
        /// </summary>
        private bool IsMenuNavigationView()
        {
            switch (_view)
            {
                case ArcadeView.Home:
                case ArcadeView.GamesLibrary:
                case ArcadeView.Minesweeper:
                case ArcadeView.MemoryMatch:
                case ArcadeView.Achievements:
                case ArcadeView.Statistics:
                case ArcadeView.PrizeRoom:
                case ArcadeView.ChallengeMode:
                case ArcadeView.DailyChallenge:
                case ArcadeView.WhackAMole:
                case ArcadeView.TowerDefense:
                case ArcadeView.ScrapshotSiege:
                case ArcadeView.CircleConquest:
                case ArcadeView.ArcadeChampionship:
                case ArcadeView.WeeklyGauntlet:
                case ArcadeView.Contracts:
                case ArcadeView.Settings:
                case ArcadeView.Help:
                    return true;
                default:
                    return false;
            }
        }

    }
}
