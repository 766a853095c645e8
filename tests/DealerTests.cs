using Plugin.LatestVersion;
using Xunit;

public class DealerTests : AppTest
{
    /// <summary>
    /// Call this before Start, so that the app's first Realm.GetInstance reads this file from the
    /// same folder and name.
    /// </summary>
    void StoreFile(string json) => File.WriteAllText(Path.Combine(Store, "default.realm"), json);

    [Fact]
    public void OnlineLoadReplacesTheStoreAndListsTheNearDealers()
    {
        StoreFile("""{"SchemaVersion":1,"Tables":{"DealerCategoryWS":[{"NAMA":"Old Dealer","KOTA":"X","ALAMAT":"Y","LAT":"-6.2","LNG":"106.83","KODE_MD":"0500","NO_TELP":"1","NO_TELP2":"2"}]}}""");
        // The pin icon names come from Phone.IconName, which matches each pin's image to a
        // resource by the size in its PNG header.
        Assert.Equal("""
            == Rider Assist ==
            tabs: *1 Dealer & Posko (#FF000000) | 2 SPBU (#FF000000)
            map: centre -6.2, 106.83, radius 4828 m
            pin 1: Dealer Kenari Motor | Jl. Kenari Raya No. 12 | MyGoogleMaps.hondalogo.png
            pin 2: Maju & Lancar Motor | Jl. Melati No. 7 | MyGoogleMaps.lorneren24.png
            pin 3: Bengkel Tiga Putri | Jl. Pelabuhan No. 3 | MyGoogleMaps.hondalogo.png
            pin 4: Posko Cempaka | Jl. Cempaka Putih No. 21 | MyGoogleMaps.poskologo.png
            pin 5: Dealer Bukit Hijau | Jl. Bukit Hijau No. 5 | MyGoogleMaps.lorneren24.png
            pin 6: Dealer Timur Raya | Jl. Timur Raya No. 9 | MyGoogleMaps.poskologo.png
            row 1: Dealer Kenari Motor | Jakarta Pusat | 2.2 KM
            row 2: Maju & Lancar Motor | Jakarta Selatan | 2.5 KM
            row 3: Posko Cempaka | Jakarta Barat | 5.9 KM
            row 4: Bengkel Tiga Putri | Jakarta Utara | 8 KM

            """, Start("at -6.2 106.83").Run("show"));
    }

    [Fact]
    public void ErrorReplyAsksToRetryAndNoLeavesTheMapWithoutPins()
    {
        // No route answers that path, so the server replies 404, which the alert shows as
        // NotFound.
        Environment.SetEnvironmentVariable("DEALER_API_URL", Url + "/missing");
        var phone = Start();
        const string ask = "alert Info: Error NotFound , Silahkan mencoba kembali. [Yes/No]";
        Assert.Contains(ask, phone.Printed);
        Assert.Contains(ask, phone.Run("yes"));
        phone.Run("no");
        Assert.DoesNotContain("pin 1:", phone.Run("show"));
    }

    [Fact]
    public void OfflineDrawsTheStoredDealersOrAsksToCheckTheNetwork()
    {
        using (var empty = Start("net off"))
            Assert.Contains("alert Info: Mohon periksa kembali jaringan anda. [OK]", empty.Printed);
        // This online run fills the test's own Store folder, which the next offline start then
        // reads.
        Start().Dispose();
        var phone = Start("net off");
        Assert.Contains("alert Info: Anda dalam mode offline. [OK]", phone.Printed);
        var screen = phone.Run("show");
        Assert.Contains("pin 6: Dealer Timur Raya", screen);
        // This is 6.2 KM here but 8 KM in the online test, because this phone stands at the
        // default -6.175297, 106.827145 and not at -6.2, 106.83.
        Assert.Contains("row 4: Bengkel Tiga Putri | Jakarta Utara | 6.2 KM", screen);
    }

    [Fact]
    public void NewerServiceVersionOpensTheStoreOnYes()
    {
        var phone = Start();
        Assert.Contains("alert New Version: There is a new version of this app available. Would you like to update now? [Yes/No]", phone.Printed);
        phone.Run("yes");
        Assert.Equal("store: open the app's page", CrossLatestVersion.Current.LastRequest);
    }

    [Fact]
    public void ListFollowsTheGpsFixEveryFortyFiveSeconds()
    {
        var phone = Start();
        // This answers the version prompt, which is the first alert in the queue.
        phone.Run("no");
        phone.Run("at -6.5950 106.8000");
        phone.Run("wait 46");
        var screen = phone.Run("show");
        Assert.Contains("row 1: Dealer Bukit Hijau | Bogor | 0 KM", screen);
        Assert.DoesNotContain("row 2:", screen);
    }

    [Fact]
    public void SchemaZeroStoreOpensWithEmptyPhoneFields()
    {
        // This record is at schema 0 and has no phone fields, so GetInstance passes it to the
        // app's migration callback if the app asks for a higher version.
        StoreFile("""{"SchemaVersion":0,"Tables":{"DealerCategoryWS":[{"NAMA":"Dealer Lama","KOTA":"Jakarta Pusat","ALAMAT":"Jl. Lama No. 1","LAT":"-6.18","LNG":"106.83","KODE_MD":"0500"}]}}""");
        var phone = Start("net off");
        phone.Run("ok");
        phone.Run("row 1");
        var screen = phone.Run("show");
        Assert.Contains("label NoDealer: \n", screen);
        Assert.Contains("button call3: Rute\nbutton call4: Rute", screen);
        Assert.DoesNotContain("call1", screen);
    }
}
