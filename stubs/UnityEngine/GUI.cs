// Part of the plain stand-in for the game engine, written from the calls in src/: a GUI that draws
// nothing. Each control keeps, for the last OnGUI pass, its kind, its text (a texture's name where it
// shows a picture) and its state, and answers the input that the player hands in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GUIContent
    {
        public Texture image;
        public string tooltip = string.Empty;

        public GUIContent(Texture image, string tooltip)
        {
            this.image = image;
            this.tooltip = tooltip;
        }

    }

    public class GUILayoutOption
    {
    }

    public class GUI
    {
        public class Control
        {
            public string kind;
            public string text;
            public string state;
            public bool enabled;

            public override string ToString() => kind + " \"" + text.Trim().Replace("\n", "\\n") + "\"" + (state == null ? string.Empty : " " + state) + (enabled ? string.Empty : " (disabled)");
        }

        private static List<Control> drawing = new List<Control>();
        private static readonly List<string> clicks = new List<string>();
        private static int toolbar = -1;
        private static readonly Dictionary<string, float> sliders = new Dictionary<string, float>();
        private static string lastLabel;

        public static List<Control> LastPass { get; private set; } = new List<Control>();
        public static bool enabled = true;
        /// <summary>
        /// This is always empty, whereas Unity gives the tooltip of the control under the mouse.
        /// </summary>
        public static string tooltip => string.Empty;

        // The player's input for the next OnGUI pass.
        public static void Click(string text) => clicks.Add(text);
        public static void SelectToolbar(int index) => toolbar = index;

        public static void SetSlider(string label, float value) => sliders[label] = value;

        internal static void Clear()
        {
            clicks.Clear();
            toolbar = -1;
            sliders.Clear();
            drawing = new List<Control>();
            LastPass = new List<Control>();
            enabled = true;
        }

        internal static void BeginPass()
        {
            drawing = new List<Control>();
            lastLabel = null;
        }

        internal static void EndPass()
        {
            LastPass = drawing;
            clicks.Clear();
            toolbar = -1;
            sliders.Clear();
        }

        internal static void Add(string kind, string text, string state = null)
        {
            drawing.Add(new Control { kind = kind, text = text ?? string.Empty, state = state, enabled = enabled });
        }

        internal static bool Clicked(string text)
        {
            return enabled && clicks.Remove(text);
        }

        internal static void Labelled(string text)
        {
            Add("Label", text);
            lastLabel = text;
        }

        internal static float Slider(float value, float low, float high)
        {
            if (enabled && lastLabel != null && sliders.Remove(lastLabel, out float wanted))
                value = Mathf.Clamp(wanted, low, high);
            Add("HorizontalSlider", lastLabel, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return value;
        }

        internal static int Grid(int selected, string[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
                if (Clicked(cells[i]))
                    selected = i;
            for (int i = 0; i < cells.Length; i++)
                Add("SelectionGrid", cells[i], i == selected ? "selected" : null);
            return selected;
        }

        public static void Box(Rect position, string text) => Add("Box", text);

        public static int Toolbar(Rect position, int selected, GUIContent[] contents)
        {
            // Only the first toolbar drawn in a pass takes the selection, since it clears the
            // request. Unity takes it from a mouse press on whichever toolbar is hit.
            if (enabled && toolbar >= 0 && toolbar < contents.Length)
            {
                selected = toolbar;
                toolbar = -1;
            }
            for (int i = 0; i < contents.Length; i++)
                Add("Toolbar", contents[i].image?.name, i + (i == selected ? " selected" : string.Empty));
            return selected;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => Add("Texture", image?.name);
    }

    public class GUILayout
    {
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        /// <summary>
        /// The position comes back unchanged, so content never scrolls. Unity returns the position
        /// after the user drags.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Labelled(text);
        public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Add("Label", image?.name);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Add("Box", text);

        /// <summary>
        /// A click reaches only the first enabled button with that text in the pass, because
        /// Clicked removes it. Unity gives the click to the button under the mouse.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Add("Button", text);
            return GUI.Clicked(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GUI.Clicked(text))
                value = !value;
            GUI.Add("Toggle", text, value ? "on" : "off");
            return value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.Slider(value, leftValue, rightValue);

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => GUI.Grid(selected, texts);
        public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) => GUI.Grid(selected, images.Select(i => i?.name).ToArray());
    }
}
