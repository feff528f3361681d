/*
 * Draws the arcade overlay with Unity IMGUI and drives keyboard and gamepad navigation across its
 * buttons. RenderGUI runs for each GUI event. It resets the per-event button counter, reads arrow
 * and confirm input once per frame, handles the toggle hotkey and swallows other keys while the
 * overlay is open. It then lays out a centred window, draws the backdrop and the screen for the
 * current view, and records how many buttons were drawn. Buttons drawn with ArcadeButton are
 * numbered in draw order, so the index that navigation moves lands on one of them. Confirm is
 * stored as a frame number, and the selected button consumes it during Repaint.
 */
using System;
using UnityEngine;

namespace Zenmeren.REPOArcade;

public sealed partial class ArcadeController
{
    /// <summary>
    /// OnGUI fires several events per frame, so the frame-count guard makes the input run at most
    /// once per frame. It uses last frame's button count because this frame's buttons have not been
    /// drawn yet when it runs.
    /// </summary>
    private void ProcessMenuNavigation(Event currentEvent)
    {
        if (!_visible || !IsMenuNavigationView() || _lastMenuNavigationFrame == Time.frameCount)
        {
            return;
        }

        _lastMenuNavigationFrame = Time.frameCount;
        // Math.Max(1, ...) keeps the modulo below from dividing by zero before any frame has drawn
        // a button.
        int count = Math.Max(1, _navButtonCountLastFrame);

        bool moved = false;
        // Up and Left both step back and Down and Right both step forward, so a grid of buttons is
        // walked as one list in draw order. The else-if chain allows at most one step per frame.
        if (ArcadeKeyDown(KeyCode.UpArrow))
        {
            _navSelectedIndex--;
            moved = true;
        }
        else if (ArcadeKeyDown(KeyCode.DownArrow))
        {
            _navSelectedIndex++;
            moved = true;
        }
        else if (ArcadeKeyDown(KeyCode.LeftArrow))
        {
            _navSelectedIndex--;
            moved = true;
        }
        else if (ArcadeKeyDown(KeyCode.RightArrow))
        {
            _navSelectedIndex++;
            moved = true;
        }

        if (moved)
        {
            // Double modulo wraps in both directions, since C# % can return a negative value. With
            // count 5: index -1 gives (-1 % 5) = -1, plus 5 is 4, and 4 % 5 = 4. Index 5 gives 0.
            _navSelectedIndex = ((_navSelectedIndex % count) + count) % count;
            // Only a real arrow KeyDown event is marked used, so other IMGUI controls do not react
            // to the same arrow. A move detected by ArcadeKeyDown without a matching event leaves
            // the event untouched.
            if (currentEvent != null && currentEvent.type == EventType.KeyDown &&
                (currentEvent.keyCode == KeyCode.UpArrow ||
                 currentEvent.keyCode == KeyCode.DownArrow ||
                 currentEvent.keyCode == KeyCode.LeftArrow ||
                 currentEvent.keyCode == KeyCode.RightArrow))
            {
                currentEvent.Use();
            }
        }

        // Confirm is recorded as a frame number rather than acted on here. The selected button
        // picks it up in ArcadeButtonCore during that frame's Repaint.
        if (ArcadeKeyDown(KeyCode.Return) || ArcadeKeyDown(KeyCode.KeypadEnter) ||
            _gamepadPressedKeys.Contains(KeyCode.Space))
        {
            _navConfirmFrame = Time.frameCount;
        }
    }

    /// <summary>
    /// String overload wraps the text in a GUIContent so both overloads share the same navigation
    /// and focus logic.
    /// </summary>
    private bool ArcadeButton(Rect rect, string text, GUIStyle style)
    {
        return ArcadeButtonCore(rect, new GUIContent(text), style);
    }

    private bool ArcadeButton(Rect rect, GUIContent content, GUIStyle style)
    {
        return ArcadeButtonCore(rect, content, style);
    }

    private bool ArcadeButtonCore(Rect rect, GUIContent content, GUIStyle style)
    {
        // Each call takes the next index in draw order. RenderGUI resets the counter every event,
        // so a button keeps the same index across the Layout and Repaint events as long as the
        // draw order stays the same from one event to the next.
        int index = _navButtonIndex++;
        bool selected = _visible && IsMenuNavigationView() && index == _navSelectedIndex;
        bool clicked = GUI.Button(rect, content, style);
        if (clicked)
        {
            // Keep keyboard focus synchronized with mouse usage.
            _navSelectedIndex = index;
        }

        // Confirm is accepted only during Repaint, and _navConfirmConsumedFrame lets it fire once
        // per frame. Without these checks the selected button could report a click on several
        // events in one frame.
        if (selected && Event.current != null && Event.current.type == EventType.Repaint &&
            _navConfirmFrame == Time.frameCount && _navConfirmConsumedFrame != Time.frameCount)
        {
            _navConfirmConsumedFrame = Time.frameCount;
            clicked = true;
            _navSelectedIndex = index;
        }

        // The outline is drawn only in Repaint. Other event types do not paint, so drawing there
        // would be wasted.
        if (selected && Event.current != null && Event.current.type == EventType.Repaint &&
            _solidTexture != null)
        {
            // A non-colour focus indicator keeps keyboard/controller position visible to
            // players who cannot reliably distinguish the theme colours.
            Color oldColor = GUI.color;
            // High contrast mode swaps the theme accent for plain yellow.
            GUI.color = _highContrast ? Color.yellow : _themeAccent;
            // Four 2-pixel strips along the top, bottom, left and right edges form an outline
            // inside the button rectangle.
            const float border = 2.0f;
            GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width, border), _solidTexture);
            GUI.DrawTexture(new Rect(rect.x, rect.yMax - border, rect.width, border), _solidTexture);
            GUI.DrawTexture(new Rect(rect.x, rect.y, border, rect.height), _solidTexture);
            GUI.DrawTexture(new Rect(rect.xMax - border, rect.y, border, rect.height), _solidTexture);
            // GUI.color is global IMGUI state, so it is restored here to keep later controls from
            // being tinted.
            GUI.color = oldColor;
        }

        return clicked;
    }

    private void RefreshAccessibilityStyles()
    {
        RefreshStyles();
        EnsureStyles();
    }

    public void RenderGUI()
    {
        // Resetting the counter before anything is drawn is what gives buttons stable indices for
        // the current event.
        Event currentEvent = Event.current;
        _navButtonIndex = 0;
        ProcessMenuNavigation(currentEvent);

        if (currentEvent != null && currentEvent.type == EventType.KeyDown)
        {
            // When the toggle key matches, the event is used and the method returns before
            // drawing, so the overlay is not drawn on the event that toggles it. Insert is also
            // accepted unless the configured virtual key is 45.
            if (currentEvent.keyCode == REPOArcadePlugin.ConfiguredToggleKey ||
                (REPOArcadePlugin.ConfiguredToggleVirtualKey != 45 && currentEvent.keyCode == KeyCode.Insert))
            {
                KeyCode pressedKey = currentEvent.keyCode;
                currentEvent.Use();
                // The label passed along is "Insert" for that key and the KeyCode name otherwise.
                HandleToggleHotkey("IMGUI event", pressedKey == KeyCode.Insert ? "Insert" : pressedKey.ToString());
                return;
            }
        }

        // When hidden, nothing is drawn and no keys are swallowed. ProcessMenuNavigation has
        // already returned early in this case.
        if (!_visible)
        {
            return;
        }

        // Swallow stray key presses so they do not reach the game while the arcade is open.
        if (currentEvent != null && currentEvent.type == EventType.KeyDown &&
            currentEvent.keyCode != REPOArcadePlugin.ConfiguredToggleKey &&
            currentEvent.keyCode != KeyCode.Insert &&
            currentEvent.keyCode != KeyCode.Escape &&
            GUIUtility.keyboardControl == 0)
        {
            // This happens only when no IMGUI control holds keyboard focus (keyboardControl == 0),
            // so text fields still receive typing. The toggle key, Insert and Escape pass through.
            currentEvent.Use();
        }

        EnsureStyles();

        // The window is capped at 1080x760 and keeps a 14-pixel margin on each side. On a
        // 1920x1080 screen the available area is 1892x1052, so the window is 1080x760 at (420,
        // 160). The 460x400 floor wins on smaller screens: a 400-pixel-wide screen gets a
        // 460-pixel window at x = -30, hanging past both edges.
        float availableWidth = Mathf.Max(460.0f, Screen.width - 28.0f);
        float availableHeight = Mathf.Max(400.0f, Screen.height - 28.0f);
        float windowWidth = Mathf.Min(1080.0f, availableWidth);
        float windowHeight = Mathf.Min(760.0f, availableHeight);
        _windowRect = new Rect((Screen.width - windowWidth) * 0.5f, (Screen.height - windowHeight) * 0.5f,
            windowWidth, windowHeight);

        // Lower GUI.depth draws in front of other OnGUI scripts. The previous depth is restored at
        // the end so other scripts keep their own ordering.
        int oldDepth = GUI.depth;
        GUI.depth = -10000;
        GUI.Box(_windowRect, GUIContent.none, _panelStyle);

        // Content is inset 18 pixels left and right and 14 pixels top and bottom inside the window
        // box.
        Rect content = new Rect(_windowRect.x + 18.0f, _windowRect.y + 14.0f,
            _windowRect.width - 36.0f, _windowRect.height - 28.0f);
        // Inside BeginArea, coordinates are relative to the content rectangle. This is why the
        // draw helpers below are given only width and height and draw from (0, 0).
        GUILayout.BeginArea(content);
        DrawArcadeVisualBackdrop(content.width, content.height, _view);

        // Any view not listed here, including the home view, falls through to DrawHome.
        switch (_view)
        {
            case ArcadeView.GamesLibrary:
                DrawGamesLibrary(content.width, content.height);
                break;
            case ArcadeView.Contracts:
                DrawContracts(content.width, content.height);
                break;
            case ArcadeView.TurboRun:
                DrawTurboRun(content.width, content.height);
                break;
            case ArcadeView.TowerDefense:
                DrawTowerDefense(content.width, content.height);
                break;
            case ArcadeView.ScrapshotSiege:
                DrawScrapshotSiege(content.width, content.height);
                break;
            case ArcadeView.ScrapPutt:
                DrawScrapPutt(content.width, content.height);
                break;
            case ArcadeView.CircleConquest:
                DrawCircleConquest(content.width, content.height);
                break;
            case ArcadeView.WeeklyGauntlet:
                DrawWeeklyGauntlet(content.width, content.height);
                break;
            case ArcadeView.ArcadeChampionship:
                DrawArcadeChampionship(content.width, content.height);
                break;
            case ArcadeView.Minesweeper:
                DrawMinesweeper(content.width, content.height);
                break;
            case ArcadeView.Snake:
                DrawSnake(content.width, content.height);
                break;
            case ArcadeView.MonsterEscape:
                DrawMonsterEscape(content.width, content.height);
                break;
            case ArcadeView.BrickBreaker:
                DrawBrickBreaker(content.width, content.height);
                break;
            case ArcadeView.Pong:
                DrawPong(content.width, content.height);
                break;
            case ArcadeView.NumberMerge:
                DrawNumberMerge(content.width, content.height);
                break;
            case ArcadeView.BlockDrop:
                DrawBlockDrop(content.width, content.height);
                break;
            case ArcadeView.SpaceDefender:
                DrawSpaceDefender(content.width, content.height);
                break;
            case ArcadeView.MemoryMatch:
                DrawMemoryMatch(content.width, content.height);
                break;
            case ArcadeView.DungeonDelver:
                DrawDungeonDelver(content.width, content.height);
                break;
            case ArcadeView.WhackAMole:
                DrawWhackAMole(content.width, content.height);
                break;
            case ArcadeView.DailyChallenge:
                DrawDailyChallenge(content.width, content.height);
                break;
            case ArcadeView.Achievements:
                DrawAchievements(content.width, content.height);
                break;
            case ArcadeView.Statistics:
                DrawStatistics(content.width, content.height);
                break;
            case ArcadeView.PrizeRoom:
                DrawPrizeRoom(content.width, content.height);
                break;
            case ArcadeView.ChallengeMode:
                DrawChallengeMode(content.width, content.height);
                break;
            case ArcadeView.Settings:
                DrawSettings(content.width, content.height);
                break;
            case ArcadeView.Help:
                DrawHelp(content.width, content.height);
                break;
            default:
                DrawHome(content.width, content.height);
                break;
        }

        // The challenge footer sits in a 24-pixel strip 30 pixels above the bottom of the content
        // area. It is drawn after the game view, so it paints over whatever the view drew there.
        // The stage is shown as a count out of 3.
        if (_challengeActive && IsChallengeGameView(_view))
        {
            string header = (_challengeIsDaily ? "DAILY " : "CHALLENGE ") + _challengeStage.ToString() + "/3 • " +
                GetChallengeDifficultyName() + " • " + GetChallengeGameName(_challengeCurrentGame);
            GUI.Box(new Rect(0.0f, content.height - 30.0f, content.width, 24.0f), GUIContent.none, _panelStyle);
            GUI.Label(new Rect(8.0f, content.height - 29.0f, content.width - 16.0f, 22.0f),
                header + " — " + GetChallengeObjective(_challengeCurrentGame), _mutedStyle);
        }

        GUILayout.EndArea();

        // The count is stored only after every view button has been drawn, and next frame's
        // navigation wraps over it. If a view change leaves fewer buttons, the selection jumps
        // back to the first one.
        _navButtonCountLastFrame = Math.Max(1, _navButtonIndex);
        if (_navSelectedIndex >= _navButtonCountLastFrame)
        {
            _navSelectedIndex = 0;
        }

        DrawOptionalOverlays(content);
        // Overlays are drawn outside the content area and before the depth is restored, so they
        // still stack above the game.
        GUI.depth = oldDepth;
    }

    /// <summary>
    /// Views are grouped into colour families. Views not in any group, such as the menus and
    /// settings, use the theme accent.
    /// </summary>
    private Color GetArcadeViewAccent(ArcadeView view)
    {
        switch (view)
        {
            case ArcadeView.Minesweeper:
            case ArcadeView.NumberMerge:
            case ArcadeView.BlockDrop:
            case ArcadeView.MemoryMatch:
                return new Color(0.36f, 0.78f, 1.00f, 1.0f);
            case ArcadeView.Snake:
            case ArcadeView.BrickBreaker:
            case ArcadeView.Pong:
            case ArcadeView.WhackAMole:
            case ArcadeView.TurboRun:
                return new Color(1.00f, 0.53f, 0.28f, 1.0f);
            case ArcadeView.MonsterEscape:
            case ArcadeView.DungeonDelver:
                return new Color(0.72f, 0.43f, 1.00f, 1.0f);
            case ArcadeView.TowerDefense:
            case ArcadeView.CircleConquest:
                return new Color(0.28f, 0.91f, 0.68f, 1.0f);
            case ArcadeView.ScrapshotSiege:
            case ArcadeView.ScrapPutt:
                return new Color(1.00f, 0.72f, 0.29f, 1.0f);
            case ArcadeView.SpaceDefender:
                return new Color(0.48f, 0.70f, 1.00f, 1.0f);
            case ArcadeView.ChallengeMode:
            case ArcadeView.DailyChallenge:
            case ArcadeView.ArcadeChampionship:
            case ArcadeView.WeeklyGauntlet:
                return new Color(0.97f, 0.75f, 0.30f, 1.0f);
            default:
                return _themeAccent;
        }
    }

    /// <summary>
    /// Paints a faint animated field under the current view. It tints the shared solid and circle
    /// textures and restores GUI.color and GUI.matrix before returning. It returns early on a
    /// missing texture or a non-positive size.
    /// </summary>
    private void DrawArcadeVisualBackdrop(float width, float height, ArcadeView view)
    {
        if (_solidTexture == null || width <= 0.0f || height <= 0.0f)
        {
            return;
        }

        Color oldColor = GUI.color;
        Matrix4x4 oldMatrix = GUI.matrix;
        // Setting anim to zero freezes every animated term below when reduce-motion or performance
        // mode is on. Sin and Repeat then give fixed positions, so the backdrop stays visible but
        // still.
        float anim = _reduceMotion || _performanceMode ? 0.0f : Time.unscaledTime;
        Color accent = GetArcadeViewAccent(view);
        bool gameplayView = IsArcadeGameplayView(view);

        // A very low alpha field keeps motion subordinate to game contrast.
        GUI.color = new Color(0.012f, 0.022f, 0.041f, 0.12f);
        GUI.DrawTexture(new Rect(0.0f, 0.0f, width, height), _solidTexture);

        const int columns = 18;
        // The inclusive bound draws 19 vertical hairlines from x = 5 to x = width - 5. With width
        // 1044 they are spaced 1034 / 18, about 57.4 pixels apart.
        for (int col = 0; col <= columns; col++)
        {
            float x = 5.0f + (width - 10.0f) * col / columns;
            // The pulse stays in 0..1, so each line's alpha moves between 0.018 and 0.03.
            float pulse = 0.5f + 0.5f * Mathf.Sin(col * 1.77f + anim * 0.28f);
            GUI.color = new Color(accent.r, accent.g, accent.b, 0.018f + 0.012f * pulse);
            GUI.DrawTexture(new Rect(x, 4.0f, 1.0f, Mathf.Max(1.0f, height - 8.0f)), _solidTexture);
        }

        Color topLine = new Color(accent.r, accent.g, accent.b, gameplayView ? 0.28f : 0.20f);
        // Two glow lines run across the area, one under the header at y = 61 and one near the
        // bottom. The lower one is clamped to at least y = 65 so it stays below the top line on
        // short areas.
        DrawGlowQuad(new Rect(8.0f, 61.0f, Mathf.Max(1.0f, width - 16.0f), 1.1f), topLine, 1);
        DrawGlowQuad(new Rect(8.0f, Mathf.Max(65.0f, height - 34.0f), Mathf.Max(1.0f, width - 16.0f), 1.0f), new Color(accent.r, accent.g, accent.b, 0.12f), 1);

        // Four small field brackets give each visual the requested polished frame.
        float cornerW = Mathf.Min(20.0f, width * 0.045f);
        float cornerH = 10.0f;
        // The corner number is read as bits: bit 0 means the right side and bit 1 means the
        // bottom. Corner 3 therefore sets both and lands bottom-right.
        for (int corner = 0; corner < 4; corner++)
        {
            // 0=TL, 1=TR, 2=BL, 3=BR
            bool right = (corner & 1) != 0;
            bool bottom = (corner & 2) != 0;
            float x = right ? width - cornerW - 5.0f : 5.0f;
            float y = bottom ? height - cornerH - 5.0f : 5.0f;
            GUI.color = new Color(accent.r, accent.g, accent.b, 0.32f);
            GUI.DrawTexture(new Rect(x, y, cornerW, 1.5f), _solidTexture);
            // For right-hand corners the vertical stroke moves to the bracket's outer end, so each
            // bracket opens toward the centre.
            GUI.DrawTexture(new Rect(right ? x + cornerW - 1.5f : x, y, 1.5f, cornerH), _solidTexture);
        }

        // Game-specific spatial cues remain customised but all share this subtle field language.
        switch (view)
        {
            case ArcadeView.Minesweeper:
            case ArcadeView.NumberMerge:
            case ArcadeView.MemoryMatch:
            case ArcadeView.BlockDrop:
                // Nine short ticks are drawn near the top and nine near the bottom, evenly spaced
                // across the width.
                for (int col = 0; col < 9; col++)
                {
                    float x = 12.0f + col * Mathf.Max(1.0f, (width - 24.0f) / 9.0f);
                    GUI.color = new Color(accent.r, accent.g, accent.b, 0.07f);
                    GUI.DrawTexture(new Rect(x, height - 62.0f, 1.0f, 22.0f), _solidTexture);
                    GUI.DrawTexture(new Rect(x, 70.0f, 1.0f, 18.0f), _solidTexture);
                }
                break;
            case ArcadeView.Snake:
            case ArcadeView.BrickBreaker:
            case ArcadeView.Pong:
            case ArcadeView.TurboRun:
                for (int col = 0; col < 8; col++)
                {
                    // Mathf.Repeat wraps each streak inside a band from y = 82 to height - 43.
                    // TurboRun streaks move at 23 pixels per second, against 8 for the other
                    // views. Max(1, ...) keeps the wrap length positive on very short areas.
                    float y = 82.0f + Mathf.Repeat(col * 43.0f + anim * (view == ArcadeView.TurboRun ? 23.0f : 8.0f), Mathf.Max(1.0f, height - 125.0f));
                    float length = 7.0f + (col % 3) * 5.0f;
                    GUI.color = new Color(accent.r, accent.g, accent.b, 0.10f + (col % 3) * 0.025f);
                    // Matching streaks are drawn at the left and right edges, the right one offset
                    // 5 pixels down.
                    DrawMotionSegment(new Vector2(9.0f, y), new Vector2(9.0f + length, y - 2.0f), 1.0f + (col % 2) * 0.4f, GUI.color, false);
                    DrawMotionSegment(new Vector2(width - 9.0f, y + 5.0f), new Vector2(width - 9.0f - length, y + 3.0f), 1.0f + (col % 2) * 0.4f, GUI.color, false);
                }
                break;
            case ArcadeView.SpaceDefender:
                for (int i = 0; i < 24; i++)
                {
                    // Twenty-four stars drift diagonally and wrap inside the play band. Every
                    // fourth star is drawn as a rotating sparkle instead of a dot.
                    float x = 12.0f + Mathf.Repeat(i * 71.3f + anim * (3.0f + (i % 4)), Mathf.Max(1.0f, width - 24.0f));
                    float y = 74.0f + Mathf.Repeat(i * 29.7f + anim * (5.0f + (i % 5)), Mathf.Max(1.0f, height - 116.0f));
                    Color star = new Color(0.68f, 0.83f, 1.0f, 0.20f + (i % 3) * 0.08f);
                    if (i % 4 == 0)
                    {
                        DrawSparkle(new Vector2(x, y), 3.5f, star, anim * 20.0f + i * 4.0f);
                    }
                    else
                    {
                        GUI.color = star;
                        GUI.DrawTexture(new Rect(x, y, 1.6f + (i % 2), 1.6f + (i % 2)), _circleTexture);
                    }
                }
                break;
            case ArcadeView.MonsterEscape:
            case ArcadeView.DungeonDelver:
                for (int i = 0; i < 9; i++)
                {
                    // Even indices hug the left edge and odd indices the right, with a small
                    // stagger of 0, 3 or 6 pixels.
                    float x = (i % 2 == 0 ? 11.0f + (i % 3) * 3.0f : width - 18.0f - (i % 3) * 3.0f);
                    float y = 82.0f + Mathf.Repeat(i * 57.0f + anim * (1.8f + (i % 3)), Mathf.Max(1.0f, height - 125.0f));
                    GUI.color = new Color(accent.r, accent.g, accent.b, 0.12f);
                    GUI.DrawTexture(new Rect(x, y, 4.0f + (i % 2) * 2.0f, 4.0f + (i % 3)), _solidTexture);
                    if (i % 3 == 0)
                    {
                        DrawSparkle(new Vector2(x + 2.0f, y + 2.0f), 3.4f, new Color(accent.r, accent.g, accent.b, 0.22f), anim * 10.0f);
                    }
                }
                break;
            case ArcadeView.TowerDefense:
            case ArcadeView.CircleConquest:
                for (int i = 0; i < 7; i++)
                {
                    float t = 15.0f + Mathf.Repeat(i * 83.0f + anim * 1.2f, Mathf.Max(1.0f, width - 30.0f));
                    float y = height - 62.0f + Mathf.Sin(anim * 0.45f + i) * 5.0f;
                    Vector2 start = new Vector2(t, y);
                    Vector2 end = new Vector2(Mathf.Min(width - 8.0f, t + 10.0f + (i % 3) * 4.0f), y - 6.0f);
                    DrawMotionSegment(start, end, 1.0f, new Color(accent.r, accent.g, accent.b, 0.16f), false);
                    GUI.color = new Color(accent.r, accent.g, accent.b, 0.20f);
                    GUI.DrawTexture(new Rect(start.x - 2.0f, start.y - 2.0f, 4.0f, 4.0f), _circleTexture);
                    GUI.DrawTexture(new Rect(end.x - 1.5f, end.y - 1.5f, 3.0f, 3.0f), _circleTexture);
                }
                break;
            case ArcadeView.ScrapshotSiege:
            case ArcadeView.ScrapPutt:
                for (int i = 0; i < 7; i++)
                {
                    float x = 12.0f + Mathf.Repeat(i * 107.0f + anim * 5.0f, Mathf.Max(1.0f, width - 24.0f));
                    // Streaks alternate between a top row at y = 81 and a bottom row 51 pixels
                    // above the bottom.
                    float y = (i % 2 == 0) ? 81.0f : (height - 51.0f);
                    DrawMotionSegment(new Vector2(x, y), new Vector2(x + 11.0f, y - 4.0f), 1.2f, new Color(accent.r, accent.g, accent.b, 0.18f), false);
                }
                break;
            case ArcadeView.WhackAMole:
                for (int i = 0; i < 7; i++)
                {
                    float glow = 0.5f + 0.5f * Mathf.Sin(anim * 2.2f + i * 1.1f);
                    // Seven dots are spaced evenly along the bottom. As glow rises, each dot rises
                    // by up to 4 pixels and grows brighter.
                    float x = 14.0f + i * Mathf.Max(1.0f, (width - 28.0f) / 7.0f);
                    GUI.color = new Color(accent.r, accent.g, accent.b, 0.08f + glow * 0.05f);
                    GUI.DrawTexture(new Rect(x, height - 58.0f - glow * 4.0f, 5.0f, 5.0f), _circleTexture);
                }
                break;
            default:
                // The default case, used by home and meta screens, draws six sparkles drifting
                // slowly along the bottom.
                for (int i = 0; i < 6; i++)
                {
                    float x = 16.0f + Mathf.Repeat(i * 151.0f + anim * 7.0f, Mathf.Max(1.0f, width - 32.0f));
                    float y = height - 48.0f - (i % 3) * 3.0f;
                    DrawSparkle(new Vector2(x, y), 3.0f + (i % 2), new Color(accent.r, accent.g, accent.b, 0.22f), anim * 18.0f + i * 13.0f);
                }
                break;
        }

        // Restoring the matrix and colour keeps the backdrop's tint and transforms out of the view
        // that draws next.
        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
    }

    /// <summary>
    /// Only the playable games return true. Menus and challenge or tournament screens return false.
    /// The backdrop uses this to give gameplay views a brighter header line.
    /// </summary>
    private bool IsArcadeGameplayView(ArcadeView view)
    {
        switch (view)
        {
            case ArcadeView.Minesweeper:
            case ArcadeView.Snake:
            case ArcadeView.BrickBreaker:
            case ArcadeView.Pong:
            case ArcadeView.NumberMerge:
            case ArcadeView.BlockDrop:
            case ArcadeView.SpaceDefender:
            case ArcadeView.MemoryMatch:
            case ArcadeView.WhackAMole:
            case ArcadeView.MonsterEscape:
            case ArcadeView.DungeonDelver:
            case ArcadeView.TowerDefense:
            case ArcadeView.ScrapshotSiege:
            case ArcadeView.TurboRun:
            case ArcadeView.ScrapPutt:
            case ArcadeView.CircleConquest:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Draws a frame around a board that extends outward by thickness on every side. The layers are
    /// a drop shadow offset by (2, 3), a near-opaque dark fill, a 1.4-pixel accent border, an inner
    /// glow line and corner brackets. The fill also covers the board area, so board contents must
    /// be drawn after this call.
    /// </summary>
    private void DrawArcadeBoardFrame(Rect board, Color accent, float thickness = 4.0f)
    {
        if (_solidTexture == null || board.width <= 0.0f || board.height <= 0.0f)
        {
            return;
        }

        Color oldColor = GUI.color;
        Rect outer = new Rect(board.x - thickness, board.y - thickness,
            board.width + thickness * 2.0f, board.height + thickness * 2.0f);

        GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.42f);
        GUI.DrawTexture(new Rect(outer.x + 2.0f, outer.y + 3.0f, outer.width, outer.height), _solidTexture);
        GUI.color = new Color(0.045f, 0.065f, 0.085f, 0.96f);
        GUI.DrawTexture(outer, _solidTexture);

        Color line = accent;
        line.a = 0.68f;
        GUI.color = line;
        GUI.DrawTexture(new Rect(outer.x, outer.y, outer.width, 1.4f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.x, outer.yMax - 1.4f, outer.width, 1.4f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.x, outer.y, 1.4f, outer.height), _solidTexture);
        GUI.DrawTexture(new Rect(outer.xMax - 1.4f, outer.y, 1.4f, outer.height), _solidTexture);

        Color glow = accent;
        glow.a = 0.24f;
        DrawGlowQuad(new Rect(outer.x + 4.0f, outer.y + 3.0f, Mathf.Max(1.0f, outer.width - 8.0f), 1.0f), glow, 1);

        // Bracket length is 13 pixels, capped at 8% of the outer rectangle's smaller side. A
        // 300x200 frame gets min(24, 16) capped to 13. A 100x80 frame gets 6.4.
        float bracket = Mathf.Min(13.0f, Mathf.Min(outer.width * 0.08f, outer.height * 0.08f));
        GUI.color = new Color(accent.r, accent.g, accent.b, 0.9f);
        // Each pair of calls draws one L-shaped bracket in the order top-left, top-right,
        // bottom-left, bottom-right, inset 2 pixels from the outer edge.
        GUI.DrawTexture(new Rect(outer.x + 2.0f, outer.y + 2.0f, bracket, 2.0f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.x + 2.0f, outer.y + 2.0f, 2.0f, bracket), _solidTexture);
        GUI.DrawTexture(new Rect(outer.xMax - bracket - 2.0f, outer.y + 2.0f, bracket, 2.0f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.xMax - 4.0f, outer.y + 2.0f, 2.0f, bracket), _solidTexture);
        GUI.DrawTexture(new Rect(outer.x + 2.0f, outer.yMax - 4.0f, bracket, 2.0f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.x + 2.0f, outer.yMax - bracket - 2.0f, 2.0f, bracket), _solidTexture);
        GUI.DrawTexture(new Rect(outer.xMax - bracket - 2.0f, outer.yMax - 4.0f, bracket, 2.0f), _solidTexture);
        GUI.DrawTexture(new Rect(outer.xMax - 4.0f, outer.yMax - bracket - 2.0f, 2.0f, bracket), _solidTexture);

        GUI.color = oldColor;
    }
}
