/*
 * Lists a category's non-error-code symptoms as collapsible groups, where tapping a symptom opens
 * its overview and tapping a header toggles that group. Groups holds every symptom with each
 * group's expanded state, while UpdateListContent rebuilds ExpandedGroups from it and binds that
 * to the list.
 */
using System;
using System.Collections.ObjectModel;
using App1.Models;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1.MenuViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryNotErrorCodePage : TabbedPage
    {
		Category Category;
		ObservableCollection<SymptomGroup> Groups = new ObservableCollection<SymptomGroup>();
		ObservableCollection<SymptomGroup> ExpandedGroups = new ObservableCollection<SymptomGroup>();
        public CategoryNotErrorCodePage (Category category)
		{
			InitializeComponent ();
			Category = category;
            foreach(NotErrorCode ner in Category.NotErrorCodes)
            {
                var group = new SymptomGroup(ner.Category, false);
				Groups.Add(group);
				foreach (var item in ner.Symptoms)
				{
					group.Add(item);
				}
			}
			UpdateListContent();
			//Send Analytic
			GoogleAnalytics.Current.Tracker.SendView("OnlyErrorlist");
		}

		void ShowNotErrorCodeInfo(object sender, ItemTappedEventArgs e)
		{
			Symptom symptom = (Symptom)e.Item;
			Navigation.PushModalAsync(new SymptomOverview(symptom));
			GoogleAnalytics.Current.Tracker.SendEvent("Troubles", $"{Category.Name}", $"{symptom.Name}");
		}

		void HeaderTapped(object sender, EventArgs args)
		{
			// The index found in ExpandedGroups also fits Groups, because UpdateListContent adds
			// exactly one copy per group in the same order.
			var index = ExpandedGroups.IndexOf((SymptomGroup)((Button)sender).CommandParameter);
			Groups[index].Expanded = !Groups[index].Expanded;
			UpdateListContent();
		}

		void UpdateListContent()
		{
			ExpandedGroups = new ObservableCollection<SymptomGroup>();
			foreach (SymptomGroup group in Groups)
			{
				// A collapsed copy holds no symptoms, so SymptomCount keeps the real size: a
				// collapsed group of 5 has Count 0 and SymptomCount 5.
				SymptomGroup listGroup = new SymptomGroup(group.Category, group.Expanded) { SymptomCount = group.Count };
				if (group.Expanded)
				{
					foreach (var item in group)
					{
						listGroup.Add(item);
					}
				}
				ExpandedGroups.Add(listGroup);
			}
			// A new collection is assigned each time, so the list rebinds to it in full.
			GroupedView.ItemsSource = ExpandedGroups;
		}
	}
}
