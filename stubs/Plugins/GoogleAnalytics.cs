// Stand-in for the Plugin.GoogleAnalytics package (an analytics service, not rebuilt): each hit is
// written to the console as one line.
using System;

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public Tracker Tracker { get; } = new Tracker();
    }

    public class Tracker
    {
        public void SendView(string view)
        {
            Console.WriteLine($"[analytics] view {view}");
        }

        public void SendEvent(string category, string action, string label)
        {
            Console.WriteLine($"[analytics] event {category} / {action} / {label}");
        }
    }

    public static class CrossGoogleAnalytics
    {
        public static GoogleAnalytics Current
        {
            get { return GoogleAnalytics.Current; }
        }
    }
}
