/*
 * Builds a product menu page: a two-column grid of tappable icons with captions, one pair per
 * active entry of a fixed product list, inside a scroll view over a hidden loading frame. On
 * appearing, it checks the stored language, and when that is missing or differs it stores a new
 * one, resets the "useLocal" and "jsonDownloaded" flags and awaits Helper.InitializeFiles before
 * loading JSON. Categories is then filled from a file in the local "Repair_Support" folder when
 * local use is off and a connection is reported, downloading it first if needed, or else from a
 * JSON resource embedded in the assembly holding WorkWithFiles. A tap finds the category whose
 * IdForCode matches the product name in upper case and opens one of two modal pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.GoogleAnalytics;
using Shared;
using Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using App1.Helpers;
using App1.MenuViews;
using App1.Models;

namespace App1
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuDetail : ContentPage
    {
        /// <summary>
        /// Filled by LoadEmbeddedJSON or LoadDownloadedJSON and read by ProductTapped, whose catch
        /// also receives any exception thrown while this is still unset.
        /// </summary>
        private Categories Categories;
        /// <summary>
        /// Culture names with their own resource set, gathered once by Languages in the constructor
        /// so CheckIfPropertiesSet can choose the language to store.
        /// </summary>
        private List<string> SupportedLanguages = new List<string>();
        /// <summary>
        /// Hidden loading overlay; this class only hands it to Helper.GetJsonFromURL.
        /// </summary>
        Frame activityFrame;
        private Stream Stream;
        /// <summary>
        /// Fixed list that drives the grid; an entry with active false gets no cell.
        /// </summary>
        private ObservableCollection<Product> SupportedProducts;

        /// <summary>
        /// Entries are added with ci.ToString(), so a specific culture adds "fr-FR" and a neutral
        /// one adds "fr"; only neutral names can match the two-letter name that
        /// CheckIfPropertiesSet looks up.
        /// </summary>
        private void Languages()
        {
            //To load supported languages
            ResourceManager rm = new ResourceManager(typeof(Resources));
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    // With tryParents false, a culture counts only if a resource set exists for
                    // that exact culture, not through a parent culture.
                    if (rm.GetResourceSet(ci, true, false) != null)
                    {
                        SupportedLanguages.Add(ci.ToString());
                    }
                }
                catch (CultureNotFoundException ex)
                {
                    // A failure for one culture is logged and the scan goes on to the next.
                    System.Console.WriteLine(ci + " is not available on the machine or is an invalid culture identifier." + ex);
                }
            }
        }

        /// <summary>
        /// Each call adds one more handler that makes the layout run its layout pass again whenever
        /// the view's Width changes.
        /// </summary>
        public static void UpdateConstraintsBasedOnWidth(RelativeLayout layout, View view)
        {
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Width")
                {
                    layout.ForceLayout();
                }
            };
        }

        /// <summary>
        /// Same as the width helper, but reacts to Height changes.
        /// </summary>
        public static void UpdateConstraintsBasedOnHeight(RelativeLayout layout, View view)
        {
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Height")
                {
                    layout.ForceLayout();
                }
            };
        }

        public MenuDetail()
        {
            // 200 by 200 overlay with a translucent dark background, a white spinner and an
            // "Initializing..." label, hidden until something sets IsVisible.
            activityFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 200,
                HeightRequest = 200,
                BackgroundColor = Color.FromHex("#59000000"),
                CornerRadius = 7,
                HasShadow = false,
                IsVisible = false,
                Content = new StackLayout()
                {
                  HorizontalOptions = LayoutOptions.FillAndExpand,
                  VerticalOptions = LayoutOptions.FillAndExpand,
                  Children =
                    {
                    new ActivityIndicator { IsRunning = true, IsVisible = true, Color = Color.FromHex("#FFFFFF"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 85, WidthRequest = 85},
                    new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#FFFFFF"), Text = "Initializing...", IsVisible = true },
                },
                },
            };
            // Each name forms the icon file, the caption key and the category id: "wm" gives
            // "wm_cat_icon.png", "product_wm" and "WM".
            SupportedProducts = new ObservableCollection<Product> {
                new Product { name = "wm", active = true},
                new Product { name = "rf", active = true},
                new Product { name = "td", active = true },
                new Product { name = "dw", active = true },
                new Product { name = "mo", active = true },
                new Product { name = "cs", active = true },
                new Product { name = "tv", active = true },
                new Product { name = "vc", active = false },
            };
            Languages();
            InitializeComponent();
            ScrollView scrollView = new ScrollView();
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 20
            };
            // Seven entries are active, so placement uses rows 0 to 7: images in rows 0, 2, 4 and
            // 6 and captions below them, leaving row 8 empty.
            int numberOfRows = 9;
            int numberOfColumns = 2;
            for (int i = 0; i < numberOfRows; ++i) grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < numberOfColumns; ++i) grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // x is the column, 0 or 1, and y is the image row; after column 1 the next pair starts
            // two rows lower in column 0.
            var y = 0;
            var x = 0;
            foreach (var product in SupportedProducts)
            {
                if (product.active)
                {
                    var productImage = new Image
                    {
                        Source = product.name + "_cat_icon.png",
                        GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            // Each foreach iteration has its own product variable, so every icon
                            // passes its own name.
                            Command = new Command(() => ProductTapped(product.name))
                        }
                    }
                    };
                    // The caption is looked up in the current UI culture; a missing key yields
                    // null and an empty label.
                    var productLabel = new Label { Text = Shared.Resx.Resources.ResourceManager.GetString("product_" + product.name), HorizontalOptions = LayoutOptions.Center };

                    grid.Children.Add(productImage, x, y);
                    grid.Children.Add(productLabel, x, y + 1);
                    x++;
                    if (x > 1)
                    {
                        y += 2;
                        x = 0;
                    }
                }
            }

            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 20
            };

            //Add elements
            AbsoluteLayout.SetLayoutFlags(grid, AbsoluteLayoutFlags.None);
            // The grid is pinned at the origin and sizes itself.
            AbsoluteLayout.SetLayoutBounds(grid, new Rectangle(0f, 0f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absoluteLayout.Children.Add(grid);

            AbsoluteLayout.SetLayoutFlags(activityFrame, AbsoluteLayoutFlags.PositionProportional);
            // Position is proportional: centered horizontally and 35% down.
            AbsoluteLayout.SetLayoutBounds(activityFrame, new Rectangle(0.5, 0.35, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absoluteLayout.Children.Add(activityFrame);

            scrollView.Content = absoluteLayout;
            // Replaces whatever content InitializeComponent loaded from the XAML.
            Content = scrollView;
        }

        /// <summary>
        /// The language check is awaited first because LoadJSON reads the "useLocal" and "language"
        /// values it may set; LoadJSON itself returns before any downloaded file is read.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await CheckIfPropertiesSet();
            LoadJSON();
            this.Title = Shared.Resx.Resources.menu_products;
            //Analytics
            GoogleAnalytics.Current.Tracker.SendView("Products");
        }

        private async System.Threading.Tasks.Task CheckIfPropertiesSet()
        {
            var twoLetterISOLanguageName = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // A UI culture of fr-FR gives "fr", kept if "fr" is in SupportedLanguages, otherwise
            // "en".
            var language = SupportedLanguages.Contains(twoLetterISOLanguageName) ? twoLetterISOLanguageName : "en";
            // This block runs when no language is stored or the stored one differs from the one
            // stored below: the UI culture's two-letter name where it has resources, else "en".
            if ((!Helper.PropertySet("language")) || (Application.Current.Properties["language"].ToString() != language))
            {
                if (SupportedLanguages.Contains(twoLetterISOLanguageName))
                {
                    Application.Current.Properties["language"] = twoLetterISOLanguageName;
                }
                else
                {
                    Application.Current.Properties["language"] = "en";
                }

                // After a language change, LoadJSON finds useLocal false and takes the downloaded
                // path when connected, and the jsonDownloaded reset lets a missing file for the
                // new language be fetched.
                Application.Current.Properties["useLocal"] = false;
                Application.Current.Properties["jsonDownloaded"] = false;

                await Helper.InitializeFiles();
            }
        }
        private void LoadJSON()
        {
            // Without a stored "useLocal" value nothing is loaded and Categories keeps its earlier
            // value.
            if (!Helper.PropertySet("useLocal"))
            {
                return;
            }

            // Downloaded JSON is used only when local use is off and a connection is reported;
            // every other case reads the embedded file.
            if ((!Convert.ToBoolean(Helper.GetProperty("useLocal"))) && Helper.CheckIfConnected())
            {
                LoadDownloadedJSON();
            }
            else
            {
                LoadEmbeddedJSON();
            }
        }

        private void LoadEmbeddedJSON()
        {
            System.Reflection.Assembly assembly = typeof(WorkWithFiles).GetTypeInfo().Assembly;
            // For language "en" the resource name is "Shared.Files.en.json".
            Stream = assembly.GetManifestResourceStream(string.Format("Shared.Files.{0}.json", Helper.GetProperty("language")));
            // Disposing the reader also closes Stream.
            using (var reader = new System.IO.StreamReader(Stream))
            {
                var json = reader.ReadToEnd();
                Categories = JsonConvert.DeserializeObject<Categories>(json);
            }
        }

        private async void LoadDownloadedJSON()
        {
            var file_exists = false;
            // Probe only: any exception while opening the folder or file counts as no file.
            try
            {
                var upstate_folder = await FileSystem.Current.LocalStorage.GetFolderAsync("Repair_Support");
                await upstate_folder.GetFileAsync(Application.Current.Properties["language"] + ".json");
                file_exists = true;
            }
            catch
            {
                file_exists = false;
            }
            // The download runs only when neither the flag nor the file shows one exists, and is
            // awaited so the read below can see its result.
            if (!Convert.ToBoolean(Helper.GetProperty("jsonDownloaded")) && !file_exists)
            {
                await Helper.GetJsonFromURL(this, null, activityFrame);

            }

            // Any failure reading or parsing the local file falls back to the embedded JSON.
            try
            {
                var upstate_folder2 = await FileSystem.Current.LocalStorage.GetFolderAsync("Repair_Support");
                var upstate_file2 = await upstate_folder2.GetFileAsync(Helper.GetProperty("language") + ".json");
                var json = await upstate_file2.ReadAllTextAsync();
                Categories = JsonConvert.DeserializeObject<Categories>(json);
            }
            catch
            {
                // Nothing usable was downloaded, so the bundled file is read instead.
                LoadEmbeddedJSON();
            }
        }

        /// <summary>
        /// The name is compared in upper case with IdForCode; First throws when no category
        /// matches, which lands in the catch and shows the alert. A category with error codes opens
        /// CategoryPage, one without opens CategoryNotErrorCodePage.
        /// </summary>
        private void ProductTapped(string product)
        {
            try
            {
                //using Linq here
                if (Categories.AllCategories.First(c => c.IdForCode == product.ToUpper()).ErrorCodes.Count() > 0)
                {
                    Navigation.PushModalAsync(new CategoryPage(Categories.AllCategories.First(c => c.IdForCode == product.ToUpper())));
                }
                else
                {
                    Navigation.PushModalAsync(new CategoryNotErrorCodePage(Categories.AllCategories.First(c => c.IdForCode == product.ToUpper())));
                }
            }
            catch
            {
            	//The item doesn't exist in this language.
                DisplayAlert(Shared.Resx.Resources.not_english, Shared.Resx.Resources.switch_english, Shared.Resx.Resources.ok);
            }
        }
    }
}
