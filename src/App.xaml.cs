/*
 * Starts the app by loading its XAML-defined resources, then makes the bottom-bar page the root
 * page.
 */
using Realms;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MyGoogleMaps
{
    public partial class App : Application
    {
        Realm realm;
        public App()
        {
            InitializeComponent();
            // The NavigationPage wrapper adds a navigation bar that shows BottomPage's Title and
            // lets pages be pushed on top.
            MainPage = new NavigationPage(new BottomPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
