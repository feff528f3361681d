/*
 * Draws two arcade screens with Unity's immediate-mode GUI, the championship menu and the Circle
 * Conquest map, and handles drag-to-aim input for Scrap Putt. Scrap Putt aiming follows a press on
 * the ball, the drag and the release through IMGUI hot control. It then converts the release point
 * to world space and passes the offset from the ball to the game's Launch. The coordinate helpers
 * share one centered bounds rectangle and flip y, so world y grows upward while screen y grows
 * downward. The championship and conquest views read and change controller fields such as
 * _championshipActive, _challengeActive and _view on each GUI pass, and they change game state
 * from button clicks.
 */
using System;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Runs once per GUI event and acts as a small state machine over _scrapPuttAiming: a press
        /// near the ball starts aiming, drags move the drag point, and a release launches the ball
        /// or cancels the shot. Hot control ties all three events to the same control.
        /// </summary>
        private void HandleScrapPuttAim(Rect canvas, float scale)
        {
            Event current = Event.current;
            // When a shot is not allowed, an aim already in progress is cleared on the next
            // release, or at once when there is no event, so hotControl is not left captured by a
            // control that can no longer finish.
            if (current == null || _scrapPutt.IsGameOver || _scrapPutt.IsHoleComplete || !_scrapPutt.CanShoot)
            {
                if (_scrapPuttAiming && (current == null || current.type == EventType.MouseUp))
                {
                    _scrapPuttAiming = false;
                    GUIUtility.hotControl = 0;
                }

                return;
            }

            // The hint together with the position of this call in the GUI pass gives the same ID
            // on every pass. That is what lets the later drag and release events be matched
            // against GUIUtility.hotControl.
            int controlId = GUIUtility.GetControlID("ScrapPuttAim".GetHashCode(), FocusType.Passive, canvas);
            Vector2 ballScreen = ScrapPuttWorldToScreen(_scrapPutt.BallPosition, canvas, scale);
            // The grab radius grows with scale but never drops below 22 pixels; at scale 1 it is
            // 22, and at scale 2 it is 36. The press must also fall inside the canvas.
            if (current.type == EventType.MouseDown && current.button == 0 && canvas.Contains(current.mousePosition) && Vector2.Distance(current.mousePosition, ballScreen) <= Mathf.Max(22f, scale * 18f))
            {
                _scrapPuttAiming = true;
                _scrapPuttDragPoint = current.mousePosition;
                // The drag point follows the cursor, while the start point stays fixed so the
                // release can be measured against where the press began.
                _scrapPuttAimStartPoint = current.mousePosition;
                GUIUtility.hotControl = controlId;
                // Consuming the event keeps other controls drawn later in this pass from also
                // reacting to the same click.
                current.Use();
                return;
            }

            // The hotControl check makes sure this drag belongs to the press this control
            // captured, not to some other widget.
            if (_scrapPuttAiming && GUIUtility.hotControl == controlId && current.type == EventType.MouseDrag)
            {
                _scrapPuttDragPoint = current.mousePosition;
                current.Use();
                return;
            }

            if (_scrapPuttAiming && GUIUtility.hotControl == controlId && current.type == EventType.MouseUp)
            {
                _scrapPuttDragPoint = current.mousePosition;
                // The release point is converted into world units, so the direction runs from the
                // ball toward the cursor, and its length is the world distance between them.
                Vector2 endpoint = ScrapPuttScreenToWorld(current.mousePosition, canvas, scale);
                Vector2 direction = endpoint - _scrapPutt.BallPosition;
                // A release within 6 screen pixels of the press point counts as a cancelled shot:
                // aiming still ends below, but Launch is not called.
                if (Vector2.Distance(current.mousePosition, _scrapPuttAimStartPoint) >= 6f)
                {
                    _scrapPutt.Launch(direction);
                }

                _scrapPuttAiming = false;
                GUIUtility.hotControl = 0;
                current.Use();
            }
        }

        /// <summary>
        /// Scales world units by scale and offsets them into the centered bounds. World y is
        /// measured up from the bottom, so y = 0 lands on the bottom edge of the bounds and y =
        /// WorldHeight lands on the top edge.
        /// </summary>
        private Vector2 ScrapPuttWorldToScreen(Vector2 world, Rect canvas, float scale)
        {
            Rect bounds = ScrapPuttWorldBounds(canvas, scale);
            return new Vector2(bounds.x + (world.x * scale), bounds.y + ((ScrapPuttGame.WorldHeight - world.y) * scale));
        }

        /// <summary>
        /// The exact inverse of ScrapPuttWorldToScreen; it divides by scale, so scale must not be
        /// zero.
        /// </summary>
        private Vector2 ScrapPuttScreenToWorld(Vector2 screen, Rect canvas, float scale)
        {
            Rect bounds = ScrapPuttWorldBounds(canvas, scale);
            return new Vector2((screen.x - bounds.x) / scale, ScrapPuttGame.WorldHeight - ((screen.y - bounds.y) / scale));
        }

        /// <summary>
        /// Centers the scaled world inside the canvas. For example, a canvas 800 wide holding a
        /// world that is 600 wide after scaling gets an x offset of 100. If the world is larger
        /// than the canvas, the offset goes negative and the bounds spill past the canvas edges.
        /// </summary>
        private Rect ScrapPuttWorldBounds(Rect canvas, float scale)
        {
            float width = ScrapPuttGame.WorldWidth * scale;
            float height = ScrapPuttGame.WorldHeight * scale;
            return new Rect(canvas.x + ((canvas.width - width) * 0.5f), canvas.y + ((canvas.height - height) * 0.5f), width, height);
        }

        /// <summary>
        /// Uses world.yMax because, after the y flip, the world rectangle's highest edge becomes
        /// its top edge on screen.
        /// </summary>
        private Rect ScrapPuttWorldRect(Rect world, Rect canvas, float scale)
        {
            Rect bounds = ScrapPuttWorldBounds(canvas, scale);
            return new Rect(bounds.x + (world.x * scale), bounds.y + ((ScrapPuttGame.WorldHeight - world.yMax) * scale), world.width * scale, world.height * scale);
        }

    /// <summary>
    /// Lays out the championship screen at fixed pixel rows. It shows the lifetime stats, then
    /// either a start button or the current round's controls, then one row per drawn game in
    /// _championshipDeck.
    /// </summary>
    private void DrawArcadeChampionship(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 36f), "ARCADE CHAMPIONSHIP", _titleStyle);
        GUI.Label(new Rect(2f, 37f, width - 4f, 24f), "Five rounds across Puzzle, Action, Survival, Strategy, and Precision. Results and medals save locally.", _subtitleStyle);
        // BACK during an active run abandons it the same way ABANDON RUN does. It then leaves the
        // screen and saves stats, so the abandonment is recorded.
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            if (_championshipActive)
            {
                _championshipActive = false;
                _championshipAwaitingNext = false;
                _championshipRunComplete = true;
                _championshipMessage = "Championship abandoned. No completion medal awarded; earned game rewards are kept.";
            }
            ReturnHome();
            SaveStats();
            return;
        }

        GUI.Box(new Rect(0f, 110f, width, 76f), GUIContent.none, _panelStyle);
        GUI.Label(new Rect(14f, 119f, width - 28f, 24f), "CHAMPIONSHIPS " + _championshipsCompleted + "   •   PERFECT RUNS " + _championshipPerfectRuns, _bodyStyle);
        GUI.Label(new Rect(14f, 148f, width - 28f, 25f), "Best score " + _championshipBestScore + "   •   Best wins " + _championshipBestWins + "/5   •   Lifetime points " + _championshipLifetimePoints, _mutedStyle);

        // When no run is active, the message area repeats the last run's closing message if one
        // finished, or shows the intro text otherwise.
        if (!_championshipActive)
        {
            GUI.Label(new Rect(0f, 203f, width, 48f), _championshipRunComplete ? _championshipMessage : "Each tournament draws one game from five different categories. Earn bronze, silver, gold, or master medals.", _bodyStyle);
            if (ArcadeButton(new Rect(0f, 261f, 248f, 40f), _championshipRunComplete ? "PLAY ANOTHER CHAMPIONSHIP" : "START CHAMPIONSHIP", _buttonStyle))
            {
                StartChampionship();
            }
        }
        else
        {
            GUI.Box(new Rect(0f, 198f, width, 72f), GUIContent.none, _panelStyle);
            // The round shown is capped at 5, so a stage counter that has moved past the last
            // round still reads 5/5.
            GUI.Label(new Rect(12f, 205f, width - 24f, 23f), "ROUND " + Math.Min(5, _championshipStage) + "/5  •  WINS " + _championshipWins + "  •  SCORE " + _championshipRunScore, _bodyStyle);
            GUI.Label(new Rect(12f, 234f, width - 24f, 28f), _championshipMessage, _mutedStyle);
            // The next-round and abandon buttons appear only between rounds and only while rounds
            // remain. While a round is being played, neither button is drawn.
            if (_championshipAwaitingNext && _championshipStage < 5)
            {
                if (ArcadeButton(new Rect(0f, 284f, 210f, 36f), "NEXT ROUND  »", _buttonStyle))
                {
                    LaunchNextChampionshipRound();
                }
                // Unlike BACK, abandoning here keeps the player on this screen so they can read
                // the message and start another run.
                if (ArcadeButton(new Rect(220f, 284f, 150f, 36f), "ABANDON RUN", _smallButtonStyle))
                {
                    _championshipActive = false;
                    _championshipAwaitingNext = false;
                    _championshipRunComplete = true;
                    _championshipMessage = "Championship abandoned. No completion medal awarded; earned game rewards are kept.";
                    SaveStats();
                }
            }
        }

        GUI.Label(new Rect(0f, 341f, width, 24f), "TOURNAMENT LINEUP", _bodyStyle);
        // Lineup rows are 36 pixels tall and sit 42 apart, which leaves a 6-pixel gap between
        // panels.
        float y = 369f;
        for (int i = 0; i < _championshipDeck.Count; i++)
        {
            // Stage is 1-based and deck indices are 0-based, hence i + 1. Otherwise every round
            // with a recorded result reads FINISHED, the last one of a completed run included,
            // and the rest read UP NEXT.
            string status = _championshipActive && i + 1 == _championshipStage ? (_championshipAwaitingNext ? "ROUND COMPLETE" : "PLAYING NOW") : (i < _championshipResults.Count ? "FINISHED" : "UP NEXT");
            GUI.Box(new Rect(0f, y, width, 36f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, y + 6f, width * 0.55f, 24f), (i + 1) + ".  " + GetChallengeGameName(_championshipDeck[i]), _bodyStyle);
            GUI.Label(new Rect(width * 0.6f, y + 6f, width * 0.37f, 24f), status, _mutedStyle);
            y += 42f;
        }
        GUI.Label(new Rect(0f, height - 30f, width - 2f, 24f), "Awards: bronze 1–2 wins • silver 3 wins • gold 4 wins • master 5 wins", _mutedStyle);
    }

    /// <summary>
    /// Draws the conquest campaign in three bands: a header with the controls and resource tokens,
    /// the territory map on the left, and a command sidebar on the right. Clicks on circles and
    /// buttons are sent to _circleConquest, and each time its Message is copied into
    /// _circleUiMessage for display.
    /// </summary>
    private void DrawCircleConquest(float width, float height)
    {
        GUI.Label(new Rect(0f, 0f, width, 34f), "CIRCLE CONQUEST  •  SCRAP KINGDOMS", _titleStyle);
        GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Expand through connected circles, gather resources, raise an army, and conquer the Iron Crown.", _subtitleStyle);
        // Inside a challenge, BACK returns to the challenge screen with the next step pending
        // instead of going home, so the challenge flow carries on.
        if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
        {
            if (_challengeActive)
            {
                _challengeAwaitingNext = true;
                _view = ArcadeView.ChallengeMode;
                return;
            }

            ReturnHome();
            return;
        }
        // A new campaign can only be started freely outside challenge and championship runs, since
        // those modes start the game themselves.
        if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 132f, 30f), "NEW CAMPAIGN", _smallButtonStyle))
        {
            StartCircleConquest();
            return;
        }

        GUI.Label(new Rect(232f, 71f, width - 232f, 24f), "CAPTURED " + _circleConquest.TerritoriesCaptured + "  •  SCORE " + _circleConquest.Score + "  •  OWNED " + _circleConquest.PlayerTerritories + "/" + 15, _bodyStyle);

        // The map takes about two thirds of the width, but at least 520 and at most the width
        // minus 280, which keeps room for the sidebar. For example, a width of 1000 gives 660,
        // which is inside the range 520 to 720.
        float mapWidth = Mathf.Clamp(width * 0.66f, 520f, width - 280f);
        float resourceY = 108f;
        GUI.Box(new Rect(0f, resourceY, width, 31f), GUIContent.none, _panelStyle);
        float resourceGap = 7f;
        // Four tokens share the width after 10 pixels of padding on each side and three 7-pixel
        // gaps. A width of 1000 gives (1000 - 20 - 21) / 4 = 239.75 per token, never less than 90.
        float resourceCellWidth = Mathf.Max(90f, (width - 20f - resourceGap * 3f) / 4f);
        int[] resourceValues = { _circleConquest.Food, _circleConquest.Wood, _circleConquest.Iron, _circleConquest.Gold };
        string[] resourceNames = { "FOOD", "WOOD", "IRON", "GOLD" };
        Color[] resourceColors = { new Color(0.39f, 0.87f, 0.42f), new Color(0.76f, 0.55f, 0.30f), new Color(0.60f, 0.75f, 0.83f), new Color(1f, 0.78f, 0.28f) };
        // Each token is its resource color at 0.16 alpha, with a 3-pixel solid strip of the full
        // color on its left edge.
        for (int r = 0; r < 4; r++)
        {
            Rect token = new Rect(10f + r * (resourceCellWidth + resourceGap), resourceY + 3f, resourceCellWidth, 25f);
            GUI.color = new Color(resourceColors[r].r, resourceColors[r].g, resourceColors[r].b, 0.16f);
            GUI.DrawTexture(token, _solidTexture);
            GUI.color = resourceColors[r];
            GUI.DrawTexture(new Rect(token.x, token.y, 3f, token.height), _solidTexture);
            GUI.color = Color.white;
            GUI.Label(new Rect(token.x + 9f, token.y + 3f, token.width - 14f, 20f), resourceNames[r] + "  " + resourceValues[r], _bodyStyle);
        }

        float mapY = 146f;
        float mapHeight = Mathf.Max(300f, height - mapY - 38f);
        Rect mapRect = new Rect(0f, mapY, mapWidth, mapHeight);
        DrawArcadeBoardFrame(mapRect, new Color(0.27f, 0.88f, 0.73f, 1f), 4f);
        // The current GUI color is saved because the background layers below tint it several times
        // before it is restored.
        Color baseMap = GUI.color;
        GUI.color = new Color(0.035f, 0.12f, 0.17f, 1f);
        GUI.DrawTexture(mapRect, _solidTexture);
        GUI.color = new Color(0.22f, 0.55f, 0.65f, 0.22f);
        // The star streaks come from fixed multipliers taken modulo the inner map size, so the
        // pattern is the same on every frame and stays inside the map. The Max(1) guard keeps the
        // modulus positive on a very small map.
        for (int star = 0; star < 16; star++)
        {
            float x = mapRect.x + 15f + (star * 71f + 21f) % Mathf.Max(1f, mapRect.width - 30f);
            float y = mapRect.y + 18f + (star * 43f + 11f) % Mathf.Max(1f, mapRect.height - 38f);
            GUI.DrawTexture(new Rect(x, y, 12f + (star % 4) * 4f, 1f), _solidTexture);
            GUI.DrawTexture(new Rect(x + 4f, y + 3f, 8f + (star % 3) * 3f, 1f), _solidTexture);
        }
        GUI.color = new Color(0.14f, 0.32f, 0.38f, 0.22f);
        // Seven vertical lines split the map into eight columns, and the next loop's five
        // horizontal lines split it into six rows.
        for (int grid = 1; grid < 8; grid++)
        {
            GUI.DrawTexture(new Rect(mapRect.x + mapRect.width * grid / 8f, mapRect.y + 5f, 1f, mapRect.height - 10f), _solidTexture);
        }
        for (int grid = 1; grid < 6; grid++)
        {
            GUI.DrawTexture(new Rect(mapRect.x + 5f, mapRect.y + mapRect.height * grid / 6f, mapRect.width - 10f, 1f), _solidTexture);
        }
        GUI.color = baseMap;
        GUI.Box(mapRect, GUIContent.none, _panelStyle);

        // Connections are drawn before the territory circles so the circles cover the line ends.
        // Edges whose endpoints the game cannot find are skipped.
        for (int edge = 0; edge < CircleConquestGame.ConnectionCount; edge++)
        {
            CircleConquestTerritory from = _circleConquest.GetTerritory(CircleConquestGame.EdgeFrom(edge));
            CircleConquestTerritory to = _circleConquest.GetTerritory(CircleConquestGame.EdgeTo(edge));
            if (from == null || to == null)
            {
                continue;
            }

            Vector2 start = CircleConquestMapPoint(from, mapRect);
            Vector2 end = CircleConquestMapPoint(to, mapRect);
            Color link = from.Revealed && to.Revealed ? new Color(0.53f, 0.72f, 0.77f, 0.9f) : new Color(0.22f, 0.38f, 0.43f, 0.50f);
            // A dark copy offset by (1.5, 2) is drawn first as a drop shadow under the real line.
            // Links between two revealed territories are brighter and thicker.
            DrawDottedLine(start + new Vector2(1.5f, 2f), end + new Vector2(1.5f, 2f), new Color(0.01f, 0.04f, 0.06f, 0.72f), 4f);
            DrawDottedLine(start, end, link, from.Revealed && to.Revealed ? 2.6f : 1.6f);
            Vector2 middle = Vector2.Lerp(start, end, 0.5f);
            // The dot at the midpoint of the link is teal if either end is owned by the player.
            // Otherwise it is red if either end is owned by the rival, and pale if neither is.
            GUI.color = from.Owner == 1 || to.Owner == 1 ? new Color(0.24f, 0.90f, 0.74f, 0.75f) : (from.Owner == 2 || to.Owner == 2 ? new Color(1f, 0.34f, 0.37f, 0.55f) : new Color(0.75f, 0.84f, 0.84f, 0.35f));
            GUI.DrawTexture(new Rect(middle.x - 2f, middle.y - 2f, 4f, 4f), _circleTexture);
            GUI.color = Color.white;
        }

        for (int i = 0; i < _circleConquest.Territories.Count; i++)
        {
            CircleConquestTerritory territory = _circleConquest.Territories[i];
            Vector2 center = CircleConquestMapPoint(territory, mapRect);
            // circleSize is a radius that follows the map size, clamped between 20 and 27. A 660
            // by 500 map gives min(24.4, 27.8) = 24.4.
            float circleSize = Mathf.Clamp(Mathf.Min(mapWidth / 27f, mapHeight / 18f), 20f, 27f);
            Rect circle = new Rect(center.x - circleSize, center.y - circleSize, circleSize * 2f, circleSize * 2f);
            Color old = GUI.color;
            // The selection halo is drawn first and 4 pixels larger on every side, so only a gold
            // rim shows around the circle drawn on top of it.
            if (territory.Id == _circleConquest.SelectedTerritory)
            {
                GUI.color = new Color(1f, 0.82f, 0.24f, 0.95f);
                GUI.DrawTexture(new Rect(circle.x - 4f, circle.y - 4f, circle.width + 8f, circle.height + 8f), _circleTexture);
            }
            Color fill;
            // Unrevealed territories get a dark fill whatever their owner, so the owner is not
            // shown through the fog.
            if (!territory.Revealed) fill = new Color(0.15f, 0.19f, 0.22f, 0.98f);
            else if (territory.Owner == 1) fill = new Color(0.12f, 0.68f, 0.53f, 1f);
            else if (territory.Owner == 2) fill = new Color(0.82f, 0.25f, 0.29f, 1f);
            else if (territory.Owner == 3) fill = new Color(0.59f, 0.30f, 0.84f, 1f);
            else fill = new Color(0.40f, 0.48f, 0.43f, 1f);
            // The circle is built in layers: an offset shadow, a colored disk 2 pixels larger,
            // then a dark disk inset 3 pixels. Together they leave a ring of the owner color.
            GUI.color = new Color(0.005f, 0.025f, 0.035f, 0.65f);
            GUI.DrawTexture(new Rect(circle.x + 3f, circle.y + 4f, circle.width, circle.height), _circleTexture);
            GUI.color = fill;
            GUI.DrawTexture(new Rect(circle.x - 2f, circle.y - 2f, circle.width + 4f, circle.height + 4f), _circleTexture);
            GUI.color = new Color(0.08f, 0.16f, 0.19f, territory.Revealed ? 0.92f : 0.98f);
            GUI.DrawTexture(new Rect(circle.x + 3f, circle.y + 3f, circle.width - 6f, circle.height - 6f), _circleTexture);
            DrawCircleConquestTerrainArt(circle, territory, fill);
            // The rotating sparks only animate when reduce-motion and performance mode are both
            // off. The eight sparks are spaced π/4 rad apart.
            if (territory.Id == _circleConquest.SelectedTerritory && !_reduceMotion && !_performanceMode)
            {
                float spin = Time.unscaledTime * 0.8f;
                for (int spark = 0; spark < 8; spark++)
                {
                    float angle = spark * (Mathf.PI / 4f) + spin;
                    Vector2 sparkPosition = circle.center + new Vector2(Mathf.Cos(angle) * circleSize * 0.91f, Mathf.Sin(angle) * circleSize * 0.91f);
                    // Each spark's phase is shifted by an eighth, so the brightening pulse runs
                    // around the ring.
                    GUI.color = Color.Lerp(new Color(1f, 0.78f, 0.24f, 0.30f), new Color(1f, 0.97f, 0.70f, 0.9f), Mathf.Repeat(spark * 0.125f + Time.unscaledTime * 0.3f, 1f));
                    GUI.DrawTexture(new Rect(sparkPosition.x - 2.2f, sparkPosition.y - 2.2f, 4.4f, 4.4f), _circleTexture);
                }
            }
            GUI.color = old;
            // An invisible button covers the circle. The click passes the current send-all and
            // move-mode toggles to the game, and the game's message is copied right after so the
            // status box shows the result of this click.
            if (ArcadeButton(circle, GUIContent.none, GUIStyle.none))
            {
                _circleConquest.ClickTerritory(territory.Id, _circleSendAll, _circleMoveMode);
                _circleUiMessage = _circleConquest.Message;
            }
            string glyph = territory.Revealed ? CircleConquestGame.TerritoryGlyph(territory.Type) : "?";
            string label = territory.Revealed ? (territory.Owner == 3 ? "BOSS" : (territory.Owner == 2 ? "RIVAL" : (territory.Owner == 1 ? "YOU" : ""))) : "???";
            GUI.Label(new Rect(circle.x, circle.y + 2f, circle.width, 22f), glyph, _escapeLabelStyle);
            // Neutral territories show their garrison with a G prefix, owned ones show their unit
            // count with a U prefix, and unrevealed ones show the ??? owner label.
            GUI.Label(new Rect(circle.x - 3f, circle.y + 22f, circle.width + 6f, 16f), territory.Revealed ? (territory.Owner == 0 ? "G" + territory.Garrison : "U" + territory.UnitCount) : label, _mutedStyle);
        }

        GUI.Label(new Rect(mapRect.x + 8f, mapRect.yMax - 23f, mapRect.width - 16f, 18f), "YOU: teal   RIVAL: red   IRON CROWN: violet   Neutral: green-grey", _mutedStyle);

        // The sidebar begins 12 pixels to the right of the map. Its width is at least 250 even if
        // that runs past the screen width.
        float sidebarWidth = mapWidth + 12f;
        float panelWidth = Mathf.Max(250f, width - sidebarWidth);
        float panelY = 146f;
        float panelHeight = Mathf.Max(300f, height - panelY - 38f);
        GUI.Box(new Rect(sidebarWidth, panelY, panelWidth, panelHeight), GUIContent.none, _panelStyle);
        GUI.color = new Color(0.23f, 0.88f, 0.73f, 0.95f);
        GUI.DrawTexture(new Rect(sidebarWidth + 1f, panelY + 1f, 4f, 31f), _solidTexture);
        GUI.color = Color.white;
        GUI.Label(new Rect(sidebarWidth + 10f, panelY + 8f, panelWidth - 20f, 25f), "KINGDOM COMMAND", _bodyStyle);
        GUI.color = new Color(0.25f, 0.47f, 0.51f, 0.6f);
        GUI.DrawTexture(new Rect(sidebarWidth + 10f, panelY + 33f, panelWidth - 20f, 1f), _solidTexture);
        GUI.color = Color.white;
        // The selected id may not match any territory, for example when nothing is selected yet,
        // so the detail block is skipped when the lookup gives null.
        CircleConquestTerritory selected = _circleConquest.GetTerritory(_circleConquest.SelectedTerritory);
        if (selected != null)
        {
            GUI.Label(new Rect(sidebarWidth + 10f, panelY + 38f, panelWidth - 20f, 25f), selected.Name + (selected.Revealed ? "  •  " + CircleConquestGame.TerrainName(selected.Type) : ""), _bodyStyle);
            GUI.Label(new Rect(sidebarWidth + 10f, panelY + 64f, panelWidth - 20f, 22f), "Owner: " + CircleConquestGame.OwnerName(selected.Owner) + "  •  Market " + selected.MarketLevel, _mutedStyle);
            GUI.Label(new Rect(sidebarWidth + 10f, panelY + 87f, panelWidth - 20f, 22f), "Army: " + selected.UnitCount + " units  •  Fort " + selected.FortLevel, _mutedStyle);
            GUI.Label(new Rect(sidebarWidth + 10f, panelY + 111f, panelWidth - 20f, 24f), "Militia " + selected.Militia + "  •  Archers " + selected.Archers, _mutedStyle);
            GUI.Label(new Rect(sidebarWidth + 10f, panelY + 133f, panelWidth - 20f, 24f), "Knights " + selected.Knights + "  •  Siege " + selected.Siege, _mutedStyle);
            Rect compositionTrack = new Rect(sidebarWidth + 10f, panelY + 154f, panelWidth - 20f, 5f);
            GUI.color = new Color(0.03f, 0.06f, 0.07f, 1f);
            GUI.DrawTexture(compositionTrack, _solidTexture);
            // Each unit type gets a share of the bar in proportion to its count. For example, 6
            // militia out of 10 units on a 200-pixel track fill 120 pixels. Dividing by at least 1
            // means an empty army draws nothing instead of dividing by zero.
            int totalUnits = Math.Max(1, selected.UnitCount);
            float unitX = compositionTrack.x;
            int[] quantities = { selected.Militia, selected.Archers, selected.Knights, selected.Siege };
            Color[] colors = { new Color(0.24f, 0.80f, 0.62f), new Color(0.45f, 0.75f, 1f), new Color(1f, 0.73f, 0.29f), new Color(0.95f, 0.43f, 0.34f) };
            for (int part = 0; part < quantities.Length; part++)
            {
                float segmentWidth = compositionTrack.width * quantities[part] / totalUnits;
                GUI.color = colors[part];
                if (segmentWidth > 0f)
                {
                    GUI.DrawTexture(new Rect(unitX, compositionTrack.y, segmentWidth, compositionTrack.height), _solidTexture);
                }
                unitX += segmentWidth;
            }
            GUI.color = Color.white;
            // Recruiting, building and the mode toggles are offered only on the player's own
            // territories and only while the campaign is still running.
            if (selected.Owner == 1 && !_circleConquest.IsGameOver)
            {
                float actionWidth = (panelWidth - 30f) / 2f;
                float left = sidebarWidth + 10f;
                float right = left + actionWidth + 10f;
                float row = panelY + 166f;
                // The index passed to Recruit follows the button order: 0 militia, 1 archer, 2
                // knight, 3 siege.
                if (ArcadeButton(new Rect(left, row, actionWidth, 32f), "MILITIA +2", _smallButtonStyle)) { _circleConquest.Recruit(0); _circleUiMessage = _circleConquest.Message; }
                if (ArcadeButton(new Rect(right, row, actionWidth, 32f), "ARCHER +1", _smallButtonStyle)) { _circleConquest.Recruit(1); _circleUiMessage = _circleConquest.Message; }
                row += 36f;
                if (ArcadeButton(new Rect(left, row, actionWidth, 32f), "KNIGHT +1", _smallButtonStyle)) { _circleConquest.Recruit(2); _circleUiMessage = _circleConquest.Message; }
                if (ArcadeButton(new Rect(right, row, actionWidth, 32f), "SIEGE +1", _smallButtonStyle)) { _circleConquest.Recruit(3); _circleUiMessage = _circleConquest.Message; }
                row += 36f;
                if (ArcadeButton(new Rect(left, row, actionWidth, 32f), "BUILD FORT", _smallButtonStyle)) { _circleConquest.BuildFort(); _circleUiMessage = _circleConquest.Message; }
                if (ArcadeButton(new Rect(right, row, actionWidth, 32f), "BUILD MARKET", _smallButtonStyle)) { _circleConquest.BuildMarket(); _circleUiMessage = _circleConquest.Message; }
                row += 36f;
                // These two toggles only change controller fields. They take effect through the
                // next ClickTerritory call, which receives them as arguments.
                if (ArcadeButton(new Rect(left, row, actionWidth, 32f), _circleSendAll ? "SEND ALL" : "SEND HALF", _smallButtonStyle))
                {
                    _circleSendAll = !_circleSendAll;
                    _circleUiMessage = _circleSendAll ? "Commit/move mode sends ALL available units." : "Commit/move mode sends HALF and preserves a reserve.";
                }
                if (ArcadeButton(new Rect(right, row, actionWidth, 32f), _circleMoveMode ? "MOVE MODE" : "ATTACK MODE", _smallButtonStyle))
                {
                    _circleMoveMode = !_circleMoveMode;
                    _circleUiMessage = _circleMoveMode ? "Move mode: choose an adjacent owned circle to redeploy troops." : "Attack mode: choose an adjacent neutral or rival circle.";
                }
                GUI.Label(new Rect(sidebarWidth + 10f, panelY + 310f, panelWidth - 20f, 48f), "Markets improve passive income. Forts and terrain strengthen defense. Failed attacks can retreat surviving troops; use MOVE MODE to reinforce a frontier.", _mutedStyle);
            }
            else
            {
                GUI.Label(new Rect(sidebarWidth + 10f, panelY + 166f, panelWidth - 20f, 76f), "Select one of your teal circles to recruit or build. Only adjacent circles can be attacked.", _mutedStyle);
            }
        }
        // The status box is anchored to the bottom of the sidebar panel, so it stays in place when
        // the window height changes.
        Rect statusRect = new Rect(sidebarWidth + 8f, panelY + panelHeight - 104f, panelWidth - 16f, 92f);
        GUI.Box(statusRect, GUIContent.none, _panelStyle);
        // A win with at least one boss defeated reads as conquering the Iron Crown. Any other win
        // reads as a completed challenge objective.
        string kingdomStatus = _circleConquest.IsGameOver ? (_circleConquest.IsWon ? (_circleConquest.BossesDefeated > 0 ? "IRON CROWN CONQUERED!" : "CHALLENGE OBJECTIVE COMPLETE!") : "YOUR KINGDOM HAS FALLEN") : "KINGDOM STATUS";
        GUI.Label(new Rect(sidebarWidth + 16f, panelY + panelHeight - 98f, panelWidth - 32f, 24f), kingdomStatus, _bodyStyle);
        GUI.Label(new Rect(sidebarWidth + 16f, panelY + panelHeight - 74f, panelWidth - 32f, 45f), _circleUiMessage, _mutedStyle);
        // PLAY AGAIN sits just above the status box and, like NEW CAMPAIGN, is offered only
        // outside challenge and championship runs.
        if (_circleConquest.IsGameOver && !_challengeActive && !_championshipActive && ArcadeButton(new Rect(sidebarWidth + 12f, panelY + panelHeight - 148f, panelWidth - 24f, 34f), "PLAY AGAIN", _buttonStyle))
        {
            StartCircleConquest();
            return;
        }

        GUI.Label(new Rect(0f, height - 28f, width, 22f), "Best captures: " + _bestCircleConquestTerritories + " • Best score: " + _bestCircleConquestScore + " • R.E.P.O. continues running while the arcade is open.", _mutedStyle);
    }

        /// <summary>
        /// Maps a territory's MapPosition onto the map rectangle after insetting each side, so a
        /// position of 0 or 1 lands on the inset edge and not on the frame. For a 660-wide map the
        /// inset is min(38, 52.8) = 38 and the inner span is 584, so an x of 0.5 lands 330 pixels
        /// from the left edge.
        /// </summary>
        private Vector2 CircleConquestMapPoint(CircleConquestTerritory territory, Rect mapRect)
        {
            float inset = Mathf.Min(38f, mapRect.width * 0.08f);
            float verticalInset = Mathf.Min(39f, mapRect.height * 0.09f);
            return new Vector2(mapRect.x + inset + territory.MapPosition.x * Mathf.Max(1f, mapRect.width - inset * 2f), mapRect.y + verticalInset + territory.MapPosition.y * Mathf.Max(1f, mapRect.height - verticalInset * 2f));
        }
    }
}
