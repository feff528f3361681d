/*
 * Draws animated decorations around the arcade window for a few selected themes, one board and
 * four effects, decides whether the active game counts as won, and draws a clickable game card for
 * the library. DrawCreatorVaultPremiumLive reads the selection fields and _windowRect once per
 * call and stacks a shared corner and perimeter layer under blocks for each selection that
 * matches; the won flag only matters in the ascension finale block. IsCurrentGameWon maps the
 * current view to that game's own win test. DrawLibraryCard handles the click before painting, so
 * a launched card draws nothing more that frame.
 */
using System;
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController : MonoBehaviour
{
    /// <summary>
    /// time is the only animation clock: every position, hue and pulse below is a pure function of
    /// it, so nothing carries over between calls. Theme, board and effect are separate selections,
    /// so several blocks can draw in the same call.
    /// </summary>
    private void DrawCreatorVaultPremiumLive(float time, bool won)
    {
        // Returns before any work when the shared solid texture is missing.
        if (_solidTexture == null) return;

        // A null selection is treated the same as no selection, so none of the id checks below can
        // match it.
        string theme = _selectedTheme ?? string.Empty;
        string effect = _selectedEffect ?? string.Empty;
        bool eclipse = theme == "sovereign_eclipse_theme";
        bool crown = theme == "eternal_crown_theme";
        bool genesis = theme == "genesis_pulse_theme";
        bool prism = _selectedBoard == "prismatic_nexus";
        bool reality = effect == "reality_breaker";
        bool astral = effect == "astral_sovereign";
        bool singularity = effect == "singularity_core";
        bool ascension = effect == "ascension_finale";
        // Returns when none of the eight known ids is selected, so the shared corner and perimeter
        // layer only appears with at least one premium selection.
        if (!eclipse && !crown && !genesis && !prism && !reality && !astral && !singularity && !ascension) return;

        Rect w = _windowRect;
        float width = w.width;
        float height = w.height;
        Color violet = new Color(0.62f, 0.26f, 1f, 0.88f);
        Color cyan = new Color(0.17f, 0.90f, 1f, 0.90f);
        Color gold = new Color(1f, 0.78f, 0.26f, 0.94f);
        Color starlight = new Color(0.94f, 0.98f, 1f, 0.92f);
        // Order is top-left, top-right, bottom-left, bottom-right, each inset 12 px; even indices
        // are therefore the left corners.
        Vector2[] corners =
        {
            new Vector2(w.x + 12f, w.y + 12f), new Vector2(w.xMax - 12f, w.y + 12f),
            new Vector2(w.x + 12f, w.yMax - 12f), new Vector2(w.xMax - 12f, w.yMax - 12f)
        };

        for (int c = 0; c < corners.Length; c++)
        {
            // Left corners turn at rate 34 and right corners at -29, so the two sides spin in
            // opposite directions; c * 31 offsets each corner's starting angle.
            float spin = time * (c % 2 == 0 ? 34f : -29f) + c * 31f;
            Color tint = c % 2 == 0
                ? Color.Lerp(violet, gold, 0.5f + 0.5f * Mathf.Sin(time * 1.4f + c))
                : Color.Lerp(cyan, starlight, 0.5f + 0.5f * Mathf.Sin(time * 1.7f + c));
            // Soft halo 10 px square centred on the corner, with the tint's alpha replaced by 0.18
            // so it stays faint.
            DrawGlowQuad(new Rect(corners[c].x - 5f, corners[c].y - 5f, 10f, 10f), new Color(tint.r, tint.g, tint.b, 0.18f), 2);
            DrawRotatedQuad(new Rect(corners[c].x - 2.8f, corners[c].y - 2.8f, 5.6f, 5.6f), spin, tint);
            // PingPong makes the sparkle size swing between 5 and 7.5.
            DrawSparkle(corners[c], 5f + Mathf.PingPong(time * 1.8f + c, 2.5f), starlight, spin);
        }

        // Path length of a loop inset 14 px from each end of every side: 2(w+h) minus 4 × 28. For
        // a 400×300 window that is 1400 − 112 = 1288. Max keeps Repeat from getting a zero length
        // on tiny windows.
        float perimeter = Mathf.Max(1f, 2f * (width + height) - 112f);
        for (int runner = 0; runner < 4; runner++)
        {
            // t is the distance travelled along the loop. Runners start a quarter of the loop
            // apart and move at 34, 39, 44 and 49 px per second.
            float t = Mathf.Repeat(time * (34f + runner * 5f) + runner * perimeter * 0.25f, perimeter);
            Vector2 p, tail;
            // Walks the sides in order: top left to right, right top to bottom, bottom right to
            // left, left bottom to top, taking each side's length off t as it is passed. With
            // width 400 the top run is 372, so t = 380 lands 8 px down the right side. The tail
            // always sits 12–13 px behind the direction of travel.
            if (t < width - 28f) { p = new Vector2(w.x + 14f + t, w.y + 4f); tail = p - new Vector2(13f, 0f); }
            else if ((t -= width - 28f) < height - 28f) { p = new Vector2(w.xMax - 4f, w.y + 14f + t); tail = p - new Vector2(0f, 12f); }
            else if ((t -= height - 28f) < width - 28f) { p = new Vector2(w.xMax - 14f - t, w.yMax - 4f); tail = p + new Vector2(13f, 0f); }
            else { t -= width - 28f; p = new Vector2(w.x + 4f, w.yMax - 14f - t); tail = p + new Vector2(0f, 12f); }
            // Hue goes around the full wheel every 10 seconds; runners are spaced 0.24 of the
            // wheel apart.
            Color c = Color.HSVToRGB(Mathf.Repeat(time * 0.10f + runner * 0.24f, 1f), 0.70f, 1f);
            c.a = 0.72f;
            DrawMotionSegment(tail, p, 1.5f, c, true);
            DrawSparkle(p, 3.4f + runner % 2, Color.Lerp(c, Color.white, 0.45f), time * 18f + runner * 33f);
        }

        // Eclipse: three elliptical halos centred 19 px below the window's top edge. The middle
        // one is gold and turns the other way.
        if (eclipse)
        {
            Vector2 c = new Vector2(w.center.x, w.y + 19f);
            // pulse ranges from 0.6 to 1.0 and scales halo alpha and the core sparkle's size.
            float pulse = 0.6f + 0.4f * (0.5f + 0.5f * Mathf.Sin(time * 2.1f));
            for (int halo = 0; halo < 3; halo++)
            {
                float rx = 23f + halo * 7f;
                float ry = 5f + halo * 2.2f;
                for (int p = 0; p < 48; p++)
                {
                    float a = p * Mathf.PI * 2f / 48f + time * (halo == 1 ? -0.72f : 0.43f);
                    Vector2 q = c + new Vector2(Mathf.Cos(a) * rx, Mathf.Sin(a) * ry);
                    Color col = halo == 1 ? gold : violet;
                    col.a *= pulse;
                    DrawGlowQuad(new Rect(q.x - 1.15f, q.y - 1.15f, 2.3f, 2.3f), col, 2);
                    // Every sixth of the 48 points, so eight per halo, gets a short spoke from a
                    // point 3 px (x) and 1 px (y) further in.
                    if (p % 6 == 0) DrawMotionSegment(c + new Vector2(Mathf.Cos(a) * (rx - 3f), Mathf.Sin(a) * (ry - 1f)), q, 1f,
                        new Color(col.r, col.g, col.b, 0.44f), false);
                }
            }
            // Fourteen rays run from a 34×10 ellipse out to one whose x radius breathes between 37
            // and 43. Rays alternate between gold and violet.
            for (int ray = 0; ray < 14; ray++)
            {
                float a = ray * Mathf.PI * 2f / 14f + time * 0.16f;
                Vector2 a0 = c + new Vector2(Mathf.Cos(a) * 34f, Mathf.Sin(a) * 10f);
                Vector2 a1 = c + new Vector2(Mathf.Cos(a) * (40f + 3f * Mathf.Sin(time * 1.6f + ray)), Mathf.Sin(a) * 13f);
                DrawMotionSegment(a0, a1, 1.15f, new Color(ray % 2 == 0 ? gold.r : violet.r, ray % 2 == 0 ? gold.g : violet.g, ray % 2 == 0 ? gold.b : violet.b, 0.64f), true);
            }
            // A dark disc with a gold sparkle orbits on a 31×10 ellipse. The dark core is drawn
            // after the halos and rays, so it covers their centre.
            float ea = time * 0.95f;
            Vector2 earth = c + new Vector2(Mathf.Cos(ea) * 31f, Mathf.Sin(ea) * 10f);
            DrawGlowQuad(new Rect(earth.x - 3f, earth.y - 3f, 6f, 6f), new Color(0.03f, 0.015f, 0.065f, 0.95f), 2);
            DrawSparkle(earth, 5f, gold, time * 20f);
            DrawGlowQuad(new Rect(c.x - 9f, c.y - 3f, 18f, 6f), new Color(0.018f, 0.008f, 0.04f, 0.96f), 2);
            DrawSparkle(c, 6f + pulse * 2f, gold, time * 24f);
        }

        if (crown)
        {
            Vector2 c = new Vector2(w.center.x, w.y + 21f);
            // Nine points trace the crown's zigzag outline from left to right, giving eight
            // segments. Even segments also get a thin pale highlight 3 px lower.
            Vector2[] p =
            {
                new Vector2(c.x - 30f, c.y + 5f), new Vector2(c.x - 25f, c.y - 5f), new Vector2(c.x - 14f, c.y + 2f),
                new Vector2(c.x - 7f, c.y - 9f), new Vector2(c.x, c.y + 1f), new Vector2(c.x + 7f, c.y - 9f),
                new Vector2(c.x + 14f, c.y + 2f), new Vector2(c.x + 25f, c.y - 5f), new Vector2(c.x + 30f, c.y + 5f)
            };
            for (int i = 0; i < p.Length - 1; i++)
            {
                DrawMotionSegment(p[i], p[i + 1], 2.1f, gold, true);
                if (i % 2 == 0) DrawMotionSegment(p[i] + new Vector2(0f, 3f), p[i + 1] + new Vector2(0f, 3f), 0.8f,
                    new Color(1f, 0.91f, 0.61f, 0.56f), false);
            }
            DrawGlowQuad(new Rect(c.x - 29f, c.y + 5f, 58f, 2.2f), gold, 2);
            // Central jewel, alpha pulsing between 0.55 and 0.95.
            DrawGlowQuad(new Rect(c.x - 5f, c.y - 3f, 10f, 8f), new Color(0.10f, 0.62f, 1f, 0.75f + 0.2f * Mathf.Sin(time * 3f)), 3);
            DrawSparkle(new Vector2(c.x - 7f, c.y - 9f), 5f + Mathf.PingPong(time * 2.3f, 2f), starlight, time * 27f);
            DrawSparkle(new Vector2(c.x + 7f, c.y - 9f), 5f + Mathf.PingPong(time * 2.3f + 1f, 2f), cyan, -time * 24f);
            // A dot slides along the base from −25 to +25 at 27 px per second and jumps back every
            // 50 px.
            float runnerX = c.x - 25f + Mathf.Repeat(time * 27f, 50f);
            DrawGlowQuad(new Rect(runnerX, c.y + 6f, 2f, 2.5f), starlight, 2);
        }

        if (genesis)
        {
            for (int runner = 0; runner < 3; runner++)
            {
                // Each runner's t is a fraction in [0,1), offset by thirds. As t grows, x moves
                // right along the top edge while y climbs the right edge from the bottom.
                float t = Mathf.Repeat(time * (0.17f + runner * 0.045f) + runner / 3f, 1f);
                float x = w.x + 10f + t * Mathf.Max(1f, width - 20f);
                float y = w.yMax - 10f - t * Mathf.Max(1f, height - 20f);
                // The blend factor swings from −0.1 to 1.0; Color.Lerp clamps it, so the colour
                // holds at cyan for part of each cycle.
                Color c = Color.Lerp(cyan, starlight, 0.45f + 0.55f * Mathf.Sin(time * 4f + runner));
                DrawGlowQuad(new Rect(x - 13f, w.y + 5f + runner * 2f, 26f, 1.3f), new Color(c.r, c.g, c.b, 0.75f), 2);
                DrawGlowQuad(new Rect(w.xMax - 6f - runner * 2f, y - 12f, 1.3f, 24f), new Color(c.r, c.g, c.b, 0.74f), 2);
                // These bottom bars do not use t and stay in place; only their colour animates.
                DrawGlowQuad(new Rect(w.x + 10f + runner * 3f, w.yMax - 6f - runner * 2f, 26f, 1.2f), new Color(c.r, c.g, c.b, 0.68f), 1);
                DrawSparkle(new Vector2(x, w.y + 6f + runner * 2f), 4f + runner, starlight, time * 28f);
            }
            for (int node = 0; node < 8; node++)
            {
                // Eight nodes at steps of (width − 36) / 7, so node 0 sits at x + 18 and node 7 at
                // xMax − 18. Even nodes are on the top edge and odd nodes on the bottom, with
                // alpha pulsing between 0.28 and 0.98.
                float x = w.x + 18f + node * Mathf.Max(1f, (width - 36f) / 7f);
                float y = (node & 1) == 0 ? w.y + 8f : w.yMax - 8f;
                float pulse = 0.28f + 0.70f * Mathf.PingPong(time * 1.9f + node * 0.19f, 1f);
                DrawGlowQuad(new Rect(x - 2f, y - 2f, 4f, 4f), new Color(0.50f, 0.92f, 1f, pulse), 2);
            }
        }

        if (prism)
        {
            // Prismatic board: 24 rotating shards drift left to right. Even ones run along the top
            // and odd ones along the bottom, nudged 0–2 px by i % 3. Speed depends on i % 4, and
            // every third shard gets a sparkle.
            for (int i = 0; i < 24; i++)
            {
                float t = Mathf.Repeat(time * (0.055f + (i % 4) * 0.012f) + i / 24f, 1f);
                float x = w.x + 14f + t * Mathf.Max(1f, width - 28f);
                float y = (i & 1) == 0 ? w.y + 5f + i % 3 : w.yMax - 5f - i % 3;
                Color c = Color.HSVToRGB(Mathf.Repeat(time * 0.12f + i * 0.075f, 1f), 0.68f, 1f);
                c.a = 0.55f + 0.4f * Mathf.PingPong(time * 1.6f + i * 0.13f, 1f);
                DrawRotatedQuad(new Rect(x - 2f, y - 2f, 4f, 4f), time * 36f + i * 19f, c);
                if (i % 3 == 0) DrawSparkle(new Vector2(x, y), 4f, Color.Lerp(c, starlight, 0.5f), time * 19f + i * 11f);
            }
        }

        if (reality)
        {
            // Raising PingPong to the 7th power keeps pulse near zero for most of the cycle and
            // spikes it briefly. For example, 0.5 gives about 0.008 and 0.9 gives about 0.48, so
            // the glitch bars flash instead of glowing steadily.
            float pulse = Mathf.Pow(Mathf.PingPong(time * 1.75f, 1f), 7f);
            for (int i = 0; i < 5; i++)
            {
                // Five glitch lines wander inside 18 px and 12 px margins. Each is a magenta bar
                // and a cyan bar offset 4 px horizontally and 2.6 px vertically, a split-colour
                // look. The lengths cycle through 12, 21 and 30 px.
                float y = w.y + 18f + Mathf.Repeat(time * (31f + i * 5f) + i * 47f, Mathf.Max(1f, height - 36f));
                float x = w.x + 12f + Mathf.Repeat(i * 53f + time * (70f + i * 9f), Mathf.Max(1f, width - 24f));
                float len = 12f + (i % 3) * 9f;
                DrawGlowQuad(new Rect(x - len * 0.5f - 2f, y - 1.6f, len, 1.1f), new Color(1f, 0.08f, 0.6f, 0.38f + pulse * 0.5f), 1);
                DrawGlowQuad(new Rect(x - len * 0.5f + 2f, y + 1f, len, 1.1f), new Color(0.08f, 0.9f, 1f, 0.38f + pulse * 0.5f), 1);
                if (i % 2 == 0) DrawRotatedQuad(new Rect(x, y - 4f, 3.5f, 9f), time * (55f + i * 6f) + i * 37f,
                    Color.Lerp(violet, cyan, Mathf.Repeat(time * 0.31f + i * 0.2f, 1f)));
            }
            for (int i = 0; i < 8; i++)
            {
                float t = Mathf.Repeat(time * (0.11f + i * 0.008f) + i * 0.125f, 1f);
                // Eight shards along the side edges. Even ones start at the left edge and move 16
                // px inward; odd ones do the same from the right. Their vertical position wraps
                // inside a 28 px margin.
                float x = i % 2 == 0 ? w.x + 9f + t * 16f : w.xMax - 9f - t * 16f;
                float y = w.y + 28f + Mathf.Repeat(time * (15f + i) + i * 27f, Mathf.Max(1f, height - 56f));
                DrawRotatedQuad(new Rect(x - 2f, y - 5f, 4f, 10f), time * 72f + i * 51f, new Color(i % 2 == 0 ? 1f : 0.12f, 0.25f, i % 2 == 0 ? 0.72f : 1f, 0.7f));
            }
        }

        if (astral)
        {
            for (int ring = 0; ring < 2; ring++)
            {
                float y = ring == 0 ? w.y + 13f : w.yMax - 13f;
                float rx = width * 0.34f;
                float ry = 8f;
                Vector2 prev = Vector2.zero;
                // Uses p up to 40 inclusive, so the last point repeats the first angle and closes
                // the ring. prev updates every step, but a segment is drawn only on even p, which
                // leaves a dashed outline. Every fifth point gets a dot.
                for (int p = 0; p <= 40; p++)
                {
                    float a = p * Mathf.PI * 2f / 40f + time * (ring == 0 ? 0.18f : -0.15f);
                    Vector2 q = new Vector2(w.center.x + Mathf.Cos(a) * rx, y + Mathf.Sin(a) * ry);
                    if (p > 0 && p % 2 == 0) DrawMotionSegment(prev, q, 0.75f,
                        new Color(ring == 0 ? gold.r : cyan.r, ring == 0 ? gold.g : cyan.g, ring == 0 ? gold.b : cyan.b, 0.24f), false);
                    if (p % 5 == 0) DrawGlowQuad(new Rect(q.x - 1f, q.y - 1f, 2f, 2f), ring == 0 ? gold : cyan, 1);
                    prev = q;
                }
                // The runner orbits much faster than the ring turns. Its tail points back toward
                // the ellipse centre, 9 px across and 4 px down the radius.
                float runnerA = time * (ring == 0 ? 1.15f : -0.94f) + ring * 2.7f;
                Vector2 runner = new Vector2(w.center.x + Mathf.Cos(runnerA) * rx, y + Mathf.Sin(runnerA) * ry);
                DrawMotionSegment(runner - new Vector2(Mathf.Cos(runnerA) * 9f, Mathf.Sin(runnerA) * 4f), runner, 2f,
                    ring == 0 ? gold : cyan, true);
                DrawSparkle(runner, 6.5f + Mathf.PingPong(time * 2f + ring, 2f), starlight, time * 22f);
            }
            for (int i = 0; i < 6; i++)
            {
                // Six sparkles drift across the window 26 px in from the top (even i) or bottom
                // (odd i) edge, wrapping inside an 18 px side margin.
                float x = w.x + 18f + Mathf.Repeat(i * 43f + time * (18f + i), Mathf.Max(1f, width - 36f));
                float y = i % 2 == 0 ? w.y + 26f : w.yMax - 26f;
                DrawSparkle(new Vector2(x, y), 3.5f + i % 3, i % 2 == 0 ? gold : cyan, time * 18f + i * 31f);
            }
        }

        if (singularity)
        {
            for (int i = 0; i < 2; i++)
            {
                float x = i == 0 ? w.x + 22f : w.xMax - 22f;
                // Two vortices: the left one at 34% of the height and the right one at 66%, each
                // bobbing ±5 px. The (i == 0 ? 1 : −1) factor below mirrors the right vortex's
                // spin.
                float y = w.y + height * (i == 0 ? 0.34f : 0.66f) + Mathf.Sin(time * 0.7f + i) * 5f;
                for (int halo = 0; halo < 3; halo++)
                {
                    float rx = 6f + halo * 4f;
                    float ry = 2.8f + halo * 1.6f;
                    for (int p = 0; p < 24; p++)
                    {
                        float a = p * Mathf.PI * 2f / 24f + time * (halo % 2 == 0 ? 1.25f : -0.83f) * (i == 0 ? 1f : -1f);
                        Vector2 q = new Vector2(x + Mathf.Cos(a) * rx, y + Mathf.Sin(a) * ry);
                        Color c = Color.Lerp(violet, cyan, Mathf.Repeat(time * 0.22f + p * 0.06f + halo * 0.18f, 1f));
                        c.a *= 0.82f;
                        DrawGlowQuad(new Rect(q.x - 1f, q.y - 1f, 2f, 2f), c, 1);
                    }
                }
                // The dark core and cyan bar come after the halo dots so they sit on top of them.
                DrawGlowQuad(new Rect(x - 3.1f, y - 3.1f, 6.2f, 6.2f), new Color(0.008f, 0.004f, 0.02f, 0.98f), 3);
                DrawGlowQuad(new Rect(x - 5f, y - 0.8f, 10f, 1.6f), new Color(0.16f, 0.88f, 1f, 0.65f), 2);
                float runnerA = time * (i == 0 ? 1.6f : -1.3f);
                // Orbits on 15×6, just outside the largest halo (14×6).
                Vector2 runner = new Vector2(x + Mathf.Cos(runnerA) * 15f, y + Mathf.Sin(runnerA) * 6f);
                DrawMotionSegment(runner - new Vector2(Mathf.Cos(runnerA) * 6f, Mathf.Sin(runnerA) * 3f), runner, 1.8f, starlight, true);
                DrawSparkle(runner, 4.5f, cyan, time * 28f);
            }
        }

        if (ascension)
        {
            Vector2 c = new Vector2(w.center.x, w.y + 20f);
            // pulse runs from 0 to 1. It sets halo alpha between 0.52 and 0.94 and how far the
            // beams reach.
            float pulse = 0.5f + 0.5f * Mathf.Sin(time * 2.3f);
            for (int halo = 0; halo < 3; halo++)
            {
                float rx = 15f + halo * 9f;
                float ry = 4f + halo * 2.5f;
                for (int p = 0; p < 32; p++)
                {
                    float a = p * Mathf.PI * 2f / 32f + time * (halo == 1 ? -0.6f : 0.42f);
                    Vector2 q = c + new Vector2(Mathf.Cos(a) * rx, Mathf.Sin(a) * ry);
                    Color rainbow = Color.HSVToRGB(Mathf.Repeat(time * 0.08f + p * 0.03f + halo * 0.16f, 1f), 0.66f, 1f);
                    rainbow.a = 0.52f + pulse * 0.42f;
                    DrawGlowQuad(new Rect(q.x - 1.1f, q.y - 1.1f, 2.2f, 2.2f), rainbow, 2);
                }
            }
            for (int beam = 0; beam < 12; beam++)
            {
                float a = beam * Mathf.PI * 2f / 12f + time * 0.22f;
                Vector2 a0 = c + new Vector2(Mathf.Cos(a) * 18f, Mathf.Sin(a) * 5f);
                Vector2 a1 = c + new Vector2(Mathf.Cos(a) * (22f + pulse * 5f), Mathf.Sin(a) * (7f + pulse * 2f));
                DrawMotionSegment(a0, a1, 1.1f, new Color(1f, 0.91f, 0.63f, 0.55f + pulse * 0.32f), true);
            }
            if (won)
            {
                // Victory burst: rings grow from the window centre out to 38% of the smaller side,
                // squashed vertically to 0.68, then wrap back to the centre. Alpha falls linearly
                // to zero at the edge. For 400×300, radiusMax is 114, and a ring at radius 57 has
                // alpha 0.35.
                float radiusMax = Mathf.Min(width, height) * 0.38f;
                for (int ring = 0; ring < 4; ring++)
                {
                    float rr = Mathf.Repeat(time * (15f + ring * 4f) + ring * radiusMax * 0.23f, Mathf.Max(1f, radiusMax));
                    float alpha = 0.7f * (1f - rr / Mathf.Max(1f, radiusMax));
                    for (int p = 0; p < 36; p++)
                    {
                        float a = p * Mathf.PI * 2f / 36f + time * (0.35f + ring * 0.08f);
                        Vector2 q = w.center + new Vector2(Mathf.Cos(a) * rr, Mathf.Sin(a) * rr * 0.68f);
                        Color rainbow = Color.HSVToRGB(Mathf.Repeat(time * 0.13f + p * 0.028f + ring * 0.11f, 1f), 0.74f, 1f);
                        rainbow.a = alpha;
                        DrawGlowQuad(new Rect(q.x - 1.5f, q.y - 1.5f, 3f, 3f), rainbow, 2);
                    }
                }
                for (int beam = 0; beam < 18; beam++)
                {
                    // Eighteen fixed-length beams, from a 22×14 ellipse out to 43×29, slowly
                    // rotating around the window centre.
                    float a = beam * Mathf.PI * 2f / 18f + time * 0.17f;
                    Vector2 a0 = w.center + new Vector2(Mathf.Cos(a) * 22f, Mathf.Sin(a) * 14f);
                    Vector2 a1 = w.center + new Vector2(Mathf.Cos(a) * 43f, Mathf.Sin(a) * 29f);
                    DrawMotionSegment(a0, a1, 1.3f, new Color(1f, 0.82f, 0.34f, 0.52f), false);
                }
            }
        }
    }

    /// <summary>
    /// Each game has its own test. Snake needs the game to be over with a score of at least 25.
    /// Block Drop counts once 10 lines are cleared, Monster Escape after any completed level, and
    /// Space Defender after any defeated boss. Any view not listed returns false.
    /// </summary>
    private bool IsCurrentGameWon()
    {
        return _view switch
        {
            ArcadeView.Minesweeper => _mines.IsWon,
            ArcadeView.Snake => _snake.IsGameOver && _snake.Score >= 25,
            ArcadeView.MonsterEscape => _escape.CompletedLevels > 0,
            ArcadeView.BrickBreaker => _brickBreaker.IsWon,
            ArcadeView.Pong => _pong.PlayerWon,
            ArcadeView.NumberMerge => _numberMerge.Reached2048,
            ArcadeView.BlockDrop => _blockDrop.LinesCleared >= 10,
            ArcadeView.SpaceDefender => _spaceDefender.BossesDefeated > 0,
            ArcadeView.ScrapPutt => _scrapPutt.HoleWon,
            ArcadeView.MemoryMatch => _memoryMatch.IsWon,
            _ => false,
        };
    }

    /// <summary>
    /// The whole card is a single button with no content; its stripes and labels are painted over
    /// it afterwards.
    /// </summary>
    private void DrawLibraryCard(Rect rect, string title, string description, string status, Action launch)
    {
        if (ArcadeButton(rect, GUIContent.none, _cardStyle))
        {
            // On click, keyboard focus is cleared before launch runs. The method then returns, so
            // the card is not painted that frame.
            GUIUtility.keyboardControl = 0;
            launch();
            return;
        }

        Color accent = _themeAccent;
        // Picks an accent from keywords in the title, ignoring case; the first match wins. For
        // example, "Monster Challenge" turns purple because MONSTER is checked before CHALLENGE.
        // Titles with none of the keywords keep the theme accent.
        if (title.IndexOf("SCRAP", StringComparison.OrdinalIgnoreCase) >= 0 ||
            title.IndexOf("PUTT", StringComparison.OrdinalIgnoreCase) >= 0)
            accent = new Color(1f, 0.69f, 0.28f, 1f);
        else if (title.IndexOf("MONSTER", StringComparison.OrdinalIgnoreCase) >= 0 ||
                 title.IndexOf("DUNGEON", StringComparison.OrdinalIgnoreCase) >= 0)
            accent = new Color(0.73f, 0.45f, 1f, 1f);
        else if (title.IndexOf("CHALLENGE", StringComparison.OrdinalIgnoreCase) >= 0 ||
                 title.IndexOf("CHAMPIONSHIP", StringComparison.OrdinalIgnoreCase) >= 0)
            accent = new Color(1f, 0.79f, 0.3f, 1f);
        GUI.color = new Color(accent.r, accent.g, accent.b, 0.86f);
        // Left stripe 2.5 px wide and at least 8 px tall, plus a faint hairline along the top.
        GUI.DrawTexture(new Rect(rect.x + 1.5f, rect.y + 6f, 2.5f, Mathf.Max(8f, rect.height - 12f)), _solidTexture);
        GUI.color = new Color(accent.r, accent.g, accent.b, 0.17f);
        GUI.DrawTexture(new Rect(rect.x + 5f, rect.y + 1f, Mathf.Max(1f, rect.width - 7f), 1f), _solidTexture);
        // Resets the tint so the labels, and anything drawn after this card, are not coloured by
        // the accent.
        GUI.color = Color.white;
        // Title, description and status rows sit at 4, 24 and 44 px, inset 11 px from the left and
        // 9 px from the right.
        GUI.Label(new Rect(rect.x + 11f, rect.y + 4f, rect.width - 20f, 19f), title, _bodyStyle);
        GUI.Label(new Rect(rect.x + 11f, rect.y + 24f, rect.width - 20f, 19f), description, _mutedStyle);
        GUI.Label(new Rect(rect.x + 11f, rect.y + 44f, rect.width - 20f, 16f), status, _subtitleStyle);
    }
}
