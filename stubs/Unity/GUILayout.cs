// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUILayout). Nothing is drawn: the
// host types into the next TextField, clicks a button by its label, and reads the labels drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        internal static string typed;
        internal static string clicked;
        internal static List<string> drawing = new List<string>();
        internal static List<string> lastPass = new List<string>();

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }

        public static string TextField(string text)
        {
            if (typed != null)
            {
                text = typed;
                typed = null;
            }
            return text;
        }

        public static bool Button(string text)
        {
            drawing.Add(text);
            if (text != clicked)
                return false;
            clicked = null;
            return true;
        }

        // Input the pass did not use is dropped, as a click on a button that is not shown.
        internal static void EndPass()
        {
            lastPass = drawing;
            drawing = new List<string>();
            typed = clicked = null;
        }
    }
}
