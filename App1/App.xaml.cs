using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            // The colours in App.xaml must be loaded before the pages, which read them as
            // StaticResource.
            InitializeComponent();
            MainPage = new Menu();
        }
    }
}
