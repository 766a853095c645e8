/*
 * Tests check the fuel station tab, where stations are listed and pinned nearest first from the
 * set position. When none is near, an alert is shown instead.
 */
using Plugin.ExternalMaps;
using Xunit;

public class GasStationTests : AppTest
{
    [Fact]
    public void StationsNearestFirstOrNoneFarAway()
    {
        var phone = Start("at -6.19 106.82");
        phone.Run("no");
        phone.Run("tab 2");
        Assert.Equal("""
            == Rider Assist ==
            tabs: 1 Dealer & Posko (#FF000000) | *2 SPBU (#FF000000)
            map: centre -6.19, 106.82, radius 4828 m
            pin 1: SPBU Tanah Abang | Jl. Kebon Kacang No. 8, Jakarta Pusat | MyGoogleMaps.gasstation.png
            pin 2: SPBU Jl. Veteran | Jl. Veteran No. 2, Jakarta Pusat | MyGoogleMaps.gasstation.png
            pin 3: SPBU Kemayoran | Jl. Angkasa No. 4, Jakarta Pusat | MyGoogleMaps.gasstation.png
            pin 4: SPBU Cibubur | Jl. Alternatif No. 11, Depok | MyGoogleMaps.gasstation.png
            row 1: SPBU Tanah Abang
            row 2: SPBU Jl. Veteran
            row 3: SPBU Kemayoran
            row 4: SPBU Cibubur

            """, phone.Run("show"));

        // From a position far from every station, switching tabs raises the alert and leaves no
        // popup behind.
        var far = Start("at -7.8 110.4");
        far.Run("no");
        Assert.Contains("alert Info: Pom Bensin terdekat tidak ditemukan0 [OK]", far.Run("tab 2"));
        Assert.DoesNotContain("popup:", far.Run("show"));
    }

    [Fact]
    public void StationRowSelectsItsPinAndAPinGivesDirections()
    {
        var phone = Start();
        phone.Run("no");
        phone.Run("tab 2");
        phone.Run("row 3");
        var screen = phone.Run("show");
        // Tapping row 3 centres the map on that station at 500 m and marks its pin as selected.
        Assert.Contains("map: centre -6.16, 106.845, radius 500 m", screen);
        Assert.Contains("pin 3: SPBU Kemayoran | Jl. Angkasa No. 4, Jakarta Pusat | MyGoogleMaps.gasstation.png (selected)", screen);
        // From the default start position, pin 1 is SPBU Jl. Veteran, which came second from the
        // position used above.
        phone.Run("pin 1");
        Assert.Equal("directions (Walking) to SPBU Jl. Veteran at -6.17, 106.83", CrossExternalMaps.Current.LastRequest);
    }
}
