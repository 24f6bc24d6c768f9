/*
 * xUnit tests that start the app through AppHarness with the network reported as on or off, then
 * check the menu, the products page, stored application properties, saved data files and the
 * captured output log. Each test disposes its harness through a using block, and most wait for the
 * products page before checking anything. The download tests call Helper.GetJsonFromURL directly
 * after an offline start. Where an alert is expected, the call is started first, the alert is
 * answered, and only then is the call awaited.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using App1.Helpers;
using App1.Models;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    /// <summary>
    /// Startup checks run offline, so the network plays no part in the result.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheMenuWithTheProductsPageAndColoursTheStatusBar()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                var master = (MenuMaster)app.Menu.Master;
                // The menu titles must appear in exactly this order.
                Assert.Equal(new[] { "Products", "Favourites", "Settings", "Feedback", "Legal", "About" },
                    master.ListView.ItemsSource.Cast<MenuMenuItem>().Select(i => i.Title));
                Assert.IsType<MenuDetail>(((NavigationPage)app.Menu.Detail).CurrentPage);
                Assert.Contains("[page] MenuDetail: Products", app.Output.ToString());
                // The status bar must be grey RGB 103,103,103. The flags must equal
                // DrawsSystemBarBackgrounds alone, so any extra window flag fails the test.
                Assert.Equal(Android.Graphics.Color.Rgb(103, 103, 103), app.Activity.Window.StatusBarColor);
                Assert.Equal(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds, app.Activity.Window.Flags);
                // Waits for the products load to finish before the harness is disposed.
                app.WaitForProducts();
            }
        }

        [Fact]
        public void SelectingAMenuEntryShowsItsPage()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var master = (MenuMaster)app.Menu.Master;
                // Assigning SelectedItem acts like a user tapping the About entry.
                master.ListView.SelectedItem = master.ListView.ItemsSource.Cast<MenuMenuItem>().Single(i => i.Title == "About");

                var about = Assert.IsType<MenuViews.About>(((NavigationPage)app.Menu.Detail).CurrentPage);
                Assert.Equal("About", about.Title);
                // After navigating, the selection is cleared and the menu is closed, so the same
                // entry can be picked again.
                Assert.Null(master.ListView.SelectedItem);
                Assert.False(app.Menu.IsPresented);
                Assert.Contains("[page] About: About", app.Output.ToString());
            }
        }
    }

    public class ProductsPageTests
    {
        /// <summary>
        /// Reads the private Categories field and counts the error codes of the single category
        /// whose IdForCode is "WM". Single throws if there is no such category or more than one.
        /// </summary>
        static int WashingMachineCodes(AppHarness app) =>
            AppHarness.Private<Categories>(app.Products, "Categories").AllCategories.Single(c => c.IdForCode == "WM").ErrorCodes.Count();

        [Fact]
        public void ShowsSevenProductTilesAndStoresTheFirstStart()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                // The page must contain exactly one Grid, and its children hold the tile images
                // and labels in order.
                var tiles = AppHarness.Descendants<Grid>(app.Products).Single().Children;
                // Each icon file name is built from a two-letter code, for example "wm" becomes
                // "wm_cat_icon.png".
                Assert.Equal(new[] { "wm", "rf", "td", "dw", "mo", "cs", "tv" }.Select(p => p + "_cat_icon.png"),
                    tiles.OfType<Image>().Select(i => ((FileImageSource)i.Source).File));
                Assert.Equal(new[] { "Washing machine", "Refrigerator", "Tumble dryer", "Dishwasher", "Microwave", "Cooking", "TV" },
                    tiles.OfType<Label>().Select(l => l.Text));
                // A first start stores these default properties and two empty favourite lists.
                Assert.Equal("en", Application.Current.Properties["language"]);
                Assert.Equal(false, Application.Current.Properties["useLocal"]);
                Assert.Equal(false, Application.Current.Properties["jsonDownloaded"]);
                Assert.Equal("[]", app.ReadData("errorcode_favourites.json"));
                Assert.Equal("[]", app.ReadData("not_error_code_favourites.json"));
            }
        }

        [Fact]
        public void OnlineDownloadsTheDataAndUsesIt()
        {
            using (var app = AppHarness.Launch(connected: true))
            {
                app.WaitForProducts();
                // The server data has 4 washing machine codes and the bundled data has 3, so this
                // count shows which source was loaded.
                Assert.Equal(4, WashingMachineCodes(app));
                Assert.Equal(AppHarness.ServerFile("en"), app.ReadData("en.json"));
                Assert.Contains("[server] GET /app/en", app.Output.ToString());
                Assert.False(AppHarness.Private<Frame>(app.Products, "activityFrame").IsVisible);
            }

            // A server that cannot be reached: the bundled data is used and the next start tries again.
            using (var app = AppHarness.Launch(connected: true, server: "http://127.0.0.1:1"))
            {
                // Port 1 on localhost cannot be reached, so the test answers the expected alert
                // with false before waiting for the page.
                app.Alert("No internet").SetResult(false);
                app.WaitForProducts();
                Assert.Equal(3, WashingMachineCodes(app));
                // The download stays unmarked, so a later start will try again.
                Assert.Equal(false, Application.Current.Properties["jsonDownloaded"]);
                Assert.False(AppHarness.Private<Frame>(app.Products, "activityFrame").IsVisible);
            }
        }

        [Fact]
        public void OfflineUsesTheBundledData()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                Assert.Equal(3, WashingMachineCodes(app));
                Assert.False(app.DataExists("en.json"));
            }
        }
    }

    public class DownloadTests
    {
        [Fact]
        public async Task SavesTheLanguageFileAndTheDateAndMarksTheDownload()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                // Connectivity is switched on only after the offline start, so only the direct
                // call below downloads anything.
                Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;

                await Helper.GetJsonFromURL(app.Products);

                Assert.Equal(AppHarness.ServerFile("en"), app.ReadData("en.json"));
                // Parse throws, and so fails the test, if the saved value is not a date.
                DateTime.Parse(app.ReadData("lastDataUpdate.json"));
                Assert.Equal(true, Application.Current.Properties["jsonDownloaded"]);
            }
        }

        [Fact]
        public async Task ALanguageTheServerLacksAlertsAndSavesEnglishUnderIt()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;
                Application.Current.Properties["language"] = "de";

                // The call is started without awaiting it, so the alert it raises can be answered
                // before it completes.
                var download = Helper.GetJsonFromURL(app.Products);
                app.Alert("Language not supported").SetResult(false);
                await download;

                // The server has no German file, so the English file is saved under the German
                // name.
                Assert.Equal(AppHarness.ServerFile("en"), app.ReadData("de.json"));
            }
        }

        [Fact]
        public async Task OfflineAlertsAndFetchesNothing()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();

                var download = Helper.GetJsonFromURL(app.Products);
                app.Alert("No internet").SetResult(false);
                await download;

                Assert.False(app.DataExists("en.json"));
                Assert.False(app.DataExists("lastDataUpdate.json"));
                Assert.Equal(false, Application.Current.Properties["jsonDownloaded"]);
                // No server request may appear in the log when offline.
                Assert.DoesNotContain("[server]", app.Output.ToString());
            }
        }
    }
}
