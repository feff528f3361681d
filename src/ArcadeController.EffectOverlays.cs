/*
 * Draws animated decorations around the arcade window for the selected theme and the selected
 * effect. Every position, color and alpha below is computed fresh from elapsed unscaled time and
 * loop indices, so the method keeps no animation state between calls. DrawOptionalOverlays returns
 * early when the solid texture is missing or reduced-motion or performance mode is on. Otherwise
 * it computes a shared pulse and draws a common frame, then theme blocks and separate effect
 * blocks add particles through the DrawGlowQuad, DrawSparkle, DrawMotionSegment, DrawBubble and
 * DrawRotatedQuad helpers. Several effect blocks draw only when IsCurrentGameWon reports a win.
 * GUI.color and GUI.matrix are saved on entry and restored at the very end.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        private void DrawOptionalOverlays(Rect area)
        {
            // Returning here, before GUI.color and GUI.matrix are saved, is fine because nothing
            // has changed them yet; the texture check also matters because two branches below pass
            // _solidTexture straight to GUI.DrawTexture.
            if (_solidTexture == null || _reduceMotion || _performanceMode) return;

            // Unscaled time keeps the animation running while Time.timeScale is zero, for example
            // when the game is paused.
            float t = Time.unscaledTime;
            // Both values are restored at the end of the method; the glitch and CRT branches
            // assign GUI.color directly, so skipping the restore would tint later GUI drawing.
            Color prevColor = GUI.color;
            Matrix4x4 prevMatrix = GUI.matrix;
            // Computed once and shared by the blossom, supernova, confetti and victory branches
            // and by the final call.
            bool won = IsCurrentGameWon();
            Color themeColor = GetCosmeticColor(_selectedTheme, t, 0);
            Color effectColor = GetCosmeticColor(_selectedEffect, t, 2);
            // The inner term runs 0 to 1, so pulse stays between 0.52 and 0.84 and repeats about
            // every 3.8 s (2π / 1.65).
            float pulse = 0.52f + (0.50f + 0.5f * Mathf.Sin(t * 1.65f)) * 0.32f;
            // A common frame and trace is drawn when either a theme or an effect is chosen; the
            // theme color wins when both are set.
            if (_selectedTheme != "none" || _selectedEffect != "none")
            {
                DrawCosmeticFrame(_selectedTheme != "none" ? themeColor : effectColor, pulse, _selectedTheme == "holographic_theme" ? 3.5f : 2.5f);
                Color traceColor = _selectedTheme != "none" ? themeColor : effectColor;
                // With pulse in 0.52 to 0.84, the trace alpha stays between about 0.18 and 0.22.
                traceColor.a = 0.12f + pulse * 0.12f;
                // Mathf.Repeat wraps the moving dot along the top edge; Max(1) keeps the wrap
                // length positive when the window is narrower than 24 px. Example: width 400 gives
                // length 376, and at t = 20, 520 wraps to 144, so traceX = x + 156.
                float traceX = _windowRect.x + 12f + Mathf.Repeat(t * 26f, Mathf.Max(1f, _windowRect.width - 24f));
                float traceY = _windowRect.y + 12f + Mathf.Repeat(t * 19f, Mathf.Max(1f, _windowRect.height - 24f));
                DrawGlowQuad(new Rect(traceX, _windowRect.y + 8f, 15f, 1f), traceColor, 1);
                DrawGlowQuad(new Rect(_windowRect.xMax - 9f, traceY, 1f, 13f), traceColor, 1);
                // Index bits pick the corner: even indices on the left, odd on the right, 0 and 1
                // on top, 2 and 3 at the bottom.
                for (int cosmeticIndex = 0; cosmeticIndex < 4; cosmeticIndex++)
                {
                    float x = cosmeticIndex % 2 == 0 ? _windowRect.x + 14f : _windowRect.xMax - 14f;
                    float y = cosmeticIndex < 2 ? _windowRect.y + 16f : _windowRect.yMax - 16f;
                    Color sparkleColor = Color.Lerp(traceColor, Color.white, 0.36f);
                    sparkleColor.a = 0.32f + pulse * 0.18f;
                    // Size grows with pulse (about 4.0 to 4.3), and each corner's rotation is
                    // offset by 24 from the previous one.
                    DrawSparkle(new Vector2(x, y), 3.5f + pulse, sparkleColor, t * 16f + cosmeticIndex * 24f);
                }
            }
            // Neon, bloodmoon, arctic, carbon and the two champion themes form one else-if chain;
            // later theme checks are separate ifs, but only one can match since _selectedTheme
            // holds a single value.
            if (_selectedTheme == "neon_theme")
            {
                Color cyan = new Color(0.10f, 0.93f, 1f, 0.85f);
                Color magenta = new Color(1f, 0.18f, 0.72f, 0.82f);
                for (int neon = 0; neon < 12; neon++)
                {
                    // Subtracting t scrolls the dashes leftward; Mathf.Repeat maps negative inputs
                    // back into 0..width. Example: neon 2 at t = 10 gives 118 - 240 = -122, which
                    // wraps to 278 for width 400.
                    float x = _windowRect.x + Mathf.Repeat(neon * 59f - t * 24f, Mathf.Max(1f, _windowRect.width));
                    // Even dashes sit on the top edge in cyan, odd ones on the bottom in magenta;
                    // widths cycle 8, 11, 14 by neon % 3.
                    float y = (neon & 1) == 0 ? _windowRect.y + 7f : _windowRect.yMax - 9f;
                    DrawGlowQuad(new Rect(x, y, 8f + (neon % 3) * 3f, 1.5f), (neon & 1) == 0 ? cyan : magenta, 1);
                }
                for (int corner = 0; corner < 4; corner++)
                {
                    Vector2 p = new Vector2(corner % 2 == 0 ? _windowRect.x + 12f : _windowRect.xMax - 12f, corner < 2 ? _windowRect.y + 12f : _windowRect.yMax - 12f);
                    // Corner sparkles use the same corner indexing as the shared loop; size swings
                    // 8 to 12 and left corners are cyan, right ones magenta.
                    DrawSparkle(p, 10f + 2f * Mathf.Sin(t * 3f + corner), corner % 2 == 0 ? cyan : magenta, t * 25f);
                }
            }
            else if (_selectedTheme == "bloodmoon_theme")
            {
                // A slow 0..1 pulse with period about 7.9 s (2π / 0.8) drives the blood bar alpha
                // from 0.25 to 0.55.
                float moonPulse = 0.5f + 0.5f * Mathf.Sin(t * 0.8f);
                Color blood = new Color(1f, 0.08f, 0.18f, 0.25f + moonPulse * 0.30f);
                // The two bars mirror each other: one at the top-left, one at the bottom-right,
                // each 42 px long.
                DrawGlowQuad(new Rect(_windowRect.x + 8f, _windowRect.y + 4f, 42f, 2.5f), blood, 3);
                DrawGlowQuad(new Rect(_windowRect.xMax - 50f, _windowRect.yMax - 7f, 42f, 2.5f), blood, 3);
                for (int moonIndex = 0; moonIndex < 9; moonIndex++)
                {
                    // Even drops jitter inside an 18 px band starting 7 px from the left edge, odd
                    // ones inside an 18 px band starting 25 px from the right edge.
                    float x = moonIndex % 2 == 0 ? _windowRect.x + 7f + Mathf.Repeat(moonIndex * 11f + t * 6f, 18f) : _windowRect.xMax - 25f + Mathf.Repeat(moonIndex * 9f + t * 5f, 18f);
                    // Drops fall at 8, 9 or 10 px/s by index and wrap inside the window height
                    // minus 30 px, starting 15 px below the top.
                    float y = _windowRect.y + 15f + Mathf.Repeat(moonIndex * 29f + t * (8f + moonIndex % 3f), Mathf.Max(1f, _windowRect.height - 30f));
                    DrawGlowQuad(new Rect(x, y, 2f, 3f), new Color(1f, 0.16f, 0.20f, 0.80f), 1);
                }
            }
            else if (_selectedTheme == "arctic_theme")
            {
                for (int flake = 0; flake < 15; flake++)
                {
                    // descent is a 0..1 fraction of the window height; speeds of 0.080 to 0.122
                    // cycles/s by flake % 4 and the 0.083 per-flake offset keep flakes from moving
                    // in step.
                    float descent = Mathf.Repeat(t * (0.08f + (flake % 4) * 0.014f) + flake * 0.083f, 1f);
                    // Even flakes sway ±5 px near the left edge, odd ones near the right edge.
                    float x = flake % 2 == 0 ? _windowRect.x + 7f + Mathf.Sin(t * 1.5f + flake) * 5f : _windowRect.xMax - 12f + Mathf.Sin(t * 1.2f + flake) * 5f;
                    float y = _windowRect.y + descent * _windowRect.height;
                    // Sizes cycle 4, 5, 6 because % binds tighter than +.
                    DrawSparkle(new Vector2(x, y), 4f + flake % 3, new Color(0.62f, 0.91f, 1f, 0.80f), t * 30f + flake * 15f);
                }
            }
            else if (_selectedTheme == "carbon_theme")
            {
                for (int speed = 0; speed < 8; speed++)
                {
                    // Streaks scroll right at 15 px/s, spaced 71 px apart, wrapping within the
                    // window width minus 18 px.
                    float x = _windowRect.x + 9f + Mathf.Repeat(speed * 71f + t * 15f, Mathf.Max(1f, _windowRect.width - 18f));
                    float y = speed % 2 == 0 ? _windowRect.y + 6f : _windowRect.yMax - 8f;
                    // Each streak runs 10 px right and 3 px up from its start.
                    DrawMotionSegment(new Vector2(x, y), new Vector2(x + 10f, y - 3f), 1.5f, new Color(1f, 0.49f, 0.16f, 0.72f), true);
                }
            }
            else if (_selectedTheme == "challenge_champion" || _selectedTheme == "daily_champion")
            {
                // The same spark pattern serves both champion themes; only this color differs.
                Color metal = _selectedTheme == "challenge_champion" ? new Color(1f, 0.76f, 0.21f, 1f) : new Color(0.70f, 0.87f, 1f, 1f);
                for (int spark = 0; spark < 8; spark++)
                {
                    // Each spark crosses the usable width in about 8.3 s (1 / 0.12), and the 0.137
                    // per-spark offset spreads them out.
                    float cycle = Mathf.Repeat(t * 0.12f + spark * 0.137f, 1f);
                    float x = _windowRect.x + 17f + cycle * Mathf.Max(1f, _windowRect.width - 34f);
                    float y = (spark & 1) == 0 ? _windowRect.y + 8f : _windowRect.yMax - 9f;
                    // PingPong yields a 0..1 triangle wave, so strength stays 0.45 to 1.0 and sets
                    // both sparkle size (5 to 8) and alpha.
                    float strength = 0.45f + 0.55f * Mathf.PingPong(t * 1.3f + spark * 0.19f, 1f);
                    DrawSparkle(new Vector2(x, y), 5f + strength * 3f, new Color(metal.r, metal.g, metal.b, strength), t * 22f + spark * 17f);
                }
            }

            if (_selectedTheme == "aurora_theme")
            {
                int segments = 28;
                // Example: a 420 px wide window gives 15 px segments.
                float segmentW = _windowRect.width / segments;
                for (int wave = 0; wave < 3; wave++)
                {
                    for (int auroraIndex = 0; auroraIndex < segments; auroraIndex++)
                    {
                        // 2π * 1.5 gives one and a half sine periods across the width. Each
                        // of the 3 waves gets its own speed and a 1.7 rad phase offset.
                        float waveY = Mathf.Sin((auroraIndex / (float)segments) * Mathf.PI * 2f * 1.5f + t * (1f + wave * 0.16f) + wave * 1.7f);
                        // Bands stack 2.6 px apart per wave and wobble ±2.1 px around that.
                        float y = _windowRect.y + 5f + wave * 2.6f + waveY * 2.1f;
                        // Hue advances along the width and drifts over time, a full hue cycle
                        // every about 18 s (1 / 0.055); later waves get more saturation and,
                        // below, more alpha (0.32, 0.40, 0.48).
                        Color c = Color.HSVToRGB(Mathf.Repeat(auroraIndex / (float)segments + t * 0.055f + wave * 0.19f, 1f), 0.65f + wave * 0.08f, 1f);
                        c.a = 0.32f + wave * 0.08f;
                        // Each segment is 1 px wider than the step so neighbouring quads overlap
                        // and fractional widths leave no gaps; the middle wave is drawn thicker.
                        DrawGlowQuad(new Rect(_windowRect.x + auroraIndex * segmentW, y, segmentW + 1f, wave == 1 ? 2.8f : 1.6f), c, 1);
                    }
                }
                for (int star = 0; star < 7; star++)
                {
                    // Stars scroll right at 17 px/s inside a band inset 10 px from each side.
                    float x = _windowRect.x + Mathf.Repeat(star * 81f + t * 17f, Mathf.Max(1f, _windowRect.width - 20f)) + 10f;
                    float y = _windowRect.y + 6f + Mathf.Sin(t * 1.2f + star) * 3f;
                    // Sparkle size swings 5 to 8 because PingPong(…, 3) returns 0..3.
                    DrawSparkle(new Vector2(x, y), 5f + Mathf.PingPong(t + star, 3f), Color.HSVToRGB(Mathf.Repeat(t * 0.1f + star * 0.17f, 1f), 0.48f, 1f), t * 18f);
                }
            }
            if (_selectedTheme == "starfall_theme")
            {
                for (int planet = 0; planet < 12; planet++)
                {
                    float x = _windowRect.x + 8f + Mathf.Repeat(planet * 43.7f + t * (2.2f + planet % 3f), Mathf.Max(1f, _windowRect.width - 18f));
                    // (planet % 3) * 2 moves each dot 0, 2 or 4 px inward from its edge; even
                    // planets use the top edge and odd ones the bottom.
                    float y = (planet & 1) == 0 ? _windowRect.y + 6f + planet % 3 * 2f : _windowRect.yMax - 8f - planet % 3 * 2f;
                    // glow ranges 0.24 to 1.0 and is used as the dot alpha.
                    float glow = 0.24f + 0.76f * (0.5f + 0.5f * Mathf.Sin(t * 3f + planet * 1.7f));
                    DrawSparkle(new Vector2(x, y), 4f + planet % 3 * 1.4f, new Color(0.61f, 0.82f, 1f, glow), t * 20f + planet * 11f);
                }
                // The shooting star restarts every about 6.7 s (1 / 0.15), travelling 62 % of the
                // width and 18 px down each pass.
                float shootingStar = Mathf.Repeat(t * 0.15f, 1f);
                Vector2 star = new Vector2(_windowRect.x + 20f + shootingStar * (_windowRect.width * 0.62f), _windowRect.y + 13f + shootingStar * 18f);
                // The tail starts 24 px left of and 9 px above the head, so it trails along the
                // direction of travel.
                DrawMotionSegment(star - new Vector2(24f, 9f), star, 2.2f, new Color(0.55f, 0.83f, 1f, 0.78f), true);
                DrawSparkle(star, 4.5f, new Color(0.9f, 0.97f, 1f, 0.95f), 0f);
            }
            // The abyssal theme and the bubble_drift effect share this one if, so choosing both
            // draws the bubbles only once.
            if (_selectedTheme == "abyssal_theme" || _selectedEffect == "bubble_drift")
            {
                for (int bubble = 0; bubble < 11; bubble++)
                {
                    // rise is a 0..1 fraction; speeds 0.075 to 0.126 by bubble % 4 and the 0.117
                    // offset stagger the bubbles.
                    float rise = Mathf.Repeat(t * (0.075f + (bubble % 4) * 0.017f) + bubble * 0.117f, 1f);
                    float x = (bubble & 1) == 0 ? _windowRect.x + 11f + Mathf.Sin(t * 1.35f + bubble) * 5f : _windowRect.xMax - 14f + Mathf.Sin(t * 1.5f + bubble * 0.8f) * 5f;
                    // Bubbles start 14 px above the bottom and climb through the height minus 28
                    // px before wrapping back down.
                    float y = _windowRect.yMax - 14f - rise * Mathf.Max(1f, _windowRect.height - 28f);
                    float size = 4f + (bubble % 4) * 1.4f;
                    // Alpha pulses between 0.48 and 0.90.
                    Color bubbleColor = new Color(0.22f, 0.82f, 1f, 0.48f + 0.42f * Mathf.PingPong(t + bubble * 0.17f, 1f));
                    DrawBubble(new Vector2(x, y), size, bubbleColor);
                }
                for (int caustic = 0; caustic < 3; caustic++)
                {
                    // Three caustic glints scroll left at 10 px/s, each one 2 px lower than the
                    // last.
                    float x = _windowRect.x + 25f + Mathf.Repeat(caustic * 113f - t * 10f, Mathf.Max(1f, _windowRect.width - 50f));
                    DrawGlowQuad(new Rect(x, _windowRect.y + 6f + caustic * 2f, 36f, 1.2f), new Color(0.12f, 0.72f, 1f, 0.23f), 1);
                }
            }
            // && binds tighter than ||, so this reads sakura theme, or petal_drift, or
            // blossom_burst only when the game is won.
            if (_selectedTheme == "sakura_theme" || _selectedEffect == "petal_drift" || _selectedEffect == "blossom_burst" && won)
            {
                // A won blossom_burst draws 22 petals instead of 13; the same win also triggers
                // the blossom branch of the confetti block further down.
                int petalCount = _selectedEffect == "blossom_burst" && won ? 22 : 13;
                for (int petal = 0; petal < petalCount; petal++)
                {
                    // Petals fall through the full window height (cycle 0 at the top, 1 at the
                    // bottom) at 0.075 to 0.111 cycles/s.
                    float cycle = Mathf.Repeat(t * (0.075f + (petal % 3) * 0.018f) + petal * 0.139f, 1f);
                    bool leftSide = (petal & 1) == 0;
                    float y = _windowRect.y + cycle * _windowRect.height;
                    float x = leftSide ? _windowRect.x + 8f + Mathf.Sin(t * 1.7f + petal * 1.2f) * 9f : _windowRect.xMax - 12f + Mathf.Sin(t * 1.45f + petal * 1.1f) * 9f;
                    // Rotation swings between -72 and +72.
                    float rot = Mathf.Sin(t * 2.7f + petal * 1.7f) * 72f;
                    // Only green varies, 0.48 to 0.70, so petals shift between deeper and lighter
                    // pink.
                    Color petalColor = new Color(1f, 0.48f + 0.22f * Mathf.PingPong(t * 0.35f + petal * 0.11f, 1f), 0.76f, 0.82f);
                    // Each petal is three layers: a faint 0.22-alpha glow, the rotated petal, then
                    // a smaller pale highlight turned 22 further.
                    DrawGlowQuad(new Rect(x - 2f, y - 1f, 5f, 3f), new Color(petalColor.r, petalColor.g, petalColor.b, 0.22f), 1);
                    DrawRotatedQuad(new Rect(x - 2.6f, y - 1.4f, 5.2f, 2.8f), rot, petalColor);
                    DrawRotatedQuad(new Rect(x - 1.2f, y - 0.6f, 2.4f, 1.2f), rot + 22f, new Color(1f, 0.88f, 0.92f, 0.72f));
                }
            }
            if (_selectedTheme == "holographic_theme")
            {
                int prismSegments = 34;
                // Same overlap trick as the aurora: each segment is drawn 1 px wider than the
                // step.
                float prismW = _windowRect.width / prismSegments;
                for (int prism = 0; prism < prismSegments; prism++)
                {
                    // The hue gradient spans the width once and shifts a full cycle every about
                    // 7.1 s (1 / 0.14); top and bottom bands use the same color per segment.
                    Color prismColor = Color.HSVToRGB(Mathf.Repeat(prism / (float)prismSegments + t * 0.14f, 1f), 0.74f, 1f);
                    prismColor.a = 0.82f;
                    DrawGlowQuad(new Rect(_windowRect.x + prism * prismW, _windowRect.y + 1f, prismW + 1f, 2.8f), prismColor, 1);
                    DrawGlowQuad(new Rect(_windowRect.x + prism * prismW, _windowRect.yMax - 3.8f, prismW + 1f, 2.8f), prismColor, 1);
                }
                float sweep = _windowRect.x + Mathf.Repeat(t * 48f, Mathf.Max(1f, _windowRect.width));
                // The 24 px sweep is centered on sweep and moves right at 48 px/s.
                DrawGlowQuad(new Rect(sweep - 12f, _windowRect.y + 5f, 24f, 1.5f), new Color(0.8f, 1f, 1f, 0.5f), 2);
            }
            if (_selectedTheme == "solarflare_theme" || _selectedEffect == "solar_surge")
            {
                // flare ranges 0.22 to 0.72 and sets the alpha of both bars and the rising
                // streaks.
                float flare = 0.22f + 0.50f * (0.5f + 0.5f * Mathf.Sin(t * 2.1f));
                DrawGlowQuad(new Rect(_windowRect.x + 8f, _windowRect.y + 3f, _windowRect.width - 16f, 2.4f), new Color(1f, 0.35f, 0.06f, flare), 3);
                DrawGlowQuad(new Rect(_windowRect.x + 8f, _windowRect.yMax - 5.5f, _windowRect.width - 16f, 2.4f), new Color(1f, 0.55f, 0.10f, flare * 0.8f), 2);
                for (int solar = 0; solar < 12; solar++)
                {
                    float x = _windowRect.x + 12f + Mathf.Repeat(solar * 43f + t * 15f, Mathf.Max(1f, _windowRect.width - 24f));
                    // lift ranges 4 to 12 px, since PingPong(…, 8) returns 0..8.
                    float lift = 4f + Mathf.PingPong(t * 4f + solar * 1.1f, 8f);
                    DrawMotionSegment(new Vector2(x - 1f, _windowRect.y + 5f), new Vector2(x + 1f, _windowRect.y + 5f + lift), 1.2f, new Color(1f, 0.79f, 0.27f, flare), true);
                    // Indices 0, 3, 6 and 9 get a sparkle at the streak tip, 4 sparkles in total.
                    if (solar % 3 == 0) DrawSparkle(new Vector2(x, _windowRect.y + 5f + lift), 4f, new Color(1f, 0.86f, 0.40f, 0.80f), 0f);
                }
            }
            if (_selectedTheme == "void_rift_theme" || _selectedEffect == "void_portal" || _selectedEffect == "rift_trail")
            {
                // Shared by the void rift theme and two effects; all 18 particles circle small
                // centers near the side edges.
                for (int portal = 0; portal < 18; portal++)
                {
                    // Particles start π/4 (45 degrees) apart around their orbit.
                    float angle = t * (0.9f + (portal % 4) * 0.11f) + portal * (Mathf.PI / 4f);
                    // Even particles orbit near the right edge, odd ones near the left.
                    float centerX = (portal & 1) == 0 ? _windowRect.xMax - 13f : _windowRect.x + 13f;
                    // The orbit centers also drift down 5 to 8 px/s and wrap inside the height
                    // minus 32 px.
                    float centerY = _windowRect.y + 16f + Mathf.Repeat(portal * 17f + t * (5f + portal % 4), Mathf.Max(1f, _windowRect.height - 32f));
                    // Radius steps 3.5, 4.85, 6.2, 7.55 px by portal % 4.
                    float radius = 3.5f + (portal % 4) * 1.35f;
                    Vector2 point = new Vector2(centerX + Mathf.Cos(angle) * radius, centerY + Mathf.Sin(angle) * radius);
                    // The blend factor wraps from 1 back to 0, so each particle fades from purple
                    // to cyan and then snaps back to purple.
                    Color portalColor = Color.Lerp(new Color(0.58f, 0.18f, 1f, 0.86f), new Color(0.16f, 0.84f, 1f, 0.95f), Mathf.Repeat(t * 0.32f + portal * 0.12f, 1f));
                    DrawGlowQuad(new Rect(point.x - 1.2f, point.y - 1.2f, 2.4f, 2.4f), portalColor, 2);
                    // Every third particle (6 in all) gets a streak from 8 px back along its
                    // radius, a point past the center since the radius is under 8, out to the
                    // particle.
                    if (portal % 3 == 0) DrawMotionSegment(point - new Vector2(Mathf.Cos(angle) * 8f, Mathf.Sin(angle) * 8f), point, 1.1f, new Color(portalColor.r, portalColor.g, portalColor.b, 0.55f), true);
                }
            }
            if (_selectedEffect == "emberfall")
            {
                for (int ember = 0; ember < 22; ember++)
                {
                    // Embers rise with speeds 0.11 to 0.198 cycles/s by ember % 5; the 0.137
                    // offset staggers their starts.
                    float rise = Mathf.Repeat(t * (0.11f + (ember % 5) * 0.022f) + ember * 0.137f, 1f);
                    float y = _windowRect.yMax - 14f - rise * Mathf.Max(1f, _windowRect.height - 28f);
                    // Sideways drift amplitude is 4, 5 or 6 px by ember % 3.
                    float drift = Mathf.Sin(t * 2.1f + ember * 1.7f) * (4f + ember % 3);
                    float x = (ember & 1) == 0 ? _windowRect.x + 8f + drift : _windowRect.xMax - 10f + drift;
                    // Alpha flickers between 0.35 and 0.93.
                    float alpha = 0.35f + 0.58f * Mathf.PingPong(t * 1.5f + ember * 0.23f, 1f);
                    Color emberColor = Color.Lerp(new Color(1f, 0.16f, 0.025f, alpha), new Color(1f, 0.78f, 0.20f, alpha), Mathf.Repeat(ember * 0.11f + t * 0.08f, 1f));
                    // The tail starts 7 px below the ember and leans against the drift by a
                    // quarter of it; its width is 1.2 or 2.2 and its alpha is 42 % of the ember's.
                    DrawMotionSegment(new Vector2(x, y + 7f), new Vector2(x - drift * 0.25f, y), 1.2f + (ember % 2), new Color(emberColor.r, emberColor.g, emberColor.b, alpha * 0.42f), true);
                    DrawGlowQuad(new Rect(x - 1.2f, y - 1.2f, 2.5f + (ember % 3), 3.5f + (ember % 2)), emberColor, 2);
                }
            }
            // Three trail effects share this loop; rainbow_trail overrides the color with a moving
            // hue, and comet_trail only draws larger sparkles.
            if (_selectedEffect == "spark_trail" || _selectedEffect == "rainbow_trail" || _selectedEffect == "comet_trail")
            {
                for (int particle = 0; particle < 14; particle++)
                {
                    // Scroll speeds are 8, 10, 12 or 14 px/s, since (particle % 4) * 2 is
                    // evaluated before the addition.
                    float x = _windowRect.x + 10f + Mathf.Repeat(particle * 51f + t * (8f + particle % 4 * 2f), Mathf.Max(1f, _windowRect.width - 20f));
                    float y = (particle & 1) == 0 ? _windowRect.y + 9f + particle % 3 : _windowRect.yMax - 11f - particle % 3;
                    Color trailColor = _selectedEffect == "rainbow_trail" ? Color.HSVToRGB(Mathf.Repeat(t * 0.17f + particle * 0.12f, 1f), 0.86f, 1f) : GetCosmeticColor(_selectedEffect, t, particle);
                    // Alpha pulses 0.34 to 0.90, and the tail is drawn at 65 % of it.
                    trailColor.a = 0.34f + 0.56f * Mathf.PingPong(t * 1.4f + particle * 0.12f, 1f);
                    DrawMotionSegment(new Vector2(x - 8f, y + 2f), new Vector2(x, y), 1.2f + particle % 2, new Color(trailColor.r, trailColor.g, trailColor.b, trailColor.a * 0.65f), true);
                    DrawSparkle(new Vector2(x, y), _selectedEffect == "comet_trail" ? 5.5f : 4f, trailColor, t * 30f + particle * 25f);
                }
            }
            if (_selectedEffect == "treasure_glow" || _selectedEffect == "treasure_orbit" || _selectedEffect == "nightmare_mark")
            {
                // nightmare_mark uses a red aura; the two treasure effects use a gold one.
                Color treasureAura = _selectedEffect == "nightmare_mark" ? new Color(1f, 0.10f, 0.21f, 0.78f) : new Color(1f, 0.72f, 0.15f, 0.74f);
                for (int orbit = 0; orbit < 8; orbit++)
                {
                    // Start angles are π/4 apart and spin at about 1.2 rad/s, slightly faster for
                    // higher indices.
                    float angle = t * (1.2f + orbit * 0.03f) + orbit * (Mathf.PI / 4f);
                    float x = orbit % 2 == 0 ? _windowRect.x + 18f : _windowRect.xMax - 18f;
                    float y = _windowRect.y + 20f + Mathf.Repeat(orbit * 31f + t * 8f, Mathf.Max(1f, _windowRect.height - 40f));
                    // The orbit is an ellipse 5 px wide and 4 px tall around a center that drifts
                    // down 8 px/s near the left or right edge.
                    Vector2 p = new Vector2(x + Mathf.Cos(angle) * 5f, y + Mathf.Sin(angle) * 4f);
                    DrawGlowQuad(new Rect(p.x - 2f, p.y - 2f, 4f, 4f), treasureAura, 2);
                    // Only treasure_orbit adds sparkles, on even indices, so 4 per call.
                    if (_selectedEffect == "treasure_orbit" && orbit % 2 == 0) DrawSparkle(p, 5f, new Color(1f, 0.92f, 0.55f, 0.88f), 0f);
                }
            }

            if (_selectedEffect == "stardust_effect" || _selectedEffect == "meteor_shower")
            {
                // meteor_shower draws 8 fast meteors; stardust_effect draws 18 slow twinkling
                // dots.
                int shooting = _selectedEffect == "meteor_shower" ? 8 : 18;
                for (int star = 0; star < shooting; star++)
                {
                    // Meteor speeds are 29, 38, 47 or 56 px/s; stardust speeds are 4.2, 5.8, 7.4
                    // or 9.0 px/s.
                    float speed = _selectedEffect == "meteor_shower" ? 29f + (star % 4) * 9f : 4.2f + (star % 4) * 1.6f;
                    float x = _windowRect.x + Mathf.Repeat(star * 53.3f + t * speed, Mathf.Max(1f, _windowRect.width - 8f));
                    // Five rows 3 px apart, chosen by star % 5.
                    float y = _windowRect.y + 6f + (star % 5) * 3f;
                    // The conditional has the lowest precedence, so stardust alpha is the whole
                    // 0.30 + 0.66·PingPong expression (0.30 to 0.96) while meteors stay at 0.92.
                    Color starColor = new Color(0.68f, 0.85f, 1f, _selectedEffect == "meteor_shower" ? 0.92f : 0.30f + 0.66f * Mathf.PingPong(t * 2f + star, 1f));
                    // Only meteors get a tail, running 17 px back and 4 px up from the head.
                    if (_selectedEffect == "meteor_shower") DrawMotionSegment(new Vector2(x - 17f, y - 4f), new Vector2(x, y), 2f, new Color(starColor.r, starColor.g, starColor.b, starColor.a * 0.55f), true);
                    DrawSparkle(new Vector2(x, y), _selectedEffect == "meteor_shower" ? 5f : 3.5f, starColor, t * 26f + star * 7f);
                }
            }
            if (_selectedEffect == "tidal_pulse")
            {
                // One scan position at 30 px/s drives matching ticks on the top and bottom edges.
                float scan = Mathf.Repeat(t * 30f, Mathf.Max(1f, _windowRect.width));
                Color tide = new Color(0.12f, 0.76f, 1f, 0.70f);
                // Band thickness follows the shared pulse, 2.52 to 2.84 px.
                DrawGlowQuad(new Rect(_windowRect.x + 4f, _windowRect.y + 4f, _windowRect.width - 8f, 2f + pulse), tide, 2);
                DrawGlowQuad(new Rect(_windowRect.x + 4f, _windowRect.yMax - 7f, _windowRect.width - 8f, 2f + pulse), tide, 2);
                DrawGlowQuad(new Rect(_windowRect.x + scan, _windowRect.y + 7f, 1.4f, 12f), new Color(0.75f, 0.97f, 1f, 0.76f), 1);
                DrawGlowQuad(new Rect(_windowRect.x + scan, _windowRect.yMax - 19f, 1.4f, 12f), new Color(0.75f, 0.97f, 1f, 0.76f), 1);
            }
            if (_selectedEffect == "pixel_rain")
            {
                for (int pixel = 0; pixel < 22; pixel++)
                {
                    // Falling fractions use speeds 0.16 to 0.25 cycles/s by pixel % 4.
                    float fall = Mathf.Repeat(t * (0.16f + (pixel % 4) * 0.030f) + pixel * 0.071f, 1f);
                    float y = _windowRect.y + 8f + fall * Mathf.Max(1f, _windowRect.height - 18f);
                    float x = (pixel & 1) == 0 ? _windowRect.x + 6f + (pixel % 3) * 2f : _windowRect.xMax - 12f + (pixel % 3) * 2f;
                    // Hue starts at 0.48 and steps 0.08 per pixel, drifting 0.12 per second.
                    Color pixelColor = Color.HSVToRGB(Mathf.Repeat(0.48f + pixel * 0.08f + t * 0.12f, 1f), 0.86f, 1f);
                    pixelColor.a = 0.90f;
                    DrawGlowQuad(new Rect(x, y, 2f + pixel % 2, 3f + pixel % 4), pixelColor, 1);
                    // Every fourth pixel (0, 4, … 20, six in all) gets a faint streak 3 px to its
                    // left and 5 px above.
                    if (pixel % 4 == 0) DrawGlowQuad(new Rect(x - 3f, y - 5f, 1f, 4f), new Color(pixelColor.r, pixelColor.g, pixelColor.b, 0.50f), 1);
                }
            }
            if (_selectedEffect == "chromatic_glitch")
            {
                for (int glitch = 0; glitch < 7; glitch++)
                {
                    // Each glitch line moves down 36 to 84 px/s by index and wraps inside the
                    // height minus 8 px.
                    float gy = _windowRect.y + Mathf.Repeat(glitch * 31f + t * (36f + glitch * 8f), Mathf.Max(1f, _windowRect.height - 8f));
                    float gx = _windowRect.x + Mathf.Repeat(glitch * 67f + t * 37f, Mathf.Max(1f, _windowRect.width - 30f));
                    float gw = 18f + (glitch % 4) * 9f;
                    // Drawn with GUI.DrawTexture after setting GUI.color directly; the restore at
                    // the end of the method undoes this tint.
                    GUI.color = glitch % 2 == 0 ? new Color(1f, 0.08f, 0.55f, 0.28f) : new Color(0.05f, 0.88f, 1f, 0.30f);
                    GUI.DrawTexture(new Rect(gx - 2f, gy - 1f, gw + 4f, 4f), _solidTexture);
                    // A wide faint bar 4 px tall is drawn first, then a bright 1.5 px line inside
                    // it; even lines are pink, odd ones cyan.
                    GUI.color = glitch % 2 == 0 ? new Color(1f, 0.16f, 0.65f, 0.88f) : new Color(0.14f, 0.94f, 1f, 0.88f);
                    GUI.DrawTexture(new Rect(gx, gy, gw, 1.5f), _solidTexture);
                }
            }
            if (_selectedEffect == "supernova_burst" && won)
            {
                // Rings expand to 45 % of the smaller window side, at least 1. Example: 400 × 300
                // gives 135 px.
                float maxRadius = Mathf.Max(1f, Mathf.Min(_windowRect.width, _windowRect.height) * 0.45f);
                for (int wave = 0; wave < 3; wave++)
                {
                    // Each ring grows 17, 21 or 25 px/s and starts a third of maxRadius after the
                    // previous one, wrapping to 0 at maxRadius.
                    float radius = Mathf.Repeat(t * (17f + wave * 4f) + wave * maxRadius / 3f, maxRadius);
                    // Alpha fades linearly as the ring grows. Example: wave 0 at t = 5 has radius
                    // 85 of 135, so alpha = 0.7 × (1 − 85/135) ≈ 0.26.
                    float alpha = 0.70f * (1f - radius / maxRadius);
                    Color waveColor = wave % 2 == 0 ? new Color(1f, 0.82f, 0.32f, alpha) : new Color(1f, 0.28f, 0.10f, alpha);
                    for (int ray = 0; ray < 28; ray++)
                    {
                        // 28 dots are spaced 2π/28 apart and the ring rotates slowly, faster for
                        // later waves.
                        float a = ray * Mathf.PI * 2f / 28f + t * (0.2f + wave * 0.08f);
                        Vector2 p = _windowRect.center + new Vector2(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius);
                        DrawGlowQuad(new Rect(p.x - 1.5f, p.y - 1.5f, 3f, 3f), waveColor, 1);
                    }
                }
                for (int spark = 0; spark < 10; spark++)
                {
                    // A step of 0.628 is about 2π/10, so the 10 sparks sit evenly around a 14 × 10
                    // px ellipse at the window center.
                    float a = t * 0.9f + spark * 0.628f;
                    Vector2 p = _windowRect.center + new Vector2(Mathf.Cos(a) * 14f, Mathf.Sin(a) * 10f);
                    DrawSparkle(p, 7f, new Color(1f, 0.92f, 0.58f, 0.90f), t * 20f);
                }
            }
            if ((_selectedEffect == "confetti_finale" || _selectedEffect == "blossom_burst") && won)
            {
                // confetti_finale draws 34 pieces, blossom_burst 26.
                int burstCount = _selectedEffect == "confetti_finale" ? 34 : 26;
                for (int piece = 0; piece < burstCount; piece++)
                {
                    // Pieces scroll right at 15 to 31 px/s by piece % 5 while falling through the
                    // full height.
                    float x = _windowRect.x + Mathf.Repeat(piece * 47.7f + t * (15f + (piece % 5) * 4f), Mathf.Max(1f, _windowRect.width - 5f));
                    float descent = Mathf.Repeat(piece * 0.071f + t * (0.12f + (piece % 4) * 0.03f), 1f);
                    float y = _windowRect.y + descent * _windowRect.height;
                    // Sway adds ±6 px on top of the scrolling x.
                    float sway = Mathf.Sin(t * 3f + piece * 1.7f) * 6f;
                    // Blossom pieces use three pinks (green 0.47, 0.57, 0.67); confetti pieces
                    // step hue by 0.137 per piece.
                    Color confetti = _selectedEffect == "blossom_burst" ? new Color(1f, 0.47f + (piece % 3) * 0.1f, 0.76f, 0.88f) : Color.HSVToRGB(Mathf.Repeat(piece * 0.137f + t * 0.09f, 1f), 0.82f, 1f);
                    float width = 3f + piece % 3;
                    float height = 5f + piece % 4;
                    DrawGlowQuad(new Rect(x + sway, y, width, height), new Color(confetti.r, confetti.g, confetti.b, 0.24f), 1);
                    // Each piece has a faint glow under it and tilts between -65 and +65.
                    DrawRotatedQuad(new Rect(x + sway, y, width, height), Mathf.Sin(t * 4f + piece) * 65f, confetti);
                }
            }
            if (_selectedEffect == "victory_burst" && won)
            {
                // burst ranges 0.44 to 0.86 and sets both the frame pulse and the sparkle alpha.
                float burst = 0.44f + 0.42f * (0.5f + 0.5f * Mathf.Sin(t * 4.3f));
                // Drawn on top of the shared frame from the start of the method, with 4 as the
                // last argument.
                DrawCosmeticFrame(new Color(1f, 0.78f, 0.2f, 1f), burst, 4f);
                for (int crown = 0; crown < 12; crown++)
                {
                    // Sparkles scroll left at 12 px/s inside a band inset 14 px from each side.
                    float x = _windowRect.x + 14f + Mathf.Repeat(crown * 47f - t * 12f, Mathf.Max(1f, _windowRect.width - 28f));
                    float y = (crown & 1) == 0 ? _windowRect.y + 10f : _windowRect.yMax - 12f;
                    DrawSparkle(new Vector2(x, y), 5f + Mathf.PingPong(t * 2f + crown, 3f), new Color(1f, 0.84f, 0.36f, burst), t * 25f);
                }
            }
            if (_selectedTheme == "retro_crt_theme")
            {
                // One faint green tint is set directly on GUI.color for every scanline and is
                // reset by the restore at the end.
                GUI.color = new Color(0.18f, 1f, 0.34f, 0.065f);
                // Lines every 4.5 px fill the window inset 4 px at the top and 3 px at the bottom.
                // Example: height 300 gives 66 lines.
                for (float line = _windowRect.y + 4f; line < _windowRect.yMax - 3f; line += 4.5f)
                    GUI.DrawTexture(new Rect(_windowRect.x + 4f, line, _windowRect.width - 8f, 1f), _solidTexture);
                // A brighter scan bar moves down at 40 px/s, wrapping inside the height minus 10
                // px.
                float scan = _windowRect.y + Mathf.Repeat(t * 40f, Mathf.Max(1f, _windowRect.height - 10f)) + 5f;
                DrawGlowQuad(new Rect(_windowRect.x + 5f, scan, _windowRect.width - 10f, 1.5f), new Color(0.35f, 1f, 0.52f, 0.22f), 2);
            }
            // Called last with the same time and win flag, before GUI state is restored, so any
            // color or matrix change it makes is also undone.
            DrawCreatorVaultPremiumLive(t, won);

            // Restoring after every branch has run leaves GUI.matrix and GUI.color as the caller
            // set them.
            GUI.matrix = prevMatrix;
            GUI.color = prevColor;
        }
    }
}
