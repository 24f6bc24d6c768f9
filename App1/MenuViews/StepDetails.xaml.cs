/*
 * Shows a step's action text and substeps; the constructor fills the content, and each appearance
 * rechecks the substeps and logs a page view.
 */
using System;
using System.Linq;
using App1.Models;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

using Shared.Resx;

namespace App1.MenuViews
{
	public partial class StepDetails : ContentPage
	{
		private Step Step;

		public StepDetails(Step step)
		{
			this.Step = step;
			// Must run before InitializeContent, which writes to the named controls this creates.
			InitializeComponent();
			InitializeContent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// An empty sequence hides the list and shows the fallback label instead.
			if(this.Step.Substeps.ToList().Count < 1)
			{
				this.SubstepsText.IsVisible = false;
				noSubSteps.IsVisible = true;
				noSubSteps.Text = Shared.Resx.Resources.no_action;
			}
			else
            {
				noSubSteps.IsVisible = false;
				this.SubstepsText.ItemsSource = this.Step.Substeps;
            }
			GoogleAnalytics.Current.Tracker.SendView("StepDetails");
		}

		private void InitializeContent()
		{
			this.ActionTitle.Text = Shared.Resx.Resources.action;
			this.ActionText.Text = Step.Action;
			this.SubstepsText.ItemsSource = this.Step.Substeps;
		}
	}
}
