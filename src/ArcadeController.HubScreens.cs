/*
 * Draws the arcade hub's menu screens: the home screen, the game library, the challenge screen and
 * the weekly gauntlet. Each Draw method takes the available width and height and places IMGUI
 * labels, boxes and buttons at fixed vertical offsets. A button press either sets _view, which
 * picks the screen to draw next, or calls a start or close method. The screens read shared
 * controller fields such as tickets, best scores and challenge flags, and the challenge screens
 * call SaveStats after changing that state. The library filters one fixed list of sixteen game
 * ids, and three lookups keyed by the same id strings must stay in step: category, search text and
 * card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade {
    public sealed partial class ArcadeController : MonoBehaviour {
        private void DrawHome(float width, float height) {
            GUI.Label(new Rect(0f, 0f, width, 36f), "R.E.P.O. ARCADE", _titleStyle);
            GUI.Label(new Rect(2f, 37f, width - 4f, 24f), "YOUR ARCADE HUB  •  Games, challenges, rewards, and profile progress in one place.", _subtitleStyle);

            float gap = 8f;
            // Three stat cards share the width with two 8px gaps, so a width of 800 gives (800 -
            // 16) / 3 ≈ 261.3 per card, placed at x = 0, 269.3 and 538.7.
            float statWidth = (width - gap * 2f) / 3f;
            DrawStatCard(new Rect(0f, 66f, statWidth, 52f), "TICKETS", _tickets.ToString());
            DrawStatCard(new Rect((statWidth + gap), 66f, statWidth, 52f), "GAMES FINISHED", _gamesFinished.ToString());
            DrawStatCard(new Rect((statWidth + gap) * 2f, 66f, statWidth, 52f), "ACHIEVEMENTS", _unlockedAchievements.Count + " / " + AchievementDefinitions.Length);

            float cardGap = 12f;
            // Two columns with one 12px gap between them; a width of 800 gives 394 per card.
            float cardWidth = (width - cardGap) / 2f;
            // The "16 games" text is literal, like the ALL count and the library footer; all three
            // must change together if the id list changes length.
            DrawLibraryCard(new Rect(0f, 129f, cardWidth, 70f), "PLAY GAMES", "Browse all 16 games by category", "Puzzle • Action • Survival • Strategy • Sports", () => { _view = ArcadeView.GamesLibrary; });
            // This entry clears the daily and weekly flags so the challenge screen opens in plain
            // mode, not in a daily or weekly run left from before.
            DrawLibraryCard(new Rect(cardWidth + cardGap, 129f, cardWidth, 70f), "CHALLENGE MODE", "Three-round runs with escalating rewards", ChallengeSummary(), () => { _challengeIsDaily = false; _challengeIsWeekly = false; _view = ArcadeView.ChallengeMode; });
            // Unlike the challenge entry above, this only switches the view and leaves the
            // challenge flags as they are.
            DrawLibraryCard(new Rect(0f, 207f, cardWidth, 70f), "DAILY CHALLENGE", "A date-seeded sequence with local records", "Streak: " + _dailyCurrentStreak + " • Runs: " + _dailyRunsCompleted, () => { _view = ArcadeView.DailyChallenge; });
            DrawLibraryCard(new Rect(cardWidth + cardGap, 207f, cardWidth, 70f), "PRIZE ROOM", "Animated themes, boards, and effects", "Owned: " + CountUnlockedCosmetics() + "/" + CountPublicCosmetics() + " • Tickets: " + _tickets, () => { _view = ArcadeView.PrizeRoom; });

            float systemY = 286f;
            // Labels and actions are paired by index, and the loop below walks systemLabels but
            // calls systemActions[i], so both arrays need the same length and order.
            string[] systemLabels = new[] { "CHAMPIONSHIP", "ACHIEVEMENTS", "STATISTICS", "WEEKLY GAUNTLET", "SETTINGS", "HOW TO PLAY" };
            Action[] systemActions = new Action[]
            {
                () => { _view = ArcadeView.ArcadeChampionship; },
                () => { _view = ArcadeView.Achievements; },
                () => { _view = ArcadeView.Statistics; },
                () => { _view = ArcadeView.WeeklyGauntlet; },
                () => { _view = ArcadeView.Settings; },
                () => { _view = ArcadeView.Help; }
            };
            float smallGap = 8f;
            // Six buttons with five 8px gaps; a width of 800 gives (800 - 40) / 6 ≈ 126.7 per
            // button.
            float buttonWidth = (width - smallGap * (systemLabels.Length - 1)) / systemLabels.Length;
            for (int i = 0; i < systemLabels.Length; i++)
            {
                // Runs the action at the same index when ArcadeButton reports a press for that
                // label.
                if (ArcadeButton(new Rect(i * (buttonWidth + smallGap), systemY, buttonWidth, 34f), systemLabels[i], _smallButtonStyle))
                    systemActions[i]();
            }
            GUI.Label(new Rect(0f, 331f, width, 24f), "QUICK PLAY", _subtitleStyle);
            float quickGap = 10f;
            // Four quick-play cards with three 10px gaps between them.
            float quickWidth = (width - quickGap * 3f) / 4f;
            DrawLibraryCard(new Rect(0f, 358f, quickWidth, 64f), "SNAKE", "Eat, grow, beat your record", "Best score: " + _bestSnakeScore, StartSnake);
            DrawLibraryCard(new Rect(quickWidth + quickGap, 358f, quickWidth, 64f), "MONSTER ESCAPE", "Loot the maze and avoid pursuit", "Best level: " + _bestEscapeLevel, StartMonsterEscape);
            DrawLibraryCard(new Rect((quickWidth + quickGap) * 2f, 358f, quickWidth, 64f), "DUNGEON DELVER", "Explore deeper for better loot", "Best floor: " + _bestDungeonFloor, StartDungeonDelver);
            DrawLibraryCard(new Rect((quickWidth + quickGap) * 3f, 358f, quickWidth, 64f), "SCRAP PUTT", "Aim, putt, master 18 holes", "Best holes: " + _bestScrapPuttHoles + " • Score: " + _bestScrapPuttScore, StartScrapPutt);
            GUI.Box(new Rect(0f, 430f, width, 54f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 435f, width - 24f, 22f), "ARCADE PROFILE", _bodyStyle);
            GUI.Label(new Rect(12f, 459f, width - 24f, 21f), "Lifetime tickets earned: " + _totalTicketsEarned + " • Spent: " + _totalTicketsSpent + " • Perfect challenges: " + _challengePerfectRuns + " • Daily streak: " + _dailyCurrentStreak, _mutedStyle);
            // Each slot goes through GetCosmeticName, so an unset slot reads "None" and an unknown
            // id is shown raw.
            string equipped = "Equipped: " + GetCosmeticName(_selectedTheme) + "  /  " + GetCosmeticName(_selectedBoard) + "  /  " + GetCosmeticName(_selectedEffect);
            GUI.Label(new Rect(0f, 491f, width, 22f), equipped, _mutedStyle);
            // The message is hidden when empty or when it still holds the default prompt, so this
            // line only appears once a real achievement message has been set.
            if (!string.IsNullOrEmpty(_achievementMessage) && _achievementMessage != "Start playing to unlock achievements.")
                GUI.Label(new Rect(0f, 516f, width - 140f, 24f), _achievementMessage, _subtitleStyle);

            // Progress is measured inside the current level only: XP past this level's threshold
            // divided by the span to the next threshold.
            float currentLevelXp = GetTotalXpForLevel(_arcadeLevel);
            // At level 100 or above there is no next level, so the span collapses to zero and the
            // branches below bypass the division.
            float nextLevelXp = _arcadeLevel >= 100 ? currentLevelXp : GetTotalXpForLevel(_arcadeLevel + 1);
            // Example: a threshold of 1000 for this level, 1500 for the next and 1200 XP give
            // (1200 - 1000) / 500 = 0.4. Max(1, …) keeps the divisor positive and Clamp01 keeps
            // the bar inside its track.
            float levelProgress = _arcadeLevel >= 100 ? 1f : Mathf.Clamp01((_arcadeXp - currentLevelXp) / Mathf.Max(1f, nextLevelXp - currentLevelXp));
            GUI.Box(new Rect(0f, 540f, width - 174f, 72f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 545f, width - 198f, 24f), "ARCADE LEVEL " + _arcadeLevel + "  •  " + _arcadeXp + " total XP  •  " + _totalContractsCompleted + " contracts claimed", _bodyStyle);
            GUI.Box(new Rect(12f, 575f, width - 198f, 15f), GUIContent.none, _panelStyle);
            GUI.color = _themeAccent;
            // The fill starts 1px inside the track and is 2px narrower than it, so a full bar
            // leaves a 1px border on each side.
            GUI.DrawTexture(new Rect(13f, 576f, Mathf.Max(0f, (width - 200f) * levelProgress), 13f), _solidTexture);
            GUI.color = Color.white;
            // The XP gained is floored at 0 and the span at 1, so the text never shows a negative
            // or zero total. The float thresholds are truncated to int.
            GUI.Label(new Rect(12f, 591f, width - 198f, 18f), _arcadeLevel >= 100 ? "MAX LEVEL REACHED" : (Mathf.Max(0, _arcadeXp - (int)currentLevelXp) + " / " + Mathf.Max(1, (int)(nextLevelXp - currentLevelXp)) + " XP to next level"), _mutedStyle);
            if (ArcadeButton(new Rect(width - 162f, 540f, 162f, 72f), "CONTRACTS\nDaily + Weekly", _buttonStyle))
                _view = ArcadeView.Contracts;

            // The footer is anchored 38px above the bottom edge rather than at a fixed y, so it
            // follows the available height.
            float footerY = height - 38f;
            GUI.Box(new Rect(0f, footerY, width, 1f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(0f, footerY + 4f, width - 140f, 28f), REPOArcadePlugin.ConfiguredToggleKeyName + " toggles arcade • Insert backup • Escape closes it • World keeps running", _mutedStyle);
            if (ArcadeButton(new Rect(width - 126f, footerY + 3f, 126f, 30f), "CLOSE ARCADE", _buttonStyle))
                CloseArcade();
        }

        /// <summary>
        /// Returns "None" for a null, empty or "none" id. Otherwise it scans PrizeItems linearly
        /// for a matching Id and falls back to the id itself when none matches.
        /// </summary>
        private string GetCosmeticName(string id) { if (string.IsNullOrEmpty(id) || id == "none") return "None"; for (int i = 0; i < PrizeItems.Length; i++) if (PrizeItems[i].Id == id) return PrizeItems[i].Name; return id; }

        private void DrawGamesLibrary(float width, float height) {
            GUI.Label(new Rect(0f, 0f, width, 34f), "GAME LIBRARY", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Browse by genre or search by game name. Select a card to play.", _subtitleStyle);
            // Returning right after ReturnHome stops the rest of the library from being drawn in
            // the same frame as the view change.
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            GUI.Label(new Rect(92f, 71f, 58f, 24f), "SEARCH", _mutedStyle);
            // Coalesces a null search to an empty string before passing it to the field, and caps
            // the input at 64 characters.
            _librarySearch = GUI.TextField(new Rect(150f, 68f, Mathf.Min(300f, width * 0.34f), 30f), _librarySearch ?? string.Empty, 64);
            // Setting keyboardControl to 0 takes focus off the text field, so the field shows the
            // cleared value rather than the text it was still editing.
            if (ArcadeButton(new Rect(width - 94f, 68f, 94f, 30f), "CLEAR", _smallButtonStyle)) { _librarySearch = string.Empty; GUIUtility.keyboardControl = 0; }

            string[] categories = new[] { "ALL", "PUZZLE", "ACTION", "SURVIVAL", "STRATEGY", "SPORTS" };
            // Filter buttons split the width evenly after gaps, but each is capped at 126px.
            float filterX = 0f; float filterGap = 8f; float filterWidth = Mathf.Min(126f, (width - filterGap * (categories.Length - 1)) / categories.Length);
            for (int c = 0; c < categories.Length; c++) {
                int count = CountGamesInCategory(categories[c]);
                string label = categories[c] + "  " + count;
                GUIStyle style = _libraryCategory == categories[c] ? _buttonStyle : _smallButtonStyle;
                // Choosing a category also resets the scroll to the top, so a shorter list is not
                // left scrolled past its end.
                if (ArcadeButton(new Rect(filterX, 105f, filterWidth, 30f), label, style)) { _libraryCategory = categories[c]; _libraryScrollPosition = Vector2.zero; }
                filterX += filterWidth + filterGap;
            }
            List<string> games = GetLibraryGameIds();
            List<string> visibleGames = new List<string>();
            // The query is trimmed, so a search of only spaces matches every game.
            string query = (_librarySearch ?? string.Empty).Trim();
            for (int g = 0; g < games.Count; g++) {
                string id = games[g];
                if (_libraryCategory != "ALL" && GetLibraryGameCategory(id) != _libraryCategory) continue;
                // Matching is a case-insensitive substring test against each game's search text,
                // applied after the category filter. For example, "2048" keeps only "merge".
                if (query.Length > 0 && GetLibraryGameSearchText(id).IndexOf(query, StringComparison.OrdinalIgnoreCase) < 0) continue;
                visibleGames.Add(id);
            }
            Rect viewport = new Rect(0f, 143f, width, Mathf.Max(80f, height - 182f));
            // Cards sit three per row, and the row count is rounded up with a minimum of 1.
            // Sixteen games give 6 rows, and the five PUZZLE games give 2.
            float cardWidth = Mathf.Max(100f, width - 18f); float gap = 10f; float columnWidth = (cardWidth - gap * 2f) / 3f; int rows = Mathf.Max(1, Mathf.CeilToInt(visibleGames.Count / 3f));
            // Content height is at least the viewport height, and otherwise 75px per row.
            Rect scrollArea = new Rect(0f, 0f, cardWidth, Mathf.Max(viewport.height, rows * 75f));
            _libraryScrollPosition = GUI.BeginScrollView(viewport, _libraryScrollPosition, scrollArea);
            for (int index = 0; index < visibleGames.Count; index++) {
                // Maps a list index to the grid. Index 7 lands in column 1, row 2, at x =
                // columnWidth + 10 and y = 150.
                int column = index % 3; int row = index / 3; Rect rect = new Rect(column * (columnWidth + gap), row * 75f, columnWidth, 66f);
                DrawLibraryGameCard(visibleGames[index], rect);
                // If a card press started a game and changed _view, the remaining cards of this
                // screen are skipped.
                if (_view != ArcadeView.GamesLibrary) break;
            }
            // The empty-result notice is drawn inside the scroll view, in place of the cards.
            if (visibleGames.Count == 0) GUI.Label(new Rect(8f, 10f, cardWidth - 16f, 34f), "No games match this filter. Try another category or clear your search.", _mutedStyle);
            GUI.EndScrollView();
            GUI.Label(new Rect(0f, height - 32f, width - 2f, 24f), visibleGames.Count + " game(s) shown • 16 games total • Search and categories are local to this screen.", _mutedStyle);
        }

        /// <summary>
        /// This order sets the card order in the library. A new list is built on every call.
        /// </summary>
        private List<string> GetLibraryGameIds() { return new List<string>() { "mines", "snake", "escape", "brick", "pong", "merge", "blockdrop", "space", "memory", "dungeon", "mole", "turbo", "tower", "scrapshot", "circle", "putt" }; }

        /// <summary>
        /// Maps an id to its filter category; any id not listed returns "OTHER". No filter button
        /// is labelled OTHER, so such an id would only appear under ALL.
        /// </summary>
        private string GetLibraryGameCategory(string id) {
            switch (id) {
                case "mines": case "merge": case "blockdrop": case "memory": return "PUZZLE";
                case "snake": case "brick": case "space": case "turbo": case "pong": case "mole": return "ACTION";
                case "escape": case "dungeon": return "SURVIVAL";
                case "tower": return "STRATEGY";
                case "scrapshot": return "PUZZLE";
                case "circle": return "STRATEGY";
                case "putt": return "SPORTS";
                default: return "OTHER";
            }
        }

        private int CountGamesInCategory(string category) {
            // ALL returns a fixed 16 instead of counting the list, which matches the current
            // length of GetLibraryGameIds.
            if (category == "ALL") return 16;
            int count = 0; List<string> ids = GetLibraryGameIds();
            for (int i = 0; i < ids.Count; i++) if (GetLibraryGameCategory(ids[i]) == category) count++;
            return count;
        }

        /// <summary>
        /// Each id maps to a keyword string that holds the display name, genre and theme words, so
        /// searches can match by name or topic. An unknown id returns itself.
        /// </summary>
        private string GetLibraryGameSearchText(string id) { return id == "mines" ? "Minesweeper puzzle mines flags clear field difficulty" : id == "snake" ? "Snake action food grow tail score" : id == "escape" ? "Monster Escape survival horror maze treasure monster" : id == "brick" ? "Brick Breaker action paddle ball bricks" : id == "pong" ? "Pong action paddle opponent" : id == "merge" ? "Number Merge puzzle 2048 tiles" : id == "blockdrop" ? "Block Drop puzzle falling blocks lines" : id == "space" ? "Space Defender action shooter enemies boss" : id == "memory" ? "Memory Match puzzle cards pairs" : id == "dungeon" ? "Dungeon Delver survival dungeon treasure relics" : id == "mole" ? "Whack-a-Mole action targets decoys reaction" : id == "turbo" ? "Turbo Run action racing traffic dodge cars coins distance endless runner" : id == "tower" ? "Mini Tower Defense strategy towers waves enemies bosses build upgrade" : id == "scrapshot" ? "Scrapshot Siege slingshot physics puzzle destructible towers scrap bots projectiles campaign stars" : id == "circle" ? "Circle Conquest Scrap Kingdoms strategy real-time strategy RTS circles territories island resource gathering food wood iron gold armies recruit units rivals AI battle boss Iron Crown" : id == "putt" ? "Scrap Putt miniature golf sports physics golf course holes ramps bumpers water hazards portals par strokes tournament" : id; }

        /// <summary>
        /// Each case wires a card title, tagline, record summary and start method. An id with no
        /// case draws nothing. Minesweeper starts through StartMinesweeper(0).
        /// </summary>
        private void DrawLibraryGameCard(string id, Rect rect) {
            switch (id) {
                case "mines": DrawLibraryCard(rect, "MINESWEEPER", "Clear the field • 3 difficulties", "Best time: " + BestMineSummary(), () => StartMinesweeper(0)); break;
                case "snake": DrawLibraryCard(rect, "SNAKE", "Eat food, grow, avoid yourself", "Best score: " + _bestSnakeScore, StartSnake); break;
                case "escape": DrawLibraryCard(rect, "MONSTER ESCAPE", "Loot a maze, outrun the monster", "Best level: " + _bestEscapeLevel, StartMonsterEscape); break;
                case "brick": DrawLibraryCard(rect, "BRICK BREAKER", "Bounce, break bricks, survive", "Best score: " + _bestBrickScore, StartBrickBreaker); break;
                case "pong": DrawLibraryCard(rect, "PONG", "Challenge the arcade opponent", "Best score: " + _bestPongScore, StartPong); break;
                case "merge": DrawLibraryCard(rect, "NUMBER MERGE", "Combine tiles to reach 2048", "Best score: " + _bestMergeScore, StartNumberMerge); break;
                case "blockdrop": DrawLibraryCard(rect, "BLOCK DROP", "Rotate pieces • clear bricks", "Best score: " + _bestBlockDropScore + " • Lines: " + _bestBlockDropLines, StartBlockDrop); break;
                case "space": DrawLibraryCard(rect, "SPACE DEFENDER", "Shoot waves and defeat bosses", "Best wave: " + _bestSpaceDefenderWave + " • Score: " + _bestSpaceDefenderScore, StartSpaceDefender); break;
                case "memory": DrawLibraryCard(rect, "MEMORY MATCH", "Find all eight matching pairs", "Fastest: " + BestMemorySummary(), StartMemoryMatch); break;
                case "dungeon": DrawLibraryCard(rect, "DUNGEON DELVER", "Explore, loot, fight, go deeper", "Best floor: " + _bestDungeonFloor, StartDungeonDelver); break;
                case "mole": DrawLibraryCard(rect, "WHACK-A-MOLE", "Hit targets • avoid decoys", "Best score: " + _bestMoleScore, StartWhackAMole); break;
                case "turbo": DrawLibraryCard(rect, "TURBO RUN", "Dodge traffic • collect coins", "Best: " + _bestTurboDistance + "m • Score: " + _bestTurboScore, StartTurboRun); break;
                case "tower": DrawLibraryCard(rect, "MINI TOWER DEFENSE", "Build towers • survive waves", "Best wave: " + _bestTowerDefenseWave + " • Score: " + _bestTowerDefenseScore, StartTowerDefense); break;
                case "scrapshot": DrawLibraryCard(rect, "SCRAPSHOT SIEGE", "Aim, launch, demolish scrap towers", "Best level: " + _bestScrapshotLevel + " • Score: " + _bestScrapshotScore, StartScrapshotSiege); break;
                case "circle": DrawLibraryCard(rect, "CIRCLE CONQUEST", "Expand across connected circles", "Best captures: " + _bestCircleConquestTerritories + " • Score: " + _bestCircleConquestScore, StartCircleConquest); break;
                case "putt": DrawLibraryCard(rect, "SCRAP PUTT", "Aim, putt, master 18 holes", "Best holes: " + _bestScrapPuttHoles + " • Score: " + _bestScrapPuttScore, StartScrapPutt); break;
            }
        }

        /// <summary>
        /// During a run the round shown is capped at 3. Otherwise it shows the best win count and
        /// the number of completed runs.
        /// </summary>
        private string ChallengeSummary() { return _challengeActive ? "In progress: round " + Math.Min(_challengeStage, 3) + "/3" : "Best: " + _bestChallengeWins + "/3 wins • Runs: " + _challengeRunsCompleted; }

        private void DrawChallengeMode(float width, float height) {
            // Daily is checked before weekly, so if both flags were set the screen would present
            // itself as the daily challenge.
            string title = _challengeIsDaily ? "DAILY ARCADE CHALLENGE" : _challengeIsWeekly ? "WEEKLY GAUNTLET" : "ARCADE CHALLENGE MODE";
            GUI.Label(new Rect(0f, 0f, width, 36f), title, _titleStyle);
            string subtitle = _challengeIsDaily ? "Today's seeded run • " + _challengeDailyDate + " • Complete all three rounds for a daily reward." : _challengeIsWeekly ? "Week of " + _challengeWeeklyKey + " • Fixed modifier: " + GetChallengeModifierName(_challengeModifier) + "." : "Three different games in a run. Select a modifier to change the rules and rewards.";
            GUI.Label(new Rect(2f, 37f, width - 4f, 24f), subtitle, _subtitleStyle);
            // Leaving a daily run clears the run flags and the daily flag, then opens the daily
            // screen and saves. Leaving a weekly run keeps the weekly flag and opens the weekly
            // screen. A plain run just returns home.
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) {
                if (_challengeIsDaily) { _challengeActive = false; _challengeAwaitingNext = false; _challengeIsDaily = false; _view = ArcadeView.DailyChallenge; SaveStats(); }
                else if (_challengeIsWeekly) { _challengeActive = false; _challengeAwaitingNext = false; _view = ArcadeView.WeeklyGauntlet; SaveStats(); }
                else { ReturnHome(); }
                return;
            }
            // Daily and weekly runs show a fixed difficulty and modifier as text, with no picker.
            if (_challengeIsDaily || _challengeIsWeekly) {
                GUI.Box(new Rect(0f, 110f, width, 78f), GUIContent.none, _panelStyle);
                GUI.Label(new Rect(14f, 119f, width - 28f, 27f), (_challengeIsDaily ? "DAILY DIFFICULTY: " : "WEEKLY DIFFICULTY: ") + GetChallengeDifficultyName(), _bodyStyle);
                GUI.Label(new Rect(14f, 150f, width - 28f, 27f), "Modifier: " + GetChallengeModifierName(_challengeModifier) + " — " + GetChallengeModifierDescription(_challengeModifier), _mutedStyle);
            } else {
                GUI.Label(new Rect(0f, 108f, width, 26f), "DIFFICULTY", _bodyStyle);
                string[] names = new[] { "BRONZE", "SILVER", "GOLD", "NIGHTMARE" };
                string[] descriptions = new[] { "Starter objectives", "Moderate targets", "Expert targets", "Maximum objectives" };
                // Difficulty buttons are at least 110px wide and placed at a 6px pitch gap.
                float w = Mathf.Max(110f, (width - 24f) / 4f);
                // Difficulty buttons are only drawn and clickable while no challenge or
                // championship is active, so a run's difficulty cannot change mid-run. Each pick
                // saves at once.
                for (int i = 0; i < names.Length; i++) { float x = i * (w + 6f); GUIStyle style = i == _challengeDifficulty ? _buttonStyle : _smallButtonStyle; if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(x, 138f, w, 32f), names[i], style)) { _challengeDifficulty = i; _challengeMessage = names[i] + " selected. Start the run when ready."; SaveStats(); } if (!_challengeActive) GUI.Label(new Rect(x + 2f, 172f, w - 4f, 26f), descriptions[i], _mutedStyle); }
                GUI.Label(new Rect(0f, 200f, width, 23f), "CHALLENGE MODIFIER", _bodyStyle);
                string[] modifiers = new[] { "CLASSIC", "ONE LIFE", "SPEED DEMON", "TREASURE FEVER" };
                float modifierWidth = (width - 21f) / 4f;
                // The same guard applies to modifiers. The pick is stored in
                // _selectedChallengeModifier, while the daily and weekly panels show
                // _challengeModifier.
                for (int i = 0; i < modifiers.Length; i++) { GUIStyle style = i == _selectedChallengeModifier ? _buttonStyle : _smallButtonStyle; if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(i * (modifierWidth + 7f), 222f, modifierWidth, 28f), modifiers[i], style)) { _selectedChallengeModifier = i; _challengeMessage = GetChallengeModifierDescription(i); SaveStats(); } }
                GUI.Label(new Rect(0f, 252f, width, 22f), GetChallengeModifierDescription(_selectedChallengeModifier), _mutedStyle);
            }
            GUI.Box(new Rect(0f, 278f, width, 62f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 282f, width - 24f, 22f), "CURRENT RUN", _bodyStyle);
            // Status precedence is a finished run first, then an active round, then idle.
            string status = _challengeRunComplete ? "Run ended: " + _challengeWins + "/3 rounds won. Bonus tickets: " + _challengeTicketBonus + "." : (_challengeActive ? "Round " + _challengeStage + "/3 • " + GetChallengeDifficultyName() + " • " + GetChallengeGameName(_challengeCurrentGame) : "Not currently in a challenge.");
            GUI.Label(new Rect(12f, 303f, width - 24f, 20f), status, _subtitleStyle);
            GUI.Label(new Rect(0f, 342f, width, 38f), _challengeMessage, _mutedStyle);
            // The next-round controls only appear between rounds, while fewer than three rounds
            // have been played.
            if (_challengeActive && _challengeAwaitingNext && _challengeStage < 3) {
                if (ArcadeButton(new Rect(0f, 378f, 190f, 34f), "NEXT ROUND  »", _buttonStyle)) LaunchNextChallengeRound();
                // Abandoning keeps earned tickets and scores, then returns to the weekly screen
                // for a weekly run or to home otherwise, including for a daily run.
                if (ArcadeButton(new Rect(202f, 378f, 150f, 34f), "ABANDON RUN", _smallButtonStyle)) { _challengeActive = false; _challengeAwaitingNext = false; _challengeMessage = "Challenge abandoned. Your earned tickets and scores are kept."; _view = _challengeIsWeekly ? ArcadeView.WeeklyGauntlet : ArcadeView.Home; SaveStats(); }
            } else if (!_challengeActive) {
                // The label depends on the mode and on whether the last run finished.
                string startLabel = _challengeIsDaily ? (_challengeRunComplete ? "VIEW DAILY RESULTS" : "RETRY TODAY'S RUN") : _challengeIsWeekly ? "REPLAY WEEKLY GAUNTLET" : (_challengeRunComplete ? "START ANOTHER RUN" : "START CHALLENGE RUN");
                // A finished daily run only reopens the daily screen; otherwise it restarts in
                // daily mode. A weekly start recomputes the difficulty from the current week key
                // rather than using a stored value.
                if (ArcadeButton(new Rect(0f, 378f, 244f, 36f), startLabel, _buttonStyle)) { if (_challengeIsDaily) { if (_challengeRunComplete) _view = ArcadeView.DailyChallenge; else StartChallengeRun(_challengeDifficulty, true); } else if (_challengeIsWeekly) StartChallengeRun(WeeklyDifficultyForKey(CurrentWeekKey()), false, true); else StartChallengeRun(_challengeDifficulty); }
            }
            GUI.Label(new Rect(0f, 418f, width, 24f), "RECENT ROUND RESULTS", _bodyStyle);
            float y = 443f;
            // Shows at most the last four results; with 6 results the loop starts at index 2 and
            // draws indices 2 to 5, each 30px below the previous.
            for (int i = Math.Max(0, _challengeResults.Count - 4); i < _challengeResults.Count; i++) { GUI.Box(new Rect(0f, y, width, 27f), GUIContent.none, _panelStyle); GUI.Label(new Rect(10f, y + 3f, width - 20f, 21f), _challengeResults[i], _mutedStyle); y += 30f; }
            GUI.Label(new Rect(0f, height - 28f, width, 22f), "Wins: " + _challengeRoundsWon + " lifetime • Perfect runs: " + _challengePerfectRuns + " • Challenge tickets: " + _totalChallengeTickets, _mutedStyle);
        }

        private void DrawWeeklyGauntlet(float width, float height) {
            // The week key, deck, difficulty and modifier are all rebuilt from the current week on
            // every draw, so the screen follows the week as it changes.
            string weekKey = CurrentWeekKey();
            List<string> deck = BuildWeeklyGauntletDeck(weekKey);
            int difficulty = WeeklyDifficultyForKey(weekKey);
            int modifier = WeeklyModifierForKey(weekKey);
            GUI.Label(new Rect(0f, 0f, width, 34f), "WEEKLY GAUNTLET", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "A fixed three-game sequence for the week, with a seeded difficulty and modifier.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            // The week counts as completed only when the last completed key matches this week's
            // key exactly, using an ordinal comparison.
            bool completed = string.Equals(_weeklyLastCompletedKey, weekKey, StringComparison.Ordinal);
            GUI.Box(new Rect(0f, 110f, width, 78f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(14f, 118f, width - 28f, 26f), "WEEK OF " + weekKey + " • " + GetDifficultyName(difficulty), _bodyStyle);
            GUI.Label(new Rect(14f, 148f, width - 28f, 28f), "WEEKLY MODIFIER: " + GetChallengeModifierName(modifier) + " — " + GetChallengeModifierDescription(modifier), _mutedStyle);
            GUI.Label(new Rect(0f, 203f, width, 26f), "THIS WEEK'S GAUNTLET", _subtitleStyle);
            for (int i = 0; i < deck.Count; i++) {
                // Entries sit at a 77px pitch, so a three-game deck ends at 238 + 2 × 77 + 65 =
                // 457, above the summary box at 480.
                float y = 238f + i * 77f;
                GUI.Box(new Rect(0f, y, width, 65f), GUIContent.none, _panelStyle);
                GUI.Label(new Rect(14f, y + 6f, width - 28f, 24f), (i + 1) + ". " + GetChallengeGameName(deck[i]), _bodyStyle);
                GUI.Label(new Rect(14f, y + 31f, width - 28f, 28f), GetChallengeObjectiveForDifficulty(deck[i], difficulty), _mutedStyle);
            }
            GUI.Box(new Rect(0f, 480f, width, 64f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 487f, width - 24f, 23f), "Completed this week: " + (completed ? "YES" : "NO") + " • Runs: " + _weeklyGauntletRunsCompleted + " • Best wins: " + _weeklyGauntletBestWins + "/3 • Perfect runs: " + _weeklyGauntletPerfectRuns, _bodyStyle);
            GUI.Label(new Rect(12f, 512f, width - 24f, 25f), _weeklyGauntletMessage, _mutedStyle);
            string startLabel = completed ? "REPLAY WEEKLY GAUNTLET" : "START WEEKLY GAUNTLET";
            // Both labels start the same run: this week's difficulty, daily off, weekly on.
            if (ArcadeButton(new Rect(0f, 558f, 258f, 40f), startLabel, _buttonStyle)) StartChallengeRun(difficulty, false, true);
            GUI.Label(new Rect(272f, 563f, width - 272f, 34f), "One-time weekly bonus for finishing all rounds. Local/offline records; no online leaderboard.", _mutedStyle);
        }
    }
}
