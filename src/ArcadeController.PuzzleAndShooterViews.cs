/*
 * Draws the screens for four arcade games with Unity's immediate-mode GUI: number merge, block
 * drop, space defender and memory match. Each Draw method gets the size of the area to draw into
 * and reads its game's state object. It lays out a header row with BACK, a restart button and
 * stats, then sizes and centers a board from the space left, draws that game's pieces, and lays a
 * panel over the board when the game ends. Color is set through the shared GUI.color before a
 * tinted DrawTexture call and reset to white afterwards, so later draws are not tinted. Small
 * helpers map cell values to colors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Renders the 4×4 merge board from _numberMerge.GetCell, with tile color and text styling
        /// chosen by each tile's value.
        /// </summary>
        private void DrawNumberMerge(float width, float height)
        {
            GUI.Label(new Rect(0, 0, width, 34), "NUMBER MERGE", _titleStyle);
            GUI.Label(new Rect(2, 35, width - 4, 25), "Use arrow keys to slide tiles. Matching values merge; reach 2048.", _subtitleStyle);
            // Returning right after ReturnHome stops the rest of this screen from being drawn in
            // the same pass after the view has changed.
            if (ArcadeButton(new Rect(0, 68, 78, 30), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88, 68, 104, 30), "NEW GAME", _smallButtonStyle)) StartNumberMerge();

            GUI.Label(new Rect(210, 70, 160, 24), "Score: " + _numberMerge.Score, _bodyStyle);
            GUI.Label(new Rect(380, 70, 190, 24), "Best: " + _bestMergeScore, _mutedStyle);
            if (_numberMerge.Reached2048) GUI.Label(new Rect(590, 70, 220, 24), "2048 REACHED! Keep going!", _subtitleStyle);

            // Board side is the smallest of 500, height-170 and width-50, then raised to at least
            // 220. Example: width 800, height 600 gives min(500, 430, 750) = 430. Cell is
            // (430-4)/4 = 106.5, left is (800-430)/2 = 185, and top is 112 + (600-142-430)/2 =
            // 126.
            float tile = Mathf.Min(500f, height - 170f, width - 50f);
            float board = Mathf.Max(220f, tile);
            // Four pixels are taken off before dividing. Each tile starts 4px into its slot and is
            // cell-4 wide, so the last tile ends at left+4·cell = left+board-4. That leaves an
            // equal 4px border on every side and 4px gaps between tiles.
            float cell = (board - 4f) / 4f;
            float left = (width - board) * 0.5f;
            // Vertical centering only adds space below the 112px header. When the board is taller
            // than the room left, it stays pinned at 112.
            float top = 112f + Mathf.Max(0f, (height - 142f - board) * 0.5f);
            DrawArcadeBoardFrame(new Rect(left, top, board, board), new Color(1f, 0.7f, 0.3f, 1f), 4.5f);
            GUI.DrawTexture(new Rect(left, top, board, board), _snakeBoardTexture);
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                {
                    int value = _numberMerge.GetCell(x, y);
                    Rect r = new Rect(left + 4f + x * cell, top + 4f + y * cell, cell - 4f, cell - 4f);
                    // GUI.color tints the solid texture into the tile fill. It is reset at once so
                    // the number label is not tinted.
                    GUI.color = MergeTileColor(value);
                    GUI.DrawTexture(r, _solidTexture);
                    GUI.color = Color.white;
                    if (value > 0)
                    {
                        // _mergeTileStyle is shared by every tile, so both text color and font
                        // size are set before each label. Otherwise values from the previous tile
                        // would carry over. Values of 128 and above get white text, lower ones
                        // dark text. Font size is 26 below 128, 23 for 128–1023 and 20 from 1024
                        // up, so longer numbers fit.
                        _mergeTileStyle.normal.textColor = value >= 128 ? Color.white : new Color(0.08f, 0.1f, 0.12f);
                        _mergeTileStyle.fontSize = value >= 1024 ? 20 : (value >= 128 ? 23 : 26);
                        GUI.Label(r, value.ToString(), _mergeTileStyle);
                    }
                }
            }

            // The game-over panel is drawn after the tiles so it sits on top of them. While play
            // continues, a tip line shows at the bottom instead.
            if (_numberMerge.IsGameOver)
            {
                Rect over = new Rect(left + board * 0.12f, top + board * 0.39f, board * 0.76f, 82f);
                GUI.Box(over, GUIContent.none, _panelStyle);
                GUI.Label(new Rect(over.x + 5f, over.y + 5f, over.width - 10f, 30), "NO MORE MOVES", _titleStyle);
                GUI.Label(new Rect(over.x + 5f, over.y + 41f, over.width - 10f, 25), "Score " + _numberMerge.Score + " • Press NEW GAME", _bodyStyle);
            }
            else GUI.Label(new Rect(0, height - 30, width, 22), "Tip: merge pairs of the same number. R restarts the board.", _mutedStyle);
        }

        /// <summary>
        /// Maps a rectangle given in a 100-wide by 60-tall space onto the board. Example: board (0,
        /// 0, 500, 300) with x=50, y=30, w=10, h=6 gives (250, 150, 50, 30).
        /// </summary>
        private Rect ArenaRect(Rect board, float x, float y, float w, float h)
        {
            return new Rect(board.x + board.width * x / 100f, board.y + board.height * y / 60f, board.width * w / 100f, board.height * h / 60f);
        }

        /// <summary>
        /// Zero and negative values get the empty-cell color, and 2 through 64 each get their own
        /// color. Any other value below 512, such as 128 or 256, shares purple, and everything from
        /// 512 up shares cyan.
        /// </summary>
        private Color MergeTileColor(int value)
        {
            if (value <= 0) return new Color(0.10f, 0.13f, 0.15f, 1f);
            if (value == 2) return new Color(0.78f, 0.82f, 0.76f, 1f);
            if (value == 4) return new Color(0.76f, 0.86f, 0.56f, 1f);
            if (value == 8) return new Color(0.96f, 0.69f, 0.31f, 1f);
            if (value == 16) return new Color(0.96f, 0.53f, 0.27f, 1f);
            if (value == 32) return new Color(0.91f, 0.36f, 0.27f, 1f);
            if (value == 64) return new Color(0.85f, 0.20f, 0.22f, 1f);
            if (value < 512) return new Color(0.60f, 0.38f, 0.78f, 1f);
            return new Color(0.26f, 0.69f, 0.87f, 1f);
        }

        /// <summary>
        /// Draws the block-drop well from the locked grid first, then the falling piece on top of
        /// it, then the game-over panel.
        /// </summary>
        private void DrawBlockDrop(float width, float height)
        {
            GUI.Label(new Rect(0, 0, width, 34), "BLOCK DROP", _titleStyle);
            GUI.Label(new Rect(2, 35, width - 4, 25), "LEFT / RIGHT move • UP rotates • DOWN soft-drops • SPACE hard-drops • R restarts after game over.", _subtitleStyle);
            if (ArcadeButton(new Rect(0, 68, 78, 30), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88, 68, 104, 30), "NEW GAME", _smallButtonStyle)) StartBlockDrop();
            GUI.Label(new Rect(208, 70, 150, 24), "Score: " + _blockDrop.Score, _bodyStyle);
            GUI.Label(new Rect(365, 70, 150, 24), "Lines: " + _blockDrop.LinesCleared, _mutedStyle);
            GUI.Label(new Rect(520, 70, 135, 24), "Level: " + _blockDrop.Level, _mutedStyle);
            GUI.Label(new Rect(width - 185, 70, 180, 24), "Best: " + _bestBlockDropScore, _mutedStyle);

            // Cell size is capped at 27 and shrunk to fit the height minus 145 across the rows and
            // the width minus 260 across the columns. It is then raised to at least 14. In a very
            // small area that minimum wins, and the board can run past the available space.
            float cell = Mathf.Min(27f, (height - 145f) / BlockDropGame.Height, (width - 260f) / BlockDropGame.Width);
            cell = Mathf.Max(14f, cell);
            float boardWidth = cell * BlockDropGame.Width;
            float boardHeight = cell * BlockDropGame.Height;
            float left = (width - boardWidth) * 0.5f;
            float top = 108f + Mathf.Max(0f, (height - 135f - boardHeight) * 0.5f);
            Rect board = new Rect(left, top, boardWidth, boardHeight);
            DrawArcadeBoardFrame(board, new Color(0.35f, 0.79f, 1f, 1f), 4.5f);
            GUI.DrawTexture(board, _snakeBoardTexture);

            for (int y = 0; y < BlockDropGame.Height; y++)
            {
                for (int x = 0; x < BlockDropGame.Width; x++)
                {
                    int value = _blockDrop.GetCell(x, y);
                    // A 1px inset on each side leaves a 2px gap between neighboring cells.
                    Rect cellRect = new Rect(left + x * cell + 1f, top + y * cell + 1f, cell - 2f, cell - 2f);
                    if (value > 0)
                    {
                        Color block = BlockDropColor(value);
                        GUI.color = block;
                        GUI.DrawTexture(cellRect, _solidTexture);
                        // Gives each filled cell a bevel. A strip 42% toward white runs along the
                        // top and left edges, and a 22% black strip runs along the bottom and
                        // right. Strip thickness is 9% of the cell but never under 1.5px.
                        GUI.color = Color.Lerp(block, Color.white, 0.42f);
                        GUI.DrawTexture(new Rect(cellRect.x + 1f, cellRect.y + 1f, Mathf.Max(1f, cellRect.width - 2f), Mathf.Max(1.5f, cell * 0.09f)), _solidTexture);
                        GUI.DrawTexture(new Rect(cellRect.x + 1f, cellRect.y + 1f, Mathf.Max(1.5f, cell * 0.09f), Mathf.Max(1f, cellRect.height - 2f)), _solidTexture);
                        GUI.color = new Color(0f, 0f, 0f, 0.22f);
                        GUI.DrawTexture(new Rect(cellRect.x + 1f, cellRect.yMax - Mathf.Max(1.5f, cell * 0.09f), Mathf.Max(1f, cellRect.width - 2f), Mathf.Max(1.5f, cell * 0.09f)), _solidTexture);
                        GUI.DrawTexture(new Rect(cellRect.xMax - Mathf.Max(1.5f, cell * 0.09f), cellRect.y + 1f, Mathf.Max(1.5f, cell * 0.09f), Mathf.Max(1f, cellRect.height - 2f)), _solidTexture);
                        GUI.color = Color.white;
                    }
                    else
                    {
                        // Empty cells show the grid texture, so the well's lines only appear where
                        // nothing has settled.
                        GUI.DrawTexture(cellRect, _snakeGridTexture);
                    }
                }
            }

            // The active piece is not part of GetCell's grid and is drawn as a separate pass over
            // it.
            IList<Vector2Int> active = _blockDrop.ActiveCells;
            for (int i = 0; i < active.Count; i++)
            {
                Vector2Int point = active[i];
                // Cells outside the well are skipped, for example a piece cell with a negative
                // row, so nothing is drawn above or beside the frame.
                if (point.x < 0 || point.y < 0 || point.x >= BlockDropGame.Width || point.y >= BlockDropGame.Height) continue;
                Rect rect = new Rect(left + point.x * cell + 1f, top + point.y * cell + 1f, cell - 2f, cell - 2f);
                // Uses the same BlockDropColor mapping as the settled cells.
                Color activeColor  = BlockDropColor(_blockDrop.ActiveType);
                // The glow's alpha pulses between 0.18 and 0.38 on unscaled time, so it keeps
                // moving while time scale is changed. It is skipped in reduce-motion or
                // performance mode.
                if (!_reduceMotion && !_performanceMode)
                {
                    Color glow = activeColor; glow.a = 0.28f + 0.10f * Mathf.Sin(Time.unscaledTime * 4f);
                    DrawGlowQuad(new Rect(rect.x - 2f, rect.y - 2f, rect.width + 4f, rect.height + 4f), glow, 1);
                }
                GUI.color = activeColor;
                GUI.DrawTexture(rect, _solidTexture);
                GUI.color = Color.Lerp(activeColor, Color.white, 0.48f);
                GUI.DrawTexture(new Rect(rect.x + 1f, rect.y + 1f, Mathf.Max(1f, rect.width - 2f), Mathf.Max(1.5f, cell * 0.10f)), _solidTexture);
                GUI.color = Color.white;
            }

            if (_blockDrop.IsGameOver)
            {
                Rect over = new Rect(left + boardWidth * 0.12f, top + boardHeight * 0.40f, boardWidth * 0.76f, 78f);
                GUI.Box(over, GUIContent.none, _panelStyle);
                GUI.Label(new Rect(over.x + 4f, over.y + 5f, over.width - 8f, 30), "STACK TOPPED OUT", _titleStyle);
                GUI.Label(new Rect(over.x + 5f, over.y + 41f, over.width - 10f, 23), "Score " + _blockDrop.Score + " • press NEW GAME", _bodyStyle);
            }
        }

        /// <summary>
        /// Types 1 through 6 each have a distinct color. Every other value, 0 or 7 included, falls
        /// through to orange.
        /// </summary>
        private Color BlockDropColor(int type)
        {
            switch (type)
            {
                case 1: return new Color(0.25f, 0.85f, 0.96f);
                case 2: return new Color(0.96f, 0.83f, 0.27f);
                case 3: return new Color(0.67f, 0.39f, 0.94f);
                case 4: return new Color(0.35f, 0.86f, 0.45f);
                case 5: return new Color(0.95f, 0.31f, 0.35f);
                case 6: return new Color(0.30f, 0.54f, 0.98f);
                default: return new Color(1f, 0.58f, 0.24f);
            }
        }

        /// <summary>
        /// Draws the shooter arena: a scrolling starfield, lane lines, the ship and optional trail,
        /// the projectiles, the targets and the defeat panel.
        /// </summary>
        private void DrawSpaceDefender(float width, float height)
        {
            GUI.Label(new Rect(0, 0, width, 34), "SPACE DEFENDER", _titleStyle);
            GUI.Label(new Rect(2, 35, width - 4, 25), "LEFT / RIGHT move • HOLD SPACE to fire • R restarts after defeat. Boss waves arrive every fifth wave.", _subtitleStyle);
            if (ArcadeButton(new Rect(0, 68, 78, 30), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            // NEW RUN is neither drawn nor clickable while a challenge or championship is active,
            // so a run can't be restarted from here then.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88, 68, 104, 30), "NEW RUN", _smallButtonStyle)) StartSpaceDefender();
            GUI.Label(new Rect(208, 70, 140, 24), "Score: " + _spaceDefender.Score, _bodyStyle);
            GUI.Label(new Rect(355, 70, 130, 24), "Wave: " + _spaceDefender.Wave, _mutedStyle);
            GUI.Label(new Rect(490, 70, 160, 24), "Defeated: " + _spaceDefender.EnemiesDefeated, _mutedStyle);
            GUI.Label(new Rect(width - 180, 70, 175, 24), "Bosses: " + _spaceDefender.BossesDefeated, _mutedStyle);

            // The arena spans the width with 26px margins and is at least 230px tall, even when
            // height-150 is smaller.
            Rect board = new Rect(26f, 110f, width - 52f, Mathf.Max(230f, height - 150f));
            DrawArcadeBoardFrame(board, new Color(0.42f, 0.68f, 1f, 1f), 4.5f);
            GUI.DrawTexture(board, _snakeBoardTexture);
            // Each of the 34 stars has a fixed row from its index. Its column wraps with
            // Mathf.Repeat, so it scrolls right and comes back in on the left. Speed is 2–5 px/s
            // from i%4, or 0 in reduce-motion or performance mode. Every fifth star is 2.5px and
            // the rest 1.3px. The Max(1, …) keeps the wrap length positive when the board is tiny.
            for (int i = 0; i < 34; i++)
            {
                float speed = _reduceMotion || _performanceMode ? 0f : (2f + (i % 4));
                float px = board.x + 8f + Mathf.Repeat(i * 67.1f + Time.unscaledTime * speed, Mathf.Max(1f, board.width - 16f));
                float py = board.y + 7f + Mathf.Repeat(i * 31.7f + Mathf.Sin(i * 8.3f) * 11f, Mathf.Max(1f, board.height - 14f));
                float star = i % 5 == 0 ? 2.5f : 1.3f;
                GUI.color = new Color(0.65f, 0.84f, 1f, 0.22f + (i % 3) * 0.10f);
                GUI.DrawTexture(new Rect(px, py, star, star), _circleTexture);
            }
            GUI.color = Color.white;
            // Nine vertical lines split the arena into tenths. The outer edges are left to the
            // frame.
            for (int i = 1; i < 10; i++)
            {
                GUI.color = new Color(0.22f, 0.30f, 0.38f, 0.50f);
                GUI.DrawTexture(new Rect(board.x + board.width * i / 10f, board.y, 1f, board.height), _solidTexture);
            }
            GUI.color = Color.white;

            // PlayerX is a 0–100 percentage of arena width, and the 30×22 ship is centered on it
            // at 86% of the arena height. Example: board.x 26, width 748, PlayerX 50 gives 26 +
            // 374 - 15 = 385.
            Rect player = new Rect(board.x + board.width * (_spaceDefender.PlayerX / 100f) - 15f, board.y + board.height * 0.86f, 30f, 22f);
            // Draws six streaks under the ship. Each one down is smaller (width 4-0.25i, height
            // 5-0.45i) and fainter (alpha 0.8 falling to 0.3) and sways further. Colors drift
            // between orange and cyan, and streaks 0 and 3 also get a spinning sparkle. This
            // branch does not check reduce-motion or performance mode.
            if (_selectedEffect == "comet_trail")
            {
                for (int i = 0; i < 6; i++)
                {
                    float phase = Mathf.Repeat(Time.unscaledTime * 1.7f + i * 0.16f, 1f);
                    float jitter = Mathf.Sin(Time.unscaledTime * 2.5f + i * 1.2f) * (2f + i);
                    float x = player.center.x + jitter;
                    float y = player.y + 5f + i * 7f + phase * 4f;
                    float alpha = 0.80f - i * 0.10f;
                    Color tail = Color.Lerp(new Color(1f, 0.30f, 0.12f, alpha), new Color(0.16f, 0.84f, 1f, alpha), Mathf.Repeat(Time.unscaledTime * 0.3f + i * 0.18f, 1f));
                    Rect streak = new Rect(x - 2f, y, 4f - i * 0.25f, 5f - i * 0.45f);
                    Color glow = tail; glow.a *= 0.42f;
                    DrawGlowQuad(new Rect(streak.x + 0.5f, streak.y, Mathf.Max(1f, streak.width - 1f), streak.height), glow, 2);
                    GUI.color = tail;
                    GUI.DrawTexture(streak, _solidTexture);
                    if (i == 0 || i == 3) DrawSparkle(streak.center, 4f, new Color(0.70f, 0.97f, 1f, alpha), Time.unscaledTime * 22f);
                }
                GUI.color = Color.white;
            }
            // Thrust swings between 0 and 1 and makes the flame longer and brighter below the
            // ship.
            if (!_reduceMotion && !_performanceMode)
            {
                float thrust = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 12f);
                DrawGlowQuad(new Rect(player.center.x - 7f, player.y + player.height - 1f, 14f, 13f + thrust * 5f), new Color(0.18f, 0.70f, 1f, 0.36f), 2);
                GUI.color = new Color(1f, 0.46f, 0.16f, 0.68f + thrust * 0.24f);
                GUI.DrawTexture(new Rect(player.center.x - 3f, player.y + player.height - 1f, 6f, 7f + thrust * 4f), _solidTexture);
            }
            // A blue circle slightly wider than the ship is drawn first as a hull behind the ship
            // texture.
            GUI.color = new Color(0.17f, 0.54f, 0.95f, 1f);
            GUI.DrawTexture(new Rect(player.x - 2f, player.y + 3f, player.width + 4f, player.height - 3f), _circleTexture);
            GUI.color = Color.white;
            GUI.DrawTexture(player, _snakeHeadTexture);
            GUI.Label(new Rect(player.x - 8f, player.y - 22f, player.width + 16f, 20f), "▲", _escapeLabelStyle);

            IList<SpaceProjectile> shots = _spaceDefender.Projectiles;
            for (int i = 0; i < shots.Count; i++)
            {
                SpaceProjectile shot = shots[i];
                // Projectile X and Y are both percentages of the arena, on a 0–100 vertical scale
                // rather than ArenaRect's 60. Each shot is a 4×10 bar centered on its point.
                Rect rect = new Rect(board.x + board.width * shot.X / 100f - 2f, board.y + board.height * shot.Y / 100f - 5f, 4f, 10f);
                if (!_reduceMotion && !_performanceMode) DrawGlowQuad(new Rect(rect.x - 2f, rect.y - 2f, rect.width + 4f, rect.height + 4f), new Color(0.24f, 0.90f, 1f, 0.32f), 1);
                GUI.color = new Color(0.40f, 0.95f, 1f);
                GUI.DrawTexture(rect, _solidTexture);
            }
            IList<SpaceTarget> targets = _spaceDefender.Targets;
            for (int i = 0; i < targets.Count; i++)
            {
                SpaceTarget target = targets[i];
                // Bosses are drawn as 34px red circles with a larger, stronger glow and an HP
                // label above them. Other targets are 22px orange squares.
                float size = target.IsBoss ? 34f : 22f;
                Rect rect = new Rect(board.x + board.width * target.X / 100f - size * 0.5f, board.y + board.height * target.Y / 100f - size * 0.5f, size, size);
                Color tint = target.IsBoss ? new Color(1f, 0.2f, 0.34f) : new Color(1f, 0.58f, 0.32f);
                if (!_reduceMotion && !_performanceMode)
                {
                    Color glow = tint; glow.a = target.IsBoss ? 0.28f : 0.12f;
                    DrawGlowQuad(new Rect(rect.x - (target.IsBoss ? 6f : 3f), rect.y - (target.IsBoss ? 6f : 3f), rect.width + (target.IsBoss ? 12f : 6f), rect.height + (target.IsBoss ? 12f : 6f)), glow, target.IsBoss ? 2 : 1);
                }
                GUI.color = tint;
                GUI.DrawTexture(rect, target.IsBoss ? _circleTexture : _solidTexture);
                GUI.color = Color.white;
                GUI.Label(new Rect(rect.x, rect.y + 1f, rect.width, rect.height - 2f), target.IsBoss ? "B" : "•", _escapeLabelStyle);
                if (target.IsBoss) GUI.Label(new Rect(rect.x - 6f, rect.y - 17f, rect.width + 12f, 17f), "HP " + target.Health, _mutedStyle);
            }
            GUI.color = Color.white;
            // The defeat panel is drawn last so it covers the ship, shots and targets.
            if (_spaceDefender.IsGameOver)
            {
                Rect over = new Rect(board.x + board.width * 0.20f, board.y + board.height * 0.40f, board.width * 0.60f, 78f);
                GUI.Box(over, GUIContent.none, _panelStyle);
                GUI.Label(new Rect(over.x + 5f, over.y + 5f, over.width - 10f, 30), "SHIP DESTROYED", _titleStyle);
                GUI.Label(new Rect(over.x + 5f, over.y + 41f, over.width - 10f, 23), "Final score " + _spaceDefender.Score + " • press NEW RUN", _bodyStyle);
            }
        }

        /// <summary>
        /// Draws the memory board as a 4×4 grid of buttons. Clicking a card hands its index to
        /// _memoryMatch.Choose, which handles the flip logic.
        /// </summary>
        private void DrawMemoryMatch(float width, float height)
        {
            GUI.Label(new Rect(0, 0, width, 34), "MEMORY MATCH", _titleStyle);
            GUI.Label(new Rect(2, 35, width - 4, 25), "Click cards to find eight pairs. Mismatched cards turn back over shortly.", _subtitleStyle);
            if (ArcadeButton(new Rect(0, 68, 78, 30), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88, 68, 104, 30), "NEW GAME", _smallButtonStyle)) StartMemoryMatch();
            GUI.Label(new Rect(208, 70, 170, 24), "Pairs: " + _memoryMatch.PairsMatched + "/8", _bodyStyle);
            GUI.Label(new Rect(385, 70, 165, 24), "Time: " + FormatTime(_memoryMatch.Elapsed), _mutedStyle);
            GUI.Label(new Rect(width - 185, 70, 180, 24), "Best: " + BestMemorySummary(), _mutedStyle);

            // The board is the smallest of 500, width-80 and height-150, then raised to at least
            // 220. Each card is a quarter of it with a 3px inset on every side.
            float boardSize = Mathf.Min(500f, width - 80f, height - 150f);
            boardSize = Mathf.Max(220f, boardSize);
            float cell = boardSize / 4f;
            float left = (width - boardSize) * 0.5f;
            float top = 110f + Mathf.Max(0f, (height - 135f - boardSize) * 0.5f);
            DrawArcadeBoardFrame(new Rect(left, top, boardSize, boardSize), new Color(0.75f, 0.52f, 1f, 1f), 4.5f);
            for (int i = 0; i < 16; i++)
            {
                // Index order fills rows left to right. For example, i = 9 gives row 2, column 1.
                int row = i / 4;
                int col = i % 4;
                Rect rect = new Rect(left + col * cell + 3f, top + row * cell + 3f, cell - 6f, cell - 6f);
                // Matched cards are tinted green through GUI.color, which is reset after the
                // button is drawn.
                GUI.color = _memoryMatch.IsMatched(i) ? new Color(0.72f, 1f, 0.82f) : Color.white;
                // A card shows its label only while IsVisible is true. Otherwise it shows "?" with
                // the hidden style.
                string face = _memoryMatch.IsVisible(i) ? _memoryMatch.GetCardLabel(i) : "?";
                if (ArcadeButton(rect, face, _memoryMatch.IsVisible(i) ? _memoryTileStyle : _memoryHiddenStyle)) _memoryMatch.Choose(i);
                GUI.color = Color.white;
            }
            // The win panel lays over the cards and shows the finish time from the same Elapsed
            // value as the header.
            if (_memoryMatch.IsWon)
            {
                Rect over = new Rect(left + boardSize * 0.18f, top + boardSize * 0.39f, boardSize * 0.64f, 76f);
                GUI.Box(over, GUIContent.none, _panelStyle);
                GUI.Label(new Rect(over.x + 6f, over.y + 6f, over.width - 12f, 29), "ALL PAIRS FOUND!", _titleStyle);
                GUI.Label(new Rect(over.x + 6f, over.y + 40f, over.width - 12f, 23), "Time " + FormatTime(_memoryMatch.Elapsed) + " • tickets awarded", _bodyStyle);
            }
        }
    }
}
