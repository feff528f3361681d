/*
 * Runs a three-round arcade challenge and the rewards around it: cosmetics, arcade XP levels,
 * daily and weekly contracts, and the GUI styles built from the equipped cosmetics. Weekly keys
 * seed a shuffled three-game deck and fix the difficulty and modifier. LaunchNextChallengeRound
 * starts the next deck game. TryResolveChallengeRound checks that game's state against the
 * objective, pays the round bonus and sets _challengeAwaitingNext; after the third round, or a One
 * Life failure, the run ends. Every ticket award passes through AwardTickets, which first rolls
 * contract periods over. Cosmetic changes call RefreshStyles so textures and styles are rebuilt
 * from the new selection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController : MonoBehaviour
{
    /// <summary>
    /// Returns the same three game ids for the same week key, because the generator is seeded only
    /// from the key's date. A key that does not parse as yyyy-MM-dd falls back to the Monday of the
    /// current week.
    /// </summary>
    private List<string> BuildWeeklyGauntletDeck(string weekKey)
    {
        DateTime start;
        if (!DateTime.TryParseExact(weekKey, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
        {
            // Steps back to Monday: DayOfWeek counts Sunday as 0, so Sunday goes back (0+6)%7 = 6
            // days, Monday 0 days and Wednesday 2 days.
            start = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        }

        // The seed depends only on year and day-of-year, so two keys for the same Monday give the
        // same shuffle, and keys one day apart give seeds one apart.
        var random = new System.Random((start.Year * 1000) + start.DayOfYear + 8008);
        var deck = new List<string>
        {
            "mines", "snake", "escape", "brick", "pong", "merge", "blockdrop", "space", "dungeon", "mole", "turbo", "tower", "scrapshot", "circle", "putt"
        };
        // Fisher-Yates shuffle over all fifteen ids. Each position from the end swaps with a
        // random index at or below it, and the first three entries then form the deck.
        for (int i = deck.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            string temp = deck[i]; deck[i] = deck[j]; deck[j] = temp;
        }

        return deck.GetRange(0, 3);
    }

    /// <summary>
    /// Maps a week key to a difficulty 0..3 (Bronze to Nightmare). With day-of-year 50 and year
    /// 2024: 50/7 = 7 by integer division, 7 + 2024 = 2031, and 2031 % 4 = 3, which is Nightmare.
    /// An unparsable key uses today's date.
    /// </summary>
    private int WeeklyDifficultyForKey(string weekKey)
    {
        DateTime date;
        if (!DateTime.TryParseExact(weekKey, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            date = DateTime.Today;
        }

        return (date.DayOfYear / 7 + date.Year) % 4;
    }

    /// <summary>
    /// Uses the same week number plus year as the difficulty, but modulo 3 and shifted up by one,
    /// so the result is always 1..3 and never CLASSIC. For the same example, 2031 % 3 = 0 gives 1,
    /// which is One Life.
    /// </summary>
    private int WeeklyModifierForKey(string weekKey)
    {
        DateTime date;
        if (!DateTime.TryParseExact(weekKey, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            date = DateTime.Today;
        }

        return 1 + ((date.DayOfYear / 7 + date.Year) % 3);
    }

    /// <summary>
    /// Modifier 1 ends the run on the first failed round, and 3 multiplies ticket bonuses by 1.5 in
    /// the reward code below. Any other value, including 0, reads as CLASSIC.
    /// </summary>
    private string GetChallengeModifierName(int modifier)
    {
        switch (modifier)
        {
            case 1: return "ONE LIFE";
            case 2: return "SPEED DEMON";
            case 3: return "TREASURE FEVER";
            default: return "CLASSIC";
        }
    }

    private string GetChallengeModifierDescription(int modifier)
    {
        switch (modifier)
        {
            case 1: return "One failed round ends the run early. Keep every round clear.";
            case 2: return "The active game simulation runs 25% faster; targets feel tighter.";
            case 3: return "Earn 50% more challenge bonus tickets for round and run rewards.";
            default: return "Standard rules. Normal game speed and challenge bonuses.";
        }
    }

    /// <summary>
    /// Daily difficulty 0..3 from day-of-year plus day-of-month. For example, day-of-year 45 and
    /// day 14 give 59 % 4 = 3.
    /// </summary>
    private int DailyDifficultyForDate(string dateKey)
    {
        DateTime date;
        if (!DateTime.TryParseExact(dateKey, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            date = DateTime.Today;
        }

        return (date.DayOfYear + date.Day) % 4;
    }

    /// <summary>
    /// Advances _challengeStage from 0 toward 3 and starts the matching deck game. Precondition:
    /// _challengeDeck holds at least three ids, because stage n reads index n-1. The call does
    /// nothing once the run is inactive.
    /// </summary>
    private void LaunchNextChallengeRound()
    {
        if (!_challengeActive)
        {
            return;
        }

        // Calling again after the third round finishes the run instead of indexing past the deck.
        if (_challengeStage >= 3)
        {
            CompleteChallengeRun();
            return;
        }

        _challengeStage++;
        _challengeCurrentGame = _challengeDeck[_challengeStage - 1];
        // Clearing the awaiting flag re-arms TryResolveChallengeRound for the new round.
        _challengeAwaitingNext = false;
        _challengeMessage = "Round " + _challengeStage + ": " + GetChallengeGameName(_challengeCurrentGame) + ". Objective: " + GetChallengeObjective(_challengeCurrentGame);

        switch (_challengeCurrentGame)
        {
            // Minesweeper has three boards, so Gold and Nightmare both map to board 2 (Expert).
            // This matches GetChallengeObjective.
            case "mines": StartMinesweeper(_challengeDifficulty == 0 ? 0 : _challengeDifficulty == 1 ? 1 : 2); break;
            case "snake": StartSnake(); break;
            case "escape": StartMonsterEscape(); break;
            case "brick": StartBrickBreaker(); break;
            case "pong": StartPong(); break;
            case "merge": StartNumberMerge(); break;
            case "blockdrop": StartBlockDrop(); break;
            case "space": StartSpaceDefender(); break;
            case "dungeon": StartDungeonDelver(); break;
            case "mole": StartWhackAMole(); break;
            case "turbo": StartTurboRun(); break;
            case "tower": StartTowerDefense(); break;
            case "scrapshot": StartScrapshotSiege(); break;
            case "circle": StartCircleConquest(); break;
            case "putt": StartScrapPutt(); break;
            // An unrecognised id starts Snake and rewrites the current game, so resolution and
            // daily scoring then use Snake's thresholds.
            default: StartSnake(); _challengeCurrentGame = "snake"; break;
        }

        // Replaces the pre-start message with the difficulty, round counter and objective. Saving
        // here records the stage advance.
        _challengeMessage = GetChallengeDifficultyName() + " • Round " + _challengeStage + "/3 • Objective: " + GetChallengeObjective(_challengeCurrentGame);
        SaveStats();
    }

    private string GetChallengeDifficultyName()
    {
        switch (_challengeDifficulty)
        {
            case 1: return "SILVER";
            case 2: return "GOLD";
            case 3: return "NIGHTMARE";
            default: return "BRONZE";
        }
    }

    /// <summary>
    /// Display names for deck ids. Unknown ids read as "Arcade Game".
    /// </summary>
    private string GetChallengeGameName(string id)
    {
        switch (id)
        {
            case "mines": return "Minesweeper";
            case "snake": return "Snake";
            case "escape": return "Monster Escape";
            case "brick": return "Brick Breaker";
            case "pong": return "Pong";
            case "merge": return "Number Merge";
            case "blockdrop": return "Block Drop";
            case "space": return "Space Defender";
            case "memory": return "Memory Match";
            case "dungeon": return "Dungeon Delver";
            case "mole": return "Whack-a-Mole";
            case "turbo": return "Turbo Run";
            case "tower": return "Mini Tower Defense";
            case "scrapshot": return "Scrapshot Siege";
            case "circle": return "Circle Conquest";
            case "putt": return "Scrap Putt";
            default: return "Arcade Game";
        }
    }

    /// <summary>
    /// Text for each round goal, built from the same formulas TryResolveChallengeRound tests. A
    /// change to a threshold must be made in both places. For example, Snake on Gold (2) needs 5 +
    /// 2*4 = 13.
    /// </summary>
    private string GetChallengeObjective(string id)
    {
        int target;
        switch (id)
        {
            case "mines":
                if (_challengeDifficulty == 0) return "Clear Beginner Minesweeper.";
                if (_challengeDifficulty == 1) return "Clear Intermediate Minesweeper.";
                return "Clear Expert Minesweeper.";
            case "snake":
                target = 5 + _challengeDifficulty * 4;
                return "Reach a Snake score of " + target + ".";
            case "escape":
                target = 1 + _challengeDifficulty;
                return "Clear at least " + target + " maze level" + (target == 1 ? "" : "s") + " before the monster catches you.";
            case "brick": return "Clear every brick in Brick Breaker.";
            case "pong": return "Win the Pong match.";
            case "merge":
                target = 500 + _challengeDifficulty * 400;
                return "Reach at least " + target + " points in Number Merge (2048 also counts).";
            case "blockdrop":
                target = 3 + _challengeDifficulty * 3;
                return "Clear " + target + " lines in Block Drop.";
            case "space":
                target = 2 + _challengeDifficulty * 2;
                return "Reach Space Defender wave " + target + " (defeating a boss also counts on Gold/Nightmare).";
            case "dungeon":
                // Integer division: Bronze and Silver need 1 floor, Gold and Nightmare need 2.
                target = 1 + _challengeDifficulty / 2;
                return "Clear at least " + target + " dungeon floor" + (target == 1 ? "" : "s") + " before your health runs out.";
            case "mole":
                target = 20 + _challengeDifficulty * 12;
                return "Score at least " + target + " points in Whack-a-Mole.";
            case "turbo":
                target = 250 + _challengeDifficulty * 100;
                return "Survive at least " + target + " meters in Turbo Run.";
            case "tower":
                target = 3 + _challengeDifficulty * 2;
                return "Clear " + target + " tower-defense waves without losing all lives.";
            case "scrapshot":
                // Bronze and Silver need 1 star, Gold 2 and Nightmare 3.
                target = _challengeDifficulty >= 3 ? 3 : _challengeDifficulty >= 2 ? 2 : 1;
                return "Clear Scrapshot Siege level 1 with at least " + target + " star" + (target == 1 ? "" : "s") + ".";
            case "circle":
                target = 3 + _challengeDifficulty * 2;
                return "Capture at least " + target + " territories in Circle Conquest.";
            case "putt":
                return _challengeDifficulty >= 2 ? "Sink the Scrap Putt hole in par or better." : "Sink the Scrap Putt hole within par + 2 strokes.";
            default: return "Finish the game with a strong score.";
        }
    }

    /// <summary>
    /// Checks whether the current round's game has ended and whether its objective was met. It does
    /// nothing while the round is already resolved or awaiting the next launch, once the run is
    /// complete, or with no current game. A current game not in the switch below never counts as
    /// ended.
    /// </summary>
    private void TryResolveChallengeRound()
    {
        if (!_challengeActive || _challengeAwaitingNext || _challengeRunComplete || string.IsNullOrEmpty(_challengeCurrentGame))
        {
            return;
        }

        bool roundEnded = false;
        bool roundWon = false;
        int diff = _challengeDifficulty;

        switch (_challengeCurrentGame)
        {
            // Minesweeper ends on either a win or a loss, and only a win clears the round.
            case "mines": roundEnded = _mines.IsWon || _mines.IsLost; roundWon = _mines.IsWon; break;
            case "snake": roundEnded = _snake.IsGameOver; roundWon = _snake.Score >= 5 + diff * 4; break;
            case "escape": roundEnded = _escape.IsGameOver; roundWon = _escape.CompletedLevels >= 1 + diff; break;
            case "brick": roundEnded = _brickBreaker.IsGameOver; roundWon = _brickBreaker.IsWon; break;
            case "pong": roundEnded = _pong.IsGameOver; roundWon = _pong.PlayerWon; break;
            case "merge": roundEnded = _numberMerge.IsGameOver; roundWon = _numberMerge.Reached2048 || _numberMerge.Score >= 500 + diff * 400; break;
            case "blockdrop": roundEnded = _blockDrop.IsGameOver; roundWon = _blockDrop.LinesCleared >= 3 + diff * 3; break;
            // On Gold and Nightmare, defeating any boss clears the round even below the wave
            // target. For example, Gold needs wave 6 or one boss.
            case "space": roundEnded = _spaceDefender.IsGameOver; roundWon = _spaceDefender.Wave >= 2 + diff * 2 || (diff >= 2 && _spaceDefender.BossesDefeated > 0); break;
            case "dungeon": roundEnded = _dungeonDelver.IsGameOver; roundWon = _dungeonDelver.FloorsCleared >= 1 + diff / 2; break;
            case "mole": roundEnded = _whackAMole.IsGameOver; roundWon = _whackAMole.Score >= 20 + diff * 12; break;
            case "turbo": roundEnded = _turboRun.IsGameOver; roundWon = _turboRun.DistanceMeters >= 250 + diff * 100; break;
            case "tower": roundEnded = _towerDefense.IsGameOver; roundWon = _towerDefense.IsWon; break;
            // Scrapshot ends the round as soon as the level is cleared, even if the game itself
            // continues. Too few stars then counts as a failed round.
            case "scrapshot": roundEnded = _scrapshot.IsLevelCleared || _scrapshot.IsGameOver; roundWon = _scrapshot.IsLevelCleared && _scrapshot.LevelStars >= (diff >= 3 ? 3 : diff >= 2 ? 2 : 1); break;
            case "circle": roundEnded = _circleConquest.IsGameOver; roundWon = _circleConquest.IsWon && _circleConquest.TerritoriesCaptured >= 3 + diff * 2; break;
            // Par or better on Gold and Nightmare. Bronze and Silver allow par + 2, so par 3
            // accepts up to 5 strokes.
            case "putt": roundEnded = _scrapPutt.IsGameOver; roundWon = _scrapPutt.HoleWon && _scrapPutt.Strokes <= _scrapPutt.Par + (diff >= 2 ? 0 : 2); break;
        }

        // Still in play, so the round stays open and this check runs again on a later call.
        if (!roundEnded) return;

        if (_challengeIsDaily)
        {
            // The daily score is read from the finished game's state before any reward code runs,
            // and it counts failed rounds too.
            _challengeDailyScore += GetDailyRoundScore(_challengeCurrentGame, roundWon);
        }

        // Set before rewards so the same finished round cannot be resolved twice.
        _challengeAwaitingNext = true;
        if (roundWon)
        {
            _challengeWins++;
            _challengeStreak++;
            _challengeRoundsWon++;
            // The streak is raised first, so the first win already counts streak 1. On Silver with
            // streak 2 the bonus is 4 + 3 + 4 = 11, and Treasure Fever makes it ceil(16.5) = 17.
            int bonus = 4 + diff * 3 + _challengeStreak * 2;
            if (_challengeModifier == 3) bonus = Mathf.CeilToInt(bonus * 1.5f);
            _challengeTicketBonus += bonus;
            _totalChallengeTickets += bonus;
            AwardTickets(bonus, "Challenge round " + _challengeStage + " bonus (streak " + _challengeStreak + ")");
            _challengeMessage = "ROUND CLEAR! Streak x" + _challengeStreak + " • bonus +" + bonus + " tickets.";
        }
        else
        {
            // A failure only resets the streak. Wins and bonuses already earned are kept.
            _challengeStreak = 0;
            _challengeMessage = "ROUND FAILED. The challenge continues, but your win streak reset.";
        }

        _challengeResults.Add("Round " + _challengeStage + "/3 • " + GetChallengeGameName(_challengeCurrentGame) + " • " + (roundWon ? "CLEAR" : "FAILED") + " • " + GetChallengeDifficultyName());
        _view = ArcadeView.ChallengeMode;

        // One Life ends the run here without calling CompleteChallengeRun. It pays wins*3 tickets
        // and 8 + wins*4 XP instead of the completion, daily and weekly rewards, and unlocks no
        // completion achievement.
        if (!roundWon && _challengeModifier == 1)
        {
            _challengeActive = false;
            _challengeAwaitingNext = false;
            _challengeRunComplete = true;
            _challengeRunsCompleted++;
            _bestChallengeWins = Math.Max(_bestChallengeWins, _challengeWins);
            int reward = _challengeWins * 3;
            if (reward > 0) AwardTickets(reward, "One Life consolation reward");
            AddArcadeXp(8 + _challengeWins * 4, "One Life challenge attempt");
            _challengeMessage = "ONE LIFE RUN OVER. First failed round ended the run after " + _challengeStage + "/3 rounds. Your earned rewards are kept.";
            if (_challengeIsWeekly) { _weeklyGauntletMessage = "Weekly Gauntlet ended early under One Life. You can retry this week's sequence."; }
            SaveStats();
            return;
        }

        SaveStats();
        // After the third round the run completes at once. Otherwise the run waits on the
        // challenge screen until LaunchNextChallengeRound is called.
        if (_challengeStage >= 3)
        {
            CompleteChallengeRun();
        }
    }

    /// <summary>
    /// Score for one daily round: 100 for a success plus a game-specific part read from the game's
    /// state. The result is floored at 0.
    /// </summary>
    private int GetDailyRoundScore(string id, bool success)
    {
        int score = success ? 100 : 0;
        switch (id)
        {
            // Only a won board scores time. At 30 seconds elapsed the part is 120 - 60 = 60, so a
            // win totals 160, and after 60 seconds the part is 0.
            case "mines": score += _mines.IsWon ? Math.Max(0, 120 - Mathf.RoundToInt(_mines.Elapsed * 2f)) : 0; break;
            case "snake": score += _snake.Score * 10; break;
            case "escape": score += _escape.CompletedLevels * 100; break;
            case "brick": score += _brickBreaker.Score; break;
            case "pong": score += _pong.PlayerScore * 50; break;
            case "merge": score += _numberMerge.Score / 5; break;
            case "blockdrop": score += _blockDrop.Score / 10 + _blockDrop.LinesCleared * 50; break;
            case "space": score += _spaceDefender.Score / 5 + _spaceDefender.Wave * 40 + _spaceDefender.BossesDefeated * 100; break;
            case "dungeon": score += _dungeonDelver.Score + _dungeonDelver.FloorsCleared * 100 + _dungeonDelver.Gold; break;
            case "mole": score += _whackAMole.Score * 5; break;
            case "turbo": score += _turboRun.DistanceMeters + _turboRun.Score * 2 + _turboRun.CoinsCollected * 15; break;
            case "tower": score += _towerDefense.Score + _towerDefense.HighestWave * 80 + _towerDefense.BossesDefeated * 100; break;
            case "scrapshot": score += _scrapshot.Score + _scrapshot.Level * 80 + _scrapshot.LevelStars * 45; break;
            case "circle": score += _circleConquest.Score + _circleConquest.TerritoriesCaptured * 80 + _circleConquest.BossesDefeated * 250; break;
            // Adds 500 for sinking the hole, plus 60 per stroke under par + 2. Par 3 in 4 strokes
            // gives (5 - 4) * 60 = 60.
            case "putt": score += _scrapPutt.Score + (_scrapPutt.HoleWon ? 500 : 0) + Mathf.Max(0, _scrapPutt.Par + 2 - _scrapPutt.Strokes) * 60; break;
        }
        return Math.Max(0, score);
    }

    /// <summary>
    /// Closes a run that reached its third round and pays every completion reward. The daily and
    /// weekly branches each pay at most once per date or week key. Each message assignment below
    /// replaces any earlier one, so the last matching condition decides the text shown.
    /// </summary>
    private void CompleteChallengeRun()
    {
        _challengeActive = false;
        _challengeAwaitingNext = false;
        _challengeRunComplete = true;
        _challengeRunsCompleted++;
        if (_challengeWins > _bestChallengeWins) _bestChallengeWins = _challengeWins;
        // With 2 wins on Nightmare the reward is 8 + 16 + 30 = 54, and Treasure Fever makes it
        // ceil(81.0) = 81.
        int reward = 8 + _challengeWins * 8 + _challengeDifficulty * 10;
        if (_challengeModifier == 3) reward = Mathf.CeilToInt(reward * 1.5f);
        _challengeTicketBonus += reward;
        _totalChallengeTickets += reward;
        AwardTickets(reward, _challengeIsDaily ? "Daily challenge run bonus" : "Challenge completion bonus");
        UnlockAchievement("challenge_complete");
        AddArcadeXp(35 + _challengeWins * 10, _challengeIsDaily ? "Daily Challenge completed" : "Arcade Challenge completed");

        bool dailyClaimed = false;
        if (_challengeIsDaily)
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The daily reward is paid only when the run's seed date is today and that date has
            // not been claimed yet. This blocks both replays and runs that cross midnight.
            if (string.Equals(_challengeDailyDate, today, StringComparison.Ordinal) &&
                !string.Equals(_dailyLastCompletedDate, _challengeDailyDate, StringComparison.Ordinal))
            {
                DateTime parsedLast;
                DateTime parsedTarget;
                bool hasLast = DateTime.TryParseExact(_dailyLastCompletedDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedLast);
                // The parse result is not checked. It succeeds here because _challengeDailyDate
                // equals today's date formatted in the same pattern.
                DateTime.TryParseExact(_challengeDailyDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedTarget);
                // The streak continues only if the last completed date is exactly the day before
                // this one. A gap, or no parsable last date, restarts it at 1.
                _dailyCurrentStreak = hasLast && parsedLast.Date == parsedTarget.Date.AddDays(-1) ? _dailyCurrentStreak + 1 : 1;
                _dailyBestStreak = Math.Max(_dailyBestStreak, _dailyCurrentStreak);
                _dailyRunsCompleted++;
                _dailyLastCompletedDate = _challengeDailyDate;
                dailyClaimed = true;
                _dailyBestScore = Math.Max(_dailyBestScore, _challengeDailyScore);
                int dailyReward = 15 + _challengeWins * 5;
                _challengeTicketBonus += dailyReward;
                _totalChallengeTickets += dailyReward;
                AwardTickets(dailyReward, "Daily Challenge completion bonus");
                UnlockAchievement("daily_first");
                if (_dailyCurrentStreak >= 7) UnlockAchievement("daily_streak_7");
                if (_challengeWins == 3)
                {
                    UnlockAchievement("daily_perfect");
                    // HashSet Add returns false if the theme was already owned, so the unlock
                    // message appears only on the first perfect daily.
                    if (_unlockedCosmetics.Add("daily_champion"))
                    {
                        _challengeMessage = "DAILY PERFECTION! Daily Champion theme unlocked.";
                    }
                }
            }
            else
            {
                _challengeMessage = "Daily run ended, but its date seed is no longer eligible for today's one-time reward.";
            }
        }

        if (_challengeIsWeekly)
        {
            // Run counts and best wins update on every weekly completion, replays included. Only
            // the first completion for a week key pays the bonus below.
            _weeklyGauntletRunsCompleted++;
            _weeklyGauntletBestWins = Math.Max(_weeklyGauntletBestWins, _challengeWins);
            if (_challengeWins == 3) _weeklyGauntletPerfectRuns++;
            if (!string.Equals(_weeklyLastCompletedKey, _challengeWeeklyKey, StringComparison.Ordinal))
            {
                _weeklyLastCompletedKey = _challengeWeeklyKey;
                // 45 + 15 per win: 3 wins give 90, and Treasure Fever makes it 135.
                int weeklyReward = 45 + _challengeWins * 15;
                if (_challengeModifier == 3) weeklyReward = Mathf.CeilToInt(weeklyReward * 1.5f);
                _challengeTicketBonus += weeklyReward;
                _totalChallengeTickets += weeklyReward;
                AwardTickets(weeklyReward, "Weekly Gauntlet first-completion bonus");
                AddArcadeXp(40 + _challengeWins * 10, "Weekly Gauntlet completed");
                _weeklyGauntletMessage = "Weekly Gauntlet completed. First-completion bonus claimed for week of " + _challengeWeeklyKey + ".";
            }
            else
            {
                _weeklyGauntletMessage = "Weekly Gauntlet replay finished. This week's first-completion bonus was already claimed.";
            }
        }

        if (_challengeWins == 3)
        {
            _challengePerfectRuns++;
            UnlockAchievement("challenge_perfect");
            // As with the daily theme, the message shows only when the cosmetic is newly added.
            if (_unlockedCosmetics.Add("challenge_champion"))
            {
                _challengeMessage = "FLAWLESS RUN! Challenge Champion theme unlocked.";
            }
            if (_challengeDifficulty == 3)
            {
                UnlockAchievement("challenge_nightmare");
                if (_unlockedCosmetics.Add("nightmare_mark"))
                {
                    _challengeMessage = "NIGHTMARE MASTER! Nightmare Mark effect unlocked.";
                }
            }
        }
        else
        {
            _challengeMessage = "Challenge complete: " + _challengeWins + "/3 wins. You earned " + _challengeTicketBonus + " challenge bonus tickets.";
        }

        // These non-daily perfect-run messages replace the unlock messages set above. The daily
        // one further down applies only when this run claimed the daily reward.
        if (_challengeWins == 3 && _challengeDifficulty != 3 && !_challengeIsDaily)
        {
            _challengeMessage = "FLAWLESS RUN! All three objectives complete. Challenge Champion theme unlocked. Bonus tickets: " + _challengeTicketBonus + ".";
        }
        if (_challengeWins == 3 && _challengeDifficulty == 3 && !_challengeIsDaily)
        {
            _challengeMessage = "NIGHTMARE MASTER! All objectives complete. Challenge Champion and Nightmare Mark unlocked. Bonus tickets: " + _challengeTicketBonus + ".";
        }
        // Daily perfection is only announced when this run actually claimed today's daily reward.
        if (_challengeIsDaily && _challengeWins == 3 && dailyClaimed)
        {
            _challengeMessage = "DAILY PERFECTION! All three rounds won. Daily Champion theme unlocked. Bonus tickets: " + _challengeTicketBonus + ".";
        }
        // Set last, so a perfect weekly run shows this text over every other message.
        if (_challengeIsWeekly && _challengeWins == 3)
        {
            _challengeMessage = "WEEKLY PERFECTION! All three gauntlet rounds won. Bonus tickets: " + _challengeTicketBonus + ".";
        }
        _view = ArcadeView.ChallengeMode;
        SaveStats();
        // Rebuilds styles because the run may have unlocked cosmetics.
        RefreshStyles();
    }

    /// <summary>
    /// Resets the per-run reward and result flags together with the game, so a new run can pay out
    /// again.
    /// </summary>
    private void StartMonsterEscape()
    {
        _escape.StartNewRun();
        _escapeRewardedLevels = 0;
        _escapeResultRecorded = false;
        _escapeMoveRepeat = 0f;
        _view = ArcadeView.MonsterEscape;
        TrackGameStarted("escape");
    }

    /// <summary>
    /// Handles a click on a shop item: buy, equip, or turn off an equipped effect. Creator-only
    /// items never go through tickets or the unlocked set. Clicking an equipped theme or board only
    /// re-equips it; only effects switch off.
    /// </summary>
    private void HandleCosmeticAction(CosmeticItem item)
    {
        if (item == null)
        {
            return;
        }

        if (item.CreatorOnly)
        {
            // Creator items stay unavailable to everyone else, whether they have tickets or not.
            if (!REPOArcadePlugin.IsCurrentUserCreator())
            {
                _prizeMessage = "CREATOR'S VAULT: reserved for the creator account. These cosmetics cannot be bought or unlocked.";
                return;
            }
            if (IsCosmeticEquipped(item) && item.Category == "Effect")
            {
                _selectedEffect = "none";
                _prizeMessage = item.Name + " effect turned off.";
            }
            else
            {
                EquipCosmetic(item);
                _prizeMessage = "CREATOR ACCESS VERIFIED • equipped " + item.Name + " (exclusive; not purchased).";
            }
            SaveStats();
            RefreshStyles();
            return;
        }

        if (!IsCosmeticUnlocked(item))
        {
            // Items with an unlock requirement cannot be bought at any price; only the code that
            // awards them adds them.
            if (!string.IsNullOrEmpty(item.UnlockRequirement)) { _prizeMessage = "Earn this reward by completing its listed challenge achievement."; return; }
            if (_tickets < item.Cost)
            {
                // For example, a 120-ticket item with 90 tickets held asks for 30 more. Nothing is
                // deducted.
                _prizeMessage = "Not enough tickets for " + item.Name + ". Earn " + (item.Cost - _tickets) + " more.";
                return;
            }

            // The purchase deducts the cost, adds the id to the owned set and equips the item in
            // one step.
            _tickets -= item.Cost;
            _totalTicketsSpent += item.Cost;
            _unlockedCosmetics.Add(item.Id);
            EquipCosmetic(item);
            _prizeMessage = "Unlocked and equipped " + item.Name + "!";
        }
        else if (IsCosmeticEquipped(item) && item.Category == "Effect")
        {
            _selectedEffect = "none";
            _prizeMessage = item.Name + " effect turned off.";
        }
        else
        {
            EquipCosmetic(item);
            _prizeMessage = "Equipped " + item.Name + ".";
        }

        // Collection checks run only on this public path, after any purchase or equip change.
        CheckCollectionCompletions(true);
        SaveStats();
        RefreshStyles();
    }

    /// <summary>
    /// Creator-only items always read as locked here, so they never count toward collections.
    /// "classic" and "default_board" are always owned without being in the set.
    /// </summary>
    private bool IsCosmeticUnlocked(CosmeticItem item)
    {
        if (item == null || item.CreatorOnly)
        {
            return false;
        }

        return item.Id == "classic" || item.Id == "default_board" || _unlockedCosmetics.Contains(item.Id);
    }

    /// <summary>
    /// Counts public items that pass IsCosmeticUnlocked, the two built-in defaults included.
    /// </summary>
    private int CountUnlockedCosmetics()
    {
        int count = 0;
        for (int i = 0; i < PrizeItems.Length; i++)
        {
            if (!PrizeItems[i].CreatorOnly && IsCosmeticUnlocked(PrizeItems[i])) count++;
        }

        return count;
    }

    private int CountPublicCosmetics()
    {
        int count = 0;
        for (int i = 0; i < PrizeItems.Length; i++)
        {
            if (!PrizeItems[i].CreatorOnly) count++;
        }

        return count;
    }

    /// <summary>
    /// Decides whether a saved selection id may stay equipped. Creator items depend on the creator
    /// check. Any other id must be in the owned set, with no built-in exception for the defaults,
    /// and an id not in PrizeItems returns false.
    /// </summary>
    private bool CanRetainCosmeticSelection(string id)
    {
        for (int i = 0; i < PrizeItems.Length; i++)
        {
            CosmeticItem item = PrizeItems[i];
            if (item.Id == id)
            {
                if (item.CreatorOnly)
                {
                    return REPOArcadePlugin.IsCurrentUserCreator();
                }

                return _unlockedCosmetics.Contains(id);
            }
        }

        return false;
    }

    /// <summary>
    /// Category strings are matched exactly. An item in any other category never reads as equipped.
    /// </summary>
    private bool IsCosmeticEquipped(CosmeticItem item)
    {
        if (item.Category == "Theme")
        {
            return _selectedTheme == item.Id;
        }

        if (item.Category == "Board")
        {
            return _selectedBoard == item.Id;
        }

        return item.Category == "Effect" && _selectedEffect == item.Id;
    }

    /// <summary>
    /// Each category has one slot, so equipping replaces the previous choice. Unknown categories
    /// change nothing.
    /// </summary>
    private void EquipCosmetic(CosmeticItem item)
    {
        if (item.Category == "Theme")
        {
            _selectedTheme = item.Id;
        }
        else if (item.Category == "Board")
        {
            _selectedBoard = item.Id;
        }
        else if (item.Category == "Effect")
        {
            _selectedEffect = item.Id;
        }
    }


    /// <summary>
    /// Total XP needed to reach a level, clamped to 1..100. Level n costs 100 + (n-1)*35 to pass,
    /// so level 2 needs 100, level 3 needs 235 and level 5 needs 610. Level 1 needs 0.
    /// </summary>
    private int GetTotalXpForLevel(int targetLevel)
    {
        targetLevel = Mathf.Clamp(targetLevel, 1, 100);
        int total = 0;
        for (int level = 1; level < targetLevel; level++) total += 100 + (level - 1) * 35;
        return total;
    }

    /// <summary>
    /// Linear scan from level 1, capped at 100. With 240 XP, level 3 (235) is reached but level 4
    /// (405) is not, so the result is 3.
    /// </summary>
    private int CalculateArcadeLevel(int totalXp)
    {
        int level = 1;
        while (level < 100 && totalXp >= GetTotalXpForLevel(level + 1)) level++;
        return level;
    }

    private void AddArcadeXp(int amount, string reason)
    {
        if (amount <= 0) return;
        int oldLevel = _arcadeLevel;
        // Added in long and capped at 999,999,999, so a large grant cannot overflow the int.
        _arcadeXp = (int)Math.Min(999999999L, (long)_arcadeXp + amount);
        int nextLevel = CalculateArcadeLevel(_arcadeXp);
        // Levels only go up here. A single grant that jumps several levels pays every multiple of
        // 5 crossed. For example, going from 8 to 11 pays level 10: 25 + 20 = 45 tickets plus the
        // Retro CRT theme.
        if (nextLevel > _arcadeLevel)
        {
            _arcadeLevel = nextLevel;
            for (int level = oldLevel + 1; level <= nextLevel; level++)
                if (level % 5 == 0)
                {
                    AwardTickets(25 + level * 2, "Arcade Level " + level + " milestone");
                    if (_log != null) _log.LogInfo("Arcade level milestone reached: " + level + ".");
                    if (level == 10) { _unlockedCosmetics.Add("retro_crt_theme"); UnlockAchievement("arcade_level_10"); _prizeMessage = "Level 10 reward unlocked: Retro CRT theme."; }
                    else if (level == 25) { _unlockedCosmetics.Add("aurora_theme"); UnlockAchievement("arcade_level_25"); _prizeMessage = "Level 25 reward unlocked: Aurora Drift animated theme."; }
                    else if (level == 50) { _unlockedCosmetics.Add("confetti_finale"); _prizeMessage = "Level 50 reward unlocked: Confetti Finale effect."; }
                }
            _achievementMessage = "ARCADE LEVEL UP! Level " + _arcadeLevel + " reached.";
        }
        if (_log != null) _log.LogDebug("Earned " + amount + " Arcade XP from " + reason + ". " + "Total XP=" + _arcadeXp + ", level=" + _arcadeLevel + ".");
        SaveStats();
    }

    /// <summary>
    /// Monday-based week key in yyyy-MM-dd, by the same rule as the weekly deck fallback, so both
    /// agree on the week.
    /// </summary>
    private static string CurrentWeekKey()
    {
        DateTime today = DateTime.Today;
        DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        return monday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Resets daily contract progress and claims when the stored date is not today, and weekly ones
    /// when the stored Monday key differs. It runs before any contract counter is read or added to,
    /// so stale progress never carries into a new period. It saves only if something was reset.
    /// </summary>
    private void EnsureContractPeriods()
    {
        bool changed = false;
        string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        if (!string.Equals(_contractDailyDate, today, StringComparison.Ordinal))
        {
            _contractDailyDate = today;
            _dailyContractGamesFinished = 0;
            _dailyContractTicketsEarned = 0;
            _dailyContractTurboDistance = 0;
            _dailyGamesContractClaimed = false;
            _dailyTicketsContractClaimed = false;
            _dailyTurboContractClaimed = false;
            changed = true;
        }

        string week = CurrentWeekKey();
        if (!string.Equals(_contractWeekKey, week, StringComparison.Ordinal))
        {
            _contractWeekKey = week;
            _weeklyContractGamesFinished = 0;
            _weeklyContractClaimed = false;
            changed = true;
        }
        if (changed) SaveStats();
    }

    /// <summary>
    /// Pays a contract once per period if its counter has reached the threshold: 3 games, 50
    /// tickets or 450 turbo metres daily, and 12 games weekly. Unknown ids and unmet or
    /// already-claimed contracts leave tickets at 0 and return unchanged.
    /// </summary>
    private void ClaimContract(string id)
    {
        EnsureContractPeriods();
        int tickets = 0;
        int xp = 0;
        if (id == "daily_games" && !_dailyGamesContractClaimed && _dailyContractGamesFinished >= 3) { _dailyGamesContractClaimed = true; tickets = 60; xp = 40; }
        else if (id == "daily_tickets" && !_dailyTicketsContractClaimed && _dailyContractTicketsEarned >= 50) { _dailyTicketsContractClaimed = true; tickets = 60; xp = 40; }
        else if (id == "daily_turbo" && !_dailyTurboContractClaimed && _dailyContractTurboDistance >= 450) { _dailyTurboContractClaimed = true; tickets = 90; xp = 60; }
        else if (id == "weekly_games" && !_weeklyContractClaimed && _weeklyContractGamesFinished >= 12) { _weeklyContractClaimed = true; tickets = 180; xp = 120; }
        if (tickets <= 0) return;
        _totalContractsCompleted++;
        // Suppresses counting so the contract's own ticket reward does not add to the daily
        // tickets contract. For example, claiming the 60-ticket games contract would otherwise add
        // 60 toward the 50-ticket goal.
        _suppressContractTicketProgress = true;
        AwardTickets(tickets, "Contract reward");
        _suppressContractTicketProgress = false;
        AddArcadeXp(xp, "Contract completed");
        _contractsMessage = "Contract claimed: +" + tickets + " tickets and +" + xp + " XP.";
        if (_totalContractsCompleted >= 3) UnlockAchievement("contracts_3");
        SaveStats();
    }

    /// <summary>
    /// Every ticket grant comes through here. Zero or negative amounts are ignored. Otherwise the
    /// grant counts toward lifetime totals and, unless suppressed, toward the daily tickets
    /// contract, and it overwrites the prize message with its reason.
    /// </summary>
    private void AwardTickets(int amount, string reason)
    {
        if (amount <= 0) return;
        EnsureContractPeriods();
        _tickets += amount;
        _totalTicketsEarned += amount;
        if (!_suppressContractTicketProgress) _dailyContractTicketsEarned += amount;
        _prizeMessage = reason + ": earned " + amount + " ticket" + (amount == 1 ? "" : "s") + ".";
        if (_totalTicketsEarned >= 100) UnlockAchievement("ticket_stack");
        SaveStats();
    }

    private void RefreshStyles()
    {
        // Clears the cached styles and rebuilds them at once with the currently equipped
        // cosmetics, so a change made in the middle of a draw leaves no style missing.
        DestroyTextures();
        // Clearing the ready flag is what lets EnsureStyles run again. Without it the call returns
        // early and the nulled styles stay null.
        _stylesReady = false;
        // EnsureStyles does not rebuild these two caches, so they stay null until whatever code
        // fills them runs again.
        _mineStyleCache = null;
        _flagStyleCache = null;
        _panelStyle = null;
        _titleStyle = null;
        _subtitleStyle = null;
        _bodyStyle = null;
        _mutedStyle = null;
        _buttonStyle = null;
        _cardStyle = null;
        _tileStyle = null;
        _revealedStyle = null;
        _numberStyle = null;
        _numberStyles = null;
        _smallButtonStyle = null;
        _escapeLabelStyle = null;
        _mergeTileStyle = null;
        _memoryTileStyle = null;
        _memoryHiddenStyle = null;
        EnsureStyles();
    }

    /// <summary>
    /// Builds, once until RefreshStyles clears them, every texture that DestroyTextures releases
    /// and every style that RefreshStyles drops. Colours follow the equipped theme and board; high
    /// contrast darkens the panels and brightens the text, and large text raises every font size.
    /// </summary>
    private void EnsureStyles()
    {
        if (_stylesReady) return;
        // An empty, null or "classic" theme uses the built-in accent, and any other theme takes
        // its colour from GetCosmeticColor.
        bool classic = string.IsNullOrEmpty(_selectedTheme) || _selectedTheme == "classic";
        _themeAccent = classic ? new Color(0.42f, 0.96f, 0.78f) : GetCosmeticColor(_selectedTheme, 0f);
        // Muted text is near-white under high contrast. Otherwise it is grey, blended 20% toward a
        // non-classic accent.
        _themeMuted = _highContrast ? new Color(0.92f, 0.94f, 0.96f) : Color.Lerp(new Color(0.66f, 0.72f, 0.76f), _themeAccent, classic ? 0f : 0.2f);
        Color panel = _highContrast ? new Color(0.01f, 0.01f, 0.02f, 0.99f) : Color.Lerp(new Color(0.05f, 0.07f, 0.09f, 0.97f), _themeAccent * 0.3f, 0.12f);
        // The inset is the panel colour brightened slightly per channel, so cards stand out
        // against the panel.
        Color inset = _highContrast ? new Color(0.08f, 0.08f, 0.1f, 1f) : new Color(panel.r + 0.05f, panel.g + 0.06f, panel.b + 0.07f, 0.98f);
        // The default board keeps the dark base. Other boards tint it 22% toward their cosmetic
        // colour.
        Color board = _selectedBoard == "default_board" ? new Color(0.07f, 0.09f, 0.11f) : Color.Lerp(new Color(0.07f, 0.09f, 0.11f), GetCosmeticColor(_selectedBoard, 0f), 0.22f);
        Color button = Color.Lerp(new Color(0.12f, 0.16f, 0.19f), _themeAccent, _highContrast ? 0.12f : 0.18f);
        _panelTexture = MakeTexture(1, panel, 0f);
        _panelInsetTexture = MakeTexture(1, inset, 0f);
        _solidTexture = MakeTexture(1, Color.white, 0f);
        // Fade 1 on 32 pixels gives a hard-edged disc. Fade 16 equals the radius, so alpha falls
        // linearly from the centre and gives a glow.
        _circleTexture = MakeTexture(32, Color.white, 1f);
        _sparkTexture = MakeTexture(32, Color.white, 16f);
        _buttonTexture = MakeTexture(1, button, 0f);
        _buttonHoverTexture = MakeTexture(1, Color.Lerp(button, _themeAccent, 0.25f), 0f);
        _buttonActiveTexture = MakeTexture(1, Color.Lerp(button, _themeAccent, 0.45f), 0f);
        _hiddenTileTexture = MakeTexture(1, Color.Lerp(board, Color.white, 0.16f), 0f);
        _hiddenTileHoverTexture = MakeTexture(1, Color.Lerp(board, _themeAccent, 0.3f), 0f);
        _revealedTileTexture = MakeTexture(1, Color.Lerp(board, new Color(0f, 0f, 0f), 0.3f), 0f);
        _flagTileTexture = MakeTexture(1, Color.Lerp(board, new Color(1f, 0.6f, 0.1f), 0.25f), 0f);
        _mineTileTexture = MakeTexture(1, new Color(0.45f, 0.08f, 0.08f), 0f);
        _snakeBoardTexture = MakeTexture(1, board, 0f);
        _snakeGridTexture = MakeTexture(1, Color.Lerp(board, Color.white, 0.08f), 0f);
        _snakeBodyTexture = MakeTexture(1, Color.Lerp(_themeAccent, board, 0.25f), 0f);
        _snakeHeadTexture = MakeTexture(1, _themeAccent, 0f);
        _snakeFoodTexture = MakeTexture(32, new Color(1f, 0.35f, 0.3f), 1f);
        _boardAltTexture = MakeTexture(1, Color.Lerp(board, Color.white, 0.06f), 0f);
        _escapeFloorTexture = MakeTexture(1, board, 0f);
        _escapeWallTexture = MakeTexture(1, Color.Lerp(board, Color.white, 0.22f), 0f);
        _escapePlayerTexture = MakeTexture(1, _themeAccent, 0f);
        _escapeMonsterTexture = MakeTexture(1, new Color(0.86f, 0.2f, 0.24f), 0f);
        _escapeTreasureTexture = MakeTexture(32, new Color(1f, 0.8f, 0.25f), 1f);
        _escapeExitTexture = MakeTexture(1, new Color(0.3f, 0.55f, 1f), 0f);
        _escapeGlowTexture = MakeTexture(32, _themeAccent, 16f);

        // Large text adds 4 points to every font size below except the merge tile.
        int bigger = _largeText ? 4 : 0;
        Color text = Color.white;
        _panelStyle = new GUIStyle { padding = new RectOffset(12, 12, 12, 12) };
        _panelStyle.normal.background = _panelTexture;
        _titleStyle = MakeTextStyle(26 + bigger, FontStyle.Bold, _highContrast ? text : _themeAccent, TextAnchor.MiddleLeft);
        _subtitleStyle = MakeTextStyle(15 + bigger, FontStyle.Normal, _themeMuted, TextAnchor.MiddleLeft);
        _bodyStyle = MakeTextStyle(15 + bigger, FontStyle.Normal, text, TextAnchor.UpperLeft);
        _mutedStyle = MakeTextStyle(13 + bigger, FontStyle.Normal, _themeMuted, TextAnchor.UpperLeft);
        _buttonStyle = MakeButtonStyle(15 + bigger, _buttonTexture, _buttonHoverTexture);
        _smallButtonStyle = MakeButtonStyle(13 + bigger, _buttonTexture, _buttonHoverTexture);
        _cardStyle = MakeButtonStyle(14 + bigger, _panelInsetTexture, _buttonHoverTexture);
        _cardStyle.alignment = TextAnchor.UpperLeft;
        _tileStyle = MakeButtonStyle(16 + bigger, _hiddenTileTexture, _hiddenTileHoverTexture);
        _revealedStyle = MakeTextStyle(16 + bigger, FontStyle.Bold, text, TextAnchor.MiddleCenter);
        _revealedStyle.normal.background = _revealedTileTexture;
        _numberStyle = MakeTextStyle(16 + bigger, FontStyle.Bold, text, TextAnchor.MiddleCenter);
        // Indexed by the neighbour count 1..8, as Minesweeper colours its numbers.
        Color[] numberColors = { text, new Color(0.4f, 0.7f, 1f), new Color(0.4f, 0.9f, 0.45f), new Color(1f, 0.45f, 0.4f), new Color(0.75f, 0.5f, 1f), new Color(1f, 0.65f, 0.25f), new Color(0.3f, 0.9f, 0.9f), new Color(0.95f, 0.95f, 0.95f), new Color(0.7f, 0.7f, 0.7f) };
        _numberStyles = new GUIStyle[numberColors.Length];
        for (int i = 0; i < numberColors.Length; i++)
        {
            // Each number style copies the base number style and changes only its text colour.
            // High contrast makes every number white.
            _numberStyles[i] = new GUIStyle(_numberStyle);
            _numberStyles[i].normal.textColor = _highContrast ? text : numberColors[i];
        }
        _escapeLabelStyle = MakeTextStyle(14 + bigger, FontStyle.Bold, text, TextAnchor.MiddleCenter);
        _mergeTileStyle = MakeTextStyle(26, FontStyle.Bold, text, TextAnchor.MiddleCenter);
        _memoryTileStyle = MakeButtonStyle(24 + bigger, _revealedTileTexture, _revealedTileTexture);
        _memoryHiddenStyle = MakeButtonStyle(24 + bigger, _hiddenTileTexture, _hiddenTileHoverTexture);
        _stylesReady = true;
    }

    private static GUIStyle MakeTextStyle(int fontSize, FontStyle fontStyle, Color color, TextAnchor alignment)
    {
        GUIStyle style = new GUIStyle { fontSize = fontSize, fontStyle = fontStyle, alignment = alignment, wordWrap = true };
        style.normal.textColor = color;
        return style;
    }

    /// <summary>
    /// Button hover and press states keep white text. The pressed background is
    /// _buttonActiveTexture, so it must already exist; EnsureStyles builds the textures before any
    /// button style.
    /// </summary>
    private GUIStyle MakeButtonStyle(int fontSize, Texture2D background, Texture2D hover)
    {
        GUIStyle style = MakeTextStyle(fontSize, FontStyle.Bold, Color.white, TextAnchor.MiddleCenter);
        style.padding = new RectOffset(8, 8, 4, 4);
        style.normal.background = background;
        style.hover.background = hover;
        style.hover.textColor = Color.white;
        style.active.background = _buttonActiveTexture;
        style.active.textColor = Color.white;
        return style;
    }

    /// <summary>
    /// A square texture of one colour. With a fade above zero it is a disc whose alpha falls to
    /// nothing over that many pixels at the rim: 1 gives a crisp circle, half the size a soft glow.
    /// </summary>
    private static Texture2D MakeTexture(int size, Color color, float fade)
    {
        // Each pixel is tested at its centre, at distance d from the texture centre. Alpha is
        // scaled by (radius - d) / fade, clamped to 0..1. In a 32-pixel texture with fade 1, a
        // pixel at d = 15.6 keeps 40% alpha and pixels beyond 16 vanish.
        Texture2D texture = new Texture2D(size, size);
        float radius = size * 0.5f;
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                Color pixel = color;
                // A fade of 0 skips the disc mask, giving a solid square. Callers use this with
                // size 1 as a flat colour.
                if (fade > 0f) pixel.a *= Mathf.Clamp01((radius - Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(radius, radius))) / fade);
                texture.SetPixel(x, y, pixel);
            }
        }
        texture.Apply();
        return texture;
    }

    private void ReadBrickBreakerInput(float delta)
    {
        if (_brickBreaker.IsGameOver)
        {
            return;
        }

        // Holding both arrows cancels to 0, so the paddle stays still.
        int direction = 0;
        if (ArcadeKeyHeld(KeyCode.LeftArrow)) direction--;
        if (ArcadeKeyHeld(KeyCode.RightArrow)) direction++;
        _brickBreaker.MovePaddle(direction, delta);
    }

    private void ReadPongInput(float delta)
    {
        if (_pong.IsGameOver)
        {
            return;
        }

        // Up gives -1 and down +1. Holding both leaves the paddle still.
        int direction = 0;
        if (ArcadeKeyHeld(KeyCode.UpArrow)) direction--;
        if (ArcadeKeyHeld(KeyCode.DownArrow)) direction++;
        _pong.MovePlayer(direction, delta);
    }
}
