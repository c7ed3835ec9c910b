// Stand-in for the Unity engine (UnityEngine), not Unity's code: immediate-mode GUI calls are
// recorded for the host and answer the host's clicks and typing; input, time, application and
// log calls read or tell the host.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;

        /// <summary>
        /// Draws nothing; it returns true only when the host's click for this pass lies inside the
        /// rect, whereas Unity reacts to real mouse events.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            Host.Record("button", position, text);
            return Host.ClickedIn(position);
        }

        /// <summary>A clicked field takes focus; the focused field takes the host's typed text.</summary>
        public static string TextField(Rect position, string text)
        {
            if (Host.ClickedIn(position)) Host.focus = position;
            if (Host.typed != null && Host.focus.Equals(position))
            {
                text = Host.typed;
                Host.typed = null;
            }
            Host.Record("field", position, text);
            return text;
        }

        /// <summary>
        /// The text comes back unchanged and the style is ignored, whereas Unity's TextArea returns
        /// the user's edits.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Host.Record("text", position, text);
            return text;
        }

        public static void Label(Rect position, string text, GUIStyle style) { Host.Record("label", position, text); }

        /// <summary>Cells laid out xCount to a row; a clicked cell becomes the selection.</summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int rows = (texts.Length + xCount - 1) / xCount;
            float w = position.width / xCount, h = position.height / rows;
            for (int i = 0; i < texts.Length; i++)
            {
                Rect cell = new Rect(position.x + i % xCount * w, position.y + i / xCount * h, w, h);
                Host.Record("grid", cell, texts[i]);
                if (Host.ClickedIn(cell)) selected = i;
            }
            return selected;
        }

        public static void DrawTexture(Rect position, Texture image) { Host.Record("texture", position, image == null ? null : image.name); }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { DrawTexture(position, image); }
    }

    public enum TextAnchor { MiddleLeft, MiddleCenter }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        internal const float CharWidth = 8, LineHeight = 16;

        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public RectOffset border = new RectOffset(0, 0, 0, 0);
        public TextAnchor alignment;
        public Font font;
        public int fontSize;

        /// <summary>A fixed size per character and per line.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            // The style's font and fontSize play no part here, while Unity measures the text with
            // the style's font.
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }
    }

    public static class Input
    {
        public static float GetAxis(string axisName) { return Host.axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static bool GetButton(string buttonName) { return Host.buttons.Contains(buttonName); }
        /// <summary>In pixels, y up from the bottom of the screen.</summary>
        public static Vector3 mousePosition { get { return Host.mouse; } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer }

    public static class Application
    {
        public static void LoadLevel(string name) { Host.pendingLevel = name; }
        public static void Quit() { Host.QuitRequested = true; }

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }
}
