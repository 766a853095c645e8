// Stand-in for the Rg.Plugins.Popup package, which no registry here serves: popup pages on a
// stack that the phone's platform part shows above the current page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static List<PopupPage> PopupStack { get; } = new List<PopupPage>();
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            PopupNavigation.PopupStack.Add(page);
            return Task.CompletedTask;
        }

        public static Task RemovePopupPageAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            PopupNavigation.PopupStack.Remove(page);
            return Task.CompletedTask;
        }
    }
}
