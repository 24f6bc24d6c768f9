/*
 * Sets up a feedback page: the constructor fills its labels from localized resources and sends a
 * page view to Google Analytics. Four slider handlers then show each rating as a whole number in a
 * matching label.
 */
using System;
using Plugin.GoogleAnalytics;
using Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Feedback : ContentPage
    {
        public Feedback()
        {
            // InitializeComponent has to run first, because it creates the named XAML controls
            // that the following lines set text on.
            InitializeComponent();
            FeedbackStemText.Text = Shared.Resx.Resources.feedback_stem;
			OrganizedText.Text = Shared.Resx.Resources.feedback_organized;
			UptodateText.Text = Shared.Resx.Resources.feedback_uptodate;
			UnderstandText.Text = Shared.Resx.Resources.feedback_understandable;
			ExpedientText.Text = Shared.Resx.Resources.feedback_expedient;
			WrittenText.Text = Shared.Resx.Resources.how_to_improve;
			SendFeedbackButton.Text = "In Beta test this button doesn't work";

			// The view is sent once per page instance, since it is sent from the constructor.
			GoogleAnalytics.Current.Tracker.SendView("Feedback");
        }

        private void OrganizedGrade_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Rounds the slider value with halves going away from zero, so 2.5 shows as "3" where
            // the default banker's rounding would give "2".
            OrganizedScale.Text = Convert.ToString(Math.Round(e.NewValue, 0, MidpointRounding.AwayFromZero));
        }
        private void UptodateGrade_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Uses the same rounding as OrganizedGrade_ValueChanged, so all four scales display
            // the same way.
            UptodateScale.Text = Convert.ToString(Math.Round(e.NewValue, 0, MidpointRounding.AwayFromZero));
        }

        private void UnderstandGrade_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            UnderstandScale.Text = Convert.ToString(Math.Round(e.NewValue, 0, MidpointRounding.AwayFromZero));
        }

        private void ExpedientGrade_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            ExpedientScale.Text = Convert.ToString(Math.Round(e.NewValue, 0, MidpointRounding.AwayFromZero));
        }

	}
}
