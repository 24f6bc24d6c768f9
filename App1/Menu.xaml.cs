/*
 * Shows the menu as a master/detail page: picking an entry creates a page of the entry's
 * TargetType, titles it, and makes it the navigation detail.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : MasterDetailPage
    {
        public Menu()
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuMenuItem;
            if (item == null)
                return;

            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;

            // Clearing the selection lets the same entry be picked again; it also raises
            // ItemSelected with null, which the null check skips.
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
