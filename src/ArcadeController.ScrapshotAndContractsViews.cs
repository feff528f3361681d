/*
 * Draws two arcade screens with Unity's immediate-mode GUI: the Scrapshot Siege slingshot game and
 * the contracts page. DrawScrapshotSiege runs once per GUI event. It paints the header, buttons
 * and stats, then maps the _scrapshot game's world coordinates onto a canvas rectangle through
 * ScrapshotWorldBounds and ScrapshotWorldToScreen. It draws the scenery, aim preview, blocks,
 * targets and projectiles, then passes the same canvas, scale and launcher point to
 * HandleScrapshotAim so that mouse input lines up with what was drawn. Aim state in
 * _scrapshotAiming, _scrapshotDragPoint and _scrapshotAimStartPoint is shared by the drawing and
 * the input handling. DrawContracts refreshes the contract periods, then draws an XP bar and one
 * DrawContractCard per contract, each with its own claim callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Draws the whole game screen and then processes aim input. Each button that changes the
        /// screen returns at once, so nothing else is drawn or handled for the rest of that event.
        /// </summary>
        private void DrawScrapshotSiege(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "SCRAPSHOT SIEGE  •  LEVEL " + _scrapshot.Level + "/" + ScrapshotSiegeGame.CampaignLevels, _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 24f), "Drag left/down from the sling to aim. Pull farther back for more power, then release to fire.", _subtitleStyle);

            // Aiming is cleared before leaving, so a drag in progress does not come back as an
            // active aim line the next time the screen is drawn.
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
            {
                _scrapshotAiming = false;
                ReturnHome();
                return;
            }

            // A fresh campaign can only be started outside challenge and championship runs.
            if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(88f, 68f, 130f, 30f), "NEW CAMPAIGN", _smallButtonStyle))
            {
                StartScrapshotSiege();
                return;
            }

            // Retry is offered only when the level is lost, meaning game over without a win, and
            // not during a challenge.
            if (!_challengeActive && _scrapshot.IsGameOver && !_scrapshot.IsWon && ArcadeButton(new Rect(226f, 68f, 130f, 30f), "RETRY LEVEL (R)", _smallButtonStyle))
            {
                RestartScrapshotLevel();
                return;
            }

            // Flips the preview between 12 and 30 dots (see the trajectory loop) and persists the
            // setting through SaveStats.
            if (ArcadeButton(new Rect(370f, 68f, 150f, 30f), "AIM GUIDE: " + (_scrapshotLongTrajectory ? "FULL" : "SHORT"), _smallButtonStyle))
            {
                _scrapshotLongTrajectory = !_scrapshotLongTrajectory;
                SaveStats();
            }

            // Wind within ±0.05 reads as CALM. Otherwise an arrow shows the direction and one
            // decimal shows the strength, so -1.23 displays as "← 1.2" and 0.5 as "→ 0.5".
            GUI.Label(new Rect(0f, 104f, width, 24f), "Score: " + _scrapshot.Score + "   Shots used: " + _scrapshot.ShotsFired + "   Ammo: " + _scrapshot.AmmoRemaining + "   Targets: " + _scrapshot.RemainingTargets + "   Stars: " + ScrapshotStarText(_scrapshot.LevelStars) + "   WIND " + (_scrapshot.Wind < -0.05f ? "← " + Mathf.Abs(_scrapshot.Wind).ToString("0.0") : _scrapshot.Wind > 0.05f ? "→ " + _scrapshot.Wind.ToString("0.0") : "CALM"), _bodyStyle);

            // The sidebar takes 24.5% of the width, clamped to 176–230 px. With width 800 it is
            // 196, so the canvas ends at itemsX = 800 − 196 − 12 = 592, and itemsX never drops
            // below 180.
            float sidebarWidth = Mathf.Clamp(width * 0.245f, 176f, 230f);
            float itemsX = Mathf.Max(180f, width - sidebarWidth - 12f);
            Rect canvas = new Rect(0f, 132f, itemsX, Mathf.Max(190f, height - 166f));
            DrawArcadeBoardFrame(canvas, new Color(1f, 0.68f, 0.28f, 1f), 4f);
            GUI.Box(canvas, GUIContent.none, _panelStyle);

            // Picks the largest uniform scale that fits the whole world inside the canvas with a 5
            // px margin on each side. The 1.8 floor means that on a very small canvas the world is
            // drawn larger than the canvas and spills past its edges.
            float scale = Mathf.Min((canvas.width - 10f) / ScrapshotSiegeGame.WorldWidth, (canvas.height - 10f) / ScrapshotSiegeGame.WorldHeight);
            scale = Mathf.Max(1.8f, scale);
            Vector2 launcherScreen = ScrapshotWorldToScreen(_scrapshot.LauncherPosition, canvas, scale);
            // Every paint step below overwrites GUI.color, so the caller's colour is saved here
            // and restored after the projectiles are drawn.
            Color previousColor = GUI.color;

            // Modern machine playfield paint.
            GUI.color = new Color(0.035f, 0.075f, 0.130f, 1f); GUI.DrawTexture(canvas, _solidTexture);
            // The world rectangle is centred inside the canvas. Scenery uses it so that the
            // decorations scale together with the playfield.
            Rect world = ScrapshotWorldBounds(canvas, scale);
            // The ground line is the screen y of world height 1, the same mapping used for blocks
            // and targets.
            float groundY = ScrapshotWorldToScreen(new Vector2(0f, 1f), canvas, scale).y;
            GUI.color = new Color(0.110f, 0.200f, 0.280f, 1f); GUI.DrawTexture(new Rect(canvas.x + 1, canvas.y + canvas.height * 0.47f, canvas.width - 2, canvas.height * 0.27f), _solidTexture);
            // Nine skyline bars have fixed pseudo-random sizes, so the backdrop is identical every
            // frame. The height uses (bar*17) % 31: bar 3 gives 51 % 31 = 20, so (18 + 20) × scale
            // × 0.42.
            for (int bar = 0; bar < 9; bar++)
            {
                float barWidth = 14f + (bar % 4) * 8f;
                float barX = world.x + bar * world.width / 8.5f - (bar % 2) * 5f;
                float barHeight = (18f + bar * 17 % 31) * scale * 0.42f;
                Rect barRect = new Rect(barX, groundY - barHeight, barWidth * scale * 0.38f, barHeight);
                GUI.color = bar % 2 == 0 ? new Color(0.070f, 0.140f, 0.200f, 1f) : new Color(0.100f, 0.180f, 0.230f, 1f); GUI.DrawTexture(barRect, _solidTexture);
                GUI.color = new Color(0.96f, 0.62f, 0.26f, 0.62f);
                for (int stripe = 0; stripe < 3; stripe++) GUI.DrawTexture(new Rect(barRect.x + 3, barRect.y + 4 + stripe * 7, 2.5f, 3), _solidTexture);
            }
            // Sixteen dust dots are placed by modular arithmetic within the upper 40% of the
            // canvas. The Max(1, …) keeps the float modulo from using a zero or negative divisor
            // when the canvas is tiny.
            for (int particle = 0; particle < 16; particle++)
            {
                float dotX = canvas.x + 12 + (particle * 59 + 23) % Mathf.Max(1f, canvas.width - 24);
                float dotY = canvas.y + 12 + (particle * 37 + 7) % Mathf.Max(1f, canvas.height * 0.40f);
                GUI.color = new Color(0.55f, 0.85f, 1f, 0.35f + particle % 3 * 0.12f);
                GUI.DrawTexture(new Rect(dotX, dotY, 2f + particle % 2, 2f + particle % 2), _circleTexture);
            }
            GUI.color = new Color(0.160f, 0.230f, 0.250f, 1f);
            // The ground strip grows with scale but is never thinner than 5 px.
            GUI.DrawTexture(new Rect(world.x, groundY, world.width, Mathf.Max(5f, scale * 2.2f)), _solidTexture);
            GUI.color = new Color(0.25f, 0.37f, 0.37f, 1f); GUI.DrawTexture(new Rect(world.x, groundY, world.width, 2f), _solidTexture);
            // Sixteen short diagonals alternate orange and dark to form a hazard stripe just below
            // the ground line.
            for (int segment = 0; segment < 16; segment++)
            {
                float segmentX = world.x + segment * world.width / 16f;
                Color markerColor = segment % 2 == 0 ? new Color(0.97f, 0.65f, 0.19f, 0.76f) : new Color(0.05f, 0.08f, 0.10f, 0.76f);
                DrawDottedLine(new Vector2(segmentX, groundY + 3f), new Vector2(segmentX + Mathf.Max(3f, scale * 1.1f), groundY + Mathf.Max(5f, scale * 1.8f)), markerColor, 2.2f);
            }

            if (_scrapshotAiming)
            {
                DrawDottedLine(launcherScreen, _scrapshotDragPoint, new Color(0.98f, 0.76f, 0.27f, 0.9f), 3f);
                // Screen y grows downward, so the pull is the launcher minus the drag point on x
                // and the drag minus the launcher on y, divided by scale into world units.
                // Dragging 40 px left and 20 px down at scale 4 gives a pull of (10, 5). This must
                // match the release code in HandleScrapshotAim so that the preview equals the real
                // shot.
                Vector2 pullWorld = new Vector2(launcherScreen.x - _scrapshotDragPoint.x, _scrapshotDragPoint.y - launcherScreen.y) / Mathf.Max(0.1f, scale);
                // Longer pulls keep their direction but are capped at MaxPullDistance, so pulling
                // past the limit adds no power.
                if (pullWorld.magnitude > ScrapshotSiegeGame.MaxPullDistance) pullWorld = pullWorld.normalized * ScrapshotSiegeGame.MaxPullDistance;
                Vector2 previewVelocity = ScrapshotSiegeGame.LaunchVelocityFromPull(pullWorld);
                // Power runs from 0 to 1 and drives both the percentage label and the
                // blue-to-orange fill of the bar.
                float previewPower = Mathf.Clamp01(pullWorld.magnitude / ScrapshotSiegeGame.MaxPullDistance);
                Rect powerBackground = new Rect(canvas.x + 9, canvas.y + 9, 150f, 31f);
                GUI.color = new Color(0.015f, 0.035f, 0.055f, 0.87f); GUI.DrawTexture(powerBackground, _solidTexture);
                GUI.color = new Color(0.86f, 0.91f, 0.94f, 0.95f); GUI.Label(new Rect(powerBackground.x + 6, powerBackground.y + 1, powerBackground.width - 12, 14), "PULL POWER  " + Mathf.RoundToInt(previewPower * 100) + "%", _mutedStyle);
                GUI.color = new Color(0.12f, 0.19f, 0.23f, 1f); GUI.DrawTexture(new Rect(powerBackground.x + 6, powerBackground.y + 18, powerBackground.width - 12, 5), _solidTexture);
                GUI.color = Color.Lerp(new Color(0.24f, 0.80f, 0.98f, 1f), new Color(1f, 0.46f, 0.19f, 1f), previewPower); GUI.DrawTexture(new Rect(powerBackground.x + 6, powerBackground.y + 18, (powerBackground.width - 12) * previewPower, 5), _solidTexture);
                // Dots are drawn only for shots heading right faster than 0.7. Release requires
                // more than 1.2, so a pull in between shows a preview but does not fire.
                if (previewVelocity.x > 0.7f)
                {
                    // Dots are 0.105 s apart, so the full guide covers about 3.15 s of flight and
                    // the short one about 1.26 s.
                    int trajectorySteps = _scrapshotLongTrajectory ? 30 : 12;
                    for (int step = 1; step <= trajectorySteps; step++)
                    {
                        float previewTime = step * 0.105f;
                        // This uses the same integration the preview assumes: constant wind
                        // acceleration on x and the game's downward Gravity of 21 on y, each as half
                        // a t². For example, step 10 gives t = 1.05 and a drop of 10.5 * 1.1025 ≈
                        // 11.6 units from gravity.
                        Vector2 predictedWorldPosition = _scrapshot.LauncherPosition + previewVelocity * previewTime + new Vector2(0.5f * _scrapshot.Wind * previewTime * previewTime, -0.5f * ScrapshotSiegeGame.Gravity * previewTime * previewTime);
                        // The preview stops at the first point that leaves the world's sides or
                        // falls below y = 0.
                        if (predictedWorldPosition.x < 0f || predictedWorldPosition.x > ScrapshotSiegeGame.WorldWidth || predictedWorldPosition.y < 0f) break;
                        Vector2 predictedScreenPosition = ScrapshotWorldToScreen(predictedWorldPosition, canvas, scale);
                        // Alpha drops by 0.025 per dot, from 0.655 at step 1, so the far end of
                        // the arc fades out.
                        GUI.color = new Color(0.930f, 0.920f, 0.650f, 0.68f - step * 0.025f); GUI.DrawTexture(new Rect(predictedScreenPosition.x - 2f, predictedScreenPosition.y - 2f, 4f, 4f), _solidTexture);
                    }
                }
            }

            // Each fork post is drawn twice, first as a thick dark line and then as a thinner
            // brown one on top, which gives an outline. The pouch circles are drawn after the
            // posts.
            GUI.color = new Color(0.120f, 0.055f, 0.035f, 0.85f); DrawDottedLine(launcherScreen + new Vector2(-10f, 13f), launcherScreen + new Vector2(-3f, -12f), GUI.color, 8f); DrawDottedLine(launcherScreen + new Vector2(10f, 13f), launcherScreen + new Vector2(3f, -12f), GUI.color, 8f);
            GUI.color = new Color(0.75f, 0.39f, 0.17f, 1f); DrawDottedLine(launcherScreen + new Vector2(-9f, 12f), launcherScreen + new Vector2(-2f, -12f), GUI.color, 5f); DrawDottedLine(launcherScreen + new Vector2(9f, 12f), launcherScreen + new Vector2(2f, -12f), GUI.color, 5f);
            GUI.color = new Color(0.87f, 0.91f, 0.92f, 1f); GUI.DrawTexture(new Rect(launcherScreen.x - 8f, launcherScreen.y - 8f, 16f, 16f), _circleTexture);
            GUI.color = new Color(0.17f, 0.24f, 0.28f, 1f); GUI.DrawTexture(new Rect(launcherScreen.x - 4f, launcherScreen.y - 4f, 8f, 8f), _circleTexture);
            // While aiming, two bands run from the fork tips to the drag point, so the pouch
            // appears to follow the mouse.
            if (_scrapshotAiming)
            {
                GUI.color = new Color(0.98f, 0.43f, 0.24f, 0.9f); DrawDottedLine(launcherScreen + new Vector2(-2f, -9f), _scrapshotDragPoint, GUI.color, 2.6f); DrawDottedLine(launcherScreen + new Vector2(2f, -9f), _scrapshotDragPoint, GUI.color, 2.6f);
            }

            // Blocks are drawn first, then targets, then projectiles, so that later layers sit on
            // top. Destroyed entries are skipped rather than removed.
            IList<ScrapshotBlock> blocks = _scrapshot.Blocks;
            for (int index = 0; index < blocks.Count; index++)
            {
                ScrapshotBlock block = blocks[index];
                if (block.Destroyed) continue;
                Vector2 center = ScrapshotWorldToScreen(block.Position, canvas, scale);
                float w = block.Size.x * scale;
                float h = block.Size.y * scale;
                // Positions are centres in world units, so the rect is offset by half the scaled
                // size in each direction.
                Rect rect = new Rect(center.x - w * 0.5f, center.y - h * 0.5f, w, h);
                DrawScrapshotBlockArt(rect, block);
            }

            IList<ScrapshotTarget> targets = _scrapshot.Targets;
            for (int index = 0; index < targets.Count; index++)
            {
                ScrapshotTarget target = targets[index];
                if (target.Destroyed) continue;
                Vector2 center = ScrapshotWorldToScreen(target.Position, canvas, scale);
                float w = target.Size.x * scale;
                float h = target.Size.y * scale;
                Rect rect = new Rect(center.x - w * 0.5f, center.y - h * 0.5f, w, h);
                DrawScrapshotBotArt(rect, target, scale);
            }

            IList<ScrapshotProjectile> projectiles = _scrapshot.Projectiles;
            for (int index = 0; index < projectiles.Count; index++)
            {
                ScrapshotProjectile projectile = projectiles[index];
                Vector2 center = ScrapshotWorldToScreen(projectile.Position, canvas, scale);
                // Sprite size depends on projectile type: type 2 is 13 px, type 1 is 11, type 3 is
                // 9, and any other type is 8.
                float size = projectile.Type == 2 ? 13f : projectile.Type == 1 ? 11f : projectile.Type == 3 ? 9f : 8f;
                Color color = ScrapshotSiegeGame.ProjectileColor(projectile.Type);
                // The streak follows the velocity with y flipped for the screen. Its length is 30%
                // of the speed, clamped to 7–24 px, and speeds of 0.05 or less are left unscaled.
                Vector2 tail = new Vector2(projectile.Velocity.x, -projectile.Velocity.y);
                if (tail.magnitude > 0.05f) tail = tail.normalized * Mathf.Clamp(tail.magnitude * 0.3f, 7f, 24f);
                // Three layers are drawn per projectile: a faint glow at twice the size, a solid
                // core, and a white centre square at 44% size.
                GUI.color = new Color(color.r, color.g, color.b, 0.22f); GUI.DrawTexture(new Rect(center.x - size, center.y - size, size * 2, size * 2), _circleTexture);
                DrawDottedLine(center + tail, center, new Color(color.r, color.g, color.b, 0.65f), Mathf.Max(2f, size * 0.38f));
                GUI.color = color; GUI.DrawTexture(new Rect(center.x - size * 0.5f, center.y - size * 0.5f, size, size), _circleTexture);
                GUI.color = Color.white; GUI.DrawTexture(new Rect(center.x - size * 0.22f, center.y - size * 0.22f, size * 0.44f, size * 0.44f), _solidTexture);
            }
            GUI.color = previousColor;

            // Input is handled after drawing, with the same canvas, scale and launcher point, so
            // the grab radius and pull maths match the picture on screen.
            HandleScrapshotAim(canvas, scale, launcherScreen);

            float sideX = itemsX + 12f;
            GUI.Box(new Rect(sideX, 132f, sidebarWidth, Mathf.Max(180f, height - 166f)), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(sideX + 8f, 140f, sidebarWidth - 16f, 24f), "AMMO LOADOUT", _bodyStyle);
            GUI.Label(new Rect(sideX + 8f, 163f, sidebarWidth - 16f, 22f), "Choose a projectile", _mutedStyle);
            // Ammo types 0–3 each get a button. A type with no ammo is drawn disabled, and
            // GUI.enabled is reset right after each button so that later controls are not greyed
            // out.
            for (int type = 0; type < 4; type++)
            {
                int selectedType = type;
                bool selected = _scrapshot.SelectedProjectile == type;
                string label = ScrapshotSiegeGame.ProjectileName(type) + "  x" + _scrapshot.AmmoFor(type);
                GUIStyle style = selected ? _buttonStyle : _smallButtonStyle;
                if (_scrapshot.AmmoFor(type) <= 0) GUI.enabled = false;
                bool picked = ArcadeButton(new Rect(sideX + 7f, 189f + type * 41f, sidebarWidth - 14f, 35f), label, style);
                GUI.enabled = true;
                // A pick is accepted only while nothing is in flight and the level is still being
                // played, so the type cannot change mid-shot.
                if (picked && !_scrapshot.HasActiveProjectile && !_scrapshot.IsLevelCleared && !_scrapshot.IsGameOver) _scrapshot.SelectProjectile(selectedType);
            }
            GUI.Label(new Rect(sideX + 8f, 361f, sidebarWidth - 16f, 50f), "Wind changes each level. Scrap Ball hits wood hardest; Shock chains through glass/metal, Boom blasts wide, Splitter divides in flight.", _mutedStyle);
            GUI.Label(new Rect(sideX + 8f, 414f, sidebarWidth - 16f, 42f), "Campaign: " + _scrapshot.Level + "/20\nLevel stars: " + ScrapshotStarText(_scrapshot.LevelStars), _bodyStyle);
            // The cleared-but-not-won case is checked first. Clearing the final level sets IsWon
            // and falls through to the campaign-complete branch instead of offering a next level.
            if (_scrapshot.IsLevelCleared && !_scrapshot.IsWon && !_challengeActive)
            {
                GUI.Label(new Rect(sideX + 8f, 462f, sidebarWidth - 16f, 45f), "LEVEL CLEAR! +" + _scrapshot.LevelStars + " stars. Targets: " + _scrapshot.TargetsDestroyedThisLevel + ".", _bodyStyle);
                if (ArcadeButton(new Rect(sideX + 7f, 510f, sidebarWidth - 14f, 39f), "NEXT LEVEL  »", _buttonStyle)) { AdvanceScrapshotLevel(); return; }
            }
            else if (_scrapshot.IsWon)
            {
                GUI.Label(new Rect(sideX + 8f, 462f, sidebarWidth - 16f, 48f), "CAMPAIGN COMPLETE!\nScore: " + _scrapshot.Score, _bodyStyle);
                if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(sideX + 7f, 510f, sidebarWidth - 14f, 39f), "PLAY AGAIN", _buttonStyle)) { StartScrapshotSiege(); return; }
            }
            else if (_scrapshot.IsGameOver)
            {
                GUI.Label(new Rect(sideX + 8f, 462f, sidebarWidth - 16f, 48f), "OUT OF AMMO!\nScore: " + _scrapshot.Score, _bodyStyle);
                if (!_challengeActive && !_championshipActive && ArcadeButton(new Rect(sideX + 7f, 510f, sidebarWidth - 14f, 39f), "RETRY LEVEL (R)", _buttonStyle)) { RestartScrapshotLevel(); return; }
            }
            else
            {
                GUI.Label(new Rect(sideX + 8f, 462f, sidebarWidth - 16f, 48f), _scrapshotAiming ? "Release to launch!" : "Use the trajectory dots to plan your shot.", _mutedStyle);
            }
        }

        /// <summary>
        /// Mouse handling works as a small state machine. MouseDown near the launcher starts an aim
        /// and takes hotControl, MouseDrag moves the drag point, and MouseUp tries to launch and
        /// always ends the aim.
        /// </summary>
        private void HandleScrapshotAim(Rect canvas, float scale, Vector2 launcherScreen)
        {
            Event current = Event.current;
            // When shooting is not allowed, any aim in progress is dropped on mouse-up or on a
            // missing event, and hotControl is released so that other controls receive input
            // again.
            if (current == null || _scrapshot.IsGameOver || _scrapshot.IsLevelCleared || _scrapshot.HasActiveProjectile || _scrapshot.AmmoRemaining <= 0)
            {
                if (_scrapshotAiming && (current == null || current.type == EventType.MouseUp)) { _scrapshotAiming = false; GUIUtility.hotControl = 0; }
                return;
            }

            // The id is derived from a fixed string hash. Holding it as hotControl routes the
            // later drag and release events to this aim rather than to other controls.
            int controlId = GUIUtility.GetControlID("ScrapshotSiegeAim".GetHashCode(), FocusType.Passive, canvas);
            // The grab radius is 58 px or 9 world units at the current scale, whichever is larger.
            // At scale 8 that is 72 px.
            if (current.type == EventType.MouseDown && current.button == 0 && canvas.Contains(current.mousePosition) && Vector2.Distance(current.mousePosition, launcherScreen) <= Mathf.Max(58f, scale * 9f))
            {
                _scrapshotAiming = true; _scrapshotDragPoint = current.mousePosition; _scrapshotAimStartPoint = current.mousePosition; GUIUtility.hotControl = controlId; current.Use(); return;
            }

            if (_scrapshotAiming && GUIUtility.hotControl == controlId && current.type == EventType.MouseDrag)
            {
                _scrapshotDragPoint = current.mousePosition; current.Use(); return;
            }

            if (_scrapshotAiming && GUIUtility.hotControl == controlId && current.type == EventType.MouseUp)
            {
                _scrapshotDragPoint = current.mousePosition;
                // Uses the same pull conversion and cap as the preview, so the fired velocity
                // equals the one the dots showed.
                Vector2 pullWorld = new Vector2(launcherScreen.x - current.mousePosition.x, current.mousePosition.y - launcherScreen.y) / Mathf.Max(0.1f, scale);
                if (pullWorld.magnitude > ScrapshotSiegeGame.MaxPullDistance) pullWorld = pullWorld.normalized * ScrapshotSiegeGame.MaxPullDistance;
                Vector2 launchVelocity = ScrapshotSiegeGame.LaunchVelocityFromPull(pullWorld);
                // Short-circuit order means Launch is only called after the release has moved at
                // least 7 px from the press, the x velocity exceeds 1.2 and the pull is at least 1
                // unit. A plain click on the sling never reaches Launch.
                bool launched = Vector2.Distance(current.mousePosition, _scrapshotAimStartPoint) >= 7f && launchVelocity.x > 1.2f && pullWorld.magnitude >= 1f && _scrapshot.Launch(launchVelocity);
                if (_log != null && launched) _log.LogDebug("Scrapshot Siege launched projectile type " + _scrapshot.SelectedProjectile + " at velocity " + launchVelocity + ".");
                // The aim ends and hotControl is released whether or not the shot fired.
                _scrapshotAiming = false; GUIUtility.hotControl = 0; current.Use();
            }
        }

        /// <summary>
        /// World y points up and screen y points down, so y is measured from WorldHeight. At scale
        /// 4, world y = 1 lands at bounds.y + (WorldHeight − 1) × 4.
        /// </summary>
        private Vector2 ScrapshotWorldToScreen(Vector2 world, Rect canvas, float scale)
        {
            Rect bounds = ScrapshotWorldBounds(canvas, scale);
            return new Vector2(bounds.x + world.x * scale, bounds.y + (ScrapshotSiegeGame.WorldHeight - world.y) * scale);
        }

        /// <summary>
        /// Centres the scaled world in the canvas. When the 1.8 scale floor makes the world larger
        /// than the canvas, the offsets go negative and the world overhangs both sides equally.
        /// </summary>
        private Rect ScrapshotWorldBounds(Rect canvas, float scale)
        {
            float width = ScrapshotSiegeGame.WorldWidth * scale;
            float height = ScrapshotSiegeGame.WorldHeight * scale;
            return new Rect(canvas.x + (canvas.width - width) * 0.5f, canvas.y + (canvas.height - height) * 0.5f, width, height);
        }

        /// <summary>
        /// Draws a line as a row of squares spaced at most 1.5 × thickness apart, with a minimum
        /// spacing of 2 px. A 30 px line at thickness 3 uses ceil(30 / 4.5) = 7 steps, which is 8
        /// squares including both ends. A zero-length line still gives steps = 1, so there is no
        /// divide by zero. The caller's GUI.color is restored afterwards.
        /// </summary>
        private void DrawDottedLine(Vector2 from, Vector2 to, Color color, float thickness)
        {
            if (_solidTexture == null) return;
            Vector2 delta = to - from;
            int steps = Mathf.Max(1, Mathf.CeilToInt(delta.magnitude / Mathf.Max(2f, thickness * 1.5f)));
            Color oldColor = GUI.color; GUI.color = color;
            for (int step = 0; step <= steps; step++)
            {
                Vector2 point = Vector2.Lerp(from, to, (float)step / steps);
                GUI.DrawTexture(new Rect(point.x - thickness * 0.5f, point.y - thickness * 0.5f, thickness, thickness), _solidTexture);
            }
            GUI.color = oldColor;
        }

        /// <summary>
        /// Stars at or below 0 show as empty, and any value of 3 or more shows three full stars.
        /// </summary>
        private static string ScrapshotStarText(int stars)
        {
            return stars <= 0 ? "☆☆☆" : stars == 1 ? "★☆☆" : stars == 2 ? "★★☆" : "★★★";
        }

        private void DrawContracts(float width, float height)
        {
            // Called before any daily or weekly fields are read, so the dates and counters shown
            // belong to the current period.
            EnsureContractPeriods();
            GUI.Label(new Rect(0f, 0f, width, 34f), "ARCADE CONTRACTS", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "Finish objectives to earn bonus tickets and XP. Daily and weekly progress is stored locally.", _subtitleStyle);

            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle)) { ReturnHome(); return; }

            float currentLevelXp = GetTotalXpForLevel(_arcadeLevel);
            // At the level 100 cap there is no next threshold, so the bar is shown full.
            // Otherwise, with a level start of 1000 XP, a next level at 1500 and 1250 XP earned,
            // progress is 0.5. The Max(1, …) guards against equal thresholds.
            float nextLevelXp = _arcadeLevel >= 100 ? currentLevelXp : GetTotalXpForLevel(_arcadeLevel + 1);
            float xpProgress = _arcadeLevel >= 100 ? 1f : Mathf.Clamp01((_arcadeXp - currentLevelXp) / Mathf.Max(1f, nextLevelXp - currentLevelXp));
            GUI.Box(new Rect(0f, 108f, width, 66f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 114f, width - 24f, 24f), "LEVEL " + _arcadeLevel + "  •  " + _arcadeXp + " TOTAL XP  •  " + _totalContractsCompleted + " CONTRACTS CLAIMED", _bodyStyle);
            GUI.Box(new Rect(12f, 143f, width - 24f, 12f), GUIContent.none, _panelStyle);
            GUI.color = _themeAccent; GUI.DrawTexture(new Rect(13f, 144f, Mathf.Max(0f, (width - 26f) * xpProgress), 10f), _solidTexture); GUI.color = Color.white;

            GUI.Label(new Rect(0f, 185f, width, 26f), "DAILY CONTRACTS  •  " + _contractDailyDate, _subtitleStyle);
            // Each card receives its progress counter, target, ticket and XP reward, claimed flag,
            // and a callback that claims by key. The delegates are rebuilt on every GUI event.
            DrawContractCard(width, 214f, "ARCADE REGULAR", "Finish 3 games today.", _dailyContractGamesFinished, 3, 60, 40, _dailyGamesContractClaimed, delegate { ClaimContract("daily_games"); });
            DrawContractCard(width, 280f, "TICKET COLLECTOR", "Earn 50 tickets today from games and regular rewards.", _dailyContractTicketsEarned, 50, 60, 40, _dailyTicketsContractClaimed, delegate { ClaimContract("daily_tickets"); });
            DrawContractCard(width, 346f, "ROAD WARRIOR", "Survive at least 450 meters in one Turbo Run.", _dailyContractTurboDistance, 450, 90, 60, _dailyTurboContractClaimed, delegate { ClaimContract("daily_turbo"); }, " m");

            GUI.Label(new Rect(0f, 422f, width, 26f), "WEEKLY CONTRACT  •  WEEK OF " + _contractWeekKey, _subtitleStyle);
            DrawContractCard(width, 451f, "ARCADE MARATHON", "Finish 12 games this week.", _weeklyContractGamesFinished, 12, 180, 120, _weeklyContractClaimed, delegate { ClaimContract("weekly_games"); });

            GUI.Box(new Rect(0f, 523f, width, 44f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, 529f, width - 24f, 32f), _contractsMessage, _mutedStyle);
            GUI.Label(new Rect(0f, height - 28f, width, 22f), "Rewards are one-time per contract period. Contract rewards themselves do not count toward ticket-contract progress.", _mutedStyle);
        }

        /// <summary>
        /// Displayed progress is clamped to the range 0 to target, so a 520 m Turbo Run on a 450 m
        /// contract reads "450 m/450 m". The button offers a claim only when progress reaches the
        /// target and the reward is unclaimed.
        /// </summary>
        private void DrawContractCard(float width, float y, string title, string description, int progress, int target, int tickets, int xp, bool claimed, Action claimAction, string suffix = "")
        {
            GUI.Box(new Rect(0f, y, width, 58f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(12f, y + 5f, width - 208f, 22f), title, _bodyStyle);
            GUI.Label(new Rect(12f, y + 28f, width - 208f, 23f), description, _mutedStyle);
            int clampedProgress = Mathf.Clamp(progress, 0, target);
            GUI.Label(new Rect(width - 190f, y + 5f, 68f, 22f), clampedProgress + suffix + "/" + target + suffix, _bodyStyle);
            GUI.Label(new Rect(width - 190f, y + 29f, 72f, 22f), "+" + tickets + " T / +" + xp + " XP", _mutedStyle);
            string buttonText = claimed ? "CLAIMED" : progress >= target ? "CLAIM REWARD" : "IN PROGRESS";
            GUIStyle style = progress >= target && !claimed ? _buttonStyle : _smallButtonStyle;
            // The condition is checked again after the click, so pressing an "IN PROGRESS" or
            // "CLAIMED" button never runs the callback.
            if (ArcadeButton(new Rect(width - 112f, y + 12f, 102f, 34f), buttonText, style) && progress >= target && !claimed) claimAction();
        }
    }
}
