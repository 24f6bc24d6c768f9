/*
 * Builds a symptom detail page in code, with a title, two favourite toggle buttons, a details
 * text, a bulleted cause list, a grid of tappable steps and a support call button. The constructor
 * creates the controls, fills the cause and call parts through InitializeContent, then nests
 * everything into a scroll view that becomes the page content. OnAppearing loads the favourites
 * JSON file from local storage into the Symptoms field. The two click handlers read that file
 * again, add or remove the current symptom by _id, write the whole list back and swap which button
 * is visible. Tapping a step opens StepDetails modally, and the call button dials the stored phone
 * number.
 */
using App1.Helpers;
using App1.Models;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SymptomOverview : ContentPage
    {
        /// <summary>
        /// The symptom on show, set before InitializeComponent and read by every builder and
        /// handler; its _id is the key that the favourite handlers match on.
        /// </summary>
        Symptom Symptom;
        /// <summary>
        /// In-memory copy of the favourites file, replaced in OnAppearing and in each click
        /// handler. The duplicate check in Favourite_Clicked reads it as last loaded, before the
        /// file is parsed again.
        /// </summary>
        List<Symptom> Symptoms;
        /// <summary>
        /// Clicking this button adds the symptom to favourites, and clicking notFavorite removes
        /// it. Both start hidden, and only the click handlers make one of them visible.
        /// </summary>
        Button favorite;
        Button notFavorite;
        /// <summary>
        /// causeItemLabel gets one bullet line per cause and causeLabel the matching text line.
        /// They sit side by side in a horizontal stack so each bullet lines up with its cause.
        /// </summary>
        Label causeListLabel;
        Label causeItemLabel;
        Label causeLabel;
        Label stepsListLabel;
        Grid stepListGrid;
        Button telephoneNumberButton;

        public SymptomOverview(Symptom symptom)
        {
            Symptom = symptom;
            InitializeComponent();

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var stackLayout = new StackLayout { Padding = 20 };

            var stackLayoutFavOverview = new StackLayout { Orientation = StackOrientation.Horizontal };

            // Falls back to fixed text when the symptom has no name, so the header is never blank.
            var overviewLabel = new Label
            {
                Text = Symptom.Name ?? "No name specified",
                FontSize = 26,
                TextColor = Xamarin.Forms.Color.FromHex("D2345D"),
                BackgroundColor = new Color(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var stackFavButton = new StackLayout { };

            favorite = new Button
            {
                Image = "notFavorite.png",
                BorderWidth = 0,
                BorderColor = new Color(0, 0, 0, 0),
                BackgroundColor = new Color(0, 0, 0, 0),
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 50
            };
            favorite.Clicked += Favourite_Clicked;

            notFavorite = new Button
            {
                Image = "Favorite.png",
                BorderWidth = 0,
                BorderColor = new Color(0, 0, 0, 0),
                BackgroundColor = new Color(0, 0, 0, 0),
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 50
            };
            notFavorite.Clicked += NotFavourite_Clicked;

            var stackLayoutDetails = new StackLayout { };

            var detailsLabel = new Label
            {
                Text = Symptom.Details ?? "No details specified",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = new Color(0, 0, 0, 1)
            };

            var blankLabel = new Label { };

            var stackLayoutCause = new StackLayout { };

            causeListLabel = new Label
            {
                Text = Shared.Resx.Resources.cause_list,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = new Color(0, 0, 0, 1)
            };

            var innerStackLayoutCause = new StackLayout { Orientation = StackOrientation.Horizontal };

            causeItemLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = new Color(0, 0, 0, 1),
                VerticalOptions = LayoutOptions.Start
            };

            causeLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = new Color(0, 0, 0, 1)
            };

            var stackLayoutSteps = new StackLayout { };

            stepsListLabel = new Label
            {
                Text = Shared.Resx.Resources.checklist + ":",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = new Color(0, 0, 0, 1)
            };

            // The black background shows through the 0.3 row spacing between white step cells,
            // which draws thin divider lines.
            stepListGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = new Color(0, 0, 0, 1),
                ColumnSpacing = 0,
                RowSpacing = 0.3,
            };

            //Adding rows and columns to steps grid view
            int totalRows = Symptom.Steps.Count();
            // One star-width column fills the full width, and each step gets its own auto-height
            // row. For example, three steps give three rows and one column.
            int visibleColumns = 1;

            for (var i = 0; i < totalRows; i++)
            {
                var rowDefinition = new RowDefinition { Height = GridLength.Auto };
                stepListGrid.RowDefinitions.Add(rowDefinition);
            }

            for (var i = 0; i < visibleColumns; i++)
            {
                var colDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                stepListGrid.ColumnDefinitions.Add(colDefinition);
            }

            var row = 0;
            var column = 0;

            foreach (var item in Symptom.Steps)
            {
                // Each step becomes a white frame showing its Action text, with vertical padding
                // only.
                var stepListCell = new Frame()
                {
                    Content = new Label
                    {
                        Text = item.Action,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = new Color(0, 0, 0, 1),
                        HorizontalOptions = LayoutOptions.FillAndExpand

                    },
                    HasShadow = false,
                    CornerRadius = 0,
                    Padding = new Thickness(0, 20, 0, 20),
                    BackgroundColor = new Color(255, 255, 255, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // The tap wraps the step in ItemTappedEventArgs with a null group, so
                // DisplayStepDetails can take the same argument shape as a list tap. The lambda
                // captures this iteration's item.
                stepListCell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DisplayStepDetails(this, new ItemTappedEventArgs(null, item))) });
                // Grid.Children.Add takes the column before the row. The single column stays 0
                // and the row advances, so each step gets a row of its own.
                stepListGrid.Children.Add(stepListCell, column, row);
                row = row + 1;
            }

            telephoneNumberButton = new Button
            {
                Text = "☎ " + Shared.Resx.Resources.tech_support,
                IsVisible = true
            };
            telephoneNumberButton.Clicked += TelephoneNumberButton_Clicked;

            // Must run after the cause labels, step label and call button exist, because it sets
            // their text and visibility.
            InitializeContent();

            // The order of the Add calls is the order on screen: header, details, causes, steps,
            // then the call button.
            scrollView.Content = stackLayout;
            stackLayout.Children.Add(stackLayoutFavOverview);
            stackLayoutFavOverview.Children.Add(overviewLabel);
            stackLayoutFavOverview.Children.Add(stackFavButton);
            stackFavButton.Children.Add(favorite);
            stackFavButton.Children.Add(notFavorite);
            stackLayout.Children.Add(stackLayoutDetails);
            stackLayoutDetails.Children.Add(detailsLabel);
            stackLayoutDetails.Children.Add(blankLabel);
            stackLayout.Children.Add(stackLayoutCause);
            stackLayoutCause.Children.Add(causeListLabel);
            innerStackLayoutCause.Children.Add(causeItemLabel);
            innerStackLayoutCause.Children.Add(causeLabel);
            stackLayoutCause.Children.Add(innerStackLayoutCause);
            stackLayout.Children.Add(stackLayoutSteps);
            stackLayoutSteps.Children.Add(stepsListLabel);
            stackLayoutSteps.Children.Add(stepListGrid);
            stackLayout.Children.Add(telephoneNumberButton);

            Content = scrollView;

            GoogleAnalytics.Current.Tracker.SendView("Symptom Information");
        }

        void InitializeContent()
        {
            // Only a first cause that is exactly the empty string, or a symptom with no steps,
            // switches to the no-action text. An empty or missing cause list gives a null first
            // cause, so it still takes the upper branch.
            if (Symptom.Causes?.FirstOrDefault() != "" && Symptom.Steps.ToList().Count > 0)
            {
                // A null cause list is treated as empty, so no bullet lines are added.
                var list = Symptom.Causes ?? new List<string>();

                foreach (var item in list)
                {
                    // Both labels gain one line per cause. For causes A and B, causeItemLabel
                    // holds two bullet lines and causeLabel holds A and B on matching lines.
                    causeItemLabel.Text += "• " + System.Environment.NewLine;
                    causeLabel.Text += string.Format("{0}", item) + System.Environment.NewLine;
                }

                // Hides the call button when the phoneNumber property is unset or empty, because
                // TelephoneNumberButton_Clicked builds its number from that property.
                if (!Helper.PropertySet("phoneNumber") || Helper.GetProperty("phoneNumber") == "")
                {
                    telephoneNumberButton.IsVisible = false;
                }
            }
            else
            {
                // With no cause or steps to show, the no-action text replaces the cause list, and
                // the list headings and call button are hidden.
                causeLabel.Text = Shared.Resx.Resources.no_action;
                causeListLabel.IsVisible = false;
                stepsListLabel.IsVisible = false;
                telephoneNumberButton.IsVisible = false;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            IFile json;
            // The Repair_Support folder is created if absent, but the favourites file is only
            // opened, not created.
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            json = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await json.ReadAllTextAsync();
            // Symptoms is replaced each time the page appears. Both buttons are then set hidden
            // again.
            Symptoms = JsonConvert.DeserializeObject<List<Symptom>>(content);
            notFavorite.IsVisible = false;
            favorite.IsVisible = false;

            GoogleAnalytics.Current.Tracker.SendView("Symptom Information");
        }

        void TelephoneNumberButton_Clicked(object sender, EventArgs e)
        {
            // Hands a tel: URI built from the stored phone number to the platform, which opens the
            // dialer.
            Device.OpenUri(new Uri(String.Format("tel:{0}", Helper.GetProperty("phoneNumber"))));
        }

        //Open the detailed view of the step by using modal
        void DisplayStepDetails(Object sender, ItemTappedEventArgs e)
        {
            // The tap command always wraps a Step, so the cast matches what the constructor passes
            // in.
            var selectedStep = (Step)e.Item;

            // The modal push is started but not awaited, so the handler returns at once.
            Navigation.PushModalAsync(new StepDetails(selectedStep));
        }

        private async void Favourite_Clicked(object sender, EventArgs e)
        {
            IFile json;
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            json = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await json.ReadAllTextAsync();

            // Stops with an alert when a favourite with the same _id is already in the loaded
            // list, so nothing is written.
            if (Symptoms.Exists(Symptom => Symptom._id == this.Symptom._id) == true)
            {
                await DisplayAlert("Favourite", "This Symptom has already been set as favourite!", Shared.Resx.Resources.ok);
                return;
            }


            // The exact text "[]" counts as an empty list, giving a new list with only this
            // symptom. Any other content is parsed and the symptom is appended, so two stored
            // favourites become three.
            if (content == "[]")
                Symptoms = new List<Symptom>() { this.Symptom };

            else
            {
                Symptoms = JsonConvert.DeserializeObject<List<Symptom>>(content);
                Symptoms.Add(this.Symptom);
            }

            // The whole list is serialized and overwrites the file.
            await json.WriteAllTextAsync(JsonConvert.SerializeObject(Symptoms));

            // Swaps the buttons so the one that removes the favourite is shown.
            favorite.IsVisible = false;
            notFavorite.IsVisible = true;
            GoogleAnalytics.Current.Tracker.SendEvent("Favorite", "Added", this.Symptom.Name + "");
        }

        private async void NotFavourite_Clicked(object sender, EventArgs e)
        {
            IFile json;
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            json = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await json.ReadAllTextAsync();

            // "[]" writes back an empty list unchanged. Otherwise RemoveAll drops every entry with
            // this _id, including any duplicates.
            if (content == "[]")
                Symptoms = new List<Symptom>();
            else
            {
                Symptoms = JsonConvert.DeserializeObject<List<Symptom>>(content);
                Symptoms.RemoveAll(Symptom => Symptom._id == this.Symptom._id);
            }

            await json.WriteAllTextAsync(JsonConvert.SerializeObject(Symptoms));

            notFavorite.IsVisible = false;
            favorite.IsVisible = true;
            // Appending an empty string turns a null name into an empty event label.
            GoogleAnalytics.Current.Tracker.SendEvent("Favorite", "Removed", this.Symptom.Name + "");
        }
    }
}
