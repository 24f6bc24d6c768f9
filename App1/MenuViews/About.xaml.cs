/*
 * Builds the About page from its XAML markup, fills its labels with localized text from shared
 * resources, and reports a page view to Google Analytics.
 */
namespace App1.MenuViews {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage {
        
        public About() {
            // Creates the named XAML elements, so it must run before the text assignments below.
            this.InitializeComponent();
            this.AboutIntroText.Text = Shared.Resx.Resources.about_intro_text;
            this.AboutBeforeTitle.Text = Shared.Resx.Resources.about_before_title;
            this.AboutBeforeText.Text = Shared.Resx.Resources.about_before_text;
            this.AboutSafetyTitle.Text = Shared.Resx.Resources.about_safety_title;
            this.AboutSafetyText.Text = Shared.Resx.Resources.about_safety_text;
            this.AboutAfterTitle.Text = Shared.Resx.Resources.about_after_title;
            this.AboutAfterText.Text = Shared.Resx.Resources.about_after_text;

            // Reports the view when the page is built, not each time it is shown.
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("About");
        }
    }
}
