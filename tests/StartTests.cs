/*
 * Tests check the opening screen, the GPS-off alert on both tabs, and that RaiseCurrentPageChanged
 * fires the event without switching pages.
 */
using MyGoogleMaps.BottomBar;
using Xamarin.Forms;
using Xunit;

public class StartTests : AppTest
{
    [Fact]
    public void OpensWithTheBarTitleAndBothTabs()
    {
        var screen = Start("gps off").Run("show");
        Assert.Contains("== Rider Assist ==", screen);
        // The leading * marks the selected tab, which is the first one at start.
        Assert.Contains("tabs: *1 Dealer & Posko (#FF000000) | 2 SPBU (#FF000000)", screen);
    }

    [Fact]
    public void GpsOffAsksToTurnItOnOnEitherTab()
    {
        var phone = Start("gps off");
        // Printed holds the output of Start itself, so the alert must appear without any command.
        Assert.Contains("alert Pemberitahuan: Mohon aktifkan GPS Anda untuk menggunakan aplikasi ini [Ok]", phone.Printed);
        Assert.Contains("alert Pemberitahuan: Mohon aktifkan GPS Anda untuk menggunakan aplikasi ini [Ok]", phone.Run("tab 2"));
    }

    [Fact]
    public void RaiseCurrentPageChangedFiresWithoutChangingThePage()
    {
        Start("gps off");
        var tabs = (BottomBarPage)((NavigationPage)Application.Current.MainPage).RootPage;
        var page = tabs.CurrentPage;
        int fired = 0;
        tabs.CurrentPageChanged += (s, e) => fired++;
        // The handler must run exactly once, and CurrentPage must stay the same instance.
        tabs.RaiseCurrentPageChanged();
        Assert.Equal(1, fired);
        Assert.Same(page, tabs.CurrentPage);
    }
}
