/*
 * Supplies the shared colour and shape helpers for the arcade window's cosmetic effects, all drawn
 * through IMGUI with the solid texture tinted via GUI.color. GetCosmeticColor maps a cosmetic id
 * plus a time value to a fixed or animated colour, and the Draw helpers turn that colour into
 * glows, sparkles, bubbles, motion streaks and a window frame. DrawGlowQuad is the building block
 * most other helpers call. Every helper that changes GUI.color or GUI.matrix puts the previous
 * value back before returning, so they can be nested and called in any order within a GUI pass.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Checks are tried top to bottom and the first match wins, so an id listed in more than
        /// one group gets the earlier colour. The offset argument shifts the animation phase so
        /// that repeated elements drawn in the same frame, such as particles or corners, show
        /// different colours.
        /// </summary>
        private Color GetCosmeticColor(string id, float time, int offset = 0)
                {
            // A null or empty id gets a fixed teal instead of the amber fallback at the end.
            if (string.IsNullOrEmpty(id))
                return new Color(0.38f, 0.86f, 0.8f);

            // Hue advances 0.12 per second, one full rainbow loop about every 8.3 seconds; each
            // offset step moves the hue 0.075 further, so offsets 0 and 4 are 0.3 apart on the
            // wheel.
            if (id == "aurora_theme" || id == "holographic_theme" || id == "rainbow_trail" || id == "pixel_rain")
                return Color.HSVToRGB(Mathf.Repeat(time * 0.12f + offset * 0.075f, 1f), 0.78f, 1f);

            if (id == "starfall_theme" || id == "stardust_effect" || id == "meteor_shower" || id == "nebula_board")
                return new Color(0.42f, 0.73f, 1f);
            if (id == "abyssal_theme" || id == "bubble_drift" || id == "tidal_pulse" || id == "tidal_board")
                return new Color(0.18f, 0.8f, 1f);
            if (id == "sakura_theme" || id == "petal_drift" || id == "blossom_burst" || id == "blossom_board")
                return new Color(1f, 0.43f, 0.71f);
            if (id == "solarflare_theme" || id == "solar_surge" || id == "supernova_burst" || id == "solar_board")
                return new Color(1f, 0.62f, 0.18f);
            // Mathf.Repeat gives a sawtooth, so the colour slides from violet to cyan and then
            // snaps back to violet instead of easing back.
            if (id == "void_rift_theme" || id == "void_portal" || id == "rift_trail" || id == "void_board")
                return Color.Lerp(new Color(0.58f, 0.2f, 1f), new Color(0.12f, 0.83f, 1f), Mathf.Repeat(time * 0.32f + offset * 0.12f, 1f));

            if (id == "bloodmoon_theme" || id == "nightmare_mark")
                return new Color(1f, 0.18f, 0.24f);
            if (id == "arctic_theme")
                return new Color(0.48f, 0.87f, 1f);
            if (id == "carbon_theme")
                return new Color(1f, 0.48f, 0.16f);
            if (id == "retro_crt_theme")
                return new Color(0.3f, 1f, 0.48f);

            if (id == "challenge_champion" || id == "victory_burst" || id == "treasure_glow" || id == "treasure_orbit")
                return new Color(1f, 0.78f, 0.24f);
            if (id == "daily_champion")
                return new Color(0.65f, 0.82f, 1f);
            // 0.5 + 0.5 * sin keeps the blend factor in 0..1, so this one eases back and forth
            // between purple and gold with no snap.
            if (id == "sovereign_eclipse_theme")
                return Color.Lerp(new Color(0.43f, 0.18f, 0.95f), new Color(1f, 0.78f, 0.26f), 0.5f + 0.5f * Mathf.Sin(time * 0.85f + offset * 0.2f));
            if (id == "eternal_crown_theme")
                return Color.Lerp(new Color(1f, 0.68f, 0.16f), new Color(0.35f, 0.82f, 1f), 0.5f + 0.5f * Mathf.Sin(time * 1.1f + offset * 0.24f));
            // The factor here is 0.45 + 0.45 * sin, which peaks at 0.9, so the pulse approaches
            // white but never fully reaches it.
            if (id == "genesis_pulse_theme")
                return Color.Lerp(new Color(0.1f, 0.78f, 1f), Color.white, 0.45f + 0.45f * Mathf.Sin(time * 2.0f + offset * 0.18f));
            if (id == "prismatic_nexus")
                return Color.HSVToRGB(Mathf.Repeat(time * 0.13f + offset * 0.11f, 1f), 0.72f, 1f);
            if (id == "reality_breaker")
                return Color.Lerp(new Color(1f, 0.15f, 0.62f), new Color(0.1f, 0.92f, 1f), Mathf.Repeat(time * 0.55f + offset * 0.13f, 1f));
            if (id == "astral_sovereign")
                return Color.Lerp(new Color(1f, 0.76f, 0.25f), new Color(0.18f, 0.78f, 1f), Mathf.Repeat(time * 0.27f + offset * 0.15f, 1f));
            if (id == "singularity_core")
                return Color.Lerp(new Color(0.46f, 0.12f, 0.95f), new Color(0.06f, 0.88f, 1f), Mathf.Repeat(time * 0.40f + offset * 0.20f, 1f));
            // The whole offset is added to the phase unscaled, so consecutive offsets differ by
            // one radian rather than a small fraction.
            if (id == "ascension_finale")
                return Color.Lerp(new Color(1f, 0.80f, 0.28f), Color.white, 0.5f + 0.5f * Mathf.Sin(time * 3.0f + offset));
            if (id == "comet_trail")
                return Color.Lerp(new Color(1f, 0.32f, 0.12f), new Color(0.18f, 0.84f, 1f), Mathf.Repeat(time * 0.35f + offset * 0.16f, 1f));
            if (id == "confetti_finale")
                return Color.HSVToRGB(Mathf.Repeat(time * 0.12f + offset * 0.13f, 1f), 0.82f, 1f);

            if (id == "neon_theme" || id == "chromatic_glitch" || id == "holo_grid_board")
                return Color.Lerp(
                    new Color(0.12f, 0.94f, 1f),
                    new Color(1f, 0.18f, 0.72f),
                    Mathf.Repeat(time * 0.18f + offset * 0.15f, 1f));

            // checker_board reaches only this check and gets a pale blue.
            if (id == "arctic_theme" || id == "checker_board" || id == "nebula_board")
                return new Color(0.55f, 0.82f, 1f);

            // Any id not matched above falls back to a warm amber.
            return new Color(0.98f, 0.72f, 0.28f);
                }

        private bool IsPremiumAnimatedTheme(string id)
                {
            // Membership is decided purely by exact id comparison; any id not spelled identically
            // in this list returns false.
            return id == "neon_theme" || id == "bloodmoon_theme" || id == "arctic_theme" ||
                   id == "carbon_theme" || id == "retro_crt_theme" ||
                   id == "challenge_champion" || id == "daily_champion" ||
                   id == "aurora_theme" || id == "starfall_theme" || id == "abyssal_theme" ||
                   id == "sakura_theme" || id == "holographic_theme" || id == "solarflare_theme" ||
                   id == "void_rift_theme" || id == "sovereign_eclipse_theme" ||
                   id == "eternal_crown_theme" || id == "genesis_pulse_theme";
                }

        private void DrawGlowQuad(Rect rect, Color color, int layers = 2)
                {
            // Nothing is drawn without the shared texture or for a rect with zero or negative
            // size.
            if (_solidTexture == null || rect.width <= 0 || rect.height <= 0)
                return;

            Color oldColor = GUI.color;
            // Layer count is clamped to 1..4, so callers passing 0 still get one halo and values
            // above 4 are capped.
            int clampedLayers = Mathf.Clamp(layers, 1, 4);

            // Halos are drawn from the widest outward layer inward so each smaller, stronger layer
            // paints over the larger one.
            for (int layer = clampedLayers; layer >= 1; layer--)
            {
                float expand = layer * 2.1f;
                Color glow = color;
                // With two layers, layer 2 grows 4.2 px per side at 7.5% of the alpha, layer 1
                // grows 2.1 px at 13%, and then the core is drawn at full colour.
                glow.a *= 0.075f + (clampedLayers - layer) * 0.055f;
                GUI.color = glow;
                GUI.DrawTexture(new Rect(rect.x - expand, rect.y - expand,
                    rect.width + expand * 2f, rect.height + expand * 2f), _solidTexture);
            }

            GUI.color = color;
            GUI.DrawTexture(rect, _solidTexture);
            GUI.color = oldColor;
                }

        private void DrawRotatedQuad(Rect rect, float angle, Color color)
                {
            if (_solidTexture == null)
                return;
            Matrix4x4 old = GUI.matrix;
            Color oldColor = GUI.color;
            // RotateAroundPivot alters GUI.matrix, which is why the matrix is saved first and
            // restored after the draw.
            GUIUtility.RotateAroundPivot(angle, rect.center);
            GUI.color = color;
            GUI.DrawTexture(rect, _solidTexture);
            GUI.matrix = old;
            GUI.color = oldColor;
                }

        private void DrawMotionSegment(Vector2 from, Vector2 to, float thickness, Color color, bool glow = true)
                {
            if (_solidTexture == null)
                return;
            Vector2 d = to - from;
            float len = d.magnitude;
            // Segments shorter than one pixel are skipped, which also avoids computing an angle
            // for a zero-length vector.
            if (len < 1f)
                return;
            float angle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
            // The bar is laid out horizontally, centred on the midpoint, then rotated into place:
            // from (0,0) to (0,10) gives len 10, angle 90, and a 10-wide bar centred at (0,5)
            // turned upright.
            Rect r = new Rect((from.x + to.x) * 0.5f - len * 0.5f, (from.y + to.y) * 0.5f - thickness * 0.5f, len, thickness);
            Matrix4x4 m = GUI.matrix;
            GUIUtility.RotateAroundPivot(angle, r.center);
            // The glow path uses a single halo layer; DrawGlowQuad restores GUI.color itself, so
            // only the matrix needs restoring afterwards.
            if (glow)
                DrawGlowQuad(r, color, 1);
            else
            {
                Color old = GUI.color;
                GUI.color = color;
                GUI.DrawTexture(r, _solidTexture);
                GUI.color = old;
            }
            GUI.matrix = m;
                }

        private void DrawSparkle(Vector2 center, float size, Color color, float rotation = 0f)
                {
            // Arm thickness is 18% of size but never below 2 px, so a size-10 sparkle gets 2 px
            // arms rather than 1.8.
            float thin = Mathf.Max(2f, size * 0.18f);
            Color faint = color;
            faint.a *= 0.42f;
            DrawGlowQuad(new Rect(center.x - thin * 0.5f, center.y - size * 0.5f, thin, size), faint, 2);
            DrawGlowQuad(new Rect(center.x - size * 0.5f, center.y - thin * 0.5f, size, thin), faint, 2);
            // A square 30% of size, turned 45 degrees plus the given rotation, forms the bright
            // diamond core over the faint cross.
            DrawRotatedQuad(new Rect(center.x - size * 0.15f, center.y - size * 0.15f, size * 0.3f, size * 0.3f),
                45f + rotation, color);
                }

        private void DrawBubble(Vector2 center, float radius, Color color)
                {
            Color oldColor = GUI.color;
            Color faint = color;
            faint.a *= 0.32f;
            // The faint inner glow covers 64% of the bubble's width, leaving the ring edges
            // visible around it.
            DrawGlowQuad(new Rect(center.x - radius * 0.32f, center.y - radius * 0.32f, radius * 0.64f, radius * 0.64f), faint, 2);
            float t = Mathf.Max(1f, radius * 0.12f);
            Color ring = color;
            ring.a *= 0.78f;
            GUI.color = ring;
            // The ring is four bars forming a square outline radius wide, with edge thickness t of
            // at least 1 px.
            GUI.DrawTexture(new Rect(center.x - radius * 0.5f, center.y - radius * 0.5f, radius, t), _solidTexture);
            GUI.DrawTexture(new Rect(center.x - radius * 0.5f, center.y + radius * 0.5f - t, radius, t), _solidTexture);
            GUI.DrawTexture(new Rect(center.x - radius * 0.5f, center.y - radius * 0.5f, t, radius), _solidTexture);
            GUI.DrawTexture(new Rect(center.x + radius * 0.5f - t, center.y - radius * 0.5f, t, radius), _solidTexture);
            // A pale highlight near the upper left shares the ring's alpha to suggest a shine.
            GUI.color = new Color(0.82f, 0.98f, 1f, ring.a);
            GUI.DrawTexture(new Rect(center.x - radius * 0.2f, center.y - radius * 0.22f, t * 1.2f, t * 1.2f), _solidTexture);
            GUI.color = oldColor;
                }

        private void DrawCosmeticFrame(Color color, float pulse, float thickness = 2.5f)
                {
            if (_solidTexture == null)
                return;
            // The outer border sits 2 px inside _windowRect, with pulse scaling its alpha, so
            // pulse 0 hides this layer entirely.
            Color lineColor = color;
            lineColor.a *= pulse;
            DrawGlowQuad(new Rect(_windowRect.x + 2f, _windowRect.y + 2f, _windowRect.width - 4f, thickness), lineColor, 2);
            DrawGlowQuad(new Rect(_windowRect.x + 2f, _windowRect.yMax - thickness - 2f, _windowRect.width - 4f, thickness), lineColor, 2);
            DrawGlowQuad(new Rect(_windowRect.x + 2f, _windowRect.y + 2f, thickness, _windowRect.height - 4f), lineColor, 2);
            DrawGlowQuad(new Rect(_windowRect.xMax - thickness - 2f, _windowRect.y + 2f, thickness, _windowRect.height - 4f), lineColor, 2);

            // The inner hairline sits 7 px inside and keeps at least 20% of the alpha, plus up to
            // 18% more from pulse.
            Color softLine = color;
            softLine.a *= 0.20f + pulse * 0.18f;
            DrawGlowQuad(new Rect(_windowRect.x + 7f, _windowRect.y + 7f, _windowRect.width - 14f, 1f), softLine, 1);
            DrawGlowQuad(new Rect(_windowRect.x + 7f, _windowRect.yMax - 8f, _windowRect.width - 14f, 1f), softLine, 1);
            DrawGlowQuad(new Rect(_windowRect.x + 7f, _windowRect.y + 7f, 1f, _windowRect.height - 14f), softLine, 1);
            DrawGlowQuad(new Rect(_windowRect.xMax - 8f, _windowRect.y + 7f, 1f, _windowRect.height - 14f), softLine, 1);

            float sparkleSize = 4.5f + pulse * 2f;
            Vector2[] points = new Vector2[]{
                new Vector2(_windowRect.x + 8f, _windowRect.y + 8f),
                new Vector2(_windowRect.xMax - 8f, _windowRect.y + 8f),
                new Vector2(_windowRect.x + 8f, _windowRect.yMax - 8f),
                new Vector2(_windowRect.xMax - 8f, _windowRect.yMax - 8f)};
            for (int i = 0; i < points.Length; i++)
                DrawSparkle(points[i], sparkleSize, new Color(color.r, color.g, color.b, 0.48f + pulse * 0.25f), Time.unscaledTime * 14f + i * 19f);

            // Travelling dashes are skipped when reduced motion or performance mode is on; the
            // static frame above is still drawn.
            if (!_reduceMotion && !_performanceMode)
            {
                float t = Time.unscaledTime;
                for (int i = 0; i < 4; i++)
                {
                    // Dashes move at 38, 43, 48 and 53 px/s, start a quarter of the width apart
                    // and wrap over the width minus 28 px, floored at 1 to keep Repeat's length
                    // positive.
                    float travel = Mathf.Repeat(t * (38f + i * 5f) + i * (_windowRect.width * 0.25f), Mathf.Max(1f, _windowRect.width - 28f));
                    float x = _windowRect.x + 14f + travel;
                    Color particle = color;
                    // PingPong keeps dash alpha between 0.42 and 0.72, replacing rather than
                    // scaling the colour's own alpha.
                    particle.a = 0.42f + 0.3f * Mathf.PingPong(t * 1.4f + i * 0.22f, 1f);
                    // Even dashes run along the top edge and are 10 px long; odd ones run along
                    // the bottom and are 15 px long.
                    DrawGlowQuad(new Rect(x, i % 2 == 0 ? _windowRect.y + 4.2f : _windowRect.yMax - 5.5f,
                        10f + (i % 2) * 5f, 1.1f), particle, 1);
                }
            }
                }
    }
}
