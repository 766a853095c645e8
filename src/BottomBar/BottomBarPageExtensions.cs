using Xamarin.Forms;

namespace MyGoogleMaps.BottomBar
{
    /// <summary>
    /// The colour of a page's tab in the BottomBarPage, set on each child page.
    /// </summary>
    public static class BottomBarPageExtensions
    {
        public static readonly BindableProperty TabColorProperty =
            BindableProperty.CreateAttached("TabColor", typeof(Color), typeof(BottomBarPageExtensions), Color.Default);

        public static Color GetTabColor(BindableObject page)
        {
            return (Color)page.GetValue(TabColorProperty);
        }

        public static void SetTabColor(BindableObject page, Color color)
        {
            page.SetValue(TabColorProperty, color);
        }
    }
}
