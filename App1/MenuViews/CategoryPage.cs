/*
 * Shows a category's error codes in one list and its other symptoms as collapsible groups in
 * another. Tapping an item opens a modal detail page and sends an analytics event. Groups holds
 * the full symptom groups, built once in the constructor. ExpandedGroups is rebuilt from Groups
 * after each header tap and bound to GroupedView, so both collections must keep the same order.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using App1.Models;
using Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Plugin.GoogleAnalytics;

namespace App1.MenuViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : TabbedPage
    {
        Category Category;

        ObservableCollection<SymptomGroup> Groups = new ObservableCollection<SymptomGroup>();
        /// <summary>
        /// Replaced on each refresh rather than edited, and always holds one copy per Groups entry
        /// in the same order.
        /// </summary>
        ObservableCollection<SymptomGroup> ExpandedGroups = new ObservableCollection<SymptomGroup>();

        public CategoryPage(Category category)
        {
            InitializeComponent();

            Category = category;

            ErrorCodeListView.ItemsSource = Category.ErrorCodes;
            foreach (NotErrorCode n in Category.NotErrorCodes)
            {
                // Passing false as the expanded state makes every group start collapsed.
                SymptomGroup g = new SymptomGroup(n.Category, false);
                Groups.Add(g);

                foreach (Symptom s in n.Symptoms)
                {
                    g.Add(s);
                }
            }

            UpdateListContent();

            // send an analytics hit
            GoogleAnalytics.Current.Tracker.SendView("ErrorCodes & Trouble Groups");
        }

        void ShowErrorCodeInfo(object sender, ItemTappedEventArgs e)
        {
            ErrorCode code = (ErrorCode)e.Item;
            Navigation.PushModalAsync(new ErrorCodeOverview(code));

            GoogleAnalytics.Current.Tracker.SendEvent("Troubles", $"{Category.Name}", $"{code.Name}");
        }

        void ShowNotErrorCodeInfo(object sender, ItemTappedEventArgs e)
        {
            Symptom symptom = (Symptom)e.Item;
            Navigation.PushModalAsync(new SymptomOverview(symptom));

            GoogleAnalytics.Current.Tracker.SendEvent("Troubles", $"{Category.Name}", $"{symptom.Name}");
        }

        void HeaderTapped(object sender, EventArgs args)
        {
            var parameter = ((Button)sender).CommandParameter;
            // The index found in the displayed copies is used on Groups, which works only because
            // both share order; a parameter not among the copies gives -1 and the indexing throws.
            int tappedIndex = ExpandedGroups.IndexOf((SymptomGroup)parameter);

            Groups[tappedIndex].Expanded = !Groups[tappedIndex].Expanded;

            UpdateListContent();
        }

        void UpdateListContent()
        {
            ExpandedGroups = new ObservableCollection<SymptomGroup>();

            foreach (SymptomGroup g in Groups)
            {
                SymptomGroup expandedGroup = new SymptomGroup(g.Category, g.Expanded);
                // Keeps the source group's count even when the copy stays empty, so a collapsed
                // group of 3 symptoms holds 0 items but SymptomCount 3.
                expandedGroup.SymptomCount = g.Count;

                if (g.Expanded)
                {
                    foreach (Symptom s in g)
                    {
                        expandedGroup.Add(s);
                    }
                }

                ExpandedGroups.Add(expandedGroup);
            }
            // Assigning the new collection is what makes the list redraw with the changed groups.
            GroupedView.ItemsSource = ExpandedGroups;
        }
    }
}
