/*
 * Draws the immediate-mode GUI screens for Dungeon Delver, Whack-A-Mole, the daily challenge,
 * achievements and statistics, and is redrawn on every GUI pass. Each Draw method gets the
 * available width and height, draws a title and a BACK button, then reads state from the game
 * objects (_dungeonDelver, _whackAMole) or from profile fields and turns button clicks into calls
 * on those objects or on controller methods. A method returns right after ReturnHome, so the rest
 * of the old screen is not drawn in that pass. The NEW RUN, NEW ROUND, TRY AGAIN and PLAY AGAIN
 * buttons are hidden while _challengeActive or _championshipActive is set, so those rounds cannot
 * be restarted from here. The statistics and achievements screens only read counters and sets;
 * they change nothing but their own filter and scroll state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController : MonoBehaviour
{
    /// <summary>
    /// Lays out the Dungeon Delver header, a grid sized to fit the window, a message line and a
    /// context row of actions. Moves come from arrow keys handled elsewhere; this method only draws
    /// and handles clicks.
    /// </summary>
    private void DrawDungeonDelver(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 34f), "DUNGEON DELVER", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Arrow keys move • SPACE attacks adjacent monsters • collect 3 relics, then reach the exit.", _subtitleStyle);
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            ReturnHome();
            return;
        }

        if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 104f, 30f), "NEW RUN", _smallButtonStyle))
            StartDungeonDelver();

        GUI.Label(new Rect(206f, 70f, 150f, 24f), "FLOOR: " + _dungeonDelver.Floor, _bodyStyle);
        GUI.Label(new Rect(360f, 70f, 180f, 24f), "HP: " + _dungeonDelver.Health + "/" + _dungeonDelver.MaxHealth, _bodyStyle);
        GUI.Label(new Rect(548f, 70f, 150f, 24f), "GOLD: " + _dungeonDelver.Gold, _bodyStyle);
        GUI.Label(new Rect(704f, 70f, 180f, 24f), "RELICS: " + _dungeonDelver.TreasuresCollected + "/" + _dungeonDelver.TreasureGoal, _mutedStyle);

        const int columns = DungeonDelverGame.Width;
        const int rows = DungeonDelverGame.Height;
        // The cell size is the smallest of a 43-pixel cap, the width left after a 14-pixel margin
        // on each side split over the columns, and the height left after 230 pixels for the header
        // and footer split over the rows. It is then raised to at least 16 pixels, so in a very
        // small window the board can grow past the space it was given.
        float cellSize = Mathf.Min(43f, (width - 28f) / columns, (height - 230f) / rows);
        cellSize = Mathf.Max(16f, cellSize);
        float boardWidth = cellSize * columns;
        float boardHeight = cellSize * rows;
        float originX = (width - boardWidth) * 0.5f;
        // The board starts 110 pixels down and is centred in whatever vertical space is left. When
        // the board is taller than height minus 210, the Max clamps the offset to 0 and the board
        // stays at 110.
        float originY = 110f + Mathf.Max(0f, (height - 210f - boardHeight) * 0.5f);
        DrawArcadeBoardFrame(new Rect(originX, originY, boardWidth, boardHeight), new Color(0.85f, 0.55f, 0.28f), 4f);
        // The dark fill covers the whole board area, and each cell is then drawn over it.
        GUI.color = new Color(0.025f, 0.035f, 0.045f);
        GUI.DrawTexture(new Rect(originX, originY, boardWidth, boardHeight), _solidTexture);
        for (int boardRow = 0; boardRow < rows; boardRow++)
            for (int boardColumn = 0; boardColumn < columns; boardColumn++)
            {
                // Each cell is inset by 1 pixel on every side. This leaves 2-pixel gaps between
                // neighbouring cells, where the dark fill shows through as grid lines.
                Rect cellRect = new(originX + boardColumn * cellSize + 1f, originY + boardRow * cellSize + 1f, cellSize - 2f, cellSize - 2f);
                string glyph = string.Empty;
                Color color = new(0.12f, 0.15f, 0.17f);
                // Only the first matching case colours a tile, in this order: wall, player, exit,
                // treasure, monster. For example, when the player stands on the exit, the tile
                // shows "@" and not ">".
                if (_dungeonDelver.IsWall(boardColumn, boardRow))
                    color = new Color(0.22f, 0.25f, 0.28f);
                else if (_dungeonDelver.Player.x == boardColumn && _dungeonDelver.Player.y == boardRow)
                {
                    color = new Color(0.15f, 0.55f, 0.43f);
                    glyph = "@";
                }
                else if (_dungeonDelver.Exit.x == boardColumn && _dungeonDelver.Exit.y == boardRow)
                {
                    // The exit turns gold only once TreasuresCollected reaches TreasureGoal. Until
                    // then it is drawn grey, which shows the player it is not yet usable.
                    color = _dungeonDelver.TreasuresCollected >= _dungeonDelver.TreasureGoal ? new Color(0.75f, 0.58f, 0.17f) : new Color(0.32f, 0.34f, 0.36f);
                    glyph = ">";
                }
                else if (_dungeonDelver.IsTreasure(boardColumn, boardRow))
                {
                    color = new Color(0.56f, 0.39f, 0.1f);
                    glyph = "$";
                }
                else if (_dungeonDelver.IsMonster(boardColumn, boardRow))
                {
                    color = new Color(0.55f, 0.12f, 0.17f);
                    glyph = "M";
                }
                // GUI.color is a global tint that affects every later draw call. It is set for
                // each cell here and reset to white after the loop, so the message label below is
                // not tinted.
                GUI.color = color;
                GUI.DrawTexture(cellRect, _solidTexture);
                if (!string.IsNullOrEmpty(glyph))
                {
                    // The glyph is drawn in white; otherwise it would take on the cell's colour
                    // and disappear against it.
                    GUI.color = Color.white;
                    GUI.Label(cellRect, glyph, _bodyStyle);
                }
            }
        GUI.color = Color.white;
        GUI.Label(new Rect(0f, originY + boardHeight + 8f, width, 26f), _dungeonDelver.Message, _mutedStyle);
        // The action row sits 36 pixels below the board, which leaves room for the 26-pixel
        // message label above it.
        float dungeonActionY = originY + boardHeight + 36f;
        // The shop buttons appear only while a floor is cleared. The gold costs in their text are
        // only labels: these buttons just call NextFloor, BuyPotion or BuyHeart on the game
        // object.
        if (_dungeonDelver.FloorCleared)
        {
            if (ArcadeButton(new Rect(0f, dungeonActionY, 150f, 32f), "NEXT FLOOR  »", _buttonStyle))
                _dungeonDelver.NextFloor();
            if (ArcadeButton(new Rect(160f, dungeonActionY, 128f, 32f), "POTION  (10 G)", _smallButtonStyle))
                _dungeonDelver.BuyPotion();
            if (ArcadeButton(new Rect(298f, dungeonActionY, 170f, 32f), "MAX HP +1  (25 G)", _smallButtonStyle))
                _dungeonDelver.BuyHeart();
        }
        // This check is independent of the FloorCleared block above, and both use the same
        // dungeonActionY row.
        if (_dungeonDelver.IsGameOver)
        {
            GUI.Label(new Rect(0f, dungeonActionY, width, 32f), "RUN OVER • Floors cleared: " + _dungeonDelver.FloorsCleared + " • Score: " + _dungeonDelver.Score + " • Tickets awarded", _bodyStyle);
            // TRY AGAIN is right-aligned: its x is the width minus its own 150-pixel width.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(width - 150f, dungeonActionY, 150f, 32f), "TRY AGAIN", _buttonStyle))
                StartDungeonDelver();
        }
    }

    /// <summary>
    /// Draws a 3×3 board of clickable holes with the current target highlighted, a header with
    /// score, combo, time and best score, and either a time's-up panel or a running tally of hits
    /// and misses below the board.
    /// </summary>
    private void DrawWhackAMole(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 34f), "WHACK-A-MOLE", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Click the mole quickly. Gold targets are worth more; decoys cost points. 30-second rounds.", _subtitleStyle);
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            ReturnHome();
            return;
        }
        if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 112f, 30f), "NEW ROUND", _smallButtonStyle))
            StartWhackAMole();

        GUI.Label(new Rect(214f, 70f, 140f, 24f), "SCORE: " + _whackAMole.Score, _bodyStyle);
        GUI.Label(new Rect(360f, 70f, 140f, 24f), "COMBO: x" + _whackAMole.Combo, _mutedStyle);
        // The remaining time is rounded up, so 0.2 seconds left still shows as "1s".
        GUI.Label(new Rect(510f, 70f, 180f, 24f), "TIME: " + Mathf.CeilToInt(_whackAMole.TimeRemaining) + "s", _mutedStyle);
        GUI.Label(new Rect(700f, 70f, 150f, 24f), "BEST: " + _bestMoleScore, _mutedStyle);
        // The board is a square no larger than 480 pixels, with 80 pixels of horizontal margin and
        // 180 of vertical margin, and never smaller than 270 pixels. For example, at 900×600 it is
        // Min(480, 820, 420) = 420.
        float boardSize = Mathf.Min(480f, width - 80f, height - 180f);
        boardSize = Mathf.Max(270f, boardSize);
        const float gap = 8f;
        // Three holes share the board minus two 8-pixel gaps. With a 420-pixel board each hole is
        // (420 − 16) / 3 ≈ 134.7 pixels.
        float holeSize = (boardSize - gap * 2f) / 3f;
        float originX = (width - boardSize) * 0.5f;
        float originY = 120f + Mathf.Max(0f, (height - 145f - boardSize) * 0.5f);
        DrawArcadeBoardFrame(new Rect(originX, originY, boardSize, boardSize), new Color(1f, 0.61f, 0.28f), 4.5f);
        // Each index from 0 to 8 maps to column index % 3 and row index / 3. For example, index 5
        // is column 2, row 1 (the middle row, right hole).
        for (int index = 0; index < 9; index++)
        {
            int holeIndex = index;
            int column = index % 3;
            int row = index / 3;
            Rect holeRect = new(originX + column * (holeSize + gap), originY + row * (holeSize + gap), holeSize, holeSize);
            // A hole counts as active only while the round is running. Once the round is over
            // every hole draws as idle, even if CurrentTarget still holds a value.
            bool active = !_whackAMole.IsGameOver && _whackAMole.CurrentTarget == holeIndex;
            // The tint is saved here and restored after the button, so one hole's colour does not
            // carry into the next hole or the game-over panel.
            Color previousColor = GUI.color;
            // Decoy is checked before golden both here and in the label. If both flags were set,
            // the hole would show as a decoy.
            if (active && _whackAMole.TargetIsDecoy)
                GUI.color = new Color(0.72f, 0.16f, 0.19f);
            else if (active && _whackAMole.TargetIsGolden)
                GUI.color = new Color(0.88f, 0.63f, 0.12f);
            else if (active)
                GUI.color = new Color(0.14f, 0.58f, 0.43f);
            else
                GUI.color = new Color(0.12f, 0.17f, 0.2f);

            string label = active ? (_whackAMole.TargetIsDecoy ? "DECOY  !" : _whackAMole.TargetIsGolden ? "GOLD  +10" : "MOLE  +5") : "●";
            GUIStyle style = active ? _buttonStyle : _smallButtonStyle;
            // A click on any hole, active or not, is passed to Hit with that hole's index. The
            // game object decides whether it counts as a hit or a miss.
            if (ArcadeButton(holeRect, label, style))
                _whackAMole.Hit(holeIndex);
            GUI.color = previousColor;
        }

        if (_whackAMole.IsGameOver)
        {
            // The overlay is drawn after the holes so it sits on top of them, starting 38% of the
            // way down the board.
            GUI.Box(new Rect(originX + 20f, originY + boardSize * 0.38f, boardSize - 40f, 74f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(originX + 28f, originY + boardSize * 0.38f + 5f, boardSize - 56f, 30f), "TIME'S UP! SCORE " + _whackAMole.Score, _titleStyle);
            GUI.Label(new Rect(originX + 28f, originY + boardSize * 0.38f + 36f, boardSize - 56f, 24f), "Hits: " + _whackAMole.SuccessfulHits + " • Misses: " + _whackAMole.Misses, _bodyStyle);
            // After PLAY AGAIN restarts the round, the method returns so nothing else is drawn
            // from the finished round's state in this pass.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(originX + boardSize * 0.25f, originY + boardSize + 12f, boardSize * 0.5f, 34f), "PLAY AGAIN", _buttonStyle))
            {
                StartWhackAMole();
                return;
            }
        }
        else
        {
            // The combo bonus rule in this line is only display text; the scoring itself happens
            // in the game object.
            GUI.Label(new Rect(originX, originY + boardSize + 12f, boardSize, 24f), "Successful hits: " + _whackAMole.SuccessfulHits + " • Misses: " + _whackAMole.Misses + " • Every 5-hit combo earns +5 bonus.", _mutedStyle);
        }
    }

    /// <summary>
    /// Shows today's three-game sequence and its difficulty, the player's daily record and streaks,
    /// and a button to start the run or to view results once today is done. The deck and the
    /// difficulty are rebuilt from the date string on every pass.
    /// </summary>
    private void DrawDailyChallenge(float width, float height)
    {
        // The date key is formatted with the invariant culture in a fixed pattern, so the same day
        // always gives the same string whatever the machine's locale. That same string seeds the
        // deck and the difficulty and is compared with _dailyLastCompletedDate.
        string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        List<string> dailyDeck = BuildDailyChallengeDeck(today);
        GUI.Label(new Rect(0f, 0f, width, 34f), "DAILY ARCADE CHALLENGE", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "A deterministic local daily run: same game order and difficulty for today's date on every client.", _subtitleStyle);
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            ReturnHome();
            return;
        }

        // An ordinal comparison with the saved completion date decides whether the start button or
        // VIEW RESULTS is offered.
        bool alreadyCompleted = string.Equals(_dailyLastCompletedDate, today, StringComparison.Ordinal);
        int difficulty = DailyDifficultyForDate(today);
        GUI.Box(new Rect(0f, 112f, width, 74f), GUIContent.none, _panelStyle);
        GUI.Label(new Rect(14f, 120f, width - 28f, 28f), "TODAY: " + DateTime.Today.ToString("dddd, MMMM d", CultureInfo.InvariantCulture) + " • " + GetDifficultyName(difficulty), _titleStyle);
        GUI.Label(new Rect(14f, 151f, width - 28f, 24f), "Completed: " + _dailyRunsCompleted + " • Best score: " + _dailyBestScore + " • Current streak: " + _dailyCurrentStreak + " • Best streak: " + _dailyBestStreak, _mutedStyle);

        GUI.Label(new Rect(0f, 205f, width, 28f), "TODAY'S SEQUENCE", _bodyStyle);
        // Each round box is 64 pixels tall and spaced 76 pixels apart from 242. With three rounds
        // the last box spans 394 to 458, just above the reward panel fixed at 480.
        for (int roundIndex = 0; roundIndex < dailyDeck.Count; roundIndex++)
        {
            float y = 242f + roundIndex * 76f;
            GUI.Box(new Rect(0f, y, width, 64f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(14f, y + 6f, width - 28f, 24f), (roundIndex + 1) + ".  " + GetChallengeGameName(dailyDeck[roundIndex]), _bodyStyle);
            GUI.Label(new Rect(14f, y + 31f, width - 28f, 24f), GetChallengeObjectiveForDifficulty(dailyDeck[roundIndex], difficulty), _mutedStyle);
        }

        GUI.Box(new Rect(0f, 480f, width, 84f), GUIContent.none, _panelStyle);
        GUI.Label(new Rect(14f, 487f, width - 28f, 28f), alreadyCompleted ? "TODAY'S REWARD ALREADY CLAIMED" : "Reward: challenge round bonuses + a daily completion bonus", _bodyStyle);
        GUI.Label(new Rect(14f, 516f, width - 28f, 32f), alreadyCompleted ? "You can play again tomorrow. Your streak and rewards are saved locally." : "Finish all three rounds to count today's run. Winning all three unlocks Daily Champion.", _mutedStyle);
        // In this if/else-if, when the run is not completed and START is not clicked, the else-if
        // test fails on alreadyCompleted. So at most one of the two buttons is drawn.
        if (!alreadyCompleted && ArcadeButton(new Rect(0f, 582f, 230f, 38f), "START TODAY'S CHALLENGE", _buttonStyle))
            StartChallengeRun(difficulty, true);
        else if (alreadyCompleted && ArcadeButton(new Rect(0f, 582f, 180f, 38f), "VIEW RESULTS", _smallButtonStyle))
        {
            // VIEW RESULTS only switches to the ChallengeMode view, with the daily flag and a
            // message set; it does not start a run or grant rewards.
            _challengeIsDaily = true;
            _challengeMessage = "Today's challenge was already completed. Rewards cannot be claimed twice.";
            _view = ArcadeView.ChallengeMode;
        }

        // The footer shows whatever _challengeMessage currently holds, including the message set
        // by VIEW RESULTS above.
        GUI.Label(new Rect(0f, height - 28f, width, 22f), _challengeMessage, _mutedStyle);
    }

    /// <summary>
    /// Only values 1 to 3 have their own names; 0, negative numbers and anything above 3 all show
    /// as BRONZE.
    /// </summary>
    private string GetDifficultyName(int difficulty)
    {
        return difficulty switch
        {
            1 => "SILVER",
            2 => "GOLD",
            3 => "NIGHTMARE",
            _ => "BRONZE"
        };
    }

    /// <summary>
    /// GetChallengeObjective takes only an id, so the preview difficulty is passed by setting
    /// _challengeDifficulty around the call. The previous value is restored afterwards, so drawing
    /// today's preview leaves the field as it was.
    /// </summary>
    private string GetChallengeObjectiveForDifficulty(string id, int difficulty)
    {
        int previous = _challengeDifficulty;
        _challengeDifficulty = difficulty;
        string objective = GetChallengeObjective(id);
        _challengeDifficulty = previous;
        return objective;
    }

    /// <summary>
    /// Draws a filter bar and a scrollable three-column grid of achievement cards, each marked
    /// unlocked or locked from the _unlockedAchievements set.
    /// </summary>
    private void DrawAchievements(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 34f), "ACHIEVEMENTS", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "Track unlocked awards and see what remains to collect.", _subtitleStyle);
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            ReturnHome();
            return;
        }

        GUI.Label(new Rect(96f, 70f, 260f, 24f), "Unlocked: " + _unlockedAchievements.Count + "/" + AchievementDefinitions.Length, _bodyStyle);
        GUI.Label(new Rect(width * 0.48f, 70f, width * 0.5f, 24f), _achievementMessage, _mutedStyle);
        string[] filters = ["ALL", "UNLOCKED", "LOCKED"];
        float x = 0f;
        const float gap = 8f;
        const float buttonWidth = 112f;
        for (int index = 0; index < filters.Length; index++)
        {
            GUIStyle style = _achievementFilter == filters[index] ? _buttonStyle : _smallButtonStyle;
            if (ArcadeButton(new Rect(x, 104f, buttonWidth, 28f), filters[index], style))
            {
                // Changing the filter resets the scroll position to the top, because the new list
                // can be much shorter than the old scroll offset.
                _achievementFilter = filters[index];
                _achievementScrollPosition = Vector2.zero;
            }
            x += buttonWidth + gap;
        }

        List<AchievementInfo> visibleAchievements = [];
        for (int index = 0; index < AchievementDefinitions.Length; index++)
        {
            AchievementInfo achievement = AchievementDefinitions[index];
            bool unlockedAchievement = _unlockedAchievements.Contains(achievement.Id);
            // Any filter value other than "UNLOCKED" or "LOCKED" lets every achievement through,
            // which is how "ALL" works.
            if (_achievementFilter == "UNLOCKED" && !unlockedAchievement)
                continue;
            if (_achievementFilter == "LOCKED" && unlockedAchievement)
                continue;
            visibleAchievements.Add(achievement);
        }

        // The scroll area fills the height below the filter bar less 38 pixels, but is never
        // shorter than 80 pixels.
        Rect scrollArea = new(0f, 139f, width, Mathf.Max(80f, height - 177f));
        const float achievementGap = 8f;
        // Three columns share the width minus two 8-pixel gaps and 18 pixels reserved for the
        // vertical scrollbar. For example, a 900-pixel width gives (900 − 16 − 18) / 3 ≈ 288.7
        // pixels per card.
        float achievementWidth = (width - achievementGap * 2f - 18f) / 3f;
        // The row count is rounded up and is at least 1. For example, 7 visible achievements need
        // 3 rows, giving 207 pixels of content at 69 pixels per row.
        int visibleRows = Mathf.Max(1, Mathf.CeilToInt(visibleAchievements.Count / 3f));
        float contentWidth = width - 18f;
        // The content is never shorter than the visible area. When it is taller, the scroll view
        // scrolls.
        Rect scrollContent = new(0f, 0f, contentWidth, Mathf.Max(scrollArea.height, visibleRows * 69f));
        _achievementScrollPosition = GUI.BeginScrollView(scrollArea, _achievementScrollPosition, scrollContent);
        for (int index = 0; index < visibleAchievements.Count; index++)
        {
            AchievementInfo achievement = visibleAchievements[index];
            int column = index % 3;
            int row = index / 3;
            Rect rect = new(column * (achievementWidth + achievementGap), row * 69f, achievementWidth, 64f);
            bool unlocked = _unlockedAchievements.Contains(achievement.Id);
            GUI.Box(rect, GUIContent.none, _panelStyle);
            GUI.Label(new Rect(rect.x + 8f, rect.y + 4f, rect.width - 16f, 21f), (unlocked ? "★  " : "LOCKED  ") + achievement.Title, unlocked ? _bodyStyle : _mutedStyle);
            GUI.Label(new Rect(rect.x + 8f, rect.y + 26f, rect.width - 16f, 34f), achievement.Description, _mutedStyle);
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// Draws a 3×3 grid of profile totals, then a five-row grid of per-game records, a line of
    /// lifetime totals and a line of game-start counts. Every value is read from fields kept
    /// elsewhere in the controller.
    /// </summary>
    private void DrawStatistics(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 34f), "ARCADE STATISTICS", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "All-time statistics and personal bests from this local profile.", _subtitleStyle);
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            ReturnHome();
            return;
        }
        GUI.Label(new Rect(96f, 70f, 300f, 24f), "Profile records persist across sessions.", _mutedStyle);

        const float gap = 8f;
        // Three cards share the width minus two 8-pixel gaps. The top grid rows are 64 pixels
        // apart, starting at 108.
        float cardWidth = (width - gap * 2f) / 3f;
        DrawStatCard(new Rect(0f, 108f, cardWidth, 58f), "GAMES STARTED", _gamesStarted.ToString());
        DrawStatCard(new Rect(cardWidth + gap, 108f, cardWidth, 58f), "RUNS FINISHED", _gamesFinished.ToString());
        DrawStatCard(new Rect((cardWidth + gap) * 2f, 108f, cardWidth, 58f), "TICKETS EARNED", _totalTicketsEarned.ToString());
        DrawStatCard(new Rect(0f, 172f, cardWidth, 58f), "TICKETS SPENT", _totalTicketsSpent.ToString());
        DrawStatCard(new Rect(cardWidth + gap, 172f, cardWidth, 58f), "ACHIEVEMENTS", _unlockedAchievements.Count + " / " + AchievementDefinitions.Length);
        DrawStatCard(new Rect((cardWidth + gap) * 2f, 172f, cardWidth, 58f), "COSMETICS", CountUnlockedCosmetics() + " / " + CountPublicCosmetics());
        DrawStatCard(new Rect(0f, 236f, cardWidth, 58f), "CHALLENGE RUNS", _challengeRunsCompleted.ToString());
        DrawStatCard(new Rect(cardWidth + gap, 236f, cardWidth, 58f), "CHALLENGE WINS", _challengeRoundsWon + " rounds");
        DrawStatCard(new Rect((cardWidth + gap) * 2f, 236f, cardWidth, 58f), "PERFECT RUNS", _challengePerfectRuns.ToString());

        GUI.Label(new Rect(0f, 300f, width, 28f), "PERSONAL RECORDS", _subtitleStyle);
        // The record rows are 59 pixels tall with 5-pixel gaps, so row n starts at 328 + 64n.
        float y = 328f;
        const float rowHeight = 59f;
        const float rowGap = 5f;
        DrawStatCard(new Rect(0f, y, cardWidth, rowHeight), "MINESWEEPER", BestMineSummary());
        DrawStatCard(new Rect(cardWidth + gap, y, cardWidth, rowHeight), "SNAKE BEST SCORE", _bestSnakeScore.ToString());
        DrawStatCard(new Rect((cardWidth + gap) * 2f, y, cardWidth, rowHeight), "MONSTER ESCAPE", "Best level " + _bestEscapeLevel);
        DrawStatCard(new Rect(0f, y + rowHeight + rowGap, cardWidth, rowHeight), "BRICK BREAKER", "Best score " + _bestBrickScore);
        DrawStatCard(new Rect(cardWidth + gap, y + rowHeight + rowGap, cardWidth, rowHeight), "PONG", "Best score " + _bestPongScore);
        DrawStatCard(new Rect((cardWidth + gap) * 2f, y + rowHeight + rowGap, cardWidth, rowHeight), "NUMBER MERGE", "Best score " + _bestMergeScore);
        DrawStatCard(new Rect(0f, y + (rowHeight + rowGap) * 2f, cardWidth, rowHeight), "BLOCK DROP", _bestBlockDropScore + " score • " + _bestBlockDropLines + " lines");
        DrawStatCard(new Rect(cardWidth + gap, y + (rowHeight + rowGap) * 2f, cardWidth, rowHeight), "SPACE DEFENDER", "Wave " + _bestSpaceDefenderWave + " • " + _bestSpaceDefenderScore + " score");
        DrawStatCard(new Rect((cardWidth + gap) * 2f, y + (rowHeight + rowGap) * 2f, cardWidth, rowHeight), "MEMORY MATCH", BestMemorySummary());
        DrawStatCard(new Rect(0f, y + (rowHeight + rowGap) * 3f, cardWidth, rowHeight), "DUNGEON DELVER", "Best floor " + _bestDungeonFloor);
        DrawStatCard(new Rect(cardWidth + gap, y + (rowHeight + rowGap) * 3f, cardWidth, rowHeight), "WHACK-A-MOLE", "Best score " + _bestMoleScore);
        DrawStatCard(new Rect((cardWidth + gap) * 2f, y + (rowHeight + rowGap) * 3f, cardWidth, rowHeight), "DAILY CHALLENGE", _dailyRunsCompleted + " runs • best " + _dailyBestScore + " pts");
        DrawStatCard(new Rect(0f, y + (rowHeight + rowGap) * 4f, cardWidth, rowHeight), "TURBO RUN", _bestTurboDistance + "m • score " + _bestTurboScore);
        DrawStatCard(new Rect(cardWidth + gap, y + (rowHeight + rowGap) * 4f, cardWidth, rowHeight), "ARCADE PROGRESSION", "Level " + _arcadeLevel + " • " + _arcadeXp + " XP");
        DrawStatCard(new Rect((cardWidth + gap) * 2f, y + (rowHeight + rowGap) * 4f, cardWidth, rowHeight), "CIRCLE CONQUEST", _bestCircleConquestTerritories + " circles • score " + _bestCircleConquestScore);
        // After five record rows, y moves to 328 + 320 + 2 = 650 for the lifetime totals line.
        y += (rowHeight + rowGap) * 5f + 2f;
        GUI.Label(new Rect(0f, y, width, 23f), "Lifetime totals  •  Escape levels: " + _totalEscapeLevelsCleared + "  •  Dungeon floors: " + _totalDungeonFloorsCleared + "  •  Dungeon gold: " + _totalDungeonGoldCollected + "  •  Mole hits: " + _totalMoleHits + "  •  Block Drop lines: " + _totalBlockLinesCleared + "  •  Space enemies: " + _totalSpaceEnemiesDefeated + "  •  Bosses: " + _totalSpaceBossesDefeated + "  •  Memory pairs: " + _totalMemoryPairsMatched + "  •  Scrapshot levels: " + _totalScrapshotLevelsCleared + "  •  Scrapshot stars: " + _totalScrapshotStarsEarned + "  •  Scrapshot targets: " + _totalScrapshotTargetsDestroyed + "  •  Circle captures: " + _totalCircleConquestCaptures + "  •  Circle bosses: " + _totalCircleConquestBossesDefeated + "  •  Scrap Putt holes: " + _totalScrapPuttHolesCompleted + "  •  Championships: " + _championshipsCompleted + " (perfect " + _championshipPerfectRuns + ")", _mutedStyle);
        // The start counts line is anchored to the bottom of the area, not placed after y, so in a
        // short window it can sit over the cards above.
        GUI.Label(new Rect(0f, height - 29f, width, 22f), "Game starts: Turbo Run " + _startsTurboRun + " • Minesweeper " + _startsMinesweeper + " • Snake " + _startsSnake + " • Escape " + _startsMonsterEscape + " • Brick Breaker " + _startsBrickBreaker + " • Pong " + _startsPong + " • Merge " + _startsNumberMerge + " • Block Drop " + _startsBlockDrop + " • Space Defender " + _startsSpaceDefender + " • Memory Match " + _startsMemoryMatch + " • Scrapshot Siege " + _startsScrapshotSiege + " • Circle Conquest " + _startsCircleConquest, _mutedStyle);
    }

    /// <summary>
    /// Draws a panel with the label in the muted style at the top, and the value in the body style
    /// in the space left below it.
    /// </summary>
    private void DrawStatCard(Rect rect, string label, string value)
    {
        GUI.Box(rect, GUIContent.none, _panelStyle);
        GUI.Label(new Rect(rect.x + 8f, rect.y + 4f, rect.width - 16f, 22f), label, _mutedStyle);
        GUI.Label(new Rect(rect.x + 8f, rect.y + 25f, rect.width - 16f, rect.height - 28f), value, _bodyStyle);
    }

    /// <summary>
    /// A best time of int.MaxValue means no win has been recorded. Any other value is milliseconds,
    /// converted to seconds for FormatTime; for example, 83500 becomes 83.5.
    /// </summary>
    private string BestMemorySummary()
    {
        return _bestMemoryMatchMs == int.MaxValue ? "No wins yet" : FormatTime(_bestMemoryMatchMs / 1000f);
    }
}
