/*
 * Starts the Android host for the shared Xamarin.Forms app. It picks the tab and toolbar layouts,
 * initializes Forms, loads the shared App, and then gives the status bar an opaque grey colour.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace App1.Droid
{
    [Activity(Label = "SELSALIO Repair Support", Icon = "@drawable/ic_launcher", RoundIcon = "@drawable/ic_round_launcher",
        Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize |
            ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources must be assigned before base.OnCreate, because the base
            // activity inflates them during that call.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

			global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());

            // SetStatusBarColor only takes effect once translucent status is cleared and
            // system-bar background drawing is enabled.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(Android.Graphics.Color.Rgb(103, 103, 103));
        
        }

        
    }
}
