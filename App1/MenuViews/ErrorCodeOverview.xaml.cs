/*
 * Builds in code a page for one ErrorCode, showing its name, long details, bulleted causes, a
 * tappable grid of steps and a tech support call button. The constructor builds the layout and
 * keeps in fields the controls that later methods change. InitializeContent then fills the cause
 * labels or hides sections. Favourite state is a JSON list in "errorcode_favourites.json" inside
 * the "Repair_Support" local folder. OnAppearing reads that list to choose which of two star
 * buttons to show, and the two click handlers rewrite the file to add or remove this code, matched
 * by _id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App1.Models;
using App1.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using Newtonsoft.Json;
using Plugin.GoogleAnalytics;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorCodeOverview : ContentPage
    {
        /// <summary>
        /// The code this page shows. Its Name, DetailsLong, Causes, Steps and _id are the only
        /// members read here.
        /// </summary>
        ErrorCode ErrorCode;
        /// <summary>
        /// The favourites list as last read in OnAppearing or rebuilt by a click handler.
        /// Favourite_Clicked checks it before parsing its own file read, so it relies on
        /// OnAppearing having filled it.
        /// </summary>
        List<ErrorCode> ErrorCodes;

        /// <summary>
        /// "favorite" shows the notFavorite.png image and adds the code; "notFavorite" shows
        /// Favorite.png and removes it. OnAppearing and the handlers keep exactly one of them
        /// visible.
        /// </summary>
        Button favorite, notFavorite;
        Label causeListLabel, causeItemLabel, causeLabel;
        Label stepsListLabel;
        Grid stepListGrid;
        Button telephoneNumberButton;

        //************************************Constructor************************************
        public ErrorCodeOverview (ErrorCode errorCode)
		{
            // Assigned before the layout is built because the initializers below read
            // ErrorCode.Name and ErrorCode.DetailsLong.
            ErrorCode = errorCode;
            InitializeComponent();
            ScrollView scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout stackLayout = new StackLayout
            {
                Padding = 20,
                Children = {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                // A null name falls back to placeholder text instead of leaving
                                // the title label empty.
                                Text = ErrorCode.Name ?? "No name specified",
                                FontSize = 26,
                                TextColor = Color.FromHex("D2345D"),
                                BackgroundColor = new Color(0, 0, 0, 0),
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            },
                            new StackLayout {
                                Children = { (favorite = new Button
                                 {
                                     Image = "notFavorite.png",
                                     BorderWidth = 0,
                                     BorderColor = new Color(0, 0, 0, 0),
                                     BackgroundColor = new Color(0,0,0,0),
                                     IsVisible = true,
                                     HorizontalOptions = LayoutOptions.End,
                                     WidthRequest = 50
                                 }), (notFavorite = new Button
                                 {
                                     Image = "Favorite.png",
                                     BorderWidth = 0,
                                     BorderColor = new Color(0, 0, 0, 0),
                                     BackgroundColor = new Color(0,0,0,0),
                                     IsVisible = true,
                                     HorizontalOptions = LayoutOptions.End,
                                     WidthRequest = 50
                                 })
                                }
                            }
                        }
                    },
                    new StackLayout
                    {
                        Children = {
                            new Label
                            {
                                // A null DetailsLong gets the same kind of placeholder.
                                Text = (ErrorCode.DetailsLong ?? "No details specified"),
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                TextColor = new Color(0, 0, 0, 1)
                            },
                            new Label
                            {

                            }
                        }
                    },
                    new StackLayout
                    {
                        Children = {
                            (causeListLabel = new Label
                            {
                                Text = (Shared.Resx.Resources.cause_list),
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                TextColor = new Color(0, 0, 0, 1)
                            }),
                            new StackLayout {
                                Orientation = StackOrientation.Horizontal,
                                Children = {
                                    (causeItemLabel = new Label
                                    {
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        TextColor = new Color(0, 0, 0, 1),
                                        VerticalOptions = LayoutOptions.Start
                                    }),
                                    (causeLabel = new Label
                                    {
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        TextColor = new Color(0, 0, 0, 1)
                                    })
                                }
                            }
                        }
                    },
                    new StackLayout {
                        Children = {
                            (stepsListLabel = new Label
                            {
                                Text = (Shared.Resx.Resources.checklist + ":"),
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                TextColor = new Color(0, 0, 0, 1)
                            }),

                            (stepListGrid = new Grid {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = new Color(0, 0, 0, 1),
                                ColumnSpacing = 0,
                                RowSpacing = 0.3
                            })
                        }
                    },
                    (telephoneNumberButton = new Button
                        {
                        Text = "☎ " + Shared.Resx.Resources.tech_support,
                        IsVisible = true
                        })
                }
            };
            // Handlers are attached only after the object initializer, because the button fields
            // are assigned inside it.
            favorite.Clicked += Favourite_Clicked;
            notFavorite.Clicked += NotFavourite_Clicked;

            // Adds one row per step, each sized Auto so that it fits its label. With three steps
            // the grid gets three rows.
            var numberOfRows = ErrorCode.Steps.Count();
            var numberOfCols = 1;
            // set grid rows count
            for (var i = 0; i < numberOfRows; i++)
            {
                var row = new RowDefinition { Height = GridLength.Auto };
                stepListGrid.RowDefinitions.Add(row);
            }

            // set grid column count
            for (var col = 0; col < numberOfCols; col++)
            {
                // The single star-sized column stretches each step frame across the full width.
                stepListGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            // the row index used when adding items
            var rowIndex = 0;
            // colIndex stays 0, so only rowIndex advances. Three steps land in rows 0, 1 and 2.
            var colIndex = 0;
            Frame frame;
            foreach (var item in ErrorCode.Steps)
            {
                // The frames have a white background over the grid's black background. The 0.3 row
                // spacing therefore shows as a thin dark line between steps.
                frame = new Frame
                {
                    Content = new Label
                    {
                        Text = item.Action,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = new Color(0, 0, 0, 1),
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    HasShadow = false,
                    CornerRadius = 0,
                    Padding = new Thickness(0, 20, 0, 20),
                    BackgroundColor = new Color(255, 255, 255, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The lambda captures the foreach variable, which is a fresh variable on each
                // pass, so each frame opens its own step. The ItemTappedEventArgs is built with a
                // null group only to carry the step into DisplayStepDetails.
                frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DisplayStepDetails(this, new ItemTappedEventArgs(null, item))) });
                stepListGrid.Children.Add(frame, colIndex, rowIndex);

                // increment the row index
                rowIndex++;
            }
            //*************telephoneNumberButton*****************
            telephoneNumberButton.Clicked += TelephoneNumberButton_Clicked;
            //**************************
            InitializeContent();
            // InitializeContent has already filled or hidden controls before the layout is
            // attached as the page content.
            scrollView.Content = stackLayout;
            Content = scrollView;

            // The view is recorded under the name "ErrorCode Information"; OnAppearing sends the
            // same name.
            GoogleAnalytics.Current.Tracker.SendView("ErrorCode Information");
        }

        //***************************InitializeContent********************************
        void InitializeContent()
        {
            // Causes are listed only if the first cause is not an empty string and at least one
            // step exists. An empty or missing Causes list gives null, which is not "", so with two
            // steps the branch is taken and simply adds no bullets.
            if ((ErrorCode.Causes?.FirstOrDefault() != "" && ErrorCode.Steps.ToList().Count > 0))
            {
                // Each cause appends a bullet line to causeItemLabel and its text to causeLabel.
                // The two labels sit side by side, so the bullets line up with the cause lines.
                // Starting from null Text, "+=" still yields a string.
                foreach (string item in ErrorCode.Causes ?? new List<string>())
                {
                    causeItemLabel.Text += "• " + Environment.NewLine;
                    causeLabel.Text += string.Format("{0}", item) + Environment.NewLine;
                }
                // The support button stays visible only when a non-empty "phoneNumber" property is
                // stored.
                if (!Helper.PropertySet("phoneNumber") || Helper.GetProperty("phoneNumber") == "")
                {
                    telephoneNumberButton.IsVisible = false;
                }
            }
            else
            {
                // When the condition fails, the cause label shows the no_action text and both
                // headings and the call button are hidden. The step grid stays, and it is empty if
                // there are no steps.
                causeLabel.Text = Shared.Resx.Resources.no_action;
                causeListLabel.IsVisible = false;
                stepsListLabel.IsVisible = false;
                telephoneNumberButton.IsVisible = false;
            }
        }

        //===========================OnAppearing======================
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OpenIfExists opens the folder if it already exists and creates it otherwise.
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            var jsonFile = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await jsonFile.ReadAllTextAsync();
            ErrorCodes = JsonConvert.DeserializeObject<List<ErrorCode>>(content);


            // The match is by _id, not by reference, because deserialized entries are new objects.
            // The favorite button gets the opposite visibility.
            notFavorite.IsVisible = ErrorCodes.Exists(e => e._id == ErrorCode._id);
            favorite.IsVisible = notFavorite.IsVisible ? false : true;

            GoogleAnalytics.Current.Tracker.SendView("ErrorCode Information");
        }

        //************************************Event Handlers************************************
        //display contact support number
        private void TelephoneNumberButton_Clicked(object sender, System.EventArgs e)
        {
            // Builds a tel: URI for the platform dialer. A stored number "123" becomes "tel:123".
            Device.OpenUri(new Uri(String.Format("tel:{0}", Helper.GetProperty("phoneNumber"))));
        }

        //on step item tapped
        private void DisplayStepDetails(object sender, ItemTappedEventArgs e)
        {
            // e.Item is the Step captured when the frame's tap command was built in the
            // constructor.
            var step = (Step)e.Item;
            Navigation.PushModalAsync(new StepDetails(step));

        }

        /// <summary>
        /// Adds this code to the favourites file and swaps the star buttons. If the code is already
        /// listed, it shows an alert instead.
        /// </summary>
        private async void Favourite_Clicked(object sender, System.EventArgs e)
        {
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(
         "Repair_Support", CreationCollisionOption.OpenIfExists);

            var jsonFile = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await jsonFile.ReadAllTextAsync();

            // The check uses the list loaded in OnAppearing, not the content just read.
            if (ErrorCodes.Exists(errorCode => errorCode._id == ErrorCode._id))
            {
                //show message/alert that step has already been added to favourite
                await DisplayAlert("Favourite", "This ErrorCode has already been set as favourite!", Shared.Resx.Resources.ok);
            }
            else
            {
                //check if you have any favourites already
                if (content == "[]")
                {
                    // The literal "[]" is treated as no favourites, so a new list holding only
                    // this code is started.
                    ErrorCodes = new List<ErrorCode>
                    {
                        ErrorCode
                    };
                }
                else
                {
                    // Otherwise the list is rebuilt from the file content just read, and this code
                    // is appended before the whole list is written back.
                    ErrorCodes = JsonConvert.DeserializeObject<List<ErrorCode>>(content);
                    ErrorCodes.Add(ErrorCode);
                }

                //serialize
                var errorCodes = JsonConvert.SerializeObject(ErrorCodes);
                //write to file
                await jsonFile.WriteAllTextAsync(errorCodes);

                //set properties
                favorite.IsVisible = false;
                // Swaps the buttons so the remove button now shows.
                notFavorite.IsVisible = true;

                //analytics
                GoogleAnalytics.Current.Tracker.SendEvent("Favorite", "Added", ErrorCode.Name + "");
            }
        }

        /// <summary>
        /// Removes this code from the favourites file and swaps the star buttons back.
        /// </summary>
        private async void NotFavourite_Clicked(object sender, System.EventArgs e)
        {
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(
         "Repair_Support", CreationCollisionOption.OpenIfExists);

            var jsonFile = await folder.GetFileAsync("errorcode_favourites.json");
            var content = await jsonFile.ReadAllTextAsync();


            if (content == "[]")
            {
                // An empty file has nothing to remove, so "[]" is written back.
                ErrorCodes = new List<ErrorCode>();
            }
            else
            {

                ErrorCodes = JsonConvert.DeserializeObject<List<ErrorCode>>(content);
                // RemoveAll drops every entry with this _id, duplicates included. If none match,
                // the file is rewritten with the same entries.
                ErrorCodes.RemoveAll(errorCode => errorCode._id == ErrorCode._id);
            }

            //serialize
            var errorCodes = JsonConvert.SerializeObject(ErrorCodes);
            //write to file
            await jsonFile.WriteAllTextAsync(errorCodes);

            //set properties
            notFavorite.IsVisible = false;
            // Swaps the buttons back so the add button shows again.
            favorite.IsVisible = true;

            //analytics
            GoogleAnalytics.Current.Tracker.SendEvent("Favorite", "Removed", ErrorCode.Name + "");
        }
    }
}
