/*
 * Tests drive the app through a scripted phone and check a dealer's detail screen. They check that
 * the detail screen looks the same whether it is opened from a list row or from a map pin. They
 * also check its dial, directions and share requests, which are read back from the plugin stubs'
 * LastRequest. They repeat some checks under a comma-decimal culture.
 */
using System.Globalization;
using Plugin.ExternalMaps;
using Plugin.Messaging;
using Plugin.Share;
using Xunit;

public class DetailTests : AppTest
{
    [Fact]
    public void RowAndPinOpenTheSameDealerDetail()
    {
        var phone = Start();
        phone.Run("no");
        phone.Run("row 2");
        // The detail text is kept so that opening the same dealer by pin later must match it
        // exactly.
        var fromRow = phone.Run("show");
        Assert.Equal("""
            == Detail ==
            toolbar: Share
            map: centre -6.165, 106.79, radius 500 m
            pin 1: Posko Cempaka | Jl. Cempaka Putih No. 21 | MyGoogleMaps.poskologo.png
            label NamaDealer: Posko Cempaka
            label NoDealer: 021-5550404 / 021-5550405
            label AlamatDealer: Jl. Cempaka Putih No. 21
            button call1: Telepon 1
            button call2: Telepon 2

            """, fromRow);
        phone.Run("back");
        var tab = phone.Run("show");
        // Going back leaves the list as it was, with no row marked as selected by the earlier row
        // tap.
        Assert.Contains("row 2: Posko Cempaka | Jakarta Barat | 4.3 KM\n", tab);
        Assert.DoesNotContain("(selected)", tab);
        // Pin numbers follow their own order, so the dealer listed as row 2 is pin 4 here.
        phone.Run("pin 4");
        Assert.Equal(fromRow, phone.Run("show"));
    }

    [Fact]
    public void DetailDialsGivesDirectionsAndShares()
    {
        var phone = Start("at -6.2 106.83");
        phone.Run("no");
        phone.Run("row 1");
        // call2 dials the dealer's second number, and pressing the NoDealer label dials the first
        // one.
        phone.Run("press call2");
        Assert.Equal("dial 0812-5550101 (Dealer Kenari Motor)", CrossMessaging.Current.PhoneDialer.LastRequest);
        phone.Run("press NoDealer");
        Assert.Equal("dial 021-5550101 (Dealer Kenari Motor)", CrossMessaging.Current.PhoneDialer.LastRequest);
        phone.Run("press Share");
        // The share link holds the start position set by "at", not the dealer's position.
        Assert.Equal("share My location: Check my location https://www.google.com/maps/place/-6.2,106.83", CrossShare.Current.LastRequest);

        phone.Run("back");
        phone.Run("row 2");
        // Dealers differ in their buttons: this one has no call2 button and takes directions from
        // call4, while row 4 takes them from call3.
        Assert.DoesNotContain("call2", phone.Run("show"));
        phone.Run("press call1");
        Assert.Equal("dial 021-5550202 (Maju & Lancar Motor)", CrossMessaging.Current.PhoneDialer.LastRequest);
        phone.Run("press call4");
        Assert.Equal("directions (Walking) to Maju & Lancar Motor at -6.22, 106.82", CrossExternalMaps.Current.LastRequest);

        phone.Run("back");
        phone.Run("row 4");
        phone.Run("press call3");
        Assert.Equal("directions (Walking) to Bengkel Tiga Putri at -6.14, 106.87", CrossExternalMaps.Current.LastRequest);
    }

    [Fact]
    public void CommaDecimalLocaleListsTheDealersAndSharesAPlainLink()
    {
        // id-ID formats decimals with a comma, and the finally block resets the default so later
        // tests start in the usual culture.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("id-ID");
        try
        {
            var phone = Start("at -6.2 106.83");
            phone.Run("no");
            // Only the list distance follows the culture, as "2,2 KM"; the map centre and the
            // share link below keep points.
            Assert.Contains("row 1: Dealer Kenari Motor | Jakarta Pusat | 2,2 KM", phone.Run("show"));
            phone.Run("row 1");
            Assert.Contains("map: centre -6.18, 106.83, radius 500 m", phone.Run("show"));
            phone.Run("press Share");
            Assert.Equal("share My location: Check my location https://www.google.com/maps/place/-6.2,106.83", CrossShare.Current.LastRequest);
        }
        finally
        {
            CultureInfo.DefaultThreadCurrentCulture = null;
        }
    }
}
