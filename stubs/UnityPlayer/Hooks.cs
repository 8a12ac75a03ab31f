// The player's hooks into stand-ins of other packages: input actions, the world pointer, the debug sheet, quitting.
using System;

namespace UnityPlayer
{
    internal static class Hooks
    {
        public static void Key(string action) => throw new NotSupportedException("key: no input system hook yet");

        public static void Point(float x, float z) => throw new NotSupportedException("point: no pointer hook yet");

        public static void Sheet() => throw new NotSupportedException("sheet: no debug sheet hook yet");

        public static void Press(string label) => throw new NotSupportedException("press: no debug sheet hook yet");

        public static void Quit()
        {
        }
    }
}
