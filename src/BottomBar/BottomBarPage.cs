/*
 * A tabbed page that stores a fixed-mode flag and a bar theme for other code to read, and lets
 * outside callers fire its protected current-page-changed notification through a public method.
 */
using Xamarin.Forms;

namespace MyGoogleMaps.BottomBar
{
    public class BottomBarPage : TabbedPage
    {
        #region Properties (2)

        public bool FixedMode
        {
            get; set;
        }
        public BarThemeTypes BarTheme
        {
            get;
            set;
        }

        #endregion Properties (2)

        #region Enums (1)

        public enum BarThemeTypes
        {
            Light,
            DarkWithAlpha,
            DarkWithoutAlpha
        }

        #endregion Enums (1)

        #region Methods (1)

        public void RaiseCurrentPageChanged()
        {
            OnCurrentPageChanged();
        }

        #endregion Methods (1)
    }
}
