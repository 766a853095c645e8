/*
 * Shows stored location records as pins on a Google map, and lists the ones within 10 km of the
 * device in distance order. On each appearance, OnAppearing checks GPS and connectivity. When
 * online, it syncs records into the Realm store through Services.LoadDealerCoordinate before
 * drawing; when offline, it draws from what the store already holds. initMapsAsync rebuilds the
 * pins and the list from the live All query, checks for a newer app version until a lookup
 * succeeds, and then starts recalculate, which refreshes the list every 45 seconds. Tapping a pin
 * or a row sets FLAG_CALL_BACK false and pushes a DetailInfo page with that record and the last
 * stored device position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Plugin.Messaging;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Connectivity;
using Plugin.LatestVersion;

namespace MyGoogleMaps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Opened in the constructor with the schema config below. OnSelected queries it directly,
        /// and syncData passes it to the service to write into.
        /// </summary>
        Realm _realm;
        Services services = new Services();

        /// <summary>
        /// Rows for the list view. initMapsAsync and recalculate each clear it before refilling it,
        /// and only records within 10 km of the fix are added.
        /// </summary>
        List<DealerDetail> allList = new List<DealerDetail> ();

        /// <summary>
        /// Live Realm query over every stored record, assigned once in the constructor. Because
        /// Realm results are live, it reflects what a sync writes without being reassigned.
        /// </summary>
        public static IEnumerable<DealerCategoryWS> All { get; set; }

        public static DealerCategoryWS dealerCategory;

        public static IEnumerable<DealerCategoryWS> Posko { get; set; }
        public static IEnumerable<DealerCategoryWS> Dealer { get; set; }
        /// <summary>
        /// The same popup instance is pushed before each load. initMapsAsync removes it when
        /// drawing ends, and syncData removes it when a sync fails.
        /// </summary>
        LoadingPopupPage loadingPageMaps;
        LoadingPopupPage loadingVersion;

        /// <summary>
        /// True means the next OnAppearing reloads the map. Pin and row taps set it false before
        /// pushing DetailInfo, so coming back keeps the current pins. The online path also sets it
        /// false on its first load and never sets it true again, while the offline path sets it
        /// back to true on the return from a detail page.
        /// </summary>
        bool FLAG_CALL_BACK = true;
        /// <summary>
        /// Cleared only after a version lookup returns a value, so a failed lookup is tried again
        /// on the next completed draw.
        /// </summary>
        bool FLAG_CHECK_VERSION = true;
        bool FLAG_ON_RESUME = true;

        /// <summary>
        /// Device position from the last initMapsAsync run. Pin handlers read these fields at tap
        /// time, so DetailInfo gets the latest stored origin rather than the one current when the
        /// pin was made.
        /// </summary>
        double positionLat,positionLong;

        public MainPage()
        {
            InitializeComponent();

            var config = new RealmConfiguration
                {
                    SchemaVersion = 1,
                    MigrationCallback = (migration, oldSchemaVersion) =>
                    {
                        // On moving to schema 1, every record's two phone fields are set to empty
                        // strings. Records are paired by position in the old and new collections,
                        // and only the new ones are written.
                        var newDealers = migration.NewRealm.All<DealerCategoryWS>();
                        var oldDealers = migration.OldRealm.All("DealerCategoryWS");
                        for (var i = 0; i < newDealers.Count(); i++)
                        {
                            var oldDealer = oldDealers.ElementAt(i);
                            var newDealer = newDealers.ElementAt(i);
                            if (oldSchemaVersion < 1)
                            {
                                newDealer.NO_TELP = "";
                                newDealer.NO_TELP2 = "";
                            }
                        }
                    }
                };

            // GetInstance runs the migration above when the stored schema is older than 1.
            _realm = Realm.GetInstance(config);

            All = _realm.All<DealerCategoryWS>();

            List<MapType> types = new List<MapType>();
            types.Add(MapType.Street);

            map.MyLocationEnabled = true;
            map.UiSettings.MyLocationButtonEnabled = true;

            // Starts on a fixed point with a 3-mile radius until OnAppearing gets a device fix.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(
            new Position(-6.175297, 106.827145), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true);

            loadingPageMaps = new LoadingPopupPage();
            loadingVersion = new LoadingPopupPage();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var locator = CrossGeolocator.Current;
            if (locator.IsGeolocationEnabled)
            {
                // Online, the page syncs first and then draws. Offline with an empty store there
                // is nothing to show, so only a warning appears.
                if (NetworkCheck.isInternet())
                {
                    if (FLAG_CALL_BACK)
                    {
                        FLAG_CALL_BACK = false;
                        
                        // Waits at most 3 seconds for a fix. initMapsAsync takes its own fix
                        // again, so this one only recenters the map early.
                        var positionCur = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(
                            new Position(positionCur.Latitude, positionCur.Longitude), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true);

                        // Pushed on the main thread before the load, so it covers the map until
                        // initMapsAsync or a failed syncData removes it.
                        Device.BeginInvokeOnMainThread(() => Navigation.PushPopupAsync(loadingPageMaps, true));
                        await syncData();
                    }
                    else
                    {
                        // Returning from a detail page: clearing the selection lets the same row
                        // be tapped again, and OnSelected ignores the null this raises.
                        SuggestionsListView.SelectedItem = null;
                    }

                }
                else
                {
                    if (All.Count() == 0)
                    {
                        await DisplayAlert("Info", "Mohon periksa kembali jaringan anda.", "OK");
                    }
                    else
                    {

                        if (FLAG_CALL_BACK)
                        {
                            var positionCur = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                new Position(positionCur.Latitude, positionCur.Longitude), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true);

                            Device.BeginInvokeOnMainThread(() => Navigation.PushPopupAsync(loadingPageMaps, true));
                            // Type 0 marks the offline draw, which makes initMapsAsync show an
                            // offline notice. The call is not awaited, so OnAppearing returns
                            // while drawing goes on.
                            initMapsAsync(0);
                        }
                        else
                        {
                            // Re-arms the reload so the next offline appearance redraws.
                            FLAG_CALL_BACK = true;

                            SuggestionsListView.SelectedItem = null;
                        }
                    }
                }
            }
            else
            {
                SuggestionsListView.SelectedItem = null;
                await DisplayAlert("Pemberitahuan", "Mohon aktifkan GPS Anda untuk menggunakan aplikasi ini", "Ok");
            }
        }

        /// <summary>
        /// Retries by recursion. Any result other than "OK" is shown as the error text; declining
        /// the prompt ends the chain with the popup already removed, and accepting re-pushes the
        /// popup and calls this method again.
        /// </summary>
        async Task syncData(){
            var tpDealer = await services.LoadDealerCoordinate(_realm);
            if (tpDealer.Item1 == "OK")
            {
                initMapsAsync(1);
            }
            else
            {
                await Navigation.RemovePopupPageAsync(loadingPageMaps);
                if (await DisplayAlert("Info", tpDealer.Item1 + " , Silahkan mencoba kembali.", "Yes", "No"))
                {
                    Device.BeginInvokeOnMainThread(() => Navigation.PushPopupAsync(loadingPageMaps, true));
                    await syncData();
                }
            }
        }

        static double DegreesToRadians(double degrees)
        {
            return (Math.PI / 180) * degrees;
        }

        double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Runs without end. Every 45 seconds it takes a fresh fix and rebuilds the list with the
        /// same 10 km rule as initMapsAsync, but it leaves the pins alone. INDEX here is the pass
        /// number, so every row of one pass shares it.
        /// </summary>
        async void recalculate(){
            int index = 1;
            while(true){
                await Task.Delay(45000);

                var locator = CrossGeolocator.Current;
                var pos = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));

                allList.Clear();

                foreach (var obj in All){
                    
                    DealerDetail det = new DealerDetail();
                    det.NAMA = obj.NAMA;
                    det.KOTA = obj.KOTA;
                    det.INDEX = index;

                    double lat = Double.Parse(obj.LAT, CultureInfo.InvariantCulture);
                    double lng = Double.Parse(obj.LNG, CultureInfo.InvariantCulture);
                    double theta = pos.Longitude - lng;
                    // Spherical law of cosines gives the central angle between the fix and the
                    // record. In degrees, multiplying by 60 gives nautical miles, by 1.1515
                    // statute miles, and by 1.609344 kilometres. For example, two points one
                    // degree of latitude apart on one meridian give 1°, then 69.09 mi, then about
                    // 111.19 km.
                    double dist = Math.Sin(deg2rad(pos.Latitude)) * Math.Sin(deg2rad(lat))
                        + Math.Cos(deg2rad(pos.Latitude)) * Math.Cos(deg2rad(lat))
                    * Math.Cos(deg2rad(theta));
                    dist = Math.Acos(dist);
                    dist = rad2deg(dist);
                    dist = dist * 60 * 1.1515;
                    dist = dist * 1.609344;
                    // Rounds to one decimal by formatting and parsing back in the current culture,
                    // so 111.194 becomes 111.2. The 10 km test below uses the unrounded value.
                    det.KM = Double.Parse(dist.ToString("0.0"));

                    if (dist <= 10){
                        allList.Add(det);
                    }
                }

                SuggestionsListView.ItemsSource = allList.OrderBy(x => x.KM);
                index++;
            }

        }

        /// <summary>
        /// type 1 follows a successful sync and type 0 an offline start. It rebuilds everything
        /// from All: it clears the list and pins, gives every record a pin with INDEX equal to its
        /// order, and lists those within 10 km.
        /// </summary>
        async void initMapsAsync(int type)
        {
            var locator = CrossGeolocator.Current;
            var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));

            map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(position.Latitude, position.Longitude), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true); 

            positionLat = position.Latitude;
            positionLong = position.Longitude;

            // Pin icons are read from resources embedded in this assembly.
            var assembly = typeof(MainPage).GetTypeInfo().Assembly;
            int x = 0;

            allList.Clear();

            map.Pins.Clear();

            foreach (var obj in All)
            {
                var det = new DealerDetail();
                det.NAMA = obj.NAMA;
                det.KOTA = obj.KOTA;
                det.INDEX = x;

                var lat = Double.Parse(obj.LAT, CultureInfo.InvariantCulture);
                var lng = Double.Parse(obj.LNG, CultureInfo.InvariantCulture);
                double theta = position.Longitude - lng;
                // Same great-circle distance in kilometres as in recalculate.
                double dist = Math.Sin(deg2rad(position.Latitude)) * Math.Sin(deg2rad(lat))
                    + Math.Cos(deg2rad(position.Latitude)) * Math.Cos(deg2rad(lat))
                * Math.Cos(deg2rad(theta));
                dist = Math.Acos(dist);
                dist = rad2deg(dist);
                dist = dist * 60 * 1.1515;
                dist = dist * 1.609344;
                det.KM = Double.Parse(dist.ToString("0.0"));

                // KODE_MD picks the pin icon: "0600" gets the posko logo, "0700" the lorneren24
                // logo, and any other code the hondalogo image. Every record gets a pin; only
                // those within 10 km are listed. Each pin opens a stream of its own, as drawing an
                // icon reads its stream to the end.
                if(obj.KODE_MD.Equals("0600")){
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Label = obj.NAMA,
                        Address = obj.ALAMAT,
                        Position = new Position(lat, lng),
                        Icon = BitmapDescriptorFactory.FromStream(assembly.GetManifestResourceStream("MyGoogleMaps.poskologo.png"))
                    };

                    if(dist <= 10){
                        allList.Add(det);
                    }

                    // The lambda captures this iteration's lat, lng and obj, so each pin opens its
                    // own record.
                    pin.Clicked += (sender, e) =>
                    {
                        FLAG_CALL_BACK = false;

                        Navigation.PushAsync(new DetailInfo(lat, lng, obj.NAMA, obj.NO_TELP, obj.NO_TELP2, obj.ALAMAT, positionLat, positionLong, obj.KODE_MD));
                    };
                    map.Pins.Add(pin);
                    x++;
                }else if(obj.KODE_MD.Equals("0700")){
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Label = obj.NAMA,
                        Address = obj.ALAMAT,
                        Position = new Position(lat, lng),
                        Icon = BitmapDescriptorFactory.FromStream(assembly.GetManifestResourceStream("MyGoogleMaps.lorneren24.png"))
                    };

                    if(dist <= 10){
                        allList.Add(det);
                    }

                    pin.Clicked += (sender, e) =>
                    {
                        FLAG_CALL_BACK = false;

                        Navigation.PushAsync(new DetailInfo(lat, lng, obj.NAMA, obj.NO_TELP, obj.NO_TELP2, obj.ALAMAT, positionLat, positionLong, obj.KODE_MD));
                    };
                    map.Pins.Add(pin);
                    x++;
                }else{
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Label = obj.NAMA,
                        Address = obj.ALAMAT,
                        Position = new Position(lat, lng),
                        Icon = BitmapDescriptorFactory.FromStream(assembly.GetManifestResourceStream("MyGoogleMaps.hondalogo.png"))
                    };

                    if(dist <= 10){
                        allList.Add(det);
                    }

                    pin.Clicked += (sender, e) =>
                    {
                        FLAG_CALL_BACK = false;

                        Navigation.PushAsync(new DetailInfo(lat, lng, obj.NAMA, obj.NO_TELP, obj.NO_TELP2, obj.ALAMAT, positionLat, positionLong, obj.KODE_MD));
                    };
                    map.Pins.Add(pin);
                    x++;
                }
            }
            
            // x grows once per record in every branch, so this holds after the loop finishes over
            // an unchanged All.
            if(x == All.Count()){
                SuggestionsListView.ItemsSource = allList.OrderBy(d => d.KM);

                await Navigation.RemovePopupPageAsync(loadingPageMaps);

                if(type == 0){
                    await DisplayAlert("Info", "Anda dalam mode offline.", "OK");
                }

                if(FLAG_CHECK_VERSION){
                    // Item1 must be null or an integer string, since Int32.Parse throws on
                    // anything else. A null leaves the check armed for the next draw.
                    var versions = await services.GetLatestVersion();

                    if(versions.Item1 != null){
                        
                        FLAG_CHECK_VERSION = false;

                        int VERSION_APP_NEW = Int32.Parse(versions.Item1);
                        var versionInfo = CrossLatestVersion.Current;

                        // Only a service number greater than this fixed value brings up the store
                        // prompt.
                        int VERSION_APP_CUR = 145;

                        if(VERSION_APP_NEW > VERSION_APP_CUR){
                            if (await DisplayAlert("New Version", "There is a new version of this app available. Would you like to update now?", "Yes", "No"))
                            {
                                await versionInfo.OpenAppInStore();
                            }
                        }
                    }
                }

                // Starts the periodic list refresh only after a full draw has finished.
                Device.BeginInvokeOnMainThread(() => recalculate());
            }
        }



        void OnSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in OnAppearing raises this event with null, which this guard
            // skips.
            if (e.SelectedItem == null){
                return;}



            FLAG_CALL_BACK = false;
            var det = e.SelectedItem as DealerDetail;
            var nama = det.NAMA;

            // The row carries no record key, so the record is found again by NAMA. It supplies both
            // phone numbers, as the pin handlers pass them.
            foreach (var c in _realm.All<DealerCategoryWS>().Where(c => c.NAMA == nama)){
                var lat = Double.Parse(c.LAT, CultureInfo.InvariantCulture);
                var lng = Double.Parse(c.LNG, CultureInfo.InvariantCulture);
                var n = c.NAMA;
                var nt = c.NO_TELP;
                var nt2 = c.NO_TELP2;
                var alamat = c.ALAMAT;
                var kode_md = c.KODE_MD;

                // Centers on the chosen record at 500 m, closer than the 3-mile view used
                // elsewhere. If several records share the NAMA, each one recenters the map and
                // pushes its own page.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(lat, lng), Xamarin.Forms.GoogleMaps.Distance.FromMeters(500)), true);

                Navigation.PushAsync (new DetailInfo(lat, lng, n, nt, nt2, alamat, positionLat,positionLong, kode_md));
            }
        }
    }
}
