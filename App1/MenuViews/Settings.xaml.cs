/*
 * Drives the settings page, where the user can store a phone number and refresh the downloaded
 * dataset. The constructor fills the labels from localized resources. OnAppearing shows the stored
 * number and the date of the last data download. LoadDataDateUpdate reads that date from
 * lastDataUpdate.json in the local Repair_Support folder, and first downloads the data when the
 * "jsonDownloaded" property is not true. SyncData downloads only after the user confirms, then
 * refreshes the date and sends it to Google Analytics. The phone number is kept in
 * Application.Current.Properties under the key "phoneNumber" and is written when the entry loses
 * focus.
 */
using App1.Helpers;
using PCLStorage;
using Plugin.GoogleAnalytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);

            TechSupportTitle.Text = Shared.Resx.Resources.tech_support;
            PhonenumberText.Text = Shared.Resx.Resources.phonenumber_input;
            NumberInputText.Text = Shared.Resx.Resources.number_input;
            DatasetTitle.Text = Shared.Resx.Resources.data;
            FetchLatest.Text = $"⇩ {Shared.Resx.Resources.get_latest_data}";
        }

        private async void SyncData(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(Shared.Resx.Resources.sync_data_short, Shared.Resx.Resources.sync_data_long, Shared.Resx.Resources.yes, Shared.Resx.Resources.no);

            // If the user declines, the download is skipped, but the date label is still refreshed
            // and the event is still sent.
            if (answer == true)
            {
                await Helper.GetJsonFromURL(this, ActivityIndicator);
            }

            LoadDataDateUpdate();
            GoogleAnalytics.Current.Tracker.SendEvent("Data", "Dowloaded", LastUpdatedData.Text);
        }

        //SAVE PHONENUMBER
        private void  SavePhoneNumber(object sender, FocusEventArgs e)
        {
            var number = PhoneNumberToSave.Text;

            //check if phonenumber key is saved
            //if phonenumber key is not saved, add the key
            if (Helper.PropertySet("phoneNumber") == false)
            {
                // Add throws when the key already exists, which is why the key is checked first
                // and the indexer is used otherwise.
                Application.Current.Properties.Add("phoneNumber", number);
            }//if phonenumber key is saved, add the data
            else
            {
                Application.Current.Properties["phoneNumber"] = number;
            }

            //Display a confirmation message that the phonenumber is saved
            if (Helper.GetProperty("phoneNumber") != "")
            {
                DisplayAlert(Shared.Resx.Resources.number_saved, $"{number}" + " " + Shared.Resx.Resources.phonenumber_saved, Shared.Resx.Resources.ok);
            }
            else
            {
                DisplayAlert(Shared.Resx.Resources.no_number, Shared.Resx.Resources.no_phonenumber, Shared.Resx.Resources.ok);
            }
        }

        private async void LoadDataDateUpdate()
        {
            // The flag is stored as text and parsed here; when it is false, the data is downloaded
            // before the date file is read.
            var isJsonLoaded = System.Convert.ToBoolean(Helper.GetProperty("jsonDownloaded"));
            
            if(isJsonLoaded == false)
            {
                await Helper.GetJsonFromURL(this, ActivityIndicator);

                // Reading can still fail after the download attempt, for example when offline; the
                // label then keeps its previous text.
                try
                {
                    var folder = await FileSystem.Current.LocalStorage.GetFolderAsync("Repair_Support");

                    var file = await folder.GetFileAsync("lastDataUpdate.json");

                    var text = await file.ReadAllTextAsync();
                    LastUpdatedData.Text = "Last updated: " + text;
                }
                catch
                {
                    // Offline, nothing has been downloaded yet, so there is no date to show.
                }
            }
            else
            {
                // This branch has no catch because the flag says data was downloaded, so the file
                // is expected to exist.
                var folder = await FileSystem.Current.LocalStorage.GetFolderAsync("Repair_Support");

                var file = await folder.GetFileAsync("lastDataUpdate.json");
                var text = await file.ReadAllTextAsync();
                LastUpdatedData.Text = "Last updated: " + text;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadDataDateUpdate();

            //Set text in entry
            if (Helper.PropertySet("phoneNumber"))
            {
                // The entry is filled only when a number was saved; otherwise it is left as it is.
                PhoneNumberToSave.Text = Helper.GetProperty("phoneNumber");
            }

            GoogleAnalytics.Current.Tracker.SendView("Settings");
        }
    }
}
