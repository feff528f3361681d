/*
 * Draws the Scrap Putt minigame and the Scrapshot block and bot sprites with Unity's
 * immediate-mode GUI, building each picture from tinted copies of a solid texture and a circle
 * texture. Each drawing method saves GUI.color on entry and sets it back before returning, so
 * callers keep their own tint. DrawScrapPutt lays out a header, a scaled board, a footer and
 * buttons. It maps positions between world and screen through the ScrapPuttWorld helpers using one
 * shared scale, then passes the same board and scale to HandleScrapPuttAim so input is read in the
 * same space the picture uses.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Paints one block as layers over rect: a dark drop shadow, the shadow colour as a border,
        /// the inset fill, then a top and left highlight strip. The Material value chooses the
        /// palette and then a separate set of surface details. A health bar is added only after the
        /// block has taken damage.
        /// </summary>
        private void DrawScrapshotBlockArt(Rect rect, ScrapshotBlock block)
        {
            var oldColor = GUI.color;
            Color fill, highlight, shadow;
            // Materials 1 to 3 have their own palettes and any other value falls to the default
            // palette. Material 2's fill has alpha 0.55, so whatever lies behind it shows through.
            switch (block.Material)
            {
                case 1:
                    fill = new Color(0.48f, 0.55f, 0.60f, 1.0f);
                    highlight = new Color(0.73f, 0.79f, 0.81f, 1.0f);
                    shadow = new Color(0.22f, 0.29f, 0.34f, 1.0f);
                    break;
                case 2:
                    fill = new Color(0.20f, 0.68f, 0.83f, 0.55f);
                    highlight = new Color(0.72f, 0.96f, 1.0f, 0.95f);
                    shadow = new Color(0.13f, 0.39f, 0.53f, 0.9f);
                    break;
                case 3:
                    fill = new Color(0.38f, 0.45f, 0.54f, 1.0f);
                    highlight = new Color(0.79f, 0.86f, 0.93f, 1.0f);
                    shadow = new Color(0.15f, 0.20f, 0.28f, 1.0f);
                    break;
                default:
                    fill = new Color(0.66f, 0.38f, 0.20f, 1.0f);
                    highlight = new Color(0.91f, 0.64f, 0.36f, 1.0f);
                    shadow = new Color(0.33f, 0.17f, 0.10f, 1.0f);
                    break;
            }

            // The shadow is offset 3 px right and 4 px down and drawn first, so the block body
            // covers all of it except the lower-right edge.
            GUI.color = new Color(0.01f, 0.02f, 0.03f, 0.6f);
            GUI.DrawTexture(new Rect(rect.x + 3.0f, rect.y + 4.0f, rect.width, rect.height), _solidTexture);
            GUI.color = shadow;
            GUI.DrawTexture(rect, _solidTexture);
            GUI.color = fill;
            // Inset by 1.5 px on each side, so the shadow colour from the previous draw stays
            // visible as a thin border. The Max(1) keeps the size positive on very small blocks.
            GUI.DrawTexture(new Rect(rect.x + 1.5f, rect.y + 1.5f, Mathf.Max(1.0f, rect.width - 3.0f), Mathf.Max(1.0f, rect.height - 3.0f)), _solidTexture);
            GUI.color = highlight;
            // The highlight strip is 10% of the height, with a floor of 1.5 px. On a 30 px tall
            // block it is 3 px.
            GUI.DrawTexture(new Rect(rect.x + 1.0f, rect.y + 1.0f, Mathf.Max(1.0f, rect.width - 2.0f), Mathf.Max(1.5f, rect.height * 0.10f)), _solidTexture);
            GUI.DrawTexture(new Rect(rect.x + 1.0f, rect.y + 1.0f, Mathf.Max(1.5f, rect.width * 0.07f), Mathf.Max(1.0f, rect.height - 2.0f)), _solidTexture);

            // This detail chain tests 0, 1 and 2 directly, and its final branch handles every
            // other value.
            if (block.Material == 0)
            {
                GUI.color = shadow;
                for (var line = 1; line <= 2; line++)
                {
                    // The two lines sit at one third and two thirds of the height. For a block at
                    // y 100 with height 30, they fall at y 110 and y 120.
                    var y = rect.y + rect.height * line / 3.0f;
                    DrawDottedLine(new Vector2(rect.x + 2.0f, y), new Vector2(rect.xMax - 2.0f, y), shadow, 1.2f);
                }
                GUI.color = highlight;
                GUI.DrawTexture(new Rect(rect.x + 3.0f, rect.y + rect.height * 0.22f, 2.0f, 2.0f), _circleTexture);
                GUI.DrawTexture(new Rect(rect.xMax - 5.0f, rect.y + rect.height * 0.72f, 2.0f, 2.0f), _circleTexture);
            }
            else if (block.Material == 1)
            {
                GUI.color = shadow;
                // The two segments share the midpoint (0.46, 0.53) of the block, so together they
                // draw a single bent line.
                DrawDottedLine(new Vector2(rect.x + rect.width * 0.58f, rect.y + rect.height * 0.26f), new Vector2(rect.x + rect.width * 0.46f, rect.y + rect.height * 0.53f), shadow, 1.5f);
                DrawDottedLine(new Vector2(rect.x + rect.width * 0.46f, rect.y + rect.height * 0.53f), new Vector2(rect.x + rect.width * 0.60f, rect.y + rect.height * 0.78f), shadow, 1.5f);
            }
            else if (block.Material == 2)
            {
                GUI.color = new Color(0.90f, 1.0f, 1.0f, 0.8f);
                DrawDottedLine(new Vector2(rect.x + rect.width * 0.18f, rect.y + rect.height * 0.82f), new Vector2(rect.x + rect.width * 0.78f, rect.y + rect.height * 0.18f), GUI.color, 1.8f);
                GUI.DrawTexture(new Rect(rect.x + rect.width * 0.12f, rect.y + rect.height * 0.12f, 2.0f, 2.0f), _circleTexture);
            }
            else
            {
                GUI.color = shadow;
                GUI.DrawTexture(new Rect(rect.x + 2.0f, rect.y + rect.height * 0.48f, rect.width - 4.0f, Mathf.Max(2.0f, rect.height * 0.12f)), _solidTexture);
                GUI.color = highlight;
                GUI.DrawTexture(new Rect(rect.x + 3.0f, rect.y + 3.0f, 3.0f, 3.0f), _circleTexture);
                GUI.DrawTexture(new Rect(rect.xMax - 6.0f, rect.y + 3.0f, 3.0f, 3.0f), _circleTexture);
                GUI.color = new Color(0.92f, 0.98f, 1.0f, 0.62f);
                GUI.DrawTexture(new Rect(rect.x + rect.width * 0.16f, rect.y + rect.height * 0.20f, Mathf.Max(1.0f, rect.width * 0.48f), 1.0f), _solidTexture);
                GUI.DrawTexture(new Rect(rect.x + 3.0f, rect.yMax - 6.0f, 3.0f, 3.0f), _circleTexture);
                GUI.DrawTexture(new Rect(rect.xMax - 6.0f, rect.yMax - 6.0f, 3.0f, 3.0f), _circleTexture);
            }

            // The 0.01 margin stops float rounding from showing a bar on a block that is at full
            // health.
            if (block.Health < block.MaxHealth - 0.01f)
            {
                GUI.color = new Color(0.02f, 0.025f, 0.03f, 0.95f);
                GUI.DrawTexture(new Rect(rect.x, rect.y - 5.0f, rect.width, 3.0f), _solidTexture);
                // Health / MaxHealth is clamped to 0–1, and MaxHealth is floored at 0.01 so a zero
                // maximum cannot divide by zero. With 30 of 60 health the ratio is 0.5: the colour
                // is halfway from red to green and the bar is half the block width.
                GUI.color = Color.Lerp(
                    new Color(0.94f, 0.22f, 0.18f, 1.0f),
                    new Color(0.34f, 0.94f, 0.42f, 1.0f),
                    Mathf.Clamp01(block.Health / Mathf.Max(0.01f, block.MaxHealth)));
                GUI.DrawTexture(new Rect(rect.x, rect.y - 5.0f, rect.width * Mathf.Clamp01(block.Health / Mathf.Max(0.01f, block.MaxHealth)), 2.0f), _solidTexture);
            }
            GUI.color = oldColor;
        }

        /// <summary>
        /// Paints a scrap-bot or boss sprite inside rect. Every part is placed as a fraction of the
        /// rect width and height, so the sprite resizes with it. Scale is used only for the boss
        /// antenna line thickness. Unlike blocks, a bot always shows its health bar and a name and
        /// health label.
        /// </summary>
        private void DrawScrapshotBotArt(Rect rect, ScrapshotTarget target, float scale)
        {
            var oldColor = GUI.color;
            var width = rect.width;
            var height = rect.height;
            GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.48f);
            GUI.DrawTexture(new Rect(rect.x + 2.5f, rect.y + 4.0f, width, height), _solidTexture);
            // The boss extras are a faint circular aura 8 px larger on every side and two antenna
            // lines rising from the top corners. They are drawn before the body so the body covers
            // their base.
            if (target.IsBoss)
            {
                GUI.color = new Color(1.0f, 0.15f, 0.29f, 0.18f);
                GUI.DrawTexture(new Rect(rect.x - 8.0f, rect.y - 8.0f, width + 16.0f, height + 16.0f), _circleTexture);
                GUI.color = new Color(0.48f, 0.10f, 0.18f, 1.0f);
                DrawDottedLine(new Vector2(rect.x + width * 0.20f, rect.y + 4.0f), new Vector2(rect.x + width * 0.02f, rect.y - height * 0.20f), GUI.color, Mathf.Max(2.0f, scale * 0.24f));
                DrawDottedLine(new Vector2(rect.x + width * 0.80f, rect.y + 4.0f), new Vector2(rect.x + width * 0.98f, rect.y - height * 0.20f), GUI.color, Mathf.Max(2.0f, scale * 0.24f));
            }

            GUI.color = target.IsBoss
                ? new Color(0.88f, 0.17f, 0.27f, 1.0f)
                : new Color(0.91f, 0.57f, 0.19f, 1.0f);
            GUI.DrawTexture(rect, _solidTexture);
            GUI.color = new Color(0.13f, 0.19f, 0.22f, 1.0f);
            GUI.DrawTexture(new Rect(rect.x + width * 0.12f, rect.y + height * 0.10f, width * 0.76f, height * 0.20f), _solidTexture);
            GUI.color = target.IsBoss
                ? new Color(1.0f, 0.80f, 0.24f, 1.0f)
                : new Color(0.47f, 0.90f, 1.0f, 1.0f);
            // Eye size is 16% of the smaller side, with a 2 px floor. A 40×30 bot gets 4.8 px
            // eyes.
            var eye = Mathf.Max(2.0f, Mathf.Min(width, height) * 0.16f);
            if (!_reduceMotion && !_performanceMode)
            {
                // The alpha pulses between 0.16 and 0.33. Adding Position.x to the phase keeps
                // bots at different x positions from pulsing together. This animation is skipped
                // when reduce-motion or performance mode is on.
                var eyePulse = 0.16f + 0.17f * (0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 4.0f + target.Position.x));
                var eyeGlow = GUI.color;
                eyeGlow.a = eyePulse;
                DrawGlowQuad(new Rect(rect.x + width * 0.12f, rect.y + height * 0.19f, width * 0.32f, height * 0.25f), eyeGlow, 1);
                DrawGlowQuad(new Rect(rect.x + width * 0.57f, rect.y + height * 0.19f, width * 0.32f, height * 0.25f), eyeGlow, 1);
                // The eye colour is set again after the glow calls, so the eye circles below do
                // not depend on whatever GUI.color those calls leave.
                GUI.color = target.IsBoss
                    ? new Color(1.0f, 0.80f, 0.24f, 1.0f)
                    : new Color(0.47f, 0.90f, 1.0f, 1.0f);
            }
            GUI.DrawTexture(new Rect(rect.x + width * 0.18f, rect.y + height * 0.25f, eye, eye), _circleTexture);
            GUI.DrawTexture(new Rect(rect.x + width * 0.63f, rect.y + height * 0.25f, eye, eye), _circleTexture);
            GUI.color = new Color(0.035f, 0.07f, 0.09f, 1.0f);
            // The pupils are 45% of the eye size, with a 1.5 px floor, and are offset 0.04 of the
            // width and height from the eye's corner.
            GUI.DrawTexture(new Rect(rect.x + width * 0.22f, rect.y + height * 0.29f, Mathf.Max(1.5f, eye * 0.45f), Mathf.Max(1.5f, eye * 0.45f)), _circleTexture);
            GUI.DrawTexture(new Rect(rect.x + width * 0.67f, rect.y + height * 0.29f, Mathf.Max(1.5f, eye * 0.45f), Mathf.Max(1.5f, eye * 0.45f)), _circleTexture);
            GUI.color = new Color(0.07f, 0.12f, 0.14f, 1.0f);
            GUI.DrawTexture(new Rect(rect.x + width * 0.26f, rect.y + height * 0.61f, width * 0.48f, Mathf.Max(2.0f, height * 0.12f)), _solidTexture);
            GUI.color = new Color(0.87f, 0.93f, 0.94f, 1.0f);
            // The three teeth start at 32%, 45% and 58% of the width, on top of the dark mouth
            // strip drawn just before.
            for (var tooth = 0; tooth < 3; tooth++)
                GUI.DrawTexture(new Rect(rect.x + width * (0.32f + tooth * 0.13f), rect.y + height * 0.62f, Mathf.Max(1.2f, width * 0.07f), Mathf.Max(1.5f, height * 0.07f)), _solidTexture);
            GUI.color = new Color(0.08f, 0.13f, 0.16f, 1.0f);
            // Wheels are 19% of the height, with a 3 px floor. Each wheel's top sits 0.72 of a
            // wheel above the bottom edge, so 28% of it hangs below the body.
            var wheelSize = Mathf.Max(3.0f, height * 0.19f);
            GUI.DrawTexture(new Rect(rect.x + width * 0.10f, rect.yMax - wheelSize * 0.72f, wheelSize, wheelSize), _circleTexture);
            GUI.DrawTexture(new Rect(rect.xMax - width * 0.10f - wheelSize, rect.yMax - wheelSize * 0.72f, wheelSize, wheelSize), _circleTexture);
            GUI.color = new Color(0.66f, 0.75f, 0.79f, 1.0f);
            // The hub is 0.44 of the wheel and offset 0.28 into it. Since 0.28 + 0.44/2 = 0.5, it
            // is centred in the wheel on both axes. The right hub uses the same offset measured
            // from the right wheel's left edge.
            GUI.DrawTexture(new Rect(rect.x + width * 0.10f + wheelSize * 0.28f, rect.yMax - wheelSize * 0.44f, wheelSize * 0.44f, wheelSize * 0.44f), _circleTexture);
            GUI.DrawTexture(new Rect(rect.xMax - width * 0.10f - wheelSize * 0.72f, rect.yMax - wheelSize * 0.44f, wheelSize * 0.44f, wheelSize * 0.44f), _circleTexture);

            if (target.IsBoss)
            {
                GUI.color = new Color(1.0f, 0.71f, 0.22f, 1.0f);
                GUI.DrawTexture(new Rect(rect.x + width * 0.36f, rect.y - height * 0.09f, width * 0.28f, height * 0.13f), _circleTexture);
            }

            // The dark backing bar sits 9 px above the body and 1 px wider on each side. The 2 px
            // fill bar drawn inside it uses the same clamped ratio as the block health bar.
            GUI.color = new Color(0.015f, 0.025f, 0.03f, 0.95f);
            GUI.DrawTexture(new Rect(rect.x - 1.0f, rect.y - 9.0f, width + 2.0f, 4.0f), _solidTexture);
            GUI.color = Color.Lerp(
                new Color(0.95f, 0.24f, 0.18f, 1.0f),
                new Color(0.28f, 0.97f, 0.46f, 1.0f),
                Mathf.Clamp01(target.Health / Mathf.Max(0.01f, target.MaxHealth)));
            GUI.DrawTexture(new Rect(rect.x, rect.y - 8.0f, width * Mathf.Clamp01(target.Health / Mathf.Max(0.01f, target.MaxHealth)), 2.0f), _solidTexture);
            // The colour is reset before the label so the text uses the style's own colour.
            // ToString("0") rounds health to a whole number, so 12.6 shows as 13.
            GUI.color = oldColor;
            GUI.Label(new Rect(rect.x - 10.0f, rect.y - 23.0f, rect.width + 20.0f, 17.0f), target.IsBoss ? "BOSS  " + target.Health.ToString("0") : "SCRAP-BOT  " + target.Health.ToString("0"), _mutedStyle);
        }

        /// <summary>
        /// Lays out the whole Scrap Putt screen from top to bottom: title, instructions, buttons at
        /// y 68, the status line at y 101, the board from y 128, then the message line and action
        /// button at the bottom. Once the course is drawn, HandleScrapPuttAim receives the board
        /// and scale. The method returns early whenever a button switches view or restarts the
        /// game.
        /// </summary>
        private void DrawScrapPutt(float width, float height)
        {
            GUI.Label(new Rect(0.0f, 0.0f, width, 34.0f), "SCRAP PUTT  •  HOLE " + _scrapPutt.CurrentHole.ToString() + "/18", _titleStyle);
            GUI.Label(new Rect(2.0f, 35.0f, width - 4.0f, 24.0f), "Drag the ball backward to aim; release to putt. Avoid water, use bumpers, and sink the ball in as few strokes as possible.", _subtitleStyle);
            // BACK and NEW CAMPAIGN are hidden during a challenge or championship. Clearing
            // _scrapPuttAiming stops an unfinished drag from carrying over, and the return skips
            // drawing the rest of the screen once the view has changed.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(0.0f, 68.0f, 78.0f, 30.0f), "BACK", _smallButtonStyle))
            {
                _scrapPuttAiming = false;
                _view = ArcadeView.GamesLibrary;
                return;
            }

            if (_scrapPutt.IsGameOver && !_challengeActive && !_championshipActive && ArcadeButton(new Rect(88.0f, 68.0f, 142.0f, 30.0f), "NEW CAMPAIGN", _smallButtonStyle))
            {
                StartScrapPutt();
                return;
            }

            // The states are checked in order: a sunk ball reports SUNK even though the hole is
            // also complete, and CanShoot is tested only while the hole is still in play.
            var state = _scrapPutt.HoleWon
                ? "SUNK"
                : _scrapPutt.IsHoleComplete
                    ? "HOLE OVER"
                    : _scrapPutt.CanShoot
                        ? "READY TO PUTT" : "BALL MOVING";
            GUI.Label(
                new Rect(0.0f, 101.0f, width, 23.0f),
                "Course: " + _scrapPutt.CourseName + "   Par " + _scrapPutt.Par.ToString() +
                    "   Strokes " + _scrapPutt.Strokes.ToString() +
                    "   Total " + _scrapPutt.TotalStrokes.ToString() + "/" + _scrapPutt.TotalPar.ToString() +
                    "   Holes cleared " + _scrapPutt.HolesCompleted.ToString() +
                    "   " + state,
                _bodyStyle);
            // The board is at least 210 px tall. Otherwise it fills the window height minus the
            // 165 px taken by the header and footer rows.
            var board = new Rect(0.0f, 128.0f, width, Mathf.Max(210.0f, height - 165.0f));
            DrawArcadeBoardFrame(board, new Color(0.35f, 0.94f, 0.60f, 1.0f), 4.5f);
            GUI.Box(board, GUIContent.none, _panelStyle);
            // The smaller of the two axis ratios is used so the whole world fits inside the board
            // with 8 px of margin per side and keeps its aspect ratio. If the width ratio is 1.2
            // and the height ratio 0.9, the scale is 0.9. It never drops below 0.45, even when the
            // board is too small.
            var scale = Mathf.Min((board.width - 16.0f) / ScrapPuttGame.WorldWidth, (board.height - 16.0f) / ScrapPuttGame.WorldHeight);
            scale = Mathf.Max(0.45f, scale);
            var world = ScrapPuttWorldBounds(board, scale);
            var oldColor = GUI.color;
            GUI.color = new Color(0.025f, 0.12f, 0.10f, 1.0f);
            GUI.DrawTexture(board, _solidTexture);
            GUI.color = new Color(0.11f, 0.31f, 0.18f, 1.0f);
            // The fairway band covers the middle 70% of the world height, from 15% to 85%.
            GUI.DrawTexture(new Rect(world.x, world.y + world.height * 0.15f, world.width, world.height * 0.70f), _solidTexture);
            for (var stripe = 0; stripe < 12; stripe++)
            {
                GUI.color = stripe % 2 == 0
                    ? new Color(0.20f, 0.43f, 0.22f, 0.30f)
                    : new Color(0.04f, 0.18f, 0.13f, 0.24f);
                // The world is split into 12 equal slots, and each stripe fills the left half of
                // its slot (width / 24). Even slots are light and odd slots dark.
                GUI.DrawTexture(new Rect(world.x + stripe * world.width / 12.0f, world.y + world.height * 0.15f, world.width / 24.0f, world.height * 0.70f), _solidTexture);
            }
            GUI.color = new Color(0.50f, 0.70f, 0.32f, 0.35f);
            for (var speck = 0; speck < 40; speck++)
            {
                // Speck positions come from fixed arithmetic wrapped with a float modulo, so they
                // stay in the same place every frame without keeping random state. Speck 1 lands
                // at world.x + 102 mod the world width.
                var x = world.x + (speck * 83 + 19) % Mathf.Max(1.0f, world.width);
                var y = world.y + (speck * 47 + 31) % Mathf.Max(1.0f, world.height);
                GUI.DrawTexture(new Rect(x, y, 2.0f, 2.0f), _solidTexture);
            }
            var obstacles = _scrapPutt.Obstacles;
            for (var i = 0; i < obstacles.Count; i++)
            {
                var obstacle = obstacles[i];
                var r = ScrapPuttWorldRect(obstacle.Bounds, board, scale);
                // Obstacles are drawn in list order, so a later one overlaps an earlier one. Type
                // 2 is drawn as water, type 1 as a circle, and every other type as a raised
                // rectangle, with type 3 in purple and labelled PORTAL.
                if (obstacle.Type == 2)
                {
                    GUI.color = new Color(0.08f, 0.48f, 0.78f, 0.86f);
                    GUI.DrawTexture(r, _solidTexture);
                    GUI.color = new Color(0.55f, 0.91f, 1.0f, 0.6f);
                    for (var wave = 0; wave < 3; wave++)
                        GUI.DrawTexture(new Rect(r.x + 8.0f, r.y + 7.0f + wave * Mathf.Max(6.0f, r.height / 3.0f), Mathf.Max(8.0f, r.width - 16.0f), 2.0f), _solidTexture);
                    GUI.color = new Color(0.08f, 0.22f, 0.36f, 1.0f);
                    GUI.Box(r, "WATER", _smallButtonStyle);
                }
                else if (obstacle.Type == 1)
                {
                    if (!_reduceMotion && !_performanceMode)
                    {
                        // Using Bounds.x in the phase makes circles at different x positions pulse
                        // out of step. The halo grows by up to 4 px and gets more opaque as it
                        // pulses.
                        var bounce = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 3.1f + obstacle.Bounds.x * 0.2f);
                        GUI.color = new Color(1.0f, 0.74f, 0.20f, 0.07f + bounce * 0.10f);
                        GUI.DrawTexture(new Rect(r.x - 7.0f - bounce * 2.0f, r.y - 7.0f - bounce * 2.0f, r.width + 14.0f + bounce * 4.0f, r.height + 14.0f + bounce * 4.0f), _circleTexture);
                    }
                    GUI.color = new Color(0.93f, 0.67f, 0.16f, 0.22f);
                    GUI.DrawTexture(new Rect(r.x - 4.0f, r.y - 4.0f, r.width + 8.0f, r.height + 8.0f), _circleTexture);
                    GUI.color = new Color(0.94f, 0.73f, 0.21f, 1.0f);
                    GUI.DrawTexture(r, _circleTexture);
                    GUI.color = new Color(0.28f, 0.20f, 0.10f, 1.0f);
                    GUI.DrawTexture(new Rect(r.center.x - 3.0f, r.center.y - 3.0f, 6.0f, 6.0f), _circleTexture);
                }
                else
                {
                    GUI.color = new Color(0.04f, 0.10f, 0.08f, 0.8f);
                    GUI.DrawTexture(new Rect(r.x + 3.0f, r.y + 4.0f, r.width, r.height), _solidTexture);
                    GUI.color = obstacle.Type == 3
                        ? new Color(0.55f, 0.27f, 0.78f, 1.0f)
                        : new Color(0.63f, 0.40f, 0.20f, 1.0f);
                    GUI.DrawTexture(r, _solidTexture);
                    GUI.color = obstacle.Type == 3
                        ? new Color(0.88f, 0.69f, 1.0f, 0.95f)
                        : new Color(0.88f, 0.69f, 0.42f, 0.9f);
                    GUI.DrawTexture(new Rect(r.x + 3.0f, r.y + 3.0f, Mathf.Max(2.0f, r.width - 6.0f), 3.0f), _solidTexture);
                    GUI.color = new Color(0.14f, 0.19f, 0.13f, 0.8f);
                    // Non-portal types get an empty label, so only a portal shows text.
                    GUI.Label(new Rect(r.x + 3.0f, r.y + 4.0f, r.width - 6.0f, r.height - 6.0f), obstacle.Type == 3 ? "PORTAL" : "", _mutedStyle);
                }
            }
            var hole = ScrapPuttWorldToScreen(_scrapPutt.HolePosition, board, scale);
            if (!_reduceMotion && !_performanceMode)
            {
                var holePulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 2.6f);
                GUI.color = new Color(0.96f, 0.84f, 0.34f, 0.08f + holePulse * 0.11f);
                GUI.DrawTexture(new Rect(hole.x - 22.0f - holePulse * 2.0f, hole.y - 22.0f - holePulse * 2.0f, 44.0f + holePulse * 4.0f, 44.0f + holePulse * 4.0f), _circleTexture);
            }
            GUI.color = new Color(0.02f, 0.035f, 0.025f, 1.0f);
            // The three concentric circles of 30, 20 and 14 px are all centred on the hole's
            // screen point, giving a dark rim, a light lip and a dark cup.
            GUI.DrawTexture(new Rect(hole.x - 15.0f, hole.y - 15.0f, 30.0f, 30.0f), _circleTexture);
            GUI.color = new Color(0.88f, 0.91f, 0.78f, 1.0f);
            GUI.DrawTexture(new Rect(hole.x - 10.0f, hole.y - 10.0f, 20.0f, 20.0f), _circleTexture);
            GUI.color = new Color(0.01f, 0.02f, 0.015f, 1.0f);
            GUI.DrawTexture(new Rect(hole.x - 7.0f, hole.y - 7.0f, 14.0f, 14.0f), _circleTexture);
            GUI.color = new Color(0.93f, 0.95f, 0.82f, 1.0f);
            // The flag pole stands 11 px right of the hole's centre and rises to 48 px above it.
            // The flag uses the theme accent colour.
            GUI.DrawTexture(new Rect(hole.x + 11.0f, hole.y - 48.0f, 3.0f, 44.0f), _solidTexture);
            GUI.color = _themeAccent;
            GUI.DrawTexture(new Rect(hole.x + 13.0f, hole.y - 46.0f, 20.0f, 12.0f), _solidTexture);
            var ball = ScrapPuttWorldToScreen(_scrapPutt.BallPosition, board, scale);
            // The preview is drawn only while a drag is under way and the game accepts a shot. The
            // dotted line goes from the ball to the raw pointer position, but the prediction below
            // uses the pull clamped in world units.
            if (_scrapPuttAiming && _scrapPutt.CanShoot)
            {
                DrawDottedLine(ball, _scrapPuttDragPoint, new Color(1.0f, 0.89f, 0.35f, 0.95f), 2.5f);
                var pull = ScrapPuttScreenToWorld(_scrapPuttDragPoint, board, scale) - _scrapPutt.BallPosition;
                if (pull.magnitude > ScrapPuttGame.MaxPullDistance)
                    pull = pull.normalized * ScrapPuttGame.MaxPullDistance;
                // The pull is negated because the player drags backward and the ball travels the
                // opposite way. LaunchStrength (7.6) turns the clamped drag length into a launch speed
                // for the preview.
                var projected = -pull * ScrapPuttGame.LaunchStrength;
                for (var step = 1; step <= 16; step++)
                {
                    var time = step * 0.095f;
                    // This is the closed form for velocity decaying as e^(-0.68 t): the position
                    // is p0 + v·(1 − e^(−0.68 t)) / 0.68. Nothing here tests obstacles, so the
                    // dots follow a straight line whose spacing shrinks.
                    var projectedWorldPosition = _scrapPutt.BallPosition + projected * (1.0f - Mathf.Exp(-0.68f * time)) / 0.68f;
                    var projectedScreen = ScrapPuttWorldToScreen(projectedWorldPosition, board, scale);
                    // The sixteen dots sample t = 0.095 up to 1.52 s. Their alpha falls by 0.032
                    // per step, from 0.688 at the first dot to 0.208 at the last.
                    GUI.color = new Color(1.0f, 0.95f, 0.58f, 0.72f - step * 0.032f);
                    GUI.DrawTexture(new Rect(projectedScreen.x - 2.0f, projectedScreen.y - 2.0f, 4.0f, 4.0f), _solidTexture);
                }
                // Power is the clamped pull as a share of MaxPullDistance. A pull of half the
                // maximum shows "PUTT POWER 50%", a 70 px bar, and a colour halfway from green to
                // orange.
                var power = Mathf.Clamp01(pull.magnitude / ScrapPuttGame.MaxPullDistance);
                GUI.color = new Color(0.02f, 0.045f, 0.035f, 0.9f);
                GUI.DrawTexture(new Rect(board.x + 10.0f, board.y + 9.0f, 155.0f, 30.0f), _solidTexture);
                GUI.color = Color.white;
                GUI.Label(new Rect(board.x + 15.0f, board.y + 10.0f, 145.0f, 17.0f), "PUTT POWER " + Mathf.RoundToInt(power * 100.0f).ToString() + "%", _mutedStyle);
                GUI.color = Color.Lerp(new Color(0.20f, 0.85f, 0.55f), new Color(1.0f, 0.45f, 0.20f), power);
                GUI.DrawTexture(new Rect(board.x + 15.0f, board.y + 28.0f, 140.0f * power, 4.0f), _solidTexture);
            }
            // The ball is drawn after the preview so it sits on top. An offset dark ellipse acts
            // as its shadow, and a small white circle up and to the left acts as its highlight.
            GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.3f);
            GUI.DrawTexture(new Rect(ball.x - 11.0f, ball.y - 7.0f, 23.0f, 18.0f), _circleTexture);
            GUI.color = new Color(0.92f, 0.95f, 0.88f, 1.0f);
            GUI.DrawTexture(new Rect(ball.x - 9.0f, ball.y - 9.0f, 18.0f, 18.0f), _circleTexture);
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            GUI.DrawTexture(new Rect(ball.x - 5.0f, ball.y - 6.0f, 6.0f, 5.0f), _circleTexture);
            GUI.color = Color.white;
            // This gets the same board and scale used for drawing, so its screen-to-world
            // conversions match what the player sees.
            HandleScrapPuttAim(board, scale);
            GUI.color = oldColor;
            // The footer joins the game's current message with the running score and the saved
            // best campaign, in holes and points.
            var message = _scrapPutt.Message +
                "   •   Total score " + _scrapPutt.Score.ToString() +
                "   •   Best campaign " + _bestScrapPuttHoles.ToString() + " holes / " + _bestScrapPuttScore.ToString() + " points";
            GUI.Label(new Rect(0.0f, height - 30.0f, width - 4.0f, 24.0f), message, _mutedStyle);
            // The NEXT HOLE and PLAY AGAIN buttons share the same slot. Once a hole is complete
            // the first appears until the game is over, and then the second replaces it.
            if (_scrapPutt.IsHoleComplete && !_scrapPutt.IsGameOver && !_challengeActive && !_championshipActive)
            {
                if (ArcadeButton(new Rect(width - 174.0f, height - 67.0f, 174.0f, 32.0f), "NEXT HOLE  »", _buttonStyle))
                {
                    // After advancing, both recorded flags are cleared so the new hole's reward
                    // and result count as not yet recorded. Aiming is also dropped, and the stats
                    // are saved right away.
                    _scrapPutt.AdvanceHole();
                    _scrapPuttHoleRewardRecorded = false;
                    _scrapPuttResultRecorded = false;
                    _scrapPuttAiming = false;
                    SaveStats();
                }
            }
            else if (_scrapPutt.IsGameOver && !_challengeActive && !_championshipActive)
            {
                // Campaign completion is checked first. A final hole that was sunk without
                // finishing the campaign reads HOLE COMPLETE, and any other ending reads ROUND
                // OVER.
                var resultLabel = _scrapPutt.IsCampaignComplete
                    ? "CAMPAIGN COMPLETE!"
                    : _scrapPutt.HoleWon
                        ? "HOLE COMPLETE"
                        : "ROUND OVER";
                GUI.Label(
                    new Rect(width - 330.0f, height - 68.0f, 150.0f, 28.0f),
                    resultLabel,
                    _bodyStyle);
                if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(width - 174.0f, height - 67.0f, 174.0f, 32.0f), "PLAY AGAIN", _buttonStyle))
                {
                    StartScrapPutt();
                }
            }
        }
    }
}
