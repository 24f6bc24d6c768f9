// Stand-in for FormsAppCompatActivity of Xamarin.Forms.Platform.Android. LoadApplication does the
// part of the renderers that the pages rely on and draws nothing: each page that comes on screen
// is enabled and sent Appearing, its title is written to the console, and each alert is written
// and left for the user (a test answers it through the same MessagingCenter message).
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            application.PageAppearing += (sender, page) => Console.WriteLine($"[page] {page.GetType().Name}: {page.Title}");
            application.ModalPushed += (sender, e) =>
            {
                var stack = application.MainPage.Navigation.ModalStack;
                Appear(stack.Count > 1 ? stack[stack.Count - 2] : application.MainPage, false);
                Show(e.Modal);
            };
            application.ModalPopped += (sender, e) =>
            {
                Appear(e.Modal, false);
                var stack = application.MainPage.Navigation.ModalStack;
                Appear(stack.Count > 0 ? stack[stack.Count - 1] : application.MainPage, true);
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]"));
            Show(application.MainPage);
        }

        static void Show(Page page)
        {
            Enable(page);
            Appear(page, true);
        }

        /// <summary>
        /// A page container sends it on to its current page; a flyout page's detail is on screen
        /// with it.
        /// </summary>
        static void Appear(Page page, bool appearing)
        {
            if (appearing)
                page.SendAppearing();
            else
                page.SendDisappearing();
            if (page is FlyoutPage flyout)
                Appear(flyout.Detail, appearing);
        }

        /// <summary>
        /// A page and the pages it holds are on the platform; a new detail of a flyout page comes
        /// on screen in its place.
        /// </summary>
        static void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                Enable(child);
            if (page is FlyoutPage flyout)
                flyout.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(FlyoutPage.Detail))
                        Show(flyout.Detail);
                };
        }
    }
}
