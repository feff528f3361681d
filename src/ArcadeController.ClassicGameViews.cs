/*
 * Draws the play screens for Minesweeper, Snake, Monster Escape, Brick Breaker and Pong with
 * Unity's immediate-mode GUI, reading each game's state from the _mines, _snake, _escape,
 * _brickBreaker and _pong objects. Every screen follows the same pass: a title and hint, a BACK
 * button that calls ReturnHome and returns at once, restart controls, a stats row, then a board
 * sized to fit the given width and height, its tiles or pieces, and a game-over panel. Minesweeper
 * is the only screen here that changes game state directly, by revealing and flagging tiles.
 * Cosmetic choices come from _selectedBoard and _selectedEffect, and GUI.color is reset to white
 * after each tinted draw because it is shared state that tints every later draw.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Difficulty and restart buttons are hidden while a challenge or championship is active,
        /// so those modes cannot swap or reset the board from here.
        /// </summary>
        private void DrawMinesweeper(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "MINESWEEPER", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 25f), MinesweeperStatusText(), _subtitleStyle);
            float rowY = 68f; float x = 0f;
            // Returning right after ReturnHome stops the rest of this pass from drawing the board.
            if (ArcadeButton(new Rect(x, rowY, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            x += 86f;
            // x moves on by each button's width plus a gap whether or not the button is shown, so
            // the buttons keep fixed places: 0, 86, 186, 304 and 392.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(x, rowY, 94f, 30f), "BEGINNER", _smallButtonStyle)) StartMinesweeper(0);
            x += 100f;
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(x, rowY, 112f, 30f), "INTERMEDIATE", _smallButtonStyle)) StartMinesweeper(1);
            x += 118f;
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(x, rowY, 82f, 30f), "EXPERT", _smallButtonStyle)) StartMinesweeper(2);
            x += 88f;
            // RESTART keeps the current difficulty by passing _mines.Difficulty back in.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(x, rowY, 84f, 30f), "RESTART", _smallButtonStyle)) StartMinesweeper(_mines.Difficulty);
            // The count is clamped at zero, so placing more flags than there are mines shows 0
            // rather than a negative number.
            GUI.Label(new Rect(0f, 103f, width, 25f), "Mines left: " + Mathf.Max(0, _mines.MineCount - _mines.FlagCount) + "     Time: " + FormatTime(_mines.Elapsed), _mutedStyle);
            float top = 132f; float usableHeight = height - top - 8f;
            // The cell is the smallest of 35, the width fit and the height fit. For example, with
            // width 600, height 500 and a 30x16 board, that is min(35, 588/30 = 19.6, 360/16 =
            // 22.5), giving 19.6.
            float cell = Mathf.Min(new[] { 35f, (width - 12f) / _mines.Width, usableHeight / _mines.Height });
            // The 12-pixel floor keeps tiles clickable, but on a small area the board can then
            // grow past the given width or height.
            cell = Mathf.Max(12f, cell);
            float boardWidth = cell * _mines.Width; float boardHeight = cell * _mines.Height;
            // The board is centred horizontally. Vertical centring only adds space, because Max(0)
            // stops the board from rising above the stats row.
            float startX = (width - boardWidth) * 0.5f; float startY = top + Mathf.Max(0f, (usableHeight - boardHeight) * 0.5f);
            DrawArcadeBoardFrame(new Rect(startX, startY, boardWidth, boardHeight), new Color(0.40f,0.79f,1f,1f), 4f);
            for (int y = 0; y < _mines.Height; y++)
            {
                for (int tileX = 0; tileX < _mines.Width; tileX++)
                {
                    // Each tile is one pixel smaller than its cell, which leaves a grid gap
                    // between tiles.
                    Rect tile = new Rect(startX + tileX * cell, startY + y * cell, cell - 1f, cell - 1f);
                    // IMGUI calls this once per event, so a right-click is handled here instead of
                    // by a button; e.Use() consumes the MouseDown so the same click does not also
                    // reach the tile's button, drawn after this check. Revealed tiles are skipped,
                    // so flags can only go on hidden tiles.
                    Event e = Event.current; if (e.type == EventType.MouseDown && e.button == 1 && tile.Contains(e.mousePosition) && !_mines.IsRevealed(tileX, y)) { _mines.ToggleFlag(tileX, y); e.Use(); }
                    // A flagged hidden tile is drawn as a button that only unflags on left-click,
                    // so a left-click never reveals a flagged tile.
                    bool flagged = _mines.IsFlagged(tileX, y);
                    bool revealed = _mines.IsRevealed(tileX, y);
                    // After a win or a loss, every mine is shown. This branch comes first, so it
                    // replaces flags and hidden tiles alike.
                    if (_mines.IsMine(tileX, y) && (_mines.IsLost || _mines.IsWon)) GUI.Box(tile, "*", MineStyle());
                    else if (revealed)
                    {
                        // A revealed tile with zero neighbouring mines stays blank. Otherwise its
                        // count picks a style from _numberStyles, clamped to indices 1 to 8.
                        GUI.Box(tile, GUIContent.none, _revealedStyle); int neighbors = _mines.NeighboringMines(tileX, y);
                        if (neighbors > 0) GUI.Label(tile, neighbors.ToString(), _numberStyles[Mathf.Clamp(neighbors, 1, 8)]);
                    }
                    else if (flagged) { if (ArcadeButton(tile, "F", FlagStyle())) _mines.ToggleFlag(tileX, y); }
                    else if (ArcadeButton(tile, GUIContent.none, _tileStyle)) _mines.Reveal(tileX, y);
                    // The shimmer phase is offset by tile position, and a tile glows for 16% of
                    // each cycle. At 0.34 cycles per second, one cycle lasts about 2.94 s, so each
                    // tile lights for about 0.47 s. The shimmer is skipped under reduce motion or
                    // performance mode.
                    if (_selectedBoard == "prismatic_nexus" && !_reduceMotion && !_performanceMode && Mathf.Repeat(Time.unscaledTime * 0.34f + tileX * 0.113f + y * 0.079f, 1f) < 0.16f)
                    {
                        Color hit = Color.HSVToRGB(Mathf.Repeat(Time.unscaledTime * 0.12f + tileX * 0.071f + y * 0.047f, 1f), 0.7f, 1f);
                        // The highlight is fainter on revealed tiles (0.30 alpha) than on hidden
                        // ones (0.64).
                        hit.a = revealed ? 0.30f : 0.64f;
                        DrawGlowQuad(new Rect(tile.x + 2f, tile.y + 1f, Mathf.Max(1f, tile.width - 4f), 1.1f), hit, 1);
                        // Only tiles with an even x + y get a sparkle, which gives a checkerboard
                        // spread.
                        if ((tileX + y) % 2 == 0) DrawSparkle(new Vector2(tile.xMax - 3f, tile.y + 3f), 3f, new Color(1f,1f,1f,0.6f), Time.unscaledTime * 17f);
                    }
                }
            }
        }
        /// <summary>
        /// The mine style is built from _revealedStyle on first use and then cached. Later changes
        /// to _revealedStyle are not picked up.
        /// </summary>
        private GUIStyle MineStyle()
        {
            if (this._mineStyleCache == null) { this._mineStyleCache = new GUIStyle(this._revealedStyle); this._mineStyleCache.normal.background = this._mineTileTexture; this._mineStyleCache.normal.textColor = new Color(1f,0.42f,0.38f); this._mineStyleCache.fontSize = 17; this._mineStyleCache.fontStyle = FontStyle.Bold; }
            return this._mineStyleCache;
        }
        /// <summary>
        /// The flag style is built lazily from _tileStyle and cached in the same way. Its hover
        /// background comes from the shared button hover texture.
        /// </summary>
        private GUIStyle FlagStyle()
        {
            if (this._flagStyleCache == null) { this._flagStyleCache = new GUIStyle(this._tileStyle); this._flagStyleCache.normal.background = this._flagTileTexture; this._flagStyleCache.hover.background = this._buttonHoverTexture; this._flagStyleCache.fontStyle = FontStyle.Bold; this._flagStyleCache.normal.textColor = new Color(1f,0.75f,0.25f); }
            return this._flagStyleCache;
        }
        /// <summary>
        /// Won is checked before lost, so the win message is shown if both flags are set.
        /// </summary>
        private string MinesweeperStatusText() { return this._mines.IsWon ? "You cleared the minefield! Choose a difficulty or restart." : this._mines.IsLost ? "You hit a mine. Choose a difficulty or restart." : "Left-click to reveal. Right-click to flag. First reveal is safe."; }
        /// <summary>
        /// Unlike Minesweeper and Monster Escape, NEW GAME here is not hidden during a challenge or
        /// championship.
        /// </summary>
        private void DrawSnake(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "SNAKE", _titleStyle); GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "Use the arrow keys. Press " + REPOArcadePlugin.ConfiguredToggleKeyName + " or BACK to leave the arcade.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88f, 68f, 92f, 30f), "NEW GAME", _smallButtonStyle)) StartSnake();
            GUI.Label(new Rect(198f, 70f, 160f, 26f), "Score: " + _snake.Score, _bodyStyle); GUI.Label(new Rect(360f, 70f, 190f, 26f), "Best: " + _bestSnakeScore, _mutedStyle);
            // The cell size is capped by the width fit, by 29, and by a height budget of height
            // minus 166. For example, width 808, height 600 and a 20x20 board give min(29, 40,
            // 21.7), which is about 21.7.
            float cell = (width - 8f) / _snake.Width; float top = height - 166f;
            float cellSize = Mathf.Min(new[] { 29f, cell, top / _snake.Height });
            cellSize = Mathf.Max(12f, cellSize);
            float boardWidth = cellSize * _snake.Width; float boardHeight = cellSize * _snake.Height;
            // The board starts 112 pixels down and is centred in the space left above the bottom
            // hint line.
            float startX = (width - boardWidth) * 0.5f; float startY = 112f + Mathf.Max(0f, (height - 144f - boardHeight) * 0.5f);
            var boardRect = new Rect(startX, startY, boardWidth, boardHeight);
            DrawArcadeBoardFrame(boardRect, new Color(0.23f,0.94f,0.6f,1f), 4.5f);
            GUI.DrawTexture(boardRect, _snakeBoardTexture);
            // The checker board option tints cells with an odd x + y, inset by one pixel so the
            // grid lines stay visible.
            if (_selectedBoard == "checker_board") for (int y = 0; y < _snake.Height; y++) for (int x = 0; x < _snake.Width; x++) if (((x + y) & 1) == 1) GUI.DrawTexture(new Rect(startX + x * cellSize + 1f, startY + y * cellSize + 1f, cellSize - 2f, cellSize - 2f), _boardAltTexture);
            // The loop runs to Width inclusive, drawing Width + 1 lines so the right edge is
            // closed. The row loop below does the same for the bottom edge.
            for (int col = 0; col <= _snake.Width; col++) GUI.DrawTexture(new Rect(startX + col * cellSize, startY, 1f, boardHeight), _snakeGridTexture);
            for (int row = 0; row <= _snake.Height; row++) GUI.DrawTexture(new Rect(startX, startY + row * cellSize, boardWidth, 1f), _snakeGridTexture);
            // Body[0] is drawn with the head texture, and every later segment with the body
            // texture.
            for (int i = 0; i < _snake.Body.Count; i++)
            {
                Vector2Int part = _snake.Body[i];
                Rect cellRect = new Rect(startX + part.x * cellSize + 1f, startY + part.y * cellSize + 1f, cellSize - 2f, cellSize - 2f);
                GUI.DrawTexture(cellRect, i == 0 ? _snakeHeadTexture : _snakeBodyTexture);
                if (_selectedEffect == "spark_trail" || _selectedEffect == "rainbow_trail" || _selectedEffect == "comet_trail")
                {
                    // Trail sparks go on even segments after the head (2, 4, 6 and so on), so the
                    // head and odd segments get none.
                    if (i > 0 && i % 2 == 0)
                    {
                        // A spark is 28% of the cell but at least 3 pixels. A 20-pixel cell gives
                        // 5.6.
                        float size = Mathf.Max(3f, cellSize * 0.28f);
                        Rect spark;
                        // Rainbow cycles the hue along the body. Comet pulses its alpha between
                        // 0.45 and 0.95, blends orange to cyan, and enlarges the spark by 15%. The
                        // default spark is gold, with alpha swinging between 0.6 and 0.95.
                        if (_selectedEffect == "rainbow_trail") GUI.color = Color.HSVToRGB(Mathf.Repeat(Time.unscaledTime * 0.14f + i * 0.065f, 1f), 0.85f, 1f);
                        else if (_selectedEffect == "comet_trail") { float pulse = 0.45f + 0.5f * (0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 7f - i * 0.55f)); GUI.color = Color.Lerp(new Color(1f,0.34f,0.1f,pulse), new Color(0.2f,0.84f,1f,pulse), Mathf.Repeat(Time.unscaledTime * 0.45f + i * 0.12f, 1f)); size *= 1.15f; }
                        else GUI.color = new Color(1f,0.78f,0.24f, 0.6f + 0.35f * Mathf.PingPong(Time.unscaledTime * 2f + i * 0.11f, 1f));
                        spark = new Rect(cellRect.x + (cellRect.width - size) * 0.5f, cellRect.y + (cellRect.height - size) * 0.5f, size, size);
                        // A glow at 40% of the tint's alpha is drawn first, inset 16% on each side
                        // so it is centred. The tint is then put back before the spark texture is
                        // drawn over it.
                        Color hot = GUI.color; Color edge = hot; edge.a *= 0.4f; DrawGlowQuad(new Rect(spark.x + size * 0.16f, spark.y + size * 0.16f, spark.width * 0.68f, spark.height * 0.68f), edge, 2); GUI.color = hot;
                        GUI.DrawTexture(spark, _sparkTexture);
                        // Comet adds a tail only on every fourth segment (4, 8 and so on), running
                        // from a point left of and below the spark to its centre.
                        if (_selectedEffect == "comet_trail" && i % 4 == 0) { Color tail = edge; tail.a *= 0.75f; DrawMotionSegment(new Vector2(spark.center.x - cellSize * 0.55f, spark.center.y + cellSize * 0.22f), spark.center, Mathf.Max(1f, cellSize * 0.1f), tail, true); }
                        // Resetting here keeps the tint from bleeding into the next segment or the
                        // food.
                        GUI.color = Color.white;
                    }
                }
            }
            // The food is inset by 2 pixels on each side, so it reads smaller than a body segment.
            GUI.DrawTexture(new Rect(startX + _snake.Food.x * cellSize + 2f, startY + _snake.Food.y * cellSize + 2f, cellSize - 4f, cellSize - 4f), _snakeFoodTexture);
            // The game-over panel covers the middle 64% of the board's width. The bottom hint only
            // shows while the game is running.
            if (_snake.IsGameOver) { GUI.Box(new Rect(startX + boardWidth * 0.18f, startY + boardHeight * 0.35f, boardWidth * 0.64f, 88f), GUIContent.none, _panelStyle); GUI.Label(new Rect(startX + boardWidth * 0.18f, startY + boardHeight * 0.37f, boardWidth * 0.64f, 30f), "GAME OVER", _titleStyle); GUI.Label(new Rect(startX + boardWidth * 0.18f, startY + boardHeight * 0.37f + 36f, boardWidth * 0.64f, 25f), "Score: " + _snake.Score + " - press NEW GAME", _bodyStyle); }
            else GUI.Label(new Rect(0f, height - 34f, width, 24f), "Avoid the walls and your own tail. The snake gets faster as you score.", _mutedStyle);
        }

        /// <summary>
        /// NEW RUN is hidden during a challenge or championship, like the Minesweeper controls.
        /// </summary>
        private void DrawMonsterEscape(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "MONSTER ESCAPE", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 25f), _escape.IsGameOver ? "Caught! Start a new run and see how many floors you can clear." : "Collect every treasure, then reach E before the monster catches you. Arrow keys move.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 104f, 30f), "NEW RUN", _smallButtonStyle)) StartMonsterEscape();
            // The remaining time is clamped at zero, so the display never goes negative once the
            // limit has passed.
            string timeLeft = FormatTime(Mathf.Max(0f, _escape.TimeLimit - _escape.Elapsed));
            // Tickets is anchored 140 pixels from the right edge, while the other stats use fixed
            // positions from the left.
            GUI.Label(new Rect(205f, 70f, 145f, 24f), "Level: " + _escape.Level, _bodyStyle); GUI.Label(new Rect(355f, 70f, 190f, 24f), "Treasure: " + _escape.TreasuresCollected + "/" + _escape.TreasuresNeeded, _mutedStyle); GUI.Label(new Rect(550f, 70f, 170f, 24f), "Time left: " + timeLeft, _mutedStyle); GUI.Label(new Rect(width - 140f, 70f, 140f, 24f), "Tickets: " + _tickets, _mutedStyle);
            float top = 110f; float usableHeight = height - top - 8f;
            // This uses the same fit as Minesweeper, with a 30-pixel cap and a 12-pixel floor.
            float cell = Mathf.Min(new[] { 30f, (width - 8f) / _escape.Width, usableHeight / _escape.Height });
            cell = Mathf.Max(12f, cell);
            float boardWidth = cell * _escape.Width; float boardHeight = cell * _escape.Height;
            float startX = (width - boardWidth) * 0.5f; float startY = top + Mathf.Max(0f, (usableHeight - boardHeight) * 0.5f);
            DrawArcadeBoardFrame(new Rect(startX, startY, boardWidth, boardHeight), new Color(0.70f,0.39f,0.98f,1f), 4f);
            for (int y = 0; y < _escape.Height; y++) for (int x = 0; x < _escape.Width; x++)
            {
                Rect tile = new Rect(startX + x * cell, startY + y * cell, cell - 1f, cell - 1f);
                // Wall tiles use the wall texture. Floor tiles switch to the alternate texture on
                // odd x + y when the checker board is selected.
                if (_escape.WallAt(x, y)) GUI.DrawTexture(tile, _escapeWallTexture);
                else { Texture2D floor = _escapeFloorTexture; if (_selectedBoard == "checker_board" && ((x + y) & 1) == 1) floor = _boardAltTexture; GUI.DrawTexture(tile, floor); }
            }
            // The exit is inset by 1 pixel and shrunk by 3, which leaves the tile's edge visible
            // around it.
            Rect exitRect = new Rect(startX + _escape.Exit.x * cell + 1f, startY + _escape.Exit.y * cell + 1f, cell - 3f, cell - 3f);
            GUI.DrawTexture(exitRect, _escapeExitTexture); GUI.Label(exitRect, "E", _escapeLabelStyle);
            // The draw order is tiles, exit, treasures, monsters, then player, so a later piece
            // covers an earlier one on the same tile.
            for (int i = 0; i < _escape.Treasures.Count; i++)
            {
                Vector2Int t = _escape.Treasures[i];
                Rect treasureRect = new Rect(startX + t.x * cell + 2f, startY + t.y * cell + 2f, cell - 5f, cell - 5f);
                // The glow pulses its alpha between 0.45 and 0.80. The phase is offset by treasure
                // index so neighbouring treasures do not pulse in step. Nightmare mark tints it
                // red, and treasure glow tints it gold.
                if (_selectedEffect == "treasure_glow" || _selectedEffect == "nightmare_mark") { float pulse = 0.45f + 0.35f * (0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 5f + i)); GUI.color = _selectedEffect == "nightmare_mark" ? new Color(1f,0.12f,0.18f,pulse) : new Color(1f,0.8f,0.22f,pulse); GUI.DrawTexture(new Rect(treasureRect.x-2f, treasureRect.y-2f, treasureRect.width+4f, treasureRect.height+4f), _escapeGlowTexture); GUI.color = Color.white; }
                GUI.DrawTexture(treasureRect, _escapeTreasureTexture);
                if (_selectedEffect == "treasure_glow" || _selectedEffect == "treasure_orbit" || _selectedEffect == "nightmare_mark")
                {
                    Color sparkle = _selectedEffect == "nightmare_mark" ? new Color(1f,0.12f,0.22f,0.8f) : new Color(1f,0.9f,0.43f,0.92f); float size = Mathf.Max(2f, cell * 0.1f);
                    DrawGlowQuad(new Rect(treasureRect.x + treasureRect.width * 0.18f, treasureRect.y + treasureRect.height * 0.12f, treasureRect.width * 0.64f, size), new Color(sparkle.r,sparkle.g,sparkle.b,0.42f), 1);
                    // The two sparkles sit half a turn apart (j times PI) on a loop at 36% of the
                    // treasure size.
                    for (int j = 0; j < 2; j++) { float angle = Time.unscaledTime * 2.5f + i * 1.7f + j * Mathf.PI; Vector2 point = treasureRect.center + new Vector2(Mathf.Cos(angle) * treasureRect.width * 0.36f, Mathf.Sin(angle) * treasureRect.height * 0.36f); DrawSparkle(point, Mathf.Max(3f, cell * 0.18f), sparkle, Time.unscaledTime * 20f); }
                }
                GUI.Label(treasureRect, "$", _escapeLabelStyle);
                // The orbit draws three dots spaced a third of a turn apart, each at least 4
                // pixels from the treasure's centre.
                if (_selectedEffect == "treasure_orbit")
                {
                    float radius = Mathf.Max(4f, cell * 0.34f);
                    for (int orbit = 0; orbit < 3; orbit++)
                    {
                        float angle = Time.unscaledTime * 2.7f + i * 1.3f + orbit * (Mathf.PI * 2f / 3f);
                        float ox = treasureRect.center.x + Mathf.Cos(angle) * radius, oy = treasureRect.center.y + Mathf.Sin(angle) * radius;
                        float size = Mathf.Max(2f, cell * 0.13f);
                        GUI.color = Color.Lerp(new Color(1f,0.78f,0.16f,0.75f), new Color(1f,0.98f,0.62f,1f), Mathf.Repeat(Time.unscaledTime + orbit * 0.3f, 1f));
                        GUI.DrawTexture(new Rect(ox - size*0.5f, oy - size*0.5f, size, size), _sparkTexture);
                    }
                    GUI.color = Color.white;
                }
            }
            // Monsters are drawn after treasures, so a monster standing on a treasure hides it.
            for (int i = 0; i < _escape.Monsters.Count; i++)
            {
                Vector2Int m = _escape.Monsters[i]; Rect monsterRect = new Rect(startX + m.x * cell + 1f, startY + m.y * cell + 1f, cell - 3f, cell - 3f);
                GUI.DrawTexture(monsterRect, _escapeMonsterTexture); GUI.Label(monsterRect, "M", _escapeLabelStyle);
            }
            // The player is drawn last, so it stays visible on any tile it shares.
            Rect playerRect = new Rect(startX + _escape.Player.x * cell + 1f, startY + _escape.Player.y * cell + 1f, cell - 3f, cell - 3f);
            GUI.DrawTexture(playerRect, _escapePlayerTexture); GUI.Label(playerRect, "P", _escapeLabelStyle);
            // The run-over panel reports the level that was reached, and the bottom hint only
            // shows during play.
            if (_escape.IsGameOver) { Rect panel = new Rect(startX + boardWidth * 0.15f, startY + boardHeight * 0.36f, boardWidth * 0.7f, 78f); GUI.Box(panel, GUIContent.none, _panelStyle); GUI.Label(new Rect(panel.x + 4f, panel.y + 6f, panel.width - 8f, 30f), "RUN OVER", _titleStyle); GUI.Label(new Rect(panel.x + 5f, panel.y + 40f, panel.width - 10f, 25f), "Reached level " + _escape.Level + " - select NEW RUN", _bodyStyle); }
            else GUI.Label(new Rect(0f, height - 25f, width, 22f), "Arrow keys move. The monster hunts you; each cleared floor awards tickets.", _mutedStyle);
        }

        /// <summary>
        /// The board keeps a 30-pixel margin on each side and is at least 250 pixels tall, so on
        /// short areas it can run past the bottom.
        /// </summary>
        private void DrawBrickBreaker(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "BRICK BREAKER", _titleStyle); GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "Move with LEFT / RIGHT arrows. Clear every brick before you run out of lives.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88f, 68f, 104f, 30f), "NEW GAME", _smallButtonStyle)) StartBrickBreaker();
            GUI.Label(new Rect(210f, 70f, 140f, 24f), "Score: " + _brickBreaker.Score, _bodyStyle); GUI.Label(new Rect(355f, 70f, 130f, 24f), "Lives: " + _brickBreaker.Lives, _mutedStyle); GUI.Label(new Rect(500f, 70f, 180f, 24f), "Best: " + _bestBrickScore, _mutedStyle);
            Rect board = new Rect(30f, 112f, width - 60f, Mathf.Max(250f, height - 158f));
            DrawArcadeBoardFrame(board, new Color(1f,0.45f,0.26f,1f), 4f); GUI.DrawTexture(board, _snakeBoardTexture);
            // The theme accent colour tints the grid texture to mark the top and bottom edges of
            // the board.
            GUI.color = _themeAccent; GUI.DrawTexture(new Rect(board.x, board.y, board.width, 2f), _snakeGridTexture); GUI.DrawTexture(new Rect(board.x, board.yMax-2f, board.width, 2f), _snakeGridTexture); GUI.color = Color.white;
            for (int row = 0; row < _brickBreaker.BrickRows; row++) for (int col = 0; col < _brickBreaker.BrickColumns; col++)
            {
                // Broken bricks are skipped, so only live bricks are drawn.
                if (!_brickBreaker.IsBrickAlive(col, row)) continue;
                // Bricks use ArenaRect's board coordinates with a 6.9 column pitch and 6.2 width,
                // and a 4.1 row pitch and 3.25 height. Column 3 starts at 2.5 + 20.7 = 23.2.
                Rect brick = ArenaRect(board, 2.5f + col * 6.9f, 5f + row * 4.1f, 6.2f, 3.25f);
                // Row colours cycle through BrickRowColors by row modulo its length.
                GUI.color = BrickRowColors[row % BrickRowColors.Length]; GUI.DrawTexture(brick, _solidTexture); GUI.color = Color.white;
                GUI.DrawTexture(new Rect(brick.x, brick.y, brick.width, 2f), _snakeGridTexture);
            }
            // The paddle is 16 units wide and centred on PaddleCenterX by subtracting 8.
            GUI.DrawTexture(ArenaRect(board, _brickBreaker.PaddleCenterX - 8f, 54f, 16f, 2.1f), _snakeHeadTexture);
            // The ball is a 2x2 square centred on BallX and BallY.
            GUI.DrawTexture(ArenaRect(board, _brickBreaker.BallX - 1f, _brickBreaker.BallY-1f, 2f, 2f), _snakeFoodTexture);
            // IsWon picks the panel heading, and the same panel is shown for both a win and a
            // loss.
            if (_brickBreaker.IsGameOver) { Rect p=new Rect(board.x+board.width*.16f, board.y+board.height*.37f, board.width*.68f, 86f); GUI.Box(p, GUIContent.none, _panelStyle); GUI.Label(new Rect(p.x+8f,p.y+4f,p.width-16f,32f), _brickBreaker.IsWon ? "ALL BRICKS CLEARED!" : "GAME OVER", _titleStyle); GUI.Label(new Rect(p.x+8f,p.y+43f,p.width-16f,26f), "Final score: " + _brickBreaker.Score + " • Reward tickets earned", _bodyStyle); }
            else GUI.Label(new Rect(0f, height - 30f, width, 22f), "Arrow keys move the paddle. The ball speeds up slightly as bricks are broken.", _mutedStyle);
        }

        private void DrawPong(float width, float height)
        {
            // The NEW MATCH button is not hidden during a challenge or championship.
            GUI.Label(new Rect(0f, 0f, width, 34f), "PONG", _titleStyle); GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "UP / DOWN arrows move your paddle. First to 7 points wins.", _subtitleStyle);
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }
            if (ArcadeButton(new Rect(88f, 68f, 104f, 30f), "NEW MATCH", _smallButtonStyle)) StartPong();
            // The score sits in the middle 28% of the width, from 36% to 64%.
            GUI.Label(new Rect(width*.36f, 68f, width*.28f, 30f), _pong.PlayerScore + "    :    " + _pong.AiScore, _titleStyle); GUI.Label(new Rect(width-190f,70f,180f,24f), "Best: " + _bestPongScore, _mutedStyle);
            Rect board = new Rect(30f,112f,width-60f,Mathf.Max(250f,height-158f)); DrawArcadeBoardFrame(board,new Color(.39f,.79f,1f,1f),4f); GUI.DrawTexture(board,_snakeBoardTexture);
            // The centre net is 20 dashes. Each is board.height/42 tall at a spacing of
            // board.height/20, so each dash fills a little under half its slot.
            GUI.color=_themeAccent; for(int i=0;i<20;i++) GUI.DrawTexture(new Rect(board.x+board.width*.5f-1f,board.y+i*board.height/20f,2f,board.height/42f),_solidTexture); GUI.color=Color.white;
            // Both paddles are 14 units tall and centred on their Y by subtracting 7. The player
            // sits at 3 and the AI at 94.8, and the ball is centred the same way.
            Rect playerRect=ArenaRect(board,3f,_pong.PlayerY-7f,2.2f,14f), aiRect=ArenaRect(board,94.8f,_pong.AiY-7f,2.2f,14f), ball=ArenaRect(board,_pong.BallX-1.1f,_pong.BallY-1.1f,2.2f,2.2f);
            GUI.DrawTexture(playerRect,_snakeHeadTexture); GUI.DrawTexture(aiRect,_escapeMonsterTexture); GUI.DrawTexture(ball,_snakeFoodTexture);
            // PlayerWon picks the heading, and the final score is shown for both a win and a loss.
            if(_pong.IsGameOver){ Rect p=new Rect(board.x+board.width*.2f,board.y+board.height*.37f,board.width*.6f,82f); GUI.Box(p,GUIContent.none,_panelStyle); GUI.Label(new Rect(p.x+8f,p.y+5f,p.width-16f,32f),_pong.PlayerWon ? "YOU WIN!" : "MATCH OVER",_titleStyle); GUI.Label(new Rect(p.x+8f,p.y+43f,p.width-16f,24f),"Final score "+_pong.PlayerScore+" - "+_pong.AiScore,_bodyStyle); }
            else GUI.Label(new Rect(0f,height-30f,width,22f),"Keep the ball in play. The opponent tracks the ball but can be beaten.",_mutedStyle);
        }
    }
}
