/*
 * Bottom-bar page built from its compiled XAML, with a fixed title.
 */
using MyGoogleMaps.BottomBar;
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MyGoogleMaps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomPage : BottomBarPage
    {
        public BottomPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides any title given in the XAML.
            Title = "Rider Assist";
        }
    }
}
