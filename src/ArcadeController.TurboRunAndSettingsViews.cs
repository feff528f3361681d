/*
 * Draws three screens of the arcade overlay with Unity's immediate-mode GUI (the Turbo Run board,
 * the settings page and the help page) and carries out the settings actions those screens trigger.
 * Each Draw method runs on every GUI pass with the panel's width and height. It reads shared
 * controller state such as _turboRun, the style fields and the accessibility flags, and returns
 * early after ReturnHome when BACK is pressed. Settings actions change controller fields, push the
 * toggle key to REPOArcadePlugin and call SaveStats to persist. Restoring a backup needs two
 * clicks: _confirmRestoreBackup is armed by the settings view and cleared by both backup methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Only renders the current Turbo Run state from _turboRun (HUD, road, objects, player and
        /// crash panel) and does not advance the game. Buttons may start a new run or leave the
        /// view.
        /// </summary>
        private void DrawTurboRun(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "TURBO RUN", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Use LEFT/RIGHT to switch lanes. Dodge red traffic and collect coins. Speed increases over time.", _subtitleStyle);
            // Returning right after ReturnHome stops the rest of the board from drawing for a view
            // that has just been left.
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            // NEW RUN is offered only when neither a challenge nor a championship is active, so a
            // run inside those modes cannot be restarted from here.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 118f, 30f), "NEW RUN", _smallButtonStyle)) StartTurboRun();
            GUI.Label(new Rect(218f, 70f, 136f, 24f), "SCORE: " + _turboRun.Score, _bodyStyle);
            GUI.Label(new Rect(364f, 70f, 150f, 24f), "DISTANCE: " + _turboRun.DistanceMeters + "m", _bodyStyle);
            GUI.Label(new Rect(526f, 70f, 130f, 24f), "COINS: " + _turboRun.CoinsCollected, _mutedStyle);
            GUI.Label(new Rect(666f, 70f, 180f, 24f), "BEST: " + _bestTurboDistance + "m", _mutedStyle);

            // The board is clamped between 270 and 430 wide and between 210 and 414 tall. For
            // example, width 800 gives min(430, 710) = 430, while width 300 gives min(430, 210) =
            // 210, which is then raised to 270.
            float boardWidth = Mathf.Min(430f, width - 90f);
            float boardHeight = Mathf.Min(414f, height - 220f);
            boardWidth = Mathf.Max(270f, boardWidth);
            boardHeight = Mathf.Max(210f, boardHeight);
            float left = (width - boardWidth) * 0.5f;
            // The board starts 112 below the HUD and is centred in the space left after reserving
            // 188. For example, height 700 and boardHeight 414 give 112 + (700 - 188 - 414) / 2 =
            // 161. The Max with 0 keeps it from rising above 112.
            float top = 112f + Mathf.Max(0f, (height - 188f - boardHeight) * 0.5f);
            Rect board = new Rect(left, top, boardWidth, boardHeight);
            // GUI.color tints the plain _solidTexture, so each fill sets its colour first. The
            // frame goes down before the dark background.
            DrawArcadeBoardFrame(board, new Color(1f, 0.48f, 0.24f, 1f), 4.5f);
            GUI.color = new Color(0.045f, 0.055f, 0.065f, 1f);
            GUI.DrawTexture(board, _solidTexture);
            GUI.color = new Color(1f, 0.42f, 0.18f, 0.90f);
            // Two bright orange edge lines are drawn inside the board, then two faint 1 px lines
            // just inside them.
            GUI.DrawTexture(new Rect(left + 3f, top + 2f, 2.5f, boardHeight - 4f), _solidTexture);
            GUI.DrawTexture(new Rect(left + boardWidth - 5.5f, top + 2f, 2.5f, boardHeight - 4f), _solidTexture);
            GUI.color = new Color(1f, 0.75f, 0.34f, 0.20f);
            GUI.DrawTexture(new Rect(left + 7f, top + 2f, 1f, boardHeight - 4f), _solidTexture);
            GUI.DrawTexture(new Rect(left + boardWidth - 8f, top + 2f, 1f, boardHeight - 4f), _solidTexture);

            // The road has three equal lanes, each inset by 1 px. Lanes 0 and 2 share a slightly
            // lighter shade than lane 1.
            float laneWidth = boardWidth / 3f;
            for (int lane = 0; lane < 3; lane++)
            {
                GUI.color = lane % 2 == 0 ? new Color(0.075f, 0.09f, 0.1f, 1f) : new Color(0.06f, 0.075f, 0.085f, 1f);
                GUI.DrawTexture(new Rect(left + lane * laneWidth + 1f, top + 1f, laneWidth - 2f, boardHeight - 2f), _solidTexture);
            }
            GUI.color = new Color(0.8f, 0.82f, 0.84f, 0.65f);
            for (int divider = 1; divider <= 2; divider++)
            {
                float x = left + divider * laneWidth - 1f;
                for (int stripe = 0; stripe < 10; stripe++)
                {
                    // Each of the ten stripes on both dividers starts 47 px apart and scrolls at
                    // 70 + 0.15 px/s per metre travelled. Mathf.Repeat wraps the result into [0,
                    // boardHeight). At 200 m the speed is 100 px/s. Unscaled time keeps the
                    // stripes moving whatever the time scale is.
                    float y = Mathf.Repeat(stripe * 47f + Time.unscaledTime * (70f + _turboRun.DistanceMeters * 0.15f), boardHeight);
                    GUI.DrawTexture(new Rect(x, top + y, 2f, 22f), _solidTexture);
                }
            }

            IList<TurboRunObject> objects = _turboRun.Objects;
            for (int i = 0; i < objects.Count; i++)
            {
                TurboRunObject item = objects[i];
                // Item Y is a fraction of the board height. Resolved items are skipped, and so are
                // items outside -0.02 to 1.06, which still lets items just past either edge draw
                // as they enter or leave.
                if (item.Resolved || item.Y < -0.02f || item.Y > 1.06f) continue;
                // Coins are 34% of the lane width and 24 px tall. Traffic is 55% and 34 px. Both
                // are centred horizontally in their lane.
                float itemSize = laneWidth * (item.IsCoin ? 0.34f : 0.55f);
                float itemHeight = item.IsCoin ? 24f : 34f;
                float itemX = left + item.Lane * laneWidth + (laneWidth - itemSize) * 0.5f;
                // Y marks the item's centre. For example, a coin at Y 0.5 on a 400-tall board with
                // top 150 gets itemY = 150 + 200 - 12 = 338.
                float itemY = top + item.Y * boardHeight - itemHeight * 0.5f;
                Rect itemRect = new Rect(itemX, itemY, itemSize, itemHeight);
                if (item.IsCoin)
                {
                    // The pulsing glow is skipped whenever reduce motion or performance mode is
                    // on. The coin body is still drawn.
                    if (!_reduceMotion && !_performanceMode)
                    {
                        // The pulse runs from 0 to 1 and is phase-shifted by list index so coins
                        // do not pulse together. Glow alpha therefore ranges from 0.12 to 0.29.
                        float pulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 5f + i * 1.3f);
                        Color glow = new Color(1f, 0.72f, 0.12f, 0.12f + pulse * 0.17f);
                        DrawGlowQuad(new Rect(itemX - 4f, itemY - 4f, itemSize + 8f, itemHeight + 8f), glow, 1);
                    }
                    // A darker circle shifted down 1 px sits behind the gold circle. A vertical
                    // highlight bar, at least 2 px wide, is drawn on top.
                    GUI.color = new Color(0.82f, 0.49f, 0.05f, 1f);
                    GUI.DrawTexture(new Rect(itemX - 1f, itemY + 1f, itemSize + 2f, itemHeight + 2f), _circleTexture);
                    GUI.color = new Color(1f, 0.79f, 0.17f, 1f);
                    GUI.DrawTexture(itemRect, _circleTexture);
                    GUI.color = new Color(1f, 0.96f, 0.58f, 1f);
                    GUI.DrawTexture(new Rect(itemX + itemSize * 0.32f, itemY + itemHeight * 0.18f, Mathf.Max(2f, itemSize * 0.16f), itemHeight * 0.64f), _solidTexture);
                }
                else
                {
                    // Traffic is drawn in layers: a dark body behind, a red rectangle, a light
                    // strip along the top, and two yellow lights in the bottom corners, each at
                    // least 2 px wide.
                    GUI.color = new Color(0.12f, 0.045f, 0.05f, 1f);
                    GUI.DrawTexture(new Rect(itemX + itemSize * 0.12f, itemY + itemHeight * 0.06f, itemSize * 0.76f, itemHeight * 0.9f), _solidTexture);
                    GUI.color = new Color(0.82f, 0.14f, 0.18f, 1f);
                    GUI.DrawTexture(itemRect, _solidTexture);
                    GUI.color = new Color(1f, 0.48f, 0.43f, 0.95f);
                    GUI.DrawTexture(new Rect(itemX + itemSize * 0.12f, itemY + 2f, itemSize * 0.76f, 3f), _solidTexture);
                    GUI.color = new Color(1f, 0.91f, 0.53f, 1f);
                    GUI.DrawTexture(new Rect(itemX + 2f, itemY + itemHeight - 7f, Mathf.Max(2f, itemSize * 0.2f), 3f), _solidTexture);
                    GUI.DrawTexture(new Rect(itemX + itemSize - Mathf.Max(2f, itemSize * 0.2f) - 2f, itemY + itemHeight - 7f, Mathf.Max(2f, itemSize * 0.2f), 3f), _solidTexture);
                }
                // The colour is reset to white before the label so the "$" or "X" glyph is not
                // tinted by the last fill.
                GUI.color = Color.white;
                GUI.Label(itemRect, item.IsCoin ? "$" : "X", _bodyStyle);
            }

            // The player car is 48% of the lane width and fixed at 82% of the board height. Only
            // its lane, from PlayerLane, changes its position.
            float playerWidth = laneWidth * 0.48f;
            float playerHeight = 38f;
            float playerX = left + _turboRun.PlayerLane * laneWidth + (laneWidth - playerWidth) * 0.5f;
            float playerY = top + boardHeight * 0.82f - playerHeight * 0.5f;
            if (!_reduceMotion && !_performanceMode)
            {
                DrawGlowQuad(new Rect(playerX - 5f, playerY - 5f, playerWidth + 10f, playerHeight + 10f), new Color(0.18f, 0.86f, 1f, 0.18f), 1);
            }
            // The car is layered as a dark inset shadow, a body in the theme accent colour, a
            // light window strip and two red bars at the bottom.
            GUI.color = new Color(0.02f, 0.12f, 0.17f, 1f);
            GUI.DrawTexture(new Rect(playerX + 2f, playerY + 2f, playerWidth - 4f, playerHeight - 4f), _solidTexture);
            GUI.color = _themeAccent;
            GUI.DrawTexture(new Rect(playerX, playerY + 3f, playerWidth, playerHeight - 6f), _solidTexture);
            GUI.color = new Color(0.55f, 0.9f, 1f, 1f);
            GUI.DrawTexture(new Rect(playerX + playerWidth * 0.23f, playerY + 7f, playerWidth * 0.54f, 7f), _solidTexture);
            GUI.color = new Color(1f, 0.35f, 0.21f, 1f);
            GUI.DrawTexture(new Rect(playerX + 2f, playerY + playerHeight - 6f, playerWidth * 0.24f, 3f), _solidTexture);
            GUI.DrawTexture(new Rect(playerX + playerWidth * 0.76f - 2f, playerY + playerHeight - 6f, playerWidth * 0.24f, 3f), _solidTexture);
            GUI.color = Color.white;
            GUI.Label(new Rect(playerX, playerY, playerWidth, playerHeight), "YOU", _bodyStyle);
            GUI.color = Color.white;

            // The crash panel sits at 38% of the board height. PLAY AGAIN appears below the board,
            // under the same challenge and championship condition as NEW RUN.
            if (_turboRun.IsGameOver)
            {
                GUI.Box(new Rect(left + 18f, top + boardHeight * 0.38f, boardWidth - 36f, 82f), GUIContent.none, _panelStyle);
                GUI.Label(new Rect(left + 24f, top + boardHeight * 0.38f + 6f, boardWidth - 48f, 28f), "CRASH!  " + _turboRun.DistanceMeters + " METERS", _titleStyle);
                GUI.Label(new Rect(left + 24f, top + boardHeight * 0.38f + 37f, boardWidth - 48f, 25f), "Score " + _turboRun.Score + " • Coins " + _turboRun.CoinsCollected + " • tickets awarded", _bodyStyle);
                if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(left + boardWidth * 0.25f, top + boardHeight + 10f, boardWidth * 0.50f, 34f), "PLAY AGAIN  [R]", _buttonStyle)) StartTurboRun();
            }
            else
            {
                GUI.Label(new Rect(left, top + boardHeight + 8f, boardWidth, 26f), "Switch lanes to avoid traffic. Every coin adds score and tickets.", _mutedStyle);
            }
        }

        /// <summary>
        /// Runs the supplied flip and then calls RefreshAccessibilityStyles, so the next GUI pass
        /// uses the new styles. It then persists the change with SaveStats and reports it in
        /// _settingsMessage.
        /// </summary>
        private void ToggleAccessibilityOption(string name, Action toggle)
        {
            toggle();
            RefreshAccessibilityStyles();
            SaveStats();
            _settingsMessage = name + " saved locally.";
        }

        /// <summary>
        /// SaveStats runs first so the copy reflects current in-memory progress. The stats file is
        /// then copied to .manual.bak, overwriting any earlier manual backup. Any exception is
        /// caught and shown as a message, and logged when _log is set. A successful backup also
        /// clears a pending restore confirmation.
        /// </summary>
        private void CreateManualStatsBackup()
        {
            try
            {
                SaveStats();
                // Throwing here routes a missing stats file into the same catch path as any copy
                // failure.
                if (!File.Exists(_statsPath)) throw new IOException("The stats file was not created.");
                File.Copy(_statsPath, _statsPath + ".manual.bak", true);
                _confirmRestoreBackup = false;
                _settingsMessage = "Manual backup created. Your progress is safe.";
                if (_log != null) _log.LogInfo("Manual arcade stats backup created.");
            }
            catch (Exception exception)
            {
                _settingsMessage = "Backup failed: " + exception.Message;
                if (_log != null) _log.LogWarning("Could not create manual arcade backup: " + exception.Message);
            }
        }

        /// <summary>
        /// Without a .manual.bak file it clears the confirmation and returns. Otherwise it first
        /// snapshots the current stats to .pre-restore.bak, overwriting any earlier snapshot, then
        /// copies the backup over the stats file and reloads. Every failure path clears
        /// _confirmRestoreBackup and logs the full exception instead of only its message.
        /// </summary>
        private void RestoreManualStatsBackup()
        {
            string backupPath = _statsPath + ".manual.bak";
            if (!File.Exists(backupPath))
            {
                _confirmRestoreBackup = false;
                _settingsMessage = "No manual backup found. Create one first.";
                return;
            }

            try
            {
                // The pre-restore snapshot is skipped when no stats file exists yet.
                if (File.Exists(_statsPath)) File.Copy(_statsPath, _statsPath + ".pre-restore.bak", true);
                File.Copy(backupPath, _statsPath, true);
                // These three sets are emptied before LoadStats so unlocks from the replaced
                // progress do not carry over into the restored state.
                _unlockedCosmetics.Clear();
                _completedCosmeticCollections.Clear();
                _unlockedAchievements.Clear();
                LoadStats();
                // The level is recomputed from the loaded XP, and the loaded toggle key is pushed
                // to the plugin so both match the restored file.
                _arcadeLevel = CalculateArcadeLevel(_arcadeXp);
                REPOArcadePlugin.ConfigureToggleKey(_toggleKey);
                _confirmRestoreBackup = false;
                RefreshAccessibilityStyles();
                // Styles are refreshed for any loaded accessibility flags, then SaveStats writes
                // the restored state back out.
                SaveStats();
                _settingsMessage = "Backup restored. Previous progress is kept in .pre-restore.bak.";
                if (_log != null) _log.LogWarning("Arcade stats restored from the manual backup; pre-restore snapshot preserved.");
            }
            catch (Exception exception)
            {
                _confirmRestoreBackup = false;
                _settingsMessage = "Restore failed: " + exception.Message;
                if (_log != null) _log.LogError("Could not restore manual arcade backup: " + exception);
            }
        }

        /// <summary>
        /// Stacks five panels at fixed y positions: toggle key at 108, accessibility at 236,
        /// controls at 397, backups at 493 and profile at 628. The last settings message is pinned
        /// 25 px above the bottom.
        /// </summary>
        private void DrawSettings(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 36f), "ARCADE SETTINGS", _titleStyle);
            GUI.Label(new Rect(2f, 37f, width - 4f, 24f), "Personal settings are saved locally and do not affect the host or other players.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }

            GUI.Box(new Rect(0f, 108f, width, 118f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(16f, 118f, width - 32f, 24f), "ARCADE TOGGLE KEY", _bodyStyle);
            GUI.Label(new Rect(16f, 143f, width - 32f, 20f), "Current: " + REPOArcadePlugin.ConfiguredToggleKeyName + " | Backup: Insert | Escape closes the arcade", _subtitleStyle);
            float spacing = 8f;
            // Four buttons share the row with three 8 px gaps and are at least 68 wide. For
            // example, width 700 gives (700 - 32 - 24) / 4 = 161.
            float buttonWidth = Mathf.Max(68f, (width - 32f - spacing * 3f) / 4f);
            float x = 16f;
            if (ArcadeButton(new Rect(x, 171f, buttonWidth, 34f), "◀ PREVIOUS", _smallButtonStyle)) CycleToggleKey(-1);
            x += buttonWidth + spacing;
            GUI.Box(new Rect(x, 171f, buttonWidth, 34f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(x, 171f, buttonWidth, 34f), _toggleKey.ToString(), _bodyStyle);
            x += buttonWidth + spacing;
            if (ArcadeButton(new Rect(x, 171f, buttonWidth, 34f), "NEXT ▶", _smallButtonStyle)) CycleToggleKey(1);
            x += buttonWidth + spacing;
            // Sets F8 directly, skipping the cycle through ToggleKeyChoices.
            if (ArcadeButton(new Rect(x, 171f, buttonWidth, 34f), "RESTORE F8", _smallButtonStyle)) SetToggleKey(KeyCode.F8);

            GUI.Box(new Rect(0f, 236f, width, 151f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(16f, 246f, width - 32f, 24f), "ACCESSIBILITY & PERFORMANCE", _bodyStyle);
            float gap = 8f;
            // Two columns sit between 16 px margins with an 8 px gap, so the second column starts
            // at 24 + toggleWidth. Width 700 gives 326 per column.
            float toggleWidth = (width - 40f - gap) * 0.5f;
            if (ArcadeButton(new Rect(16f, 275f, toggleWidth, 35f), "HIGH CONTRAST: " + (_highContrast ? "ON" : "OFF"), _smallButtonStyle))
                ToggleAccessibilityOption("High contrast", () => _highContrast = !_highContrast);
            if (ArcadeButton(new Rect(24f + toggleWidth, 275f, toggleWidth, 35f), "REDUCE MOTION: " + (_reduceMotion ? "ON" : "OFF"), _smallButtonStyle))
                ToggleAccessibilityOption("Reduced motion", () => _reduceMotion = !_reduceMotion);
            if (ArcadeButton(new Rect(16f, 320f, toggleWidth, 35f), "LARGE TEXT: " + (_largeText ? "ON" : "OFF"), _smallButtonStyle))
                ToggleAccessibilityOption("Large text", () => _largeText = !_largeText);
            if (ArcadeButton(new Rect(24f + toggleWidth, 320f, toggleWidth, 35f), "PERFORMANCE MODE: " + (_performanceMode ? "ON" : "OFF"), _smallButtonStyle))
                ToggleAccessibilityOption("Performance mode", () => _performanceMode = !_performanceMode);
            GUI.Label(new Rect(16f, 358f, width - 32f, 23f), "Reduce Motion/Performance Mode suppress decorative particle overlays; game logic remains unchanged.", _mutedStyle);

            GUI.Box(new Rect(0f, 397f, width, 90f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(16f, 407f, width - 32f, 24f), "CONTROLS", _bodyStyle);
            float gamepadWidth = Mathf.Min(236f, width * 0.38f);
            if (ArcadeButton(new Rect(16f, 432f, gamepadWidth, 30f), "GAMEPAD: " + (_gamepadEnabled ? "ENABLED" : "DISABLED"), _smallButtonStyle))
            {
                // Both gamepad key sets are emptied whenever gamepad support is switched, so no
                // pressed or held state from before the switch remains.
                _gamepadEnabled = !_gamepadEnabled;
                _gamepadPressedKeys.Clear();
                _gamepadHeldKeys.Clear();
                SaveStats();
                _settingsMessage = "Gamepad support " + (_gamepadEnabled ? "enabled" : "disabled") + ".";
            }
            float layoutX = 24f + gamepadWidth;
            float layoutWidth = Mathf.Max(120f, width - layoutX - 16f);
            string[] layouts = { "ARROWS", "WASD", "IJKL" };
            // _controlLayout indexes the three-entry layouts array and must stay between 0 and 2.
            // Each click advances it 0 → 1 → 2 → 0 and saves.
            if (ArcadeButton(new Rect(layoutX, 432f, layoutWidth, 30f), "MOVEMENT: " + layouts[_controlLayout] + "  ▶", _smallButtonStyle))
            {
                _controlLayout = (_controlLayout + 1) % 3;
                SaveStats();
                _settingsMessage = "Movement layout set to " + layouts[_controlLayout] + ". Arrow keys remain accepted.";
            }
            GUI.Label(new Rect(16f, 464f, width - 32f, 18f), "Gamepad: left stick/D-pad to move, A to confirm/action, B to close. Mouse remains best for drag-and-aim games.", _mutedStyle);

            GUI.Box(new Rect(0f, 493f, width, 125f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(16f, 500f, width - 32f, 24f), "SAVE BACKUPS", _bodyStyle);
            float backupGap = 10f;
            float backupWidth = (width - 42f - backupGap) * 0.5f;
            if (ArcadeButton(new Rect(16f, 530f, backupWidth, 34f), "CREATE BACKUP NOW", _smallButtonStyle)) CreateManualStatsBackup();
            // Restoring takes two clicks. The first click only arms _confirmRestoreBackup and
            // changes the label. The second calls RestoreManualStatsBackup, which disarms it
            // again.
            string restoreLabel = _confirmRestoreBackup ? "CONFIRM RESTORE" : "RESTORE BACKUP";
            if (ArcadeButton(new Rect(26f + backupWidth, 530f, backupWidth, 34f), restoreLabel, _smallButtonStyle))
            {
                if (!_confirmRestoreBackup)
                {
                    _confirmRestoreBackup = true;
                    _settingsMessage = "Press CONFIRM RESTORE again to restore the manual backup.";
                }
                else
                {
                    RestoreManualStatsBackup();
                }
            }
            GUI.Label(new Rect(16f, 568f, width - 32f, 44f), "Automatic previous-save backup: REPOArcade.stats.bak. Manual backup: REPOArcade.stats.manual.bak. Restore also preserves a .pre-restore.bak snapshot.", _mutedStyle);

            GUI.Box(new Rect(0f, 628f, width, 64f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(16f, 637f, width - 32f, 22f), "SAVED PROFILE", _bodyStyle);
            // A read-only summary of saved progress, rebuilt on every pass from tickets, level,
            // cosmetic counts and achievement counts.
            GUI.Label(new Rect(16f, 659f, width - 32f, 25f), "Tickets: " + _tickets + " • Level: " + _arcadeLevel + " • Cosmetics: " + CountUnlockedCosmetics() + "/" + CountPublicCosmetics() + " • Achievements: " + _unlockedAchievements.Count + "/" + AchievementDefinitions.Length, _mutedStyle);
            // Shows the result of the most recent settings action until another one replaces it.
            GUI.Label(new Rect(0f, height - 25f, width, 22f), _settingsMessage, _mutedStyle);
        }

        /// <summary>
        /// Shows a fixed list of reference lines in a vertical scroll view. Each line gets a
        /// 54-tall panel, and panels are spaced 61 apart. With the sixteen lines the content is 976
        /// tall, and the scroll offset persists in _helpScrollPosition.
        /// </summary>
        private void DrawHelp(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 36f), "HOW TO PLAY", _titleStyle);
            GUI.Label(new Rect(2f, 37f, width - 4f, 24f), "Quick reference for the arcade and its built-in minigames.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }

            // The first line is rebuilt on every pass, so it always names the currently configured
            // toggle key.
            string[] lines = {
                "Arcade: " + REPOArcadePlugin.ConfiguredToggleKeyName + " opens/closes; Insert is backup; Escape closes an open arcade.",
                "Minesweeper: left click reveals; right click flags. First reveal is safe.",
                "Snake / Monster Escape: arrow keys; Up moves visually up and Down moves visually down.",
                "Brick Breaker: left/right arrows. Pong: up/down arrows.",
                "Number Merge: arrows slide tiles; R restarts. Block Drop: left/right moves, Up rotates, Down soft-drops, Space hard-drops.",
                "Space Defender: left/right moves, hold Space to fire. Memory Match: click cards.",
                "Scrapshot Siege: select an ammo type, drag backward from the slingshot and release to launch. Four projectile types; earn up to three stars per level across a 20-level campaign.",
                "Circle Conquest: click your owned circle, recruit militia/archers/knights/siege, then click an adjacent neutral or rival circle to attack. Gather territory resources and capture the Iron Crown boss circle to win.",
                "Scrap Putt: drag backward from the ball and release to shoot. Avoid water hazards, bounce off bumpers, and complete 18 holes near or under par.",
                "Arcade Championship: start a five-round tournament across Puzzle, Action, Survival, Strategy, and Precision. Finish each game; round results contribute points and round wins determine your medal.",
                "Dungeon Delver: arrows move, Space attacks. Collect three relics and reach the exit; spend gold on upgrades between floors.",
                "Whack-a-Mole: click the target; gold targets are worth more and decoys cost points. Turbo Run: LEFT/RIGHT switches lanes, avoid traffic and collect coins.",
                "Challenge Mode: three different games; round wins add tickets and streak bonuses. Daily Challenge rewards a streak and a one-time daily bonus.",
                "Arcade Level: earn XP by finishing games, setting personal records, unlocking achievements, and claiming daily/weekly contracts. Milestone levels unlock rare cosmetics.",
                "Library: use Puzzle, Action, or Survival filters and search by name. Prize Room has category and ownership filters; Achievements can show all, unlocked, or locked awards.",
                "Local saves: BepInEx/config/REPOArcade.stats. Client-side only; this overlay does not pause the multiplayer world."
            };
            // The viewport starts below the header and is at least 80 tall. The content is 18 px
            // narrower so the panels fit beside the vertical scrollbar.
            Rect viewport = new Rect(0f, 112f, width, Mathf.Max(80f, height - 112f));
            float contentWidth = width - 18f;
            // The content is at least as tall as the viewport, so the list scrolls only when the
            // lines run past the window.
            _helpScrollPosition = GUI.BeginScrollView(viewport, _helpScrollPosition, new Rect(0f, 0f, contentWidth, Mathf.Max(viewport.height, lines.Length * 61f)));
            float y = 0f;
            for (int i = 0; i < lines.Length; i++)
            {
                GUI.Box(new Rect(0f, y, contentWidth, 54f), GUIContent.none, _panelStyle);
                GUI.Label(new Rect(12f, y + 6f, contentWidth - 24f, 43f), lines[i], _mutedStyle);
                y += 61f;
            }
            // This must pair with the BeginScrollView above on every pass, since the loop between
            // them has no early exit.
            GUI.EndScrollView();
        }

        /// <summary>
        /// Finds the current key's index in ToggleKeyChoices, falling back to 0 if it is absent,
        /// and steps by direction. Adding Length before the modulo keeps the index non-negative:
        /// stepping -1 from index 0 gives (0 - 1 + N) % N = N - 1, the last choice.
        /// </summary>
        private void CycleToggleKey(int direction)
        {
            int current = 0;
            for (int i = 0; i < ToggleKeyChoices.Length; i++)
                if (ToggleKeyChoices[i] == _toggleKey) { current = i; break; }
            current = (current + direction + ToggleKeyChoices.Length) % ToggleKeyChoices.Length;
            SetToggleKey(ToggleKeyChoices[current]);
        }

        /// <summary>
        /// Any key the plugin rejects is replaced with F8. The key is then stored, pushed to the
        /// plugin and saved, and the message shows the key actually applied.
        /// </summary>
        private void SetToggleKey(KeyCode key)
        {
            if (!REPOArcadePlugin.IsConfigurableToggleKey(key)) key = KeyCode.F8;
            _toggleKey = key;
            REPOArcadePlugin.ConfigureToggleKey(key);
            _settingsMessage = "Arcade toggle key saved as " + key + ". Insert remains available as backup.";
            SaveStats();
        }

        /// <summary>
        /// Returns true only for the fifteen listed game views and false for every other view,
        /// including menu and settings screens.
        /// </summary>
        private bool IsChallengeGameView(ArcadeView view)
        {
            return view == ArcadeView.Minesweeper || view == ArcadeView.Snake || view == ArcadeView.MonsterEscape || view == ArcadeView.BrickBreaker || view == ArcadeView.Pong || view == ArcadeView.NumberMerge || view == ArcadeView.BlockDrop || view == ArcadeView.SpaceDefender || view == ArcadeView.DungeonDelver || view == ArcadeView.WhackAMole || view == ArcadeView.TurboRun || view == ArcadeView.TowerDefense || view == ArcadeView.ScrapshotSiege || view == ArcadeView.ScrapPutt || view == ArcadeView.CircleConquest;
        }
    }
}
