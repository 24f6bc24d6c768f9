/*
 * Shows the user's saved favourite error codes. Each time the page appears, it reads a JSON list
 * from local storage and either shows a placeholder text or fills the list view with relabelled,
 * sorted entries. Tapping an entry opens its overview as a modal page, and analytics record both
 * the page view and each tap.
 */
using App1.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using Plugin.GoogleAnalytics;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favourites : ContentPage
    {
        /// <summary>
        /// Replaced on each appearance that finds favourites, and left as it was when the file
        /// holds "[]".
        /// </summary>
        List<ErrorCode> ErrorCodes;

        public Favourites()
        {
            InitializeComponent();
        }

        void ErrorCodeListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var ErrorCode = (ErrorCode)e.Item;
            // The push is not awaited, so the analytics event below is sent straight away.
            Navigation.PushModalAsync(new ErrorCodeOverview(ErrorCode));

            GoogleAnalytics.Current.Tracker.SendEvent("Favorite", "Viewed", ErrorCode.Name + "");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.GetFileAsync("errorcode_favourites.json");
            var rawJSON = await file.ReadAllTextAsync();

            // Only the exact text "[]" counts as empty; any other text goes to deserialization.
            if (rawJSON == "[]")
            {
                NoFavouritesText.IsVisible = true;
                NoFavouritesText.Text = Shared.Resx.Resources.no_favourite;
                ErrorCodeListView.IsVisible = false;
            }
            else
            {
                NoFavouritesText.IsVisible = false;
                ErrorCodes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ErrorCode>>(rawJSON);
                foreach (var EC in ErrorCodes)
                {
                    // Each entry's T9nCode is overwritten with a display label, e.g. Name "E12"
                    // and T9nCode "ABxyz" give "E12 (ab)". A shorter or missing T9nCode gives what
                    // it has, down to "E12 ()".
                    EC.T9nCode = EC.Name + " (" + string.Concat((EC.T9nCode ?? "").Take(2)).ToLower() + ")";
                    Console.WriteLine("######: " + EC.T9nCode);
                }
                // The sort uses the relabelled T9nCode, so entries are ordered by Name first.
                ErrorCodeListView.ItemsSource = ErrorCodes.OrderBy(x => x.T9nCode);
            }
            // The spinner is stopped in both branches.
            ActivityIndicator.IsRunning = false;

            GoogleAnalytics.Current.Tracker.SendView("Favorites");
        }
    }
}
