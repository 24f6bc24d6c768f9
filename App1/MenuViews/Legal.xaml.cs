using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Legal : ContentPage
    {
        public Legal()
        {
            InitializeComponent();
            // InitializeComponent must run before these assignments because it creates the named
            // labels, which are null until then.
            CopyrightText.Text = Shared.Resx.Resources.copyright;
            DisclaimerTitle.Text = Shared.Resx.Resources.legal_disclaimer_title;
            DisclaimerText.Text = Shared.Resx.Resources.legal_disclaimer_text;
            PropertyRightsTitle.Text = Shared.Resx.Resources.legal_property_title;
            PropertyRightsText.Text = Shared.Resx.Resources.legal_property_text;
            // The view is reported each time a Legal page is constructed.
            GoogleAnalytics.Current.Tracker.SendView("Legal");
        }
    }
}
