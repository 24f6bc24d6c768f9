/*
 * Static helpers for checking connectivity, storing JSON locally and downloading the app's
 * language data. Files are written to a Repair_Support folder in local storage as name.json, and
 * each write overwrites any earlier content. GetJsonFromURL reads the "language" application
 * property, so that property must be set before it runs. It fetches data for that language and
 * falls back to English when the server rejects the request. It saves the result under the
 * language name and records the download in application properties. Optional page, indicator and
 * frame arguments let it show alerts and a busy state.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PCLStorage;
using Plugin.Connectivity;
using Shared.Resx;
using Xamarin.Forms;
using GA = Plugin.GoogleAnalytics.CrossGoogleAnalytics;

namespace App1.Helpers
{
    public static class Helper
    {
        public static bool CheckIfConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }


        public static async Task InitializeFiles()
        {
            // Writing empty arrays replaces any saved favourites, so calling this clears them.
            await SaveFile("errorcode_favourites", "[]");
            await SaveFile("not_error_code_favourites", "[]");
        }

        public static async Task SaveFile(string filename, string content)
        {
            var local = FileSystem.Current.LocalStorage;
            // OpenIfExists reuses the folder across calls, and ReplaceExisting makes every save
            // overwrite the file rather than append to it.
            var folder = await local.CreateFolderAsync("Repair_Support", CreationCollisionOption.OpenIfExists);
            var file = await folder.CreateFileAsync($"{filename}.json", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(content);
        }


        public static async Task GetJsonFromURL(ContentPage page = null, ActivityIndicator activityIndicator = null, Frame frame = null)
        {
            if (activityIndicator != null)
            {
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;
            }

            if (frame != null)
            {
                frame.IsVisible = true;
            }

            // The flag is reset only when the key already exists, so this step never adds the key.
            if (PropertySet("useLocal"))
            {
                Application.Current.Properties["useLocal"] = false;
            }

            if (CheckIfConnected())
            {
                string language = GetProperty("language");

                // The timestamp is saved before the request, so it records the attempt even if the
                // download later fails.
                string dateString = DateTime.Now.ToString();

                await SaveFile("lastDataUpdate", dateString);

                // The data server's address is a setting; without it, the server in production.
                string server = Environment.GetEnvironmentVariable("REPAIR_SUPPORT_SERVER") ?? "http://203.0.113.10:20280";
                // For example, language "fr" gives {server}/app/fr, and the reply is saved as
                // fr.json.
                string url = $"{server}/app/{language}";

                try
                {
                    var httpClient = new HttpClient();

                    Uri uri = new Uri(url); //convert your url string to Uri
                    HttpResponseMessage response = await httpClient.GetAsync(uri);


                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();

                        await SaveFile(language, content);
                    }
                    else
                    {
                        string content = await response.Content.ReadAsStringAsync();

                        if (page != null)
                        {
                            await page.DisplayAlert(Resources.no_language, Resources.language_not_supported, Resources.ok);
                        }

                        // On any non-success status, the English data is fetched but saved under
                        // the requested language's name, so later reads of that language's file
                        // get English content.
                        HttpResponseMessage fallbackResponse = await httpClient.GetAsync($"{server}/app/en");
                        content = await fallbackResponse.Content.ReadAsStringAsync();

                        await SaveFile(language, content);
                    }

                    // Set after either branch has saved its file; a caught request failure skips
                    // this line, so the flag stays unchanged.
                    Application.Current.Properties["jsonDownloaded"] = true;
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    // The server could not be reached or did not answer in time: nothing was fetched.
                    if (page != null)
                    {
                        await page.DisplayAlert(Resources.no_internet, Resources.no_connection_internet, Resources.ok);
                    }
                }
            }
            else
            {
                if (page != null)
                {
                    await page.DisplayAlert(Resources.no_internet, Resources.no_connection_internet, Resources.ok);
                }
            }

            // The indicator and frame are hidden again on every path that completes normally,
            // including the offline path.
            if (activityIndicator != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }

            if (frame != null)
            {
                frame.IsVisible = false;
            }
        }

        public static bool PropertySet(string key)
        {
            return Application.Current.Properties.ContainsKey(key);
        }

        public static string GetProperty(string key)
        {
            // The indexer throws when the key is absent, so callers check PropertySet first.
            return Application.Current.Properties[key].ToString();
        }
    }
}
