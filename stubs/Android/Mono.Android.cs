// Stand-in for the Mono.Android types that MainActivity uses (the Android host is not rebuilt):
// they keep what the activity sets, so the launcher and the tests can read it back.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            StatusBarColor = color;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B;

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color { R = (byte)red, G = (byte)green, B = (byte)blue };
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// Holds the namespace that MainActivity's usings name; nothing calls it.
    /// </summary>
    public static class JNIEnv
    {
    }
}

namespace Android.Widget
{
    /// <summary>
    /// Holds the namespace that MainActivity's usings name; nothing calls it.
    /// </summary>
    public static class Toast
    {
    }
}
