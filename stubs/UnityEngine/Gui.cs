// Stand-in for the Unity engine (UnityEngine.dll): the immediate-mode GUI (records what each OnGUI pass draws in
// Host.GuiItems, GUI.Button sees clicks), GUIStyle, GUISkin, GUIContent and GUIText.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static GUISkin defaultSkin;
        private static GUISkin skinValue;
        private static bool clickUsed;

        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static GUISkin skin
        {
            get
            {
                if (defaultSkin == null)
                {
                    defaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                }
                return skinValue ?? defaultSkin;
            }
            set { skinValue = value; }
        }

        internal static void BeginPass()
        {
            Host.GuiItems = new List<GuiItem>();
            clickUsed = false;
        }

        // Each script's OnGUI starts with the default state.
        internal static void BeginScript()
        {
            enabled = true;
            color = Color.white;
            skinValue = null;
            depth = 0;
        }

        private static void Record(string kind, Rect position, GUIContent content)
        {
            string text = content.text;
            if (string.IsNullOrEmpty(text) && content.image != null)
            {
                text = content.image.name;
            }
            Host.GuiItems.Add(new GuiItem { Kind = kind, Text = text ?? "", Rect = position, Enabled = enabled });
        }

        // A left-button release inside the rect in this frame, once per frame, while the GUI is enabled.
        private static bool Clicked(Rect position)
        {
            Vector3 mouse = Input.mousePosition;
            if (clickUsed || !enabled || !Input.GetMouseButtonUp(0) || !position.Contains(new Vector2(mouse.x, Screen.height - mouse.y)))
            {
                return false;
            }
            clickUsed = true;
            return true;
        }

        /// <summary>
        /// The style is ignored and nothing is drawn; the call only records a GuiItem, unlike
        /// Unity, which renders the content with the style.
        /// </summary>
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }

        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, content); }
        public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Record("Button", position, content);
            return Clicked(position);
        }

        public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("DrawTexture", position, new GUIContent(image));
        }
    }

    public class GuiItem
    {
        public string Kind;
        public string Text;
        public Rect Rect;
        public bool Enabled;

        public override string ToString()
        {
            return Kind + " \"" + Text + "\" " + Rect + (Enabled ? "" : " disabled");
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public class GUIContent
    {
        public GUIContent()
        {
            text = "";
        }

        public GUIContent(string text) : this(text, null)
        {
        }

        public GUIContent(Texture image) : this("", image)
        {
        }

        public GUIContent(string text, Texture image)
        {
            this.text = text;
            this.image = image;
        }

        public string text { get; set; }
        public Texture image { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
            active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
            font = other.font;
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    // A GUIText's transform.position x, y is its place on the screen in viewport units (0..1).
    public class GUIElement : Behaviour
    {
    }

    public class GUIText : GUIElement
    {
        private Material materialValue;

        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Vector2 pixelOffset { get; set; }
        public Color color { get { return material.color; } set { material.color = value; } }

        // The text's own material, made on first use (its color is the text's color).
        public Material material
        {
            get
            {
                if (materialValue == null)
                {
                    materialValue = font != null && font.material != null ? new Material(font.material) : new Material(Shader.Find("GUI/Text Shader"));
                }
                return materialValue;
            }
            set { materialValue = value; }
        }
    }
}
