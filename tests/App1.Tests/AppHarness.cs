using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using App1.Droid;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The app keeps static state (Application.Current, the data folder, the console), so the tests
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App1.Tests
{
    /// <summary>
    /// Launches the app through MainActivity as the launcher does, on a fresh data folder, with the
    /// data server's replacement on a free loopback port; records the console and the alerts.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        static readonly string ServerAddress = StartServer();

        public MainActivity Activity { get; private set; }
        public Menu Menu { get; private set; }
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "app1-tests-" + Guid.NewGuid().ToString("N"));
        public StringWriter Output { get; } = new StringWriter();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly TextWriter console = Console.Out;
        string server;

        public static string ServerFile(string language) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "app", language + ".json"));

        static string StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server.DataServer.Start($"http://127.0.0.1:{port}/");
            return $"http://127.0.0.1:{port}";
        }

        public static AppHarness Launch(bool connected, string dataFolder = null, string server = null)
        {
            var harness = new AppHarness(dataFolder) { server = server ?? ServerAddress };
            harness.Start(connected);
            return harness;
        }

        /// <summary>
        /// A fresh data folder whose Repair_Support/en.json, the downloaded data, holds this JSON.
        /// </summary>
        public static string DataFolderWith(string json)
        {
            var folder = Path.Combine(Path.GetTempPath(), "app1-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Repair_Support"));
            File.WriteAllText(Path.Combine(folder, "Repair_Support", "en.json"), json);
            return folder;
        }

        AppHarness(string dataFolder)
        {
            DataFolder = dataFolder ?? DataFolder;
        }

        /// <summary>
        /// Starts (or starts again) the app on the harness's data folder.
        /// </summary>
        public void Start(bool connected)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("REPAIR_SUPPORT_SERVER", server);
            CrossConnectivity.Current.IsConnected = connected;
            Console.SetOut(TextWriter.Synchronized(Output));
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (alerts) alerts.Add(alert);
            });
            Activity = (MainActivity)Launcher.Launcher.Launch();
            Menu = (Menu)Application.Current.MainPage;
        }

        public MenuDetail Products => (MenuDetail)((NavigationPage)Menu.Detail).RootPage;

        public Page TopPage => Menu.Navigation.ModalStack.LastOrDefault() ?? ((NavigationPage)Menu.Detail).CurrentPage;

        public string ReadData(string file) => File.ReadAllText(Path.Combine(DataFolder, "Repair_Support", file));

        public bool DataExists(string file) => File.Exists(Path.Combine(DataFolder, "Repair_Support", file));

        /// <summary>
        /// Waits until the products page has loaded its data.
        /// </summary>
        public void WaitForProducts() => WaitFor(() => Private<object>(Products, "Categories") != null);

        /// <summary>
        /// Waits for an alert with this title, as the user sees it, and takes it off the list.
        /// </summary>
        public AlertArguments Alert(string title)
        {
            AlertArguments alert = null;
            WaitFor(() =>
            {
                lock (alerts) alert = alerts.FirstOrDefault(a => a.Title == title);
                return alert != null;
            });
            lock (alerts) alerts.Remove(alert);
            return alert;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting");
                Thread.Sleep(20);
            }
        }

        public static T Private<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        public static IEnumerable<T> Descendants<T>(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T found)
                    yield return found;
                foreach (var below in Descendants<T>(child))
                    yield return below;
            }
        }

        public static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        /// <summary>
        /// Taps a row of a list view, as the platform reports it.
        /// </summary>
        public static void TapRow(ListView list, object item)
        {
            var groups = list.IsGroupingEnabled ? ((IEnumerable<object>)list.ItemsSource).Cast<IEnumerable<object>>().ToList() : new List<IEnumerable<object>> { (IEnumerable<object>)list.ItemsSource };
            var group = groups.FindIndex(g => g.Contains(item));
            list.NotifyRowTapped(group, groups[group].ToList().IndexOf(item), null);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Console.SetOut(console);
            CrossConnectivity.Current.IsConnected = true;
        }
    }
}
