/*
 * Draws a small animated preview of one cosmetic item inside an IMGUI rectangle. It tints a single
 * solid texture through GUI.color and combines it with the class's glow, sparkle, bubble, segment
 * and rotated-quad draw calls. After a dark backdrop and a two-tone frame taken from the item's
 * base colour, one branch is chosen. Board-category items get a 4x4 checker grid. Other items are
 * matched by id string to a particle, ring or line pattern, with a Theme fallback and a generic
 * orbit fallback. Both exits add the creator-only overlay when flagged, then a gloss pass, then
 * restore the GUI colour and matrix saved at entry.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController
{
    /// <summary>
    /// GUI.DrawTexture only takes effect during Unity's OnGUI pass, so this must be called from
    /// there. The preview is sized entirely from the given rect, so the same code serves any slot
    /// size.
    /// </summary>
    private void DrawCosmeticPreview(Rect rect, CosmeticItem item)
    {
        // Leaves before any GUI state is touched, so this exit needs no restore.
        if (_solidTexture == null || item == null) return;

        // Every draw below overwrites GUI.color. Restoring the saved colour and matrix at both
        // exits stops the preview's tint, or any matrix change made by a draw helper, from leaking
        // into later GUI drawing.
        Color oldColor = GUI.color;
        Matrix4x4 oldMatrix = GUI.matrix;
        // A zero time freezes every animated term at its phase-zero pose instead of hiding the
        // effects, so reduced-motion users still see a static preview.
        float motionTime = (_reduceMotion || _performanceMode) ? 0f : Time.unscaledTime;
        // A null Id becomes empty, so every id comparison below fails and drawing falls through to
        // the Theme or generic branch.
        string id = item.Id ?? string.Empty;
        // Insets 1.5 px on each side and floors both sizes at 2 px. For example, a 40x30 rect
        // gives a 37x27 inner area, and a 3 px wide rect still gives width 2.
        Rect inner = new Rect(rect.x + 1.5f, rect.y + 1.5f, Mathf.Max(2f, rect.width - 3f), Mathf.Max(2f, rect.height - 3f));

        GUI.color = new Color(0.018f, 0.026f, 0.047f, 1f);
        GUI.DrawTexture(rect, _solidTexture);
        // Index 0 selects the item's base colour. Other branches pass larger indices to get
        // per-element variants.
        Color primary = GetCosmeticColor(item.Id, motionTime, 0);
        // Pulls the base colour 34% toward a pale blue, so the bottom and right frame edges read
        // slightly lighter than the top and left.
        Color secondary = Color.Lerp(primary, new Color(0.78f, 0.92f, 1f, 1f), 0.34f);
        // Oscillates between 0.55 and 0.90 with a period of about 2.24 s (2π/2.8). At time zero,
        // sin is 0, so ambient is 0.55 + 0.35 × 0.5 = 0.725.
        float ambient = 0.55f + 0.35f * (0.5f + 0.5f * Mathf.Sin(motionTime * 2.8f));

        // Four 1.4 px strips hug the inner edges to form the frame. The top and left use primary;
        // the bottom and right use secondary.
        DrawGlowQuad(new Rect(inner.x, inner.y, inner.width, 1.4f), new Color(primary.r, primary.g, primary.b, 0.7f), 1);
        DrawGlowQuad(new Rect(inner.x, inner.yMax - 1.4f, inner.width, 1.4f), new Color(secondary.r, secondary.g, secondary.b, 0.58f), 1);
        DrawGlowQuad(new Rect(inner.x, inner.y, 1.4f, inner.height), new Color(primary.r, primary.g, primary.b, 0.56f), 1);
        DrawGlowQuad(new Rect(inner.xMax - 1.4f, inner.y, 1.4f, inner.height), new Color(secondary.r, secondary.g, secondary.b, 0.56f), 1);

        // The category test is an exact, case-sensitive match. A board item never reaches the
        // id-based effect branches below.
        if (item.Category == "Board")
        {
            const int rows = 4;
            const int columns = 4;
            const float gap = 1.4f;
            // Removes 4 px of padding per side and three 1.4 px gaps, then divides by four. For
            // example, a 37 px inner width gives (37 − 8 − 4.2) / 4 = 6.2 px tiles.
            float tileWidth = (inner.width - 8f - gap * (columns - 1)) / columns;
            float tileHeight = (inner.height - 8f - gap * (rows - 1)) / rows;
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    Color tileColor = primary;
                    // The parity of column + row makes the checker pattern, choosing a light or
                    // dark lerp factor per tile. Named boards use fixed dark-to-light colour
                    // pairs. The nebula, circuit and prismatic ids instead shift hue across
                    // columns, rows and time.
                    if (id == "gold_board" || id == "solar_board")
                        tileColor = Color.Lerp(new Color(0.35f, 0.20f, 0.06f, 1f), new Color(1f, 0.78f, 0.24f, 1f), ((column + row) % 2) == 0 ? 0.94f : 0.35f);
                    else if (id == "tidal_board")
                        tileColor = Color.Lerp(new Color(0.025f, 0.17f, 0.26f, 1f), new Color(0.24f, 0.82f, 0.96f, 1f), ((column + row) % 2) == 0 ? 0.92f : 0.42f);
                    else if (id == "blossom_board")
                        tileColor = Color.Lerp(new Color(0.30f, 0.09f, 0.23f, 1f), new Color(1f, 0.61f, 0.79f, 1f), ((column + row) % 2) == 0 ? 0.90f : 0.38f);
                    else if (id == "void_board")
                        tileColor = Color.Lerp(new Color(0.045f, 0.035f, 0.16f, 1f), new Color(0.50f, 0.23f, 0.95f, 1f), ((column + row) % 2) == 0 ? 0.90f : 0.32f);
                    else if (id == "nebula_board")
                        tileColor = Color.Lerp(new Color(0.07f, 0.08f, 0.22f, 1f), Color.HSVToRGB(Mathf.Repeat(0.58f + column * 0.08f + row * 0.035f + motionTime * 0.035f, 1f), 0.72f, 0.94f), ((column + row) % 2) == 0 ? 0.94f : 0.42f);
                    else if (id == "circuit_board" || id == "holo_grid_board")
                        tileColor = Color.Lerp(new Color(0.015f, 0.18f, 0.19f, 1f), Color.HSVToRGB(Mathf.Repeat(motionTime * 0.08f + column * 0.08f + row * 0.035f, 1f), 0.75f, 0.96f), ((column + row) % 2) == 0 ? 0.88f : 0.31f);
                    else if (id == "prismatic_nexus")
                        tileColor = Color.Lerp(new Color(0.02f, 0.025f, 0.07f, 1f), Color.HSVToRGB(Mathf.Repeat(motionTime * 0.15f + column * 0.13f + row * 0.075f, 1f), 0.78f, 1f), ((column + row) % 2) == 0 ? 0.96f : 0.48f);
                    else
                        tileColor.a = ((column + row) % 2) == 0 ? 0.83f : 0.32f;
                    GUI.color = tileColor;
                    // Tiles start 4 px in from the inner edge and step by tile size plus gap,
                    // matching the arithmetic used for tileWidth and tileHeight.
                    Rect tile = new Rect(inner.x + 4f + column * (tileWidth + gap), inner.y + 4f + row * (tileHeight + gap), tileWidth, tileHeight);
                    GUI.DrawTexture(tile, _solidTexture);
                    // Draws a 1 px top edge 32% toward white at alpha 0.52, giving each tile a
                    // bevelled look.
                    Color highlight = Color.Lerp(tileColor, Color.white, 0.32f);
                    highlight.a = 0.52f;
                    GUI.color = highlight;
                    GUI.DrawTexture(new Rect(tile.x, tile.y, tile.width, 1f), _solidTexture);
                }
            }
            // The scan line is skipped entirely when motion is off. It moves 9 px/s and wraps
            // across the inner width, so a 37 px area repeats about every 4.1 s.
            if (!_reduceMotion && !_performanceMode)
            {
                float scanOffset = inner.x + Mathf.Repeat(motionTime * 9f, inner.width);
                DrawGlowQuad(new Rect(scanOffset, inner.y + 3f, 1.5f, inner.height - 6f), new Color(1f, 1f, 1f, 0.35f), 1);
            }

            // This early return repeats the finishing sequence at the end of the method: overlay,
            // gloss, then matrix and colour restore. Both copies must stay in the same order.
            if (item.CreatorOnly) DrawCreatorVaultPremiumPreview(inner, id, motionTime);
            DrawCosmeticPreviewGloss(inner, primary, secondary, motionTime);
            GUI.matrix = oldMatrix;
            GUI.color = oldColor;
            return;
        }

        // The radial effects below orbit this point.
        Vector2 center = inner.center;
        // This flag is consulted only after every id branch has failed, so a Theme item whose id
        // is listed below uses its own pattern rather than the band style.
        bool isCreatorThemeStyle = item.Category == "Theme";

        // The id branches are tested in order and the first match wins. An id listed in two
        // branches is drawn only by the earlier one.
        if (id == "starfall_theme" || id == "stardust_effect" || id == "meteor_shower")
        {
            for (int index = 0; index < 9; index++)
            {
                // Nine sparkles wrap horizontally within the padded width. Mathf.Max keeps the
                // Repeat length positive on tiny rects. Meteors travel at 14 px/s and the others
                // at 2.4 px/s. Rows are stacked four deep, 8 px apart.
                float x = inner.x + 4f + Mathf.Repeat(index * 8.3f + motionTime * (id == "meteor_shower" ? 14f : 2.4f), Mathf.Max(1f, inner.width - 8f));
                float y = inner.y + 5f + (index % 4) * 8f;
                // Alpha ping-pongs between 0.65 and 0.95, with each sparkle offset by 0.2 s. The
                // last argument advances 35 per second plus 17 per index.
                DrawSparkle(new Vector2(x, y), id == "meteor_shower" ? 4.5f : 3.5f, new Color(0.64f, 0.84f, 1f, 0.65f + 0.30f * Mathf.PingPong(motionTime + index * 0.2f, 1f)), motionTime * 35f + index * 17f);
                // Each meteor trails a streak that starts 8 px left and 5 px above its head.
                if (id == "meteor_shower") DrawMotionSegment(new Vector2(x - 8f, y - 5f), new Vector2(x, y), 1.3f, new Color(0.64f, 0.84f, 1f, 0.68f), true);
            }
        }
        else if (id == "abyssal_theme" || id == "bubble_drift" || id == "tidal_pulse")
        {
            for (int index = 0; index < 7; index++)
            {
                // Bubbles sit at spaced columns and wobble ±2.5 px sideways.
                float x = inner.x + 6f + Mathf.Repeat(index * 7.3f + Mathf.Sin(motionTime * 1.3f + index) * 2.5f, Mathf.Max(1f, inner.width - 12f));
                // Y is measured up from the bottom and wraps, so bubbles rise and reappear at the
                // bottom. Rise speed is 3.2, 4.2 or 5.2 px/s depending on index % 3.
                float y = inner.yMax - 5f - Mathf.Repeat(motionTime * (3.2f + index % 3) + index * 6f, Mathf.Max(1f, inner.height - 10f));
                DrawBubble(new Vector2(x, y), 4f + (index % 3) * 1.4f, new Color(0.25f, 0.83f, 1f, 0.78f));
            }
            if (id == "tidal_pulse")
            {
                // The bright tidal sweep crosses the inner width at 25 px/s.
                float sweep = inner.x + Mathf.Repeat(motionTime * 25f, inner.width);
                DrawGlowQuad(new Rect(sweep, inner.y + 3f, 1.4f, inner.height - 6f), new Color(0.82f, 0.98f, 1f, 0.95f), 2);
            }
        }
        else if (id == "sakura_theme" || id == "petal_drift" || id == "blossom_burst")
        {
            for (int index = 0; index < 8; index++)
            {
                // X and y wrap independently at different speeds, so petals drift diagonally and
                // re-enter from the opposite edges.
                float x = inner.x + Mathf.Repeat(index * 7.7f + motionTime * (1.7f + index % 3), Mathf.Max(1f, inner.width - 4f));
                float y = inner.y + Mathf.Repeat(index * 5.9f + motionTime * (2.1f + index % 4), Mathf.Max(1f, inner.height - 4f));
                // The petal tilt swings ±75°, with each petal's phase offset by index.
                float angle = Mathf.Sin(motionTime * 2.5f + index * 1.7f) * 75f;
                Color petal = new Color(1f, 0.48f + 0.22f * Mathf.PingPong(motionTime + index * 0.11f, 1f), 0.76f, 0.9f);
                DrawGlowQuad(new Rect(x - 1.5f, y - 1f, 4f, 2.5f), new Color(petal.r, petal.g, petal.b, 0.25f), 1);
                DrawRotatedQuad(new Rect(x - 2f, y - 1f, 4f, 2f), angle, petal);
            }
            // Seven sparkles circle the centre, each on its own radius of 4 + index px.
            if (id == "blossom_burst")
                for (int index = 0; index < 7; index++)
                    DrawSparkle(center + new Vector2(Mathf.Cos(motionTime * 1.5f + index) * (4f + index), Mathf.Sin(motionTime * 1.5f + index) * (4f + index)), 4f, new Color(1f, 0.82f, 0.92f, 0.85f), 0f);
        }
        else if (id == "holographic_theme" || id == "pixel_rain" || id == "chromatic_glitch" || id == "holo_grid_board")
        {
            for (int index = 0; index < 10; index++)
            {
                // Pixel rain scrolls at 5 px/s. The other ids in this branch scroll at 1.8 px/s.
                float x = inner.x + 3f + Mathf.Repeat(index * 7f + motionTime * (id == "pixel_rain" ? 5f : 1.8f), Mathf.Max(1f, inner.width - 6f));
                float y = inner.y + 4f + (index % 5) * 7f;
                // Glitch bars alternate magenta and cyan by index parity. The solid bar is drawn
                // directly through GUI.color over a faint wider glow.
                if (id == "chromatic_glitch")
                {
                    Color chromatic = index % 2 == 0 ? new Color(1f, 0.08f, 0.56f, 0.9f) : new Color(0.07f, 0.87f, 1f, 0.9f);
                    DrawGlowQuad(new Rect(x - 2f, y, 11f, 2f), new Color(chromatic.r, chromatic.g, chromatic.b, 0.28f), 1);
                    GUI.color = chromatic;
                    GUI.DrawTexture(new Rect(x, y, 7f + (index % 3) * 2f, 1.4f), _solidTexture);
                }
                else
                {
                    // Hue cycles over time and is spread 0.13 per index, so neighbouring pixels
                    // differ in colour.
                    Color pixel = Color.HSVToRGB(Mathf.Repeat(index * 0.13f + motionTime * 0.16f, 1f), 0.85f, 1f);
                    DrawGlowQuad(new Rect(x, y, 2.2f + index % 3, 3f + index % 4), pixel, 1);
                }
            }
            // Five diagonal lines are spaced evenly across the width, each leaning 8 px to the
            // right from bottom to top.
            if (id == "holographic_theme" || id == "holo_grid_board")
                for (int index = 0; index < 5; index++)
                    DrawMotionSegment(new Vector2(inner.x + index * inner.width / 5f, inner.yMax - 5f), new Vector2(inner.x + index * inner.width / 5f + 8f, inner.y + 5f), 1.1f, new Color(0.6f, 0.95f, 1f, 0.38f), true);
        }
        else if (id == "solarflare_theme" || id == "solar_surge" || id == "supernova_burst" || id == "solar_board")
        {
            // Both flare bars pulse with ambient; the lower bar is 15% dimmer.
            DrawGlowQuad(new Rect(inner.x + 6f, inner.y + 5f, inner.width - 12f, 2.4f), new Color(1f, 0.38f, 0.06f, ambient), 2);
            DrawGlowQuad(new Rect(inner.x + 6f, inner.yMax - 7.5f, inner.width - 12f, 2.4f), new Color(1f, 0.68f, 0.16f, ambient * 0.85f), 1);
            for (int index = 0; index < 8; index++)
            {
                // Eight sparkles sit 45° apart and rotate at 0.8 rad/s. Their radius cycles
                // through 4, 6 and 8 px by index % 3.
                float angle = index * (Mathf.PI / 4f) + motionTime * 0.8f;
                Vector2 point = center + new Vector2(Mathf.Cos(angle) * (4f + (index % 3) * 2f), Mathf.Sin(angle) * (4f + (index % 3) * 2f));
                DrawSparkle(point, 3.5f + (index % 2), new Color(1f, 0.82f, 0.31f, 0.9f), 0f);
            }
            if (id == "supernova_burst")
                for (int index = 0; index < 10; index++)
                {
                    // 0.628 is about 2π/10, so the ten rays spread evenly and turn at 1 rad/s.
                    float angle = index * 0.628f + motionTime;
                    Vector2 point = center + new Vector2(Mathf.Cos(angle) * 8f, Mathf.Sin(angle) * 8f);
                    DrawMotionSegment(center, point, 1.2f, new Color(1f, 0.66f, 0.2f, 0.65f), true);
                }
        }
        else if (id == "sovereign_eclipse_theme" || id == "eternal_crown_theme" || id == "genesis_pulse_theme")
        {
            Color gold = new Color(1f, 0.76f, 0.24f, 0.95f);
            // Three elliptical rings with x radii of 5, 9.5 and 14 and y radii of 3, 5 and 7. Even
            // rings turn one way at 0.85 rad/s and odd rings the other way at 0.55 rad/s.
            for (int ring = 0; ring < 3; ring++)
            {
                float radiusX = 5f + ring * 4.5f;
                float radiusY = 3f + ring * 2f;
                for (int index = 0; index < 16; index++)
                {
                    float angle = index * (Mathf.PI * 2f / 16f) + motionTime * (ring % 2 == 0 ? 0.85f : -0.55f);
                    Vector2 point = center + new Vector2(Mathf.Cos(angle) * radiusX, Mathf.Sin(angle) * radiusY);
                    // Genesis dots sweep from cyan to white over time. Other ids blend the base
                    // colour toward gold by ring / 2, giving 0, 0.5 and 1 for the three rings.
                    Color ringColor = id == "genesis_pulse_theme" ? Color.Lerp(new Color(0.12f, 0.82f, 1f, 0.92f), Color.white, Mathf.Repeat(motionTime * 0.7f + index * 0.08f, 1f)) : Color.Lerp(primary, gold, ring / 2f);
                    DrawGlowQuad(new Rect(point.x - 1.2f, point.y - 1.2f, 2.4f, 2.4f), ringColor, 1);
                }
            }
            if (id == "eternal_crown_theme")
            {
                // Four chained segments trace a crown zigzag 26 px wide, dipping to the centre
                // between two peaks.
                DrawMotionSegment(new Vector2(center.x - 13f, center.y + 3f), new Vector2(center.x - 9f, center.y - 6f), 1.8f, gold, true);
                DrawMotionSegment(new Vector2(center.x - 9f, center.y - 6f), new Vector2(center.x, center.y + 1f), 1.8f, gold, true);
                DrawMotionSegment(new Vector2(center.x, center.y + 1f), new Vector2(center.x + 9f, center.y - 6f), 1.8f, gold, true);
                DrawMotionSegment(new Vector2(center.x + 9f, center.y - 6f), new Vector2(center.x + 13f, center.y + 3f), 1.8f, gold, true);
            }
            for (int index = 0; index < 5; index++)
            {
                // 1.2566 is about 2π/5, so the five sparkles are evenly spaced. Alternate sparkles
                // use wider radii.
                float angle = motionTime * 1.4f + index * 1.2566f;
                DrawSparkle(center + new Vector2(Mathf.Cos(angle) * (8f + (index % 2) * 3f), Mathf.Sin(angle) * (5f + (index % 3))), 3.5f + (index % 2), Color.Lerp(primary, Color.white, 0.45f), motionTime * 25f);
            }
        }
        else if (id == "reality_breaker" || id == "astral_sovereign" || id == "singularity_core" || id == "ascension_finale")
        {
            if (id == "reality_breaker")
            {
                // Each glitch mark is a pair of offset pink and cyan slashes.
                for (int index = 0; index < 12; index++)
                {
                    float x = inner.x + Mathf.Repeat(index * 7.1f + motionTime * (2.4f + index % 3), Mathf.Max(1f, inner.width - 4f));
                    float y = inner.y + 5f + (index % 4) * 8f;
                    DrawMotionSegment(new Vector2(x - 4f, y + 3f), new Vector2(x + 3f, y - 2f), 1.4f, new Color(1f, 0.12f, 0.6f, 0.9f), true);
                    DrawMotionSegment(new Vector2(x - 2f, y + 4f), new Vector2(x + 5f, y - 1f), 1.2f, new Color(0.1f, 0.9f, 1f, 0.9f), true);
                }
            }
            else
            {
                // Ascension gets a fourth ring. The ring radii grow by 4.5 px in x and 2.8 px in y
                // per ring.
                int rings = id == "ascension_finale" ? 4 : 3;
                for (int ring = 0; ring < rings; ring++)
                {
                    float radiusX = 4f + ring * 4.5f;
                    float radiusY = 3f + ring * 2.8f;
                    for (int index = 0; index < 18; index++)
                    {
                        float angle = index * (Mathf.PI * 2f / 18f) + motionTime * (ring % 2 == 0 ? 1f : -0.66f);
                        Vector2 point = center + new Vector2(Mathf.Cos(angle) * radiusX, Mathf.Sin(angle) * radiusY);
                        // Singularity dots sweep from violet to cyan. The others use the base
                        // colour lightened 25% toward white.
                        Color colour = id == "singularity_core" ? Color.Lerp(new Color(0.48f, 0.14f, 1f, 0.95f), new Color(0.08f, 0.88f, 1f, 0.95f), Mathf.Repeat(motionTime * 0.3f + index * 0.08f, 1f)) : Color.Lerp(primary, Color.white, 0.25f);
                        DrawGlowQuad(new Rect(point.x - 1.1f, point.y - 1.1f, 2.2f, 2.2f), colour, 1);
                    }
                }
                // The centre star is 7 px for ascension and 5 px otherwise.
                DrawSparkle(center, id == "ascension_finale" ? 7f : 5f, Color.white, motionTime * 25f);
            }
        }
        else if (id == "void_rift_theme" || id == "void_portal" || id == "rift_trail" || id == "void_board")
        {
            for (int ring = 0; ring < 3; ring++)
            {
                float radiusX = 5f + ring * 4f;
                float radiusY = 4f + ring * 3f;
                for (int index = 0; index < 12; index++)
                {
                    // Twelve dots per ring, with adjacent rings counter-rotating. The
                    // violet-to-cyan blend is phased by index and ring, so the colour ripples
                    // around and outward.
                    float angle = index * (Mathf.PI * 2f / 12f) + motionTime * (ring % 2 == 0 ? 0.8f : -0.55f);
                    Vector2 point = center + new Vector2(Mathf.Cos(angle) * radiusX, Mathf.Sin(angle) * radiusY);
                    Color violetCyan = Color.Lerp(new Color(0.65f, 0.22f, 1f, 0.95f), new Color(0.16f, 0.85f, 1f, 0.95f), Mathf.Repeat(motionTime * 0.36f + index * 0.11f + ring * 0.2f, 1f));
                    DrawGlowQuad(new Rect(point.x - 1.25f, point.y - 1.25f, 2.5f, 2.5f), violetCyan, 1);
                }
            }
            // A soft violet core fills the middle of the rings.
            DrawGlowQuad(new Rect(center.x - 3f, center.y - 3f, 6f, 6f), new Color(0.72f, 0.36f, 1f, 0.5f), 2);
        }
        else if (id == "aurora_theme")
        {
            for (int row = 0; row < 5; row++)
            {
                for (int column = 0; column < 6; column++)
                {
                    // A 6 × 5 grid of short bands. Each row waves ±3 px vertically with a phase
                    // that shifts per column.
                    float x = inner.x + 4f + column * (inner.width - 8f) / 6f;
                    float y = inner.y + 7f + row * 5f + Mathf.Sin(motionTime * 1.5f + column * 0.7f + row) * 3f;
                    Color band = Color.HSVToRGB(Mathf.Repeat(motionTime * 0.08f + row * 0.15f + column * 0.055f, 1f), 0.7f, 1f);
                    band.a = 0.54f;
                    // Band width is an eighth of the inner width, but never less than 3 px.
                    DrawGlowQuad(new Rect(x, y, Mathf.Max(3f, inner.width / 8f), 2f), band, 1);
                }
            }
        }
        else if (id == "emberfall")
        {
            for (int index = 0; index < 8; index++)
            {
                // Each ember moves right at 4 + index px/s and rises at 5 + 0.5 × index px/s,
                // wrapping within the inner area.
                float x = inner.x + Mathf.Repeat(index * 8.3f + motionTime * (4f + index), inner.width - 4f);
                float y = inner.yMax - Mathf.Repeat(index * 4.1f + motionTime * (5f + index * 0.5f), inner.height - 4f);
                DrawMotionSegment(new Vector2(x - 2f, y + 3f), new Vector2(x, y), 1.5f, new Color(1f, 0.32f, 0.06f, 0.62f), true);
                DrawGlowQuad(new Rect(x - 1f, y - 1f, 2.5f, 3.5f), Color.Lerp(new Color(1f, 0.24f, 0.04f, 0.96f), new Color(1f, 0.85f, 0.26f, 0.96f), Mathf.Repeat(motionTime + index * 0.2f, 1f)), 1);
            }
        }
        else if (id == "comet_trail" || id == "spark_trail" || id == "rainbow_trail")
        {
            // The trail head runs left to right at 16 px/s along the vertical centre and wraps.
            Vector2 head = new Vector2(inner.x + 4f + Mathf.Repeat(motionTime * 16f, Mathf.Max(1f, inner.width - 8f)), center.y);
            // Draws from the farthest segment to the nearest so nearer segments paint on top.
            // Alpha falls from 0.95 to 0.35 and width from 4 to 2.25 px as index rises.
            for (int index = 5; index >= 0; index--)
            {
                float x = head.x - index * 5f;
                Color tail = id == "rainbow_trail" ? Color.HSVToRGB(Mathf.Repeat(motionTime * 0.2f + index * 0.13f, 1f), 0.88f, 1f) : GetCosmeticColor(id, motionTime, index);
                tail.a = 0.95f - index * 0.12f;
                DrawGlowQuad(new Rect(x - 2f, center.y - (3f - index * 0.25f), 4f - index * 0.35f, 2.5f), tail, 1);
            }
            DrawSparkle(head, 6f, new Color(0.78f, 0.98f, 1f, 1f), motionTime * 25f);
        }
        else if (id == "treasure_orbit" || id == "treasure_glow" || id == "nightmare_mark")
        {
            Color auraColor = id == "nightmare_mark" ? new Color(1f, 0.12f, 0.22f, 0.9f) : new Color(1f, 0.74f, 0.16f, 0.92f);
            // The aura alpha follows ambient. At time zero it is 0.4 + 0.725 × 0.35 ≈ 0.65.
            DrawGlowQuad(new Rect(center.x - 6f, center.y - 6f, 12f, 12f), new Color(auraColor.r, auraColor.g, auraColor.b, 0.4f + ambient * 0.35f), 3);
            GUI.color = auraColor;
            GUI.DrawTexture(new Rect(center.x - 3f, center.y - 2.2f, 6f, 5f), _solidTexture);
            if (id == "treasure_orbit" || id == "nightmare_mark")
                for (int index = 0; index < 5; index++)
                {
                    // Five sparkles 72° apart orbit on a 10 × 8 ellipse.
                    float angle = motionTime * 2.8f + index * 1.2566f;
                    Vector2 point = center + new Vector2(Mathf.Cos(angle) * 10f, Mathf.Sin(angle) * 8f);
                    DrawSparkle(point, 3.4f, auraColor, motionTime * 20f);
                }
        }
        else if (id == "confetti_finale" || id == "victory_burst" || id == "blossom_burst")
        {
            // Only victory_burst adds a pulsing gold bar along the top.
            if (id == "victory_burst") DrawGlowQuad(new Rect(inner.x + 2f, inner.y + 2f, inner.width - 4f, 2f), new Color(1f, 0.78f, 0.2f, ambient), 2);
            for (int index = 0; index < 12; index++)
            {
                float angle = index * (Mathf.PI * 2f / 12f) + motionTime * (0.7f + (index % 3) * 0.12f);
                // The radius grows from 4 to 17 px at 6 px/s, then snaps back, so the confetti
                // bursts outward repeatedly. Per-index offsets stagger the bursts.
                float radius = 4f + Mathf.Repeat(motionTime * 6f + index * 1.8f, 13f);
                Vector2 point = center + new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
                Color confetti = id == "blossom_burst" ? new Color(1f, 0.5f, 0.77f, 0.95f) : Color.HSVToRGB(Mathf.Repeat(motionTime * 0.1f + index * 0.12f, 1f), 0.82f, 1f);
                DrawRotatedQuad(new Rect(point.x - 1.3f, point.y - 2f, 2.6f, 4f), Mathf.Sin(motionTime * 3f + index) * 70f, confetti);
            }
            for (int index = 0; index < 4; index++)
                DrawSparkle(center + new Vector2(Mathf.Cos(motionTime + index * 1.57f) * 8f, Mathf.Sin(motionTime + index * 1.57f) * 6f), 4f, new Color(1f, 0.92f, 0.62f, 0.9f), 0f);
        }
        else if (id == "retro_crt_theme")
        {
            // Faint green scanlines are drawn every 5 px, leaving a 2 px margin at the bottom.
            GUI.color = new Color(0.23f, 1f, 0.38f, 0.2f);
            for (float y = inner.y + 4f; y < inner.yMax - 2f; y += 5f)
                GUI.DrawTexture(new Rect(inner.x + 3f, y, inner.width - 6f, 1f), _solidTexture);
            // A brighter band sweeps down at 13 px/s, kept 3 px inside the top and bottom.
            float scan = inner.y + Mathf.Repeat(motionTime * 13f, Mathf.Max(1f, inner.height - 6f)) + 3f;
            DrawGlowQuad(new Rect(inner.x + 3f, scan, inner.width - 6f, 2f), new Color(0.36f, 1f, 0.49f, 0.72f), 1);
        }
        else if (id == "neon_theme" || id == "bloodmoon_theme" || id == "arctic_theme" || id == "carbon_theme" || id == "challenge_champion" || id == "daily_champion")
        {
            for (int index = 0; index < 7; index++)
            {
                float x = inner.x + 4f + Mathf.Repeat(index * 7.2f + motionTime * (2f + index % 3), Mathf.Max(1f, inner.width - 8f));
                // Sparkles alternate between the top and bottom edges by index parity.
                float y = (index & 1) == 0 ? inner.y + 5f : inner.yMax - 6f;
                // Champion ids use fixed gold or ice colours. The other themes use their base
                // colour.
                Color sparkle = id == "challenge_champion" ? new Color(1f, 0.82f, 0.29f, 0.9f) : id == "daily_champion" ? new Color(0.7f, 0.88f, 1f, 0.9f) : primary;
                DrawSparkle(new Vector2(x, y), 3.5f + index % 2, sparkle, motionTime * 20f + index * 12f);
            }
            if (id == "arctic_theme")
                for (int index = 0; index < 7; index++)
                    DrawSparkle(new Vector2(inner.x + 4f + index * (inner.width - 8f) / 7f, inner.y + Mathf.Repeat(motionTime * 6f + index * 5f, inner.height - 5f)), 3.5f, new Color(0.8f, 0.96f, 1f, 0.9f), 0f);
        }
        else if (isCreatorThemeStyle)
        {
            for (int index = 0; index < 6; index++)
            {
                // Each of the six bands takes its own indexed cosmetic colour at half alpha. The
                // bands are spaced evenly and wave ±2 px.
                Color c = GetCosmeticColor(id, motionTime, index);
                c.a = 0.5f;
                float y = inner.y + 5f + index * Mathf.Max(2f, (inner.height - 10f) / 6f) + Mathf.Sin(motionTime * 1.6f + index) * 2f;
                DrawGlowQuad(new Rect(inner.x + 4f, y, inner.width - 8f, 1.7f), c, 1);
            }
        }
        else
        {
            // The generic fallback draws a base-colour glow with eight dots orbiting at 1.3 rad/s.
            DrawGlowQuad(new Rect(center.x - 6f, center.y - 6f, 12f, 12f), new Color(primary.r, primary.g, primary.b, 0.45f), 3);
            for (int index = 0; index < 8; index++)
            {
                float angle = motionTime * 1.3f + index * (Mathf.PI / 4f);
                Vector2 point = center + new Vector2(Mathf.Cos(angle) * (5f + (index % 3) * 2f), Mathf.Sin(angle) * (4f + (index % 3) * 2f));
                DrawGlowQuad(new Rect(point.x - 1.2f, point.y - 1.2f, 2.4f, 2.4f), primary, 1);
            }
        }

        // This is the same finishing sequence as the board branch: creator overlay, gloss, then
        // the restore that undoes every GUI.color change made above.
        if (item.CreatorOnly) DrawCreatorVaultPremiumPreview(inner, id, motionTime);
        DrawCosmeticPreviewGloss(inner, primary, secondary, motionTime);
        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
    }
}
