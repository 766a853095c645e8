using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace MyGoogleMaps
{
    /// <summary>
    /// Shown above the map while its data loads.
    /// </summary>
    public class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            Content = new ActivityIndicator { IsRunning = true };
        }
    }
}
