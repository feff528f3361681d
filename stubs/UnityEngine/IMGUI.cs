// Stand-in for Unity's immediate-mode GUI (not the real UnityEngine.dll). It draws nothing: during
// Repaint it records each label, box, button and text field with text, in screen coordinates, so
// the host program can list and click them. Areas, groups and scroll views move the origin and
// clip as in Unity, and Event.mousePosition is local to the current one. Buttons, text fields,
// control ids, hotControl and keyboardControl follow Unity's rules for one mouse click or key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
    public enum FocusType { Keyboard = 1, Passive = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type;
        public int button;
        public KeyCode keyCode;
        public char character;
        /// <summary>For ScrollWheel, the lines scrolled; positive scrolls down.</summary>
        public Vector2 delta;
        /// <summary>The pointer in screen coordinates; mousePosition is the same point in the current area's.</summary>
        public Vector2 screenMousePosition;
        public Vector2 mousePosition
        {
            get => screenMousePosition - GUI.Origin;
            set => screenMousePosition = value + GUI.Origin;
        }
        public void Use() => type = EventType.Used;
    }

    public struct DrawnItem
    {
        public string Kind, Text;
        public Rect ScreenRect;
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "{0} {1:0},{2:0} {3:0}x{4:0}: {5}", Kind, ScreenRect.x, ScreenRect.y, ScreenRect.width, ScreenRect.height, Text.Replace('\n', ' '));
    }

    public static class GUI
    {
        private struct Clip { public Vector2 Origin; public Rect Visible; }
        private static readonly List<Clip> Clips = new List<Clip>();
        /// <summary>What the last Repaint drew with text, in draw order; the host clears it before each Repaint.</summary>
        public static readonly List<DrawnItem> Drawn = new List<DrawnItem>();

        /// <summary>
        /// The colours and matrix here are only stored, and Record and the hit tests ignore them;
        /// Unity tints drawing with the colours and transforms both drawing and mouse input by the
        /// matrix.
        /// </summary>
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; } = new GUISkin();

        internal static Vector2 Origin => Clips.Count == 0 ? Vector2.zero : Clips[Clips.Count - 1].Origin;
        private static Rect Visible => Clips.Count == 0 ? new Rect(0f, 0f, Screen.width, Screen.height) : Clips[Clips.Count - 1].Visible;

        /// <summary>Called by the host before each OnGUI call, as Unity starts every GUI pass afresh.</summary>
        public static void BeginPass() { Clips.Clear(); GUIUtility.ResetControlIds(); matrix = Matrix4x4.identity; }

        internal static void PushClip(Rect local, Vector2 scroll)
        {
            Vector2 o = Origin;
            Rect screen = new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
            Clips.Add(new Clip { Origin = screen.position - scroll, Visible = Intersect(Visible, screen) });
        }

        internal static void PopClip() { if (Clips.Count > 0) Clips.RemoveAt(Clips.Count - 1); }

        private static Rect Intersect(Rect a, Rect b)
        {
            float x = Mathf.Max(a.x, b.x), y = Mathf.Max(a.y, b.y);
            return new Rect(x, y, Mathf.Max(0f, Mathf.Min(a.xMax, b.xMax) - x), Mathf.Max(0f, Mathf.Min(a.yMax, b.yMax) - y));
        }

        private static bool Hit(Rect rect, Event e) => rect.Contains(e.mousePosition) && Visible.Contains(e.screenMousePosition);

        private static void Record(string kind, string text, Rect rect, GUIStyle style, bool evenEmpty = false)
        {
            if (style == null) throw new ArgumentNullException(nameof(style), "GUI " + kind + " drawn with a null GUIStyle");
            Event e = Event.current;
            if (e == null || e.type != EventType.Repaint || (string.IsNullOrEmpty(text) && !evenEmpty)) return;
            Vector2 o = Origin;
            Rect shown = Intersect(Visible, new Rect(rect.x + o.x, rect.y + o.y, rect.width, rect.height));
            if (shown.width > 0f && shown.height > 0f) Drawn.Add(new DrawnItem { Kind = kind, Text = text ?? string.Empty, ScreenRect = shown });
        }

        public static void Label(Rect position, string text, GUIStyle style) => Record("label", text, position, style);
        public static void Box(Rect position, GUIContent content, GUIStyle style) => Record("box", content.text, position, style);
        public static void Box(Rect position, string text, GUIStyle style) => Record("box", text, position, style);
        /// <summary>
        /// Draws and records nothing, where Unity draws the texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Record("button", content.text, position, style);
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = Event.current;
            if (e == null || !enabled) return false;
            if (e.type == EventType.MouseDown && Hit(position, e)) { GUIUtility.hotControl = id; e.Use(); }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
            {
                GUIUtility.hotControl = 0;
                e.Use();
                return Hit(position, e);
            }
            return false;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            Record("textfield", text, position, skin.textField, true);
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            Event e = Event.current;
            if (e == null || !enabled) return text;
            if (e.type == EventType.MouseDown && Hit(position, e)) { GUIUtility.keyboardControl = id; e.Use(); }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                // There is no caret or selection: Backspace and typed characters act at the end of
                // the text, while Unity edits at the caret.
                if (e.keyCode == KeyCode.Backspace && text.Length > 0) text = text.Substring(0, text.Length - 1);
                else if (e.character >= ' ' && text.Length < maxLength) text += e.character;
                e.Use();
            }
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.ScrollWheel && Hit(position, e))
            {
                // Only vertical wheel scrolling is handled and no scrollbars are drawn, unlike
                // Unity.
                scrollPosition.y = Mathf.Clamp(scrollPosition.y + e.delta.y * 20f, 0f, Mathf.Max(0f, viewRect.height - position.height));
                e.Use();
            }
            PushClip(position, scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView() => PopClip();
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) => GUI.PushClip(screenRect, Vector2.zero);
        public static void EndArea() => GUI.PopClip();
    }

    public static class GUIUtility
    {
        private static int _nextControlId;
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        internal static void ResetControlIds() => _nextControlId = 0;
        /// <summary>
        /// Both overloads ignore the hint, focus type and rectangle and just count up from 1 in
        /// each pass; Unity takes the hint and focus type into account.
        /// </summary>
        public static int GetControlID(FocusType focus) => ++_nextControlId;
        public static int GetControlID(int hint, FocusType focus, Rect position) => ++_nextControlId;

        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            float rad = angle * Mathf.Deg2Rad, c = Mathf.Cos(rad), s = Mathf.Sin(rad);
            var rotation = new Matrix4x4 { m00 = c, m01 = -s, m10 = s, m11 = c, m03 = pivot.x - c * pivot.x + s * pivot.y, m13 = pivot.y - s * pivot.x - c * pivot.y };
            GUI.matrix = rotation * GUI.matrix;
        }
    }

    public sealed class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public static GUIContent none => new GUIContent(string.Empty);
    }

    public sealed class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public sealed class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public float fixedHeight;
        public RectOffset padding = new RectOffset();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            fixedHeight = other.fixedHeight; padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }

        private static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
        public static GUIStyle none { get; } = new GUIStyle();
    }

    public sealed class GUISkin
    {
        public GUIStyle button = new GUIStyle(), textField = new GUIStyle();
    }
}
