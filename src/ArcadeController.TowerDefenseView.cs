/*
 * Draws the tower-defense minigame as immediate-mode GUI and turns clicks on its board into build
 * and upgrade requests to the game object held in _towerDefense. It also draws terrain icons for
 * the territory-conquest board. DrawTowerDefense runs on every GUI pass and reads wave, lives,
 * gold, towers and enemies from the game each time. It sizes the board from the screen, then
 * handles tile clicks before drawing each tile through DrawTowerDefenseTileArt, which in turn uses
 * TowerDefenseTowerColor. Enemies go through DrawTowerDefenseEnemyArt, and a build panel sets
 * _towerSelectedType for later placements. The three art helpers save GUI.color on entry and
 * restore it on exit, so the tint changes they make do not spill into controls drawn after them.
 */
namespace Zenmeren.REPOArcade
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Handles input and drawing in a single pass, so state changed by a click in this call is
        /// what the rest of the call draws. The early returns after BACK and NEW RUN skip the rest
        /// of this pass. The board then appears on the next pass.
        /// </summary>
        private void DrawTowerDefense(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "MINI TOWER DEFENSE", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Build on empty grass. Runners are fast, armored enemies blunt most towers, and level-5 towers gain a specialty.", _subtitleStyle);

            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
            {
                // During a challenge, BACK returns to the challenge screen and flags it to move on
                // instead of going home. The return keeps the old board from being drawn after
                // _view has changed.
                if (_challengeActive)
                {
                    _view = ArcadeView.ChallengeMode;
                    _challengeAwaitingNext = true;
                    return;
                }

                ReturnHome();
                return;
            }

            // NEW RUN is hidden during a challenge or championship, so a run in progress for those
            // modes cannot be reset from this screen.
            if (!_challengeActive && !_championshipActive
                && ArcadeButton(new Rect(88f, 68f, 118f, 30f), "NEW RUN", _smallButtonStyle))
            {
                StartTowerDefense();
                return;
            }

            GUI.Label(
                new Rect(224f, 71f, width - 224f, 24f),
                "WAVE " + _towerDefense.Wave + "/" + _towerDefense.WaveLimit
                + " • LIVES " + _towerDefense.Lives
                + " • GOLD " + _towerDefense.Money
                + " • SCORE " + _towerDefense.Score,
                _bodyStyle);

            // Cell size is the smallest of 55, the width left after 300 pixels kept for the side
            // panel per column, and the height left after 190 pixels of header and footer per row.
            // For example, width and height terms of 62 and 48 give 48.
            float cell = Mathf.Min(55f, (width - 300f) / TowerDefenseGame.GridWidth, (height - 190f) / TowerDefenseGame.GridHeight);
            // The 28 floor keeps tiles clickable on small screens. Because of it the board can
            // grow past the space the line above set aside.
            cell = Mathf.Max(28f, cell);

            float boardLeft = 2f;
            float boardTop = 130f;
            float boardWidth = cell * TowerDefenseGame.GridWidth;
            float boardHeight = cell * TowerDefenseGame.GridHeight;

            DrawArcadeBoardFrame(new Rect(boardLeft, boardTop, boardWidth, boardHeight), new Color(0.28f, 0.91f, 0.68f, 1f), 4f);

            // The board background is a dark 2-pixel border followed by a grass fill. GUI.color is
            // saved here because those draws and the plant marks tint it.
            Color previousBoardColor = GUI.color;
            GUI.color = new Color(0.055f, 0.105f, 0.105f, 1f);
            GUI.DrawTexture(new Rect(boardLeft - 2f, boardTop - 2f, boardWidth + 4f, boardHeight + 4f), _solidTexture);
            GUI.color = new Color(0.13f, 0.25f, 0.19f, 1f);
            GUI.DrawTexture(new Rect(boardLeft, boardTop, boardWidth, boardHeight), _solidTexture);
            // The 18 plant marks use fixed modular offsets instead of random numbers, so they stay
            // in the same place every frame. For example, plant 2 sits 107 pixels right of
            // boardLeft on a board 500 wide. Mathf.Max(1, ...) guards the modulo against a
            // zero-sized board.
            for (int plant = 0; plant < 18; plant++)
            {
                float x = boardLeft + ((plant * 47f + 13f) % Mathf.Max(1f, boardWidth));
                float y = boardTop + ((plant * 31f + 17f) % Mathf.Max(1f, boardHeight));
                GUI.color = new Color(0.31f, 0.46f, 0.29f, 0.22f);
                GUI.DrawTexture(new Rect(x, y, 2f, 7f), _solidTexture);
            }
            GUI.color = previousBoardColor;

            // Each tile is an invisible button drawn with GUIStyle.none that only detects clicks.
            // The art drawn after it covers the same rect, so what the player sees and what they
            // can click always match.
            for (int y = 0; y < TowerDefenseGame.GridHeight; y++)
            {
                for (int x = 0; x < TowerDefenseGame.GridWidth; x++)
                {
                    Rect tile = new Rect(boardLeft + x * cell + 1f, boardTop + y * cell + 1f, cell - 2f, cell - 2f);
                    TowerDefenseTower tower = _towerDefense.GetTowerAt(x, y);
                    bool path = _towerDefense.IsPathCell(x, y);

                    if (ArcadeButton(tile, GUIContent.none, GUIStyle.none))
                    {
                        // A click on a tower tries an upgrade. A click on the path is refused. A
                        // click on grass places the tower type currently chosen in the side panel.
                        if (tower != null)
                        {
                            // Level 5 is the cap checked here, so no upgrade is tried at or above
                            // it.
                            if (tower.Level >= 5)
                            {
                                _towerStatusMessage = "Level 5 reached: this tower's specialist ability is active.";
                            }
                            else
                            {
                                // The success text reads tower.Level only after TryUpgradeTower
                                // has run.
                                _towerStatusMessage = _towerDefense.TryUpgradeTower(x, y)
                                    ? "Tower upgraded to level " + tower.Level + "."
                                    : "Not enough gold to upgrade this tower.";
                            }
                        }
                        else if (path)
                        {
                            _towerStatusMessage = "Towers must be built on empty grass, not on the enemy path.";
                        }
                        else
                        {
                            // TryPlaceTower reports only a bool, so a single failure message has
                            // to cover both lack of gold and an unusable tile.
                            _towerStatusMessage = _towerDefense.TryPlaceTower(x, y, _towerSelectedType)
                                ? TowerDefenseGame.TowerName(_towerSelectedType) + " tower built."
                                : "Not enough gold, or this tile is unavailable.";
                        }
                    }

                    DrawTowerDefenseTileArt(tile, tower, path, x, y);
                }
            }

            // Enemies are drawn after all tiles so they stay on top of the board art.
            IList<TowerDefenseEnemy> enemies = _towerDefense.Enemies;
            for (int i = 0; i < enemies.Count; i++)
            {
                TowerDefenseEnemy enemy = enemies[i];
                // Progress is turned into grid coordinates, which are then scaled by cell. For
                // example, grid (2, 3) with cell 50 puts the enemy's cell corner 100 right and 150
                // down from the board origin.
                Vector2 grid = _towerDefense.GetEnemyGridPosition(enemy.Progress);
                // Bosses fill 0.66 of a cell and other enemies 0.44. The (cell - visual) * 0.5
                // term centres the sprite: with cell 50 a normal enemy is 22 wide, inset 14 on
                // each side.
                float visual = enemy.IsBoss ? cell * 0.66f : cell * 0.44f;
                Rect enemyRect = new Rect(
                    boardLeft + grid.x * cell + (cell - visual) * 0.5f,
                    boardTop + grid.y * cell + (cell - visual) * 0.5f,
                    visual,
                    visual);

                DrawTowerDefenseEnemyArt(enemyRect, enemy);
            }

            float panelX = boardLeft + boardWidth + 12f;
            // The panel is at least 150 wide even when that pushes it past the right edge of the
            // screen.
            float panelWidth = Mathf.Max(150f, width - panelX);

            GUI.Box(new Rect(panelX, boardTop, panelWidth, 300f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(panelX + 8f, boardTop + 8f, panelWidth - 16f, 26f), "BUILD TOWERS", _bodyStyle);

            // The label index is the tower type number that TowerDefenseTowerColor and the tile
            // emblems also use: 0 rapid, 1 splash, 2 sniper, 3 slow. The prices here are display
            // text only, and nothing in this file checks them against gold.
            string[] towerLabels = { "RAPID  $35", "SPLASH  $55", "SNIPER  $80", "SLOW  $65" };
            for (int i = 0; i < towerLabels.Length; i++)
            {
                float towerTop = boardTop + 40f + i * 38f;
                // The selected type is drawn with the larger button style. That style is the only
                // thing marking which type a grass click will build.
                GUIStyle towerStyle = i == _towerSelectedType ? _buttonStyle : _smallButtonStyle;
                if (ArcadeButton(new Rect(panelX + 8f, towerTop, panelWidth - 16f, 32f), towerLabels[i], towerStyle))
                {
                    _towerSelectedType = i;
                }
            }

            GUI.Label(
                new Rect(panelX + 8f, boardTop + 202f, panelWidth - 16f, 58f),
                "Rapid: runner bonus at Lv5. Splash: wider bursts. Sniper: pierces armor. Slow: longer control at Lv5.",
                _mutedStyle);

            GUI.Label(
                new Rect(panelX + 8f, boardTop + 258f, panelWidth - 16f, 34f),
                "Towers built: " + _towerDefense.Towers.Count
                + " • Defeated: " + _towerDefense.EnemiesDefeated
                + " • Wave-clear gold stipend",
                _mutedStyle);

            // The status line shows the result of the last click. It sits just below the board, so
            // its position moves with the cell size.
            GUI.Label(new Rect(0f, boardTop + boardHeight + 8f, width, 24f), _towerStatusMessage, _mutedStyle);
            GUI.Label(
                new Rect(0f, height - 30f, width, 22f),
                "Best wave: " + _bestTowerDefenseWave + " • Best score: " + _bestTowerDefenseScore + " • Upgrade towers to level 5 for a specialty. R restarts after game over.",
                _mutedStyle);

            // The result box starts at 315, just below the 300-tall build panel. PLAY AGAIN
            // follows the same challenge and championship rule as NEW RUN.
            if (_towerDefense.IsGameOver)
            {
                string result = _towerDefense.IsWon
                    ? "DEFENSE COMPLETE! All waves cleared."
                    : "BASE OVERRUN! The enemies got through.";

                GUI.Box(new Rect(panelX, boardTop + 315f, panelWidth, 66f), GUIContent.none, _panelStyle);
                GUI.Label(new Rect(panelX + 8f, boardTop + 321f, panelWidth - 16f, 27f), result, _bodyStyle);
                GUI.Label(
                    new Rect(panelX + 8f, boardTop + 349f, panelWidth - 16f, 24f),
                    "Score " + _towerDefense.Score + " • Bosses " + _towerDefense.BossesDefeated,
                    _mutedStyle);

                if (!_challengeActive && !_championshipActive
                    && ArcadeButton(new Rect(panelX + 8f, boardTop + 386f, panelWidth - 16f, 32f), "PLAY AGAIN", _buttonStyle))
                {
                    StartTowerDefense();
                }
            }
        }

        /// <summary>
        /// Any type other than 1, 2 or 3, including negative numbers, falls back to the rapid
        /// green.
        /// </summary>
        private Color TowerDefenseTowerColor(int type)
        {
            switch (type)
            {
                case 1: return new Color(1f, 0.65f, 0.25f, 1f);  // Splash: ore gold.
                case 2: return new Color(0.39f, 0.74f, 1f, 1f);  // Sniper: glass blue.
                case 3: return new Color(0.79f, 0.52f, 1f, 1f);  // Slow: temporal violet.
                default: return new Color(0.27f, 0.94f, 0.69f, 1f); // Rapid: scanner green.
            }
        }

        /// <summary>
        /// Layers a base fill and a bevel, then one of three decorations chosen by tile content:
        /// path, empty grass or tower. Path is tested first, so a path tile is drawn as path even
        /// if a tower is passed in.
        /// </summary>
        private void DrawTowerDefenseTileArt(Rect tile, TowerDefenseTower tower, bool path, int gridX, int gridY)
        {
            Color previousColor = GUI.color;
            // Grass alternates two greens by the parity of gridX + gridY, which gives a
            // checkerboard. Path tiles use one flat grey.
            GUI.color = path
                ? new Color(0.28f, 0.31f, 0.28f, 1f)
                : (((gridX + gridY) & 1) == 0 ? new Color(0.13f, 0.28f, 0.19f, 1f) : new Color(0.16f, 0.32f, 0.21f, 1f));
            GUI.DrawTexture(tile, _solidTexture);

            // Light 1.5-pixel top and left edges against dark 2-pixel bottom and right edges give
            // each tile a raised bevel.
            GUI.color = path ? new Color(0.48f, 0.48f, 0.4f, 0.9f) : new Color(0.28f, 0.43f, 0.27f, 0.78f);
            GUI.DrawTexture(new Rect(tile.x, tile.y, tile.width, 1.5f), _solidTexture);
            GUI.DrawTexture(new Rect(tile.x, tile.y, 1.5f, tile.height), _solidTexture);
            GUI.color = path ? new Color(0.12f, 0.16f, 0.16f, 0.9f) : new Color(0.06f, 0.16f, 0.12f, 0.86f);
            GUI.DrawTexture(new Rect(tile.x, tile.yMax - 2f, tile.width, 2f), _solidTexture);
            GUI.DrawTexture(new Rect(tile.xMax - 2f, tile.y, 2f, tile.height), _solidTexture);

            if (path)
            {
                // Path tiles get an inner slab inset by 4 pixels and three centre dashes. The dash
                // spacing is at least 6 pixels so the dashes do not merge on small tiles.
                GUI.color = new Color(0.36f, 0.39f, 0.34f, 1f);
                GUI.DrawTexture(new Rect(tile.x + 4f, tile.y + 4f, tile.width - 8f, tile.height - 8f), _solidTexture);
                GUI.color = new Color(0.64f, 0.64f, 0.53f, 0.75f);
                for (int dash = 0; dash < 3; dash++)
                {
                    GUI.DrawTexture(new Rect(tile.x + 7f + dash * Mathf.Max(6f, (tile.width - 14f) / 3f), tile.center.y - 1f, Mathf.Max(3f, tile.width * 0.1f), 2f), _solidTexture);
                }

                // Entrance and exit platforms sit on the fixed enemy path.
                if ((gridX == 0 && gridY == 2) || (gridX == 9 && gridY == 5))
                {
                    // Only (0,2) and (9,5) reach this point, so gridX == 0 is enough to tell the
                    // entrance from the exit. The badges are drawn only where IsPathCell is also
                    // true for those cells.
                    bool entrance = (gridX == 0);
                    GUI.color = entrance ? new Color(0.23f, 0.95f, 0.69f, 1f) : new Color(1f, 0.35f, 0.29f, 1f);
                    GUI.DrawTexture(new Rect(tile.x + 3f, tile.y + 3f, tile.width - 6f, tile.height - 6f), _circleTexture);
                    GUI.color = Color.white;
                    GUI.Label(new Rect(tile.x, tile.y + tile.height * 0.3f, tile.width, 18f), entrance ? "IN" : "OUT", _bodyStyle);
                }
            }
            else if (tower == null)
            {
                GUI.color = new Color(0.57f, 0.74f, 0.42f, 0.68f);
                // Blade heights come from the tile coordinates modulo the usable height, at least
                // 5, so each tile keeps a stable pattern. For example, gridX 3, gridY 1 and blade
                // 0 with a 48-high tile give 40 mod 36 = 4, which puts the blade 10 pixels down.
                for (int blade = 0; blade < 3; blade++)
                {
                    float x = tile.x + 7f + blade * Mathf.Max(6f, (tile.width - 14f) / 3f);
                    float y = tile.y + 6f + ((gridX * 11 + gridY * 7 + blade * 5) % Mathf.Max(5, (int)(tile.height - 12f)));
                    GUI.DrawTexture(new Rect(x, y, 1.5f, 4f + blade), _solidTexture);
                }
                GUI.color = new Color(0.89f, 0.82f, 0.52f, 0.45f);
                GUI.DrawTexture(new Rect(tile.x + tile.width * 0.58f, tile.y + tile.height * 0.58f, 2f, 2f), _solidTexture);
            }
            else
            {
                Color towerColor = TowerDefenseTowerColor(tower.Type);
                // The emblem size is capped by both dimensions so the tower fits tiles that are
                // not square.
                float size = Mathf.Min(tile.width * 0.7f, tile.height * 0.67f);

                // The pulse is skipped under reduced motion or performance mode. Its alpha swings
                // between 0.1 and 0.19, and the per-tile phase from gridX and gridY keeps towers
                // from pulsing in step.
                if (!_reduceMotion && !_performanceMode)
                {
                    float glow = 0.1f + 0.09f * (0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 2.6f + gridX * 0.37f + gridY * 0.23f));
                    Color glowColor = towerColor;
                    glowColor.a = glow;
                    DrawGlowQuad(new Rect(tile.center.x - size * 0.56f, tile.center.y - size * 0.56f, size * 1.12f, size * 1.12f), glowColor, 1);
                }
                // The draws go from back to front: an offset shadow, a dark ring, the
                // type-coloured body and a dark core. Drawing them in any other order would hide
                // the inner layers.
                Rect shadow = new Rect(tile.center.x - size * 0.5f + 2f, tile.center.y - size * 0.5f + 3f, size, size);
                GUI.color = new Color(0f, 0f, 0f, 0.35f);
                GUI.DrawTexture(shadow, _circleTexture);
                GUI.color = new Color(0.1f, 0.15f, 0.17f, 1f);
                GUI.DrawTexture(new Rect(tile.center.x - size * 0.52f, tile.center.y - size * 0.52f, size * 1.04f, size * 1.04f), _circleTexture);
                GUI.color = towerColor;
                GUI.DrawTexture(new Rect(tile.center.x - size * 0.4f, tile.center.y - size * 0.4f, size * 0.8f, size * 0.8f), _circleTexture);
                GUI.color = new Color(0.09f, 0.14f, 0.17f, 1f);
                GUI.DrawTexture(new Rect(tile.center.x - size * 0.2f, tile.center.y - size * 0.2f, size * 0.4f, size * 0.4f), _circleTexture);

                Vector2 center = tile.center;
                GUI.color = towerColor;
                // The emblem is chosen by type: 0 gets twin barrels, 1 a burst with a cross, 2 a
                // long barrel with a sight block, and any other type two concentric rings.
                if (tower.Type == 0)
                {
                    DrawDottedLine(center + new Vector2(-2f, -2f), center + new Vector2(size * 0.43f, -size * 0.24f), towerColor, 3.2f);
                    DrawDottedLine(center + new Vector2(-2f, 2f), center + new Vector2(size * 0.43f, size * 0.03f), towerColor, 3.2f);
                }
                else if (tower.Type == 1)
                {
                    GUI.DrawTexture(new Rect(center.x - size * 0.14f, center.y - size * 0.14f, size * 0.28f, size * 0.28f), _circleTexture);
                    DrawDottedLine(center + new Vector2(-size * 0.25f, 0f), center + new Vector2(size * 0.25f, 0f), towerColor, 1.7f);
                    DrawDottedLine(center + new Vector2(0f, -size * 0.25f), center + new Vector2(0f, size * 0.25f), towerColor, 1.7f);
                }
                else if (tower.Type == 2)
                {
                    DrawDottedLine(center + new Vector2(-size * 0.18f, 0f), center + new Vector2(size * 0.46f, 0f), towerColor, 3.1f);
                    GUI.DrawTexture(new Rect(center.x + size * 0.08f, center.y - size * 0.29f, size * 0.12f, size * 0.18f), _solidTexture);
                }
                else
                {
                    GUI.DrawTexture(new Rect(center.x - size * 0.32f, center.y - size * 0.32f, size * 0.64f, size * 0.64f), _circleTexture);
                    GUI.DrawTexture(new Rect(center.x - size * 0.16f, center.y - size * 0.16f, size * 0.32f, size * 0.32f), _circleTexture);
                }

                GUI.color = new Color(0.02f, 0.07f, 0.08f, 0.9f);
                GUI.DrawTexture(new Rect(tile.x + 2f, tile.yMax - 12f, tile.width - 4f, 10f), _solidTexture);
                GUI.color = towerColor;
                GUI.Label(new Rect(tile.x + 1f, tile.yMax - 12f, tile.width - 2f, 10f), "LV " + tower.Level, _mutedStyle);
                // Five pips light up for ranks below tower.Level, so any level of 5 or more lights
                // all of them. The pip spacing is at least 3 pixels on narrow tiles.
                for (int rank = 0; rank < 5; rank++)
                {
                    GUI.color = rank < tower.Level ? towerColor : new Color(0.7f, 0.78f, 0.75f, 0.25f);
                    GUI.DrawTexture(new Rect(tile.x + 3f + rank * Mathf.Max(3f, (tile.width - 9f) / 5f), tile.y + 2f, 2f, 2f), _solidTexture);
                }
            }

            GUI.color = previousColor;
        }

        /// <summary>
        /// The body colour follows the order boss, then armored, then fast. The armour plate and
        /// speed streak are drawn separately from their own flags, so an armored fast enemy shows
        /// armour colour with both marks.
        /// </summary>
        private void DrawTowerDefenseEnemyArt(Rect rect, TowerDefenseEnemy enemy)
        {
            Color previousColor = GUI.color;
            Color bodyColor = enemy.IsBoss
                ? new Color(0.88f, 0.18f, 0.27f, 1f)
                : (enemy.IsArmored
                    ? new Color(0.55f, 0.66f, 0.75f, 1f)
                    : (enemy.IsFast ? new Color(1f, 0.7f, 0.18f, 1f) : new Color(0.96f, 0.39f, 0.3f, 1f)));
            // The sprite is square at the shorter side of the rect, and every later offset is a
            // fraction of that size.
            float size = Mathf.Min(rect.width, rect.height);

            GUI.color = new Color(0f, 0f, 0f, 0.38f);
            GUI.DrawTexture(new Rect(rect.x + 2f, rect.y + 3f, size, size), _circleTexture);
            if (enemy.IsBoss)
            {
                GUI.color = new Color(1f, 0.15f, 0.25f, 0.18f);
                GUI.DrawTexture(new Rect(rect.x - 3f, rect.y - 3f, size + 6f, size + 6f), _circleTexture);
            }

            GUI.color = bodyColor;
            GUI.DrawTexture(new Rect(rect.x, rect.y, size, size), _circleTexture);
            GUI.color = new Color(0.12f, 0.12f, 0.14f, 1f);
            GUI.DrawTexture(new Rect(rect.x + size * 0.2f, rect.y + size * 0.28f, size * 0.2f, size * 0.16f), _circleTexture);
            GUI.DrawTexture(new Rect(rect.x + size * 0.6f, rect.y + size * 0.28f, size * 0.2f, size * 0.16f), _circleTexture);
            GUI.color = new Color(1f, 0.93f, 0.63f, 1f);
            GUI.DrawTexture(new Rect(rect.x + size * 0.24f, rect.y + size * 0.3f, size * 0.1f, size * 0.08f), _circleTexture);
            GUI.DrawTexture(new Rect(rect.x + size * 0.64f, rect.y + size * 0.3f, size * 0.1f, size * 0.08f), _circleTexture);
            GUI.color = new Color(0.16f, 0.08f, 0.09f, 1f);
            GUI.DrawTexture(new Rect(rect.x + size * 0.32f, rect.y + size * 0.59f, size * 0.36f, Mathf.Max(2f, size * 0.1f)), _solidTexture);

            if (enemy.IsArmored)
            {
                GUI.color = new Color(0.76f, 0.84f, 0.88f, 1f);
                GUI.DrawTexture(new Rect(rect.x + size * 0.08f, rect.y + size * 0.08f, size * 0.84f, size * 0.13f), _solidTexture);
            }

            if (enemy.IsFast)
            {
                GUI.color = new Color(1f, 0.92f, 0.32f, 1f);
                DrawDottedLine(new Vector2(rect.x - size * 0.2f, rect.y + size * 0.5f), new Vector2(rect.x - 1f, rect.y + size * 0.5f), GUI.color, 2f);
            }

            if (enemy.IsBoss)
            {
                GUI.color = new Color(1f, 0.46f, 0.4f, 1f);
                DrawDottedLine(new Vector2(rect.x + size * 0.2f, rect.y + 2f), new Vector2(rect.x + size * 0.06f, rect.y - size * 0.2f), GUI.color, 3f);
                DrawDottedLine(new Vector2(rect.x + size * 0.8f, rect.y + 2f), new Vector2(rect.x + size * 0.94f, rect.y - size * 0.2f), GUI.color, 3f);
            }

            GUI.color = new Color(0.02f, 0.05f, 0.06f, 0.94f);
            GUI.DrawTexture(new Rect(rect.x - 1f, rect.y - 5f, size + 2f, 3f), _solidTexture);
            GUI.color = new Color(0.98f, 0.32f, 0.27f, 1f);
            // The health bar width is Health / MaxHealth clamped to 0..1. Math.Max(1, ...) avoids
            // dividing by zero. For example, 30 of 120 health fills a quarter of the sprite width.
            GUI.DrawTexture(new Rect(rect.x, rect.y - 4f, size * Mathf.Clamp01(enemy.Health / (float)Math.Max(1, enemy.MaxHealth)), 2f), _solidTexture);
            GUI.color = previousColor;
        }

        /// <summary>
        /// An unrevealed territory shows only a pale blob, which hides its Type. Revealed types 1
        /// to 6 each get their own shapes, and any other type value gets two small dots.
        /// </summary>
        private void DrawCircleConquestTerrainArt(Rect hit, CircleConquestTerritory territory, Color ownerColor)
        {
            Color previousColor = GUI.color;
            float size = hit.width;
            float cx = hit.center.x;
            float cy = hit.center.y;

            // Revealed is checked first, so the type art and the markers further down are never
            // drawn for hidden territory.
            if (!territory.Revealed)
            {
                GUI.color = new Color(0.55f, 0.72f, 0.77f, 0.38f);
                GUI.DrawTexture(new Rect(cx - size * 0.28f, cy - size * 0.2f, size * 0.56f, size * 0.56f), _circleTexture);
            }
            else if (territory.Type == 1)
            {
                GUI.color = new Color(0.26f, 0.9f, 0.58f, 0.86f);
                GUI.DrawTexture(new Rect(hit.x + size * 0.12f, hit.y + size * 0.13f, size * 0.25f, size * 0.25f), _circleTexture);
                GUI.DrawTexture(new Rect(hit.x + size * 0.62f, hit.y + size * 0.18f, size * 0.24f, size * 0.24f), _circleTexture);
                GUI.color = new Color(0.55f, 0.37f, 0.2f, 0.9f);
                GUI.DrawTexture(new Rect(hit.x + size * 0.23f, hit.y + size * 0.34f, size * 0.05f, size * 0.2f), _solidTexture);
                GUI.DrawTexture(new Rect(hit.x + size * 0.7f, hit.y + size * 0.37f, size * 0.05f, size * 0.18f), _solidTexture);
            }
            else if (territory.Type == 2)
            {
                GUI.color = new Color(0.1f, 0.19f, 0.25f, 1f);
                GUI.DrawTexture(new Rect(cx - size * 0.3f, cy - size * 0.28f, size * 0.6f, size * 0.48f), _circleTexture);
                GUI.color = new Color(0.7f, 0.91f, 1f, 1f);
                GUI.DrawTexture(new Rect(cx + size * 0.06f, cy - size * 0.18f, size * 0.11f, size * 0.11f), _circleTexture);
            }
            else if (territory.Type == 3)
            {
                GUI.color = new Color(0.92f, 0.76f, 0.36f, 0.78f);
                // The three lines are spaced 0.16 of the size apart, starting at 0.24, so the last
                // one sits at 0.56 of the tile height.
                for (int vein = 0; vein < 3; vein++)
                {
                    DrawDottedLine(
                        new Vector2(hit.x + size * 0.16f, hit.y + size * (0.24f + vein * 0.16f)),
                        new Vector2(hit.x + size * 0.84f, hit.y + size * (0.24f + vein * 0.16f)),
                        GUI.color,
                        1.4f);
                }
                GUI.color = new Color(0.26f, 0.69f, 0.33f, 0.9f);
                GUI.DrawTexture(new Rect(cx - size * 0.05f, cy - size * 0.18f, size * 0.1f, size * 0.3f), _solidTexture);
            }
            else if (territory.Type == 4)
            {
                GUI.color = new Color(1f, 0.78f, 0.24f, 0.96f);
                GUI.DrawTexture(new Rect(cx - size * 0.3f, cy - size * 0.23f, size * 0.34f, size * 0.34f), _circleTexture);
                GUI.DrawTexture(new Rect(cx - size * 0.04f, cy - size * 0.32f, size * 0.32f, size * 0.32f), _circleTexture);
                GUI.color = new Color(0.99f, 0.94f, 0.6f, 1f);
                GUI.DrawTexture(new Rect(cx + size * 0.02f, cy - size * 0.24f, size * 0.1f, size * 0.1f), _circleTexture);
            }
            else if (territory.Type == 5)
            {
                GUI.color = new Color(0.23f, 0.16f, 0.34f, 1f);
                GUI.DrawTexture(new Rect(cx - size * 0.34f, cy - size * 0.27f, size * 0.68f, size * 0.55f), _solidTexture);
                GUI.DrawTexture(new Rect(cx - size * 0.42f, cy - size * 0.38f, size * 0.2f, size * 0.21f), _solidTexture);
                GUI.DrawTexture(new Rect(cx - size * 0.1f, cy - size * 0.42f, size * 0.2f, size * 0.24f), _solidTexture);
                GUI.DrawTexture(new Rect(cx + size * 0.22f, cy - size * 0.38f, size * 0.2f, size * 0.21f), _solidTexture);
                GUI.color = new Color(1f, 0.33f, 0.39f, 1f);
                GUI.DrawTexture(new Rect(cx - size * 0.08f, cy - size * 0.08f, size * 0.16f, size * 0.19f), _circleTexture);
            }
            else if (territory.Type == 6)
            {
                GUI.color = new Color(0.72f, 0.7f, 0.6f, 0.88f);
                GUI.DrawTexture(new Rect(cx - size * 0.34f, cy - size * 0.24f, size * 0.13f, size * 0.52f), _solidTexture);
                GUI.DrawTexture(new Rect(cx + size * 0.21f, cy - size * 0.24f, size * 0.13f, size * 0.52f), _solidTexture);
                GUI.DrawTexture(new Rect(cx - size * 0.4f, cy - size * 0.31f, size * 0.8f, size * 0.12f), _solidTexture);
            }
            else
            {
                GUI.color = new Color(0.62f, 0.88f, 0.5f, 0.75f);
                GUI.DrawTexture(new Rect(hit.x + size * 0.16f, hit.y + size * 0.64f, size * 0.08f, size * 0.08f), _circleTexture);
                GUI.DrawTexture(new Rect(hit.x + size * 0.75f, hit.y + size * 0.61f, size * 0.07f, size * 0.07f), _circleTexture);
            }

            // The owner flag and the fort and market markers are added only once the territory is
            // revealed. Each marker appears when its level is above zero, and the level itself is
            // not shown.
            if (territory.Revealed)
            {
                GUI.color = new Color(0.025f, 0.045f, 0.055f, 0.95f);
                GUI.DrawTexture(new Rect(cx + size * 0.16f, hit.y + size * 0.03f, 1.6f, size * 0.26f), _solidTexture);
                GUI.color = ownerColor;
                GUI.DrawTexture(new Rect(cx + size * 0.18f, hit.y + size * 0.05f, size * 0.24f, size * 0.13f), _solidTexture);
                if (territory.FortLevel > 0)
                {
                    GUI.color = new Color(0.87f, 0.89f, 0.92f, 1f);
                    GUI.DrawTexture(new Rect(hit.xMax - size * 0.26f, hit.yMax - size * 0.27f, size * 0.2f, size * 0.2f), _solidTexture);
                }
                if (territory.MarketLevel > 0)
                {
                    GUI.color = new Color(1f, 0.78f, 0.25f, 1f);
                    GUI.DrawTexture(new Rect(hit.x + size * 0.08f, hit.yMax - size * 0.25f, size * 0.16f, size * 0.16f), _circleTexture);
                }
            }
            GUI.color = previousColor;
        }
    }
}
