// A plain stand-in for the Unity engine, not the engine: IMGUI that draws nothing; GUI.Button answers mouse releases.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum EventType { Repaint }

    /// <summary>The event OnGUI answers: the stand-in runs one OnGUI pass a frame, a repaint that also takes the clicks.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type => EventType.Repaint;
    }

    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public Vector2 contentOffset { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public float lineHeight => Size() * 1.2f;

        int Size() => fontSize > 0 ? fontSize : 13;

        /// <summary>A rough measure (no real font): a character is half the font size wide, a line 1.2 times its size high.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            string text = content?.text ?? "";
            float charW = Size() * 0.5f;
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                if (!wordWrap || width <= 0) { lines++; continue; }
                int perLine = Math.Max(1, (int)((width - padding.horizontal) / charW));
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return lines * lineHeight + padding.vertical;
        }
    }

    /// <summary>Immediate-mode GUI: draws nothing. Button answers a release of mouse button 0 inside their rect.</summary>
    public class GUI
    {
        static readonly Stack<Rect> s_Groups = new Stack<Rect>();
        static readonly Dictionary<MonoBehaviour, int> s_Depths = new Dictionary<MonoBehaviour, int>();
        static bool s_ClickUsed;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // ---- frame loop ----
        internal static int DepthOf(MonoBehaviour mb) => s_Depths.TryGetValue(mb, out int d) ? d : 0;
        internal static void BeginFrame() { s_ClickUsed = false; }
        internal static void BeginOnGUI(MonoBehaviour mb)
        {
            matrix = Matrix4x4.identity;
            color = backgroundColor = Color.white;
            depth = DepthOf(mb);
            s_Groups.Clear();
        }
        internal static void EndOnGUI(MonoBehaviour mb) { s_Depths[mb] = depth; s_Groups.Clear(); }
        internal static void Reset()
        {
            s_Depths.Clear(); s_Groups.Clear(); s_ClickUsed = false;
            matrix = Matrix4x4.identity; color = backgroundColor = Color.white; depth = 0;
        }

        /// <summary>The mouse in the current GUI space: y flipped, GUI.matrix undone, open groups' offsets removed.</summary>
        internal static bool MouseIn(Rect r)
        {
            Vector3 m = Input.mousePosition;
            Vector3 gui = matrix.inverse.MultiplyPoint(new Vector3(m.x, Screen.height - m.y, 0));
            Vector2 p = new Vector2(gui.x, gui.y);
            Rect[] groups = s_Groups.ToArray(); // innermost first
            Array.Reverse(groups);
            foreach (Rect g in groups)
            {
                if (!new Rect(0, 0, g.width, g.height).Contains(p - new Vector2(g.x, g.y))) return false;
                p -= new Vector2(g.x, g.y);
            }
            return r.Contains(p);
        }

        static bool Clicked(Rect r)
        {
            if (s_ClickUsed || !Input.GetMouseButtonUp(0) || !MouseIn(r)) return false;
            s_ClickUsed = true;
            return true;
        }

        // ---- controls (nothing is drawn) ----
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        /// <summary>True on the frame of a release of mouse button 0 inside the rect (the first such button of the frame takes the click).</summary>
        public static bool Button(Rect position, string text) => Clicked(position);
        public static bool Button(Rect position, string text, GUIStyle style) => Clicked(position);
        public static bool Button(Rect position, Texture image, GUIStyle style) => Clicked(position);
        public static void BeginGroup(Rect position) => s_Groups.Push(position);
        public static void BeginGroup(Rect position, Texture image) => s_Groups.Push(position);
        public static void BeginGroup(Rect position, Texture image, GUIStyle style) => s_Groups.Push(position);
        public static void EndGroup() { if (s_Groups.Count > 0) s_Groups.Pop(); else Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing."); }
    }
}
