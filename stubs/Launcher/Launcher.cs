// The start, in Android's place (Android cannot run here): like Android reading the manifest, it
// finds the activity marked MainLauncher in App1.Droid, creates it and runs its create step; at
// Enter or the end of its input it sends the app to sleep, which saves its properties, and exits.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Xamarin.Forms;

namespace Launcher
{
    public static class Launcher
    {
        public static void Main()
        {
            Launch();
            Console.WriteLine("The app is running; Enter or the end of input closes it.");
            Console.ReadLine();
            Application.Current.SendSleepAsync().Wait();
        }

        public static Activity Launch()
        {
            var type = Assembly.Load("App1.Droid").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            type.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
            return activity;
        }
    }
}
