/*
 * Drives the launched app through its pages as a user would, each test launching it with
 * AppHarness.Launch with connectivity reported off or on and disposing it at the end of its using
 * block. The static helpers find elements by walking logical children: Tile picks a product's
 * image on the products page, OpenMenu selects a menu entry and returns the page then on top, and
 * OpenErrorCode taps a tile and a list row and waits for the overview to read the favourites.
 * Assertions compare visible label texts in tree order, so moving a label on a page changes the
 * expected arrays. Several tests launch a second time on a folder from DataFolderWith holding
 * Unnamed, to check the texts shown for a missing name, details and causes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App1.MenuViews;
using App1.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace App1.Tests
{
    /// <summary>
    /// What the user reaches from the products page and the menu, the app launched as the launcher
    /// does it.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Downloaded data with an error code and a symptom that have no name, no details and no
        /// causes.
        /// </summary>
        const string Unnamed = "{\"AllCategories\":[{\"IdForCode\":\"WM\",\"ErrorCodes\":[{\"_id\":\"x1\",\"Steps\":[{\"Action\":\"Open the water tap\"}]}],\"NotErrorCodes\":[]},"
            + "{\"IdForCode\":\"TD\",\"ErrorCodes\":[],\"NotErrorCodes\":[{\"Category\":\"Drying\",\"Symptoms\":[{\"_id\":\"y1\",\"Steps\":[{\"Action\":\"Clean the lint filter\"}]}]}]}]}";

        /// <summary>
        /// Finds the tile by its image file, for example "wm" gives "wm_cat_icon.png"; Single
        /// throws unless exactly one image has that file, and the cast throws for any image whose
        /// source is not a file source.
        /// </summary>
        static Image Tile(AppHarness app, string product) =>
            AppHarness.Descendants<Image>(app.Products).Single(i => ((FileImageSource)i.Source).File == product + "_cat_icon.png");

        /// <summary>
        /// Setting SelectedItem raises ItemSelected, and Menu's handler builds the new detail
        /// before the setter returns, so TopPage is already the chosen page; Single throws unless
        /// exactly one entry has this title.
        /// </summary>
        static Page OpenMenu(AppHarness app, string title)
        {
            var master = (MenuMaster)app.Menu.Master;
            master.ListView.SelectedItem = master.ListView.ItemsSource.Cast<MenuMenuItem>().Single(i => i.Title == title);
            return app.TopPage;
        }

        /// <summary>
        /// The tapped tile opens its category page on top, whose grouped list is found by its
        /// x:Name; FindByName gives null on a page without one.
        /// </summary>
        static ListView Groups(AppHarness app, string product)
        {
            AppHarness.Tap(Tile(app, product));
            return app.TopPage.FindByName<ListView>("GroupedView");
        }

        /// <summary>
        /// Follows the group header's template down to its first child, a Button whose text is the
        /// group name and count and whose image shows the collapsed state; any change to that
        /// template breaks these casts.
        /// </summary>
        static Button Header(ListView groups, int index) =>
            (Button)((StackLayout)((ViewCell)((ITemplatedItemsList<Cell>)groups.TemplatedItems).GetGroup(index).HeaderContent).View).Children[0];

        /// <summary>
        /// A null name matches a code with no Name, which is how the Unnamed data's code is opened.
        /// </summary>
        static ErrorCodeOverview OpenErrorCode(AppHarness app, string product, string name)
        {
            AppHarness.Tap(Tile(app, product));
            var list = app.TopPage.FindByName<ListView>("ErrorCodeListView");
            AppHarness.TapRow(list, ((IEnumerable<ErrorCode>)list.ItemsSource).Single(c => c.Name == name));
            var overview = (ErrorCodeOverview)app.TopPage;
            // OnAppearing has read the favourites once one of the two buttons is hidden.
            AppHarness.WaitFor(() => AppHarness.Descendants<Button>(overview).Count(b => b.IsVisible && b.Image != null) == 1);
            return overview;
        }

        /// <summary>
        /// Keeps empty and null texts, which callers filter out where the page has blank labels.
        /// </summary>
        static List<string> Texts(Page page) =>
            AppHarness.Descendants<Label>(page).Where(l => l.IsVisible).Select(l => l.Text).ToList();

        /// <summary>
        /// Picks the favourite or remove button by its image file; Single throws rather than giving
        /// null when no visible button, or more than one, has that image.
        /// </summary>
        static Button Visible(Page page, string image) =>
            AppHarness.Descendants<Button>(page).Single(b => b.IsVisible && b.Image?.File == image);

        /// <summary>
        /// Offline on a fresh folder the products page still loads categories for both products;
        /// each category page is popped so the next tile tap starts from the products page.
        /// </summary>
        [Fact]
        public void TappingATileOpensItsCategoryOrAlertsWhereTheDataLacksIt()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                AppHarness.Tap(Tile(app, "wm"));
                Assert.IsType<CategoryPage>(app.TopPage);
                app.TopPage.Navigation.PopModalAsync();
                AppHarness.Tap(Tile(app, "td"));
                Assert.IsType<CategoryNotErrorCodePage>(app.TopPage);
            }

            // This data has a WM category only, so the "tv" tile has nothing to open.
            var folder = AppHarness.DataFolderWith("{\"AllCategories\":[{\"IdForCode\":\"WM\",\"ErrorCodes\":[],\"NotErrorCodes\":[]}]}");
            using (var app = AppHarness.Launch(connected: true, dataFolder: folder))
            {
                app.WaitForProducts();
                AppHarness.Tap(Tile(app, "tv"));
                // The alert is awaited by title for up to 15 seconds, and the products page stays
                // on top.
                Assert.Equal("This product has no data in your language. Switch the device to English.", app.Alert("Not available").Message);
                Assert.IsType<MenuDetail>(app.TopPage);
            }
        }

        /// <summary>
        /// The header text carries the group's symptom count, for example "Noise (2)".
        /// </summary>
        [Theory]
        [InlineData("wm", typeof(CategoryPage), "Noise (2)")]
        [InlineData("td", typeof(CategoryNotErrorCodePage), "Drying (1)")]
        public void TroubleGroupsStartCollapsedAndTheirHeaderTogglesThem(string product, Type pageType, string header)
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var groups = Groups(app, product);
                Assert.IsType(pageType, app.TopPage);
                var group = ((IEnumerable<SymptomGroup>)groups.ItemsSource).Single();
                Assert.Equal(header, Header(groups, 0).Text);
                // A collapsed group holds no rows although its header shows the count.
                Assert.Empty(group);
                Assert.Equal("collapsed_grey.png", Header(groups, 0).Image.File);

                Header(groups, 0).SendClicked();
                // The items are read again after the click rather than kept from before it.
                group = ((IEnumerable<SymptomGroup>)groups.ItemsSource).Single();
                // "Noise (2)".Split('(', ')') gives "Noise ", "2" and "", so the middle part is
                // the expected count once the group is expanded.
                Assert.Equal(int.Parse(header.Split('(', ')')[1]), group.Count);
                Assert.Equal("expanded_grey.png", Header(groups, 0).Image.File);

                AppHarness.TapRow(groups, group[0]);
                Assert.Equal(group[0].Name, Texts(Assert.IsType<SymptomOverview>(app.TopPage))[0]);
                app.TopPage.Navigation.PopModalAsync();

                Header(groups, 0).SendClicked();
                Assert.Empty(((IEnumerable<SymptomGroup>)groups.ItemsSource).Single());
            }
        }

        [Fact]
        public void ErrorCodeOverviewListsCausesAndStepsAndOpensSupport()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var overview = OpenErrorCode(app, "wm", "IE");
                // One bullet line is expected per cause, and line endings are normalised so the
                // comparison holds on Windows and Unix alike.
                Assert.Equal(new[] { "IE", "Water does not come in within 4 minutes.", "Possible causes", "• \n• \n", "Water tap closed\nInlet hose kinked\n", "Checklist:", "Open the water tap", "Check the inlet hose" },
                    Texts(overview).Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace(Environment.NewLine, "\n")));
                // The only button with text, the support button, stays hidden while no phone
                // number is saved.
                Assert.False(AppHarness.Descendants<Button>(overview).Single(b => b.Text != null).IsVisible);
                overview.Navigation.PopModalAsync();

                Application.Current.Properties["phoneNumber"] = "0123456";
                overview = OpenErrorCode(app, "wm", "IE");
                var support = AppHarness.Descendants<Button>(overview).Single(b => b.Text == "☎ Technical support");
                Assert.True(support.IsVisible);
                support.SendClicked();
                // The platform stub writes each opened URI to the console, which the harness
                // records in Output.
                Assert.Contains("[open] tel:0123456", app.Output.ToString());
                overview.Navigation.PopModalAsync();

                // A code without causes shows neither the causes heading nor a checklist, only "No
                // action needed.".
                overview = OpenErrorCode(app, "wm", "dE");
                Assert.Equal(new[] { "dE", "The door is not closed.", "No action needed." }, Texts(overview).Where(t => !string.IsNullOrEmpty(t)));
                Assert.False(AppHarness.Descendants<Button>(overview).Single(b => b.Text != null).IsVisible);
            }

            using (var app = AppHarness.Launch(connected: true, dataFolder: AppHarness.DataFolderWith(Unnamed)))
            {
                app.WaitForProducts();
                Assert.Equal(new[] { "No name specified", "No details specified", "Possible causes", "Checklist:", "Open the water tap" },
                    Texts(OpenErrorCode(app, "wm", null)).Where(t => !string.IsNullOrEmpty(t)));
            }
        }

        [Fact]
        public void TheFavouriteButtonAddsTheCodeAndTheRemoveButtonTakesItOut()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var overview = OpenErrorCode(app, "wm", "OE");

                Visible(overview, "notFavorite.png").SendClicked();
                // ReadData throws on a missing file, so this wait needs the favourites file to
                // exist already; it ends once the click has saved the code.
                AppHarness.WaitFor(() => app.ReadData("errorcode_favourites.json") != "[]");
                Assert.Equal("wm2", JsonConvert.DeserializeObject<List<ErrorCode>>(app.ReadData("errorcode_favourites.json")).Single()._id);
                AppHarness.WaitFor(() => Visible(overview, "Favorite.png") != null);

                overview.Navigation.PopModalAsync();
                overview = OpenErrorCode(app, "wm", "OE");
                // Reopened, the overview shows the code as a favourite, and the remove button
                // empties the list back to "[]".
                Visible(overview, "Favorite.png").SendClicked();
                AppHarness.WaitFor(() => app.ReadData("errorcode_favourites.json") == "[]");
                Assert.NotNull(Visible(overview, "notFavorite.png"));
            }

            using (var app = AppHarness.Launch(connected: true, dataFolder: AppHarness.DataFolderWith(Unnamed)))
            {
                app.WaitForProducts();
                Visible(OpenErrorCode(app, "wm", null), "notFavorite.png").SendClicked();
                // The unnamed code gives an empty label, so the event line ends right after "Added
                // / ".
                AppHarness.WaitFor(() => app.Output.ToString().Contains("[analytics] event Favorite / Added / " + Environment.NewLine));
                Assert.Equal("x1", JsonConvert.DeserializeObject<List<ErrorCode>>(app.ReadData("errorcode_favourites.json")).Single()._id);
            }
        }

        [Fact]
        public void SymptomOverviewShowsItsTexts()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                // The "rf" products have a single group, which is expanded before its first
                // symptom is tapped.
                var groups = Groups(app, "rf");
                Header(groups, 0).SendClicked();
                AppHarness.TapRow(groups, ((IEnumerable<SymptomGroup>)groups.ItemsSource).Single()[0]);

                Assert.Equal(new[] { "Not cold enough", "The inside is warmer than set.", "Possible causes", "• \n", "Door not closed\n", "Checklist:", "Close the door" },
                    Texts(app.TopPage).Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace(Environment.NewLine, "\n")));
            }

            using (var app = AppHarness.Launch(connected: true, dataFolder: AppHarness.DataFolderWith(Unnamed)))
            {
                app.WaitForProducts();
                var groups = Groups(app, "td");
                Header(groups, 0).SendClicked();
                AppHarness.TapRow(groups, ((IEnumerable<SymptomGroup>)groups.ItemsSource).Single()[0]);

                Assert.Equal(new[] { "No name specified", "No details specified", "Possible causes", "Checklist:", "Clean the lint filter" },
                    Texts(Assert.IsType<SymptomOverview>(app.TopPage)).Where(t => !string.IsNullOrEmpty(t)));
            }
        }

        [Fact]
        public void TappingAStepOpensItsSubstepsOrNoAction()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var overview = OpenErrorCode(app, "wm", "IE");
                // The step frames come in checklist order: the first is "Open the water tap", with
                // no substeps, the second "Check the inlet hose", with two.
                var steps = AppHarness.Descendants<Frame>(overview).ToList();

                AppHarness.Tap(steps[1]);
                var details = Assert.IsType<StepDetails>(app.TopPage);
                Assert.Equal("Check the inlet hose", details.FindByName<Label>("ActionText").Text);
                Assert.Equal(new[] { "Unscrew the hose", "Clean the filter" }, ((IEnumerable<Step>)details.FindByName<ListView>("SubstepsText").ItemsSource).Select(s => s.Action));
                Assert.False(details.FindByName<Label>("noSubSteps").IsVisible);
                details.Navigation.PopModalAsync();

                AppHarness.Tap(steps[0]);
                details = Assert.IsType<StepDetails>(app.TopPage);
                // With no substeps the list is hidden and the label shows the no-action text
                // instead.
                Assert.False(details.FindByName<ListView>("SubstepsText").IsVisible);
                Assert.Equal("No action needed.", details.FindByName<Label>("noSubSteps").Text);
            }
        }

        [Fact]
        public void FavouritesListsTheSavedCodesSortedAndKeepsThemOnTheProductsPage()
        {
            var culture = CultureInfo.CurrentUICulture;
            // The UI culture is set for this test and restored in finally, since it is
            // process-wide and would carry over into later tests; the asserted texts stay English.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                using (var app = AppHarness.Launch(connected: false))
                {
                    app.WaitForProducts();
                    // All error codes of the loaded data but "wm3", which leaves three.
                    var codes = AppHarness.Private<Categories>(app.Products, "Categories").AllCategories.SelectMany(c => c.ErrorCodes).Where(c => c._id != "wm3");
                    var favourites = OpenMenu(app, "Favourites");
                    AppHarness.WaitFor(() => favourites.FindByName<Label>("NoFavouritesText").Text == "You have no favourites yet.");

                    // Written in reverse so that the expected order can only come from the page's
                    // own sort.
                    File.WriteAllText(Path.Combine(app.DataFolder, "Repair_Support", "errorcode_favourites.json"), JsonConvert.SerializeObject(codes.Reverse()));
                    // Going to Products and back makes Menu create a new favourites page, which
                    // reads the file written above.
                    OpenMenu(app, "Products");
                    app.WaitForProducts();
                    favourites = OpenMenu(app, "Favourites");

                    var list = favourites.FindByName<ListView>("ErrorCodeListView");
                    AppHarness.WaitFor(() => list.ItemsSource != null);
                    Assert.False(favourites.FindByName<Label>("NoFavouritesText").IsVisible);
                    // Each entry shows its code and product, sorted: "ER IF (rf)" before "IE (wm)"
                    // before "OE (wm)".
                    Assert.Equal(new[] { "ER IF (rf)", "IE (wm)", "OE (wm)" }, ((IEnumerable<ErrorCode>)list.ItemsSource).Select(c => c.T9nCode));
                    AppHarness.TapRow(list, ((IEnumerable<ErrorCode>)list.ItemsSource).First());
                    Assert.Equal("ER IF", Texts(Assert.IsType<ErrorCodeOverview>(app.TopPage))[0]);
                }
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void SettingsSavesThePhoneNumberAcrossStarts()
        {
            using (var app = AppHarness.Launch(connected: true))
            {
                app.WaitForProducts();
                var entry = OpenMenu(app, "Settings").FindByName<Entry>("PhoneNumberToSave");
                // An empty entry gives the "No number" alert, a number the "Number saved" alert.
                LeaveWith(entry, "");
                Assert.Equal("No phone number was saved.", app.Alert("No number").Message);
                LeaveWith(entry, "0123456");
                Assert.Equal("0123456 is saved as the support number.", app.Alert("Number saved").Message);

                // Sleep saves Application.Properties through the stub's property store into the
                // data folder, and Start points XDG_DATA_HOME at the same folder, so the second
                // launch reads the number back.
                Application.Current.SendSleepAsync().Wait();
                app.Start(connected: true);
                app.WaitForProducts();
                Assert.Equal("0123456", OpenMenu(app, "Settings").FindByName<Entry>("PhoneNumberToSave").Text);
            }
        }

        static void LeaveWith(Entry entry, string text)
        {
            // The text is set first; focus going true then false through the renderer's key raises
            // Focused then Unfocused, as the platform does when the user leaves the entry.
            entry.Text = text;
            ((IVisualElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            ((IVisualElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        [Fact]
        public void SettingsShowsTheLastUpdateAndGetsTheLatestDataOnYes()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var settings = OpenMenu(app, "Settings");
                // Offline, opening Settings raises the "No internet" alert, answered here as No;
                // then no update date is shown or written.
                app.Alert("No internet").SetResult(false);
                Assert.Null(settings.FindByName<Label>("LastUpdatedData").Text);
                Assert.False(app.DataExists("lastDataUpdate.json"));
            }

            using (var app = AppHarness.Launch(connected: true))
            {
                app.WaitForProducts();
                var settings = OpenMenu(app, "Settings");
                var date = settings.FindByName<Label>("LastUpdatedData");
                AppHarness.WaitFor(() => date.Text == "Last updated: " + app.ReadData("lastDataUpdate.json"));
                // A fixed date makes the label's change visible after the user's answer.
                File.WriteAllText(Path.Combine(app.DataFolder, "Repair_Support", "lastDataUpdate.json"), "1/1/2020 00:00:00");

                settings.FindByName<Button>("FetchLatest").SendClicked();
                app.Alert("Get latest data").SetResult(false);
                AppHarness.WaitFor(() => date.Text == "Last updated: 1/1/2020 00:00:00");

                settings.FindByName<Button>("FetchLatest").SendClicked();
                app.Alert("Get latest data").SetResult(true);
                AppHarness.WaitFor(() => date.Text != "Last updated: 1/1/2020 00:00:00");
                Assert.Equal("Last updated: " + app.ReadData("lastDataUpdate.json"), date.Text);
                // Two pieces of the split mean one occurrence, so 3 pieces mean two GETs: one when
                // the app started and one for the Yes answer; the No answer fetched nothing.
                Assert.Equal(2, app.Output.ToString().Split("[server] GET /app/en").Length - 1);
            }
        }

        [Fact]
        public void AboutAndLegalShowTheirTexts()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                // The headings are literal texts, the bodies the resource strings, in page order.
                Assert.Equal(new[] { Shared.Resx.Resources.about_intro_text, "Before you start", Shared.Resx.Resources.about_before_text, "Safety", Shared.Resx.Resources.about_safety_text, "After the repair", Shared.Resx.Resources.about_after_text },
                    Texts(OpenMenu(app, "About")));
                Assert.Equal(new[] { Shared.Resx.Resources.copyright, "Disclaimer", Shared.Resx.Resources.legal_disclaimer_text, "Property rights", Shared.Resx.Resources.legal_property_text },
                    Texts(OpenMenu(app, "Legal")));
            }
        }

        [Fact]
        public void FeedbackShowsASliderValueRounded()
        {
            using (var app = AppHarness.Launch(connected: false))
            {
                app.WaitForProducts();
                var feedback = OpenMenu(app, "Feedback");
                feedback.FindByName<Slider>("OrganizedGrade").Value = 2.5;
                // The test expects halves to round up: 2.5 shows as "3", where rounding half to
                // even would show "2".
                Assert.Equal("3", feedback.FindByName<Label>("OrganizedScale").Text);
            }
        }
    }
}
