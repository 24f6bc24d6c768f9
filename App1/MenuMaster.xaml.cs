/*
 * Builds the app's menu page and the list of entries it shows. The constructor loads the XAML,
 * binds the page to a private nested view model and exposes the XAML list through a public field.
 * The view model fills an observable collection with six entries. Each entry pairs a MenuItemType
 * id, a localized title from the shared resources and the page type it stands for.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using App1.MenuViews;
using Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMaster : ContentPage
    {
        /// <summary>
        /// Handle to MenuItemsListView for outside code. It is null until the constructor has
        /// finished running.
        /// </summary>
        public ListView ListView;

        public MenuMaster()
        {
            // Must run first because it creates MenuItemsListView; assigning ListView before this
            // would store null.
            InitializeComponent();

            // XAML bindings on this page resolve against the view model, so its MenuItems property
            // feeds the list.
            BindingContext = new MenuMasterViewModel();
            ListView = MenuItemsListView;
        }

        class MenuMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<MenuMenuItem> MenuItems { get; set; }

            public MenuMasterViewModel()
            {
                // Entries appear in the list in this order. Each object initializer overrides the
                // default TargetType set by the MenuMenuItem constructor.
                MenuItems = new ObservableCollection<MenuMenuItem>()
                {
                    new MenuMenuItem { Id = MenuItemType.Products, Title=Shared.Resx.Resources.menu_products, TargetType = typeof(MenuDetail) },
                    new MenuMenuItem { Id = MenuItemType.Favourites, Title=Shared.Resx.Resources.menu_favourites, TargetType = typeof(Favourites) },
                    new MenuMenuItem { Id = MenuItemType.Settings, Title=Shared.Resx.Resources.menu_settings, TargetType = typeof(Settings) },
                    new MenuMenuItem { Id = MenuItemType.Feedback, Title=Shared.Resx.Resources.menu_feedback, TargetType = typeof(Feedback) },
                    new MenuMenuItem { Id = MenuItemType.Legal, Title=Shared.Resx.Resources.menu_legal, TargetType = typeof(Legal) },
                    new MenuMenuItem { Id = MenuItemType.About, Title=Shared.Resx.Resources.menu_about, TargetType = typeof(About) }
                };
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the calling property's name when no argument is given.
            /// </summary>
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // PropertyChanged is null when no handler is attached, so the method returns
                // without raising anything.
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }

    public class MenuMenuItem
    {
        public MenuMenuItem()
        {
            // Entries created without an explicit TargetType fall back to MenuDetail.
            TargetType = typeof(MenuDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
