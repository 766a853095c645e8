/*
 * Shows nearby gas stations on a Google map and in a list ordered by distance. On first appearance
 * with GPS and internet available, OnAppearing centers the map on the device, shows a loading
 * popup and awaits syncDataGS. syncDataGS queries nearby places, adds one pin per result and fills
 * allListGS with each place's name, address, coordinates, order index and distance in kilometres.
 * It then binds that list nearest first and removes the popup. Picking a list entry uses its INDEX
 * to pan to the place and select the pin at that position in the map's pin collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;
using MyGoogleMaps.Helper;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace MyGoogleMaps
{
    public partial class GasStationPage : ContentPage
    {
        LoadingPopupPage loadingPageMaps;
        double positionLat, positionLong;
        /// <summary>
        /// Cleared before the first sync, so later OnAppearing calls, such as returning to this
        /// page, neither re-center the map nor reload the places.
        /// </summary>
        bool FLAG_CALL_BACK = true;
        List<ResultDetail> allListGS = new List<ResultDetail>();

        public GasStationPage()
        {
            InitializeComponent();
            List<MapType> maptype = new List<MapType>();
            maptype.Add(MapType.Street);
            mapGS.MyLocationEnabled = true;
            mapGS.UiSettings.MyLocationButtonEnabled = true;
            // Fixed starting view with a 3 mile radius, shown until a device position is known.
            mapGS.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(-6.175297, 106.827145), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true);
            loadingPageMaps = new LoadingPopupPage();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var locator = CrossGeolocator.Current;
            if (locator.IsGeolocationEnabled)
            {
                // Check Internet Connection
                if (NetworkCheck.isInternet())
                {
                    // Waits at most three seconds for a fix. This position only centers the map;
                    // syncDataGS takes its own fix for the query and the distances.
                    Plugin.Geolocator.Abstractions.Position position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));
                    if (FLAG_CALL_BACK)
                    {
                        FLAG_CALL_BACK = false;
                        mapGS.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(position.Latitude, position.Longitude), Xamarin.Forms.GoogleMaps.Distance.FromMiles(3)), true);

                        // The push is queued on the main thread and not awaited, so the sync
                        // starts while the popup opens.
                        Device.BeginInvokeOnMainThread(() => {
                            this.Navigation.PushPopupAsync(loadingPageMaps, true);
                        });

                        await syncDataGS();
                    }
                }
            }
            else
            {
                // Kondisi GPS SET OFF
                SuggestionsGasStationListView.SelectedItem = null;
                // Geolocation is only checked again the next time the page appears.
                await DisplayAlert("Pemberitahuan", "Mohon aktifkan GPS Anda untuk menggunakan aplikasi ini", "Ok");
            }
        }

        static double DegreesToRadians(double degrees)
        {
            const double degToRadFactor = Math.PI / 180;
            return degrees * degToRadFactor;
        }

        //convert degrees to radians
        private double deg2rad(double deg)
        {
            return deg * (Math.PI / 180);
        }

        //convert radians to degrees
        private double rad2deg(double rad)
        {
            return rad / Math.PI * 180;
        }

        async Task syncDataGS()
        {
            Plugin.Geolocator.Abstractions.Position position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(3));

            positionLat = position.Latitude;
            positionLong = position.Longitude;

            FindNearBy nearBy = new FindNearBy("YOUR_GOOGLE_PLACES_API_KEY");
            Results Result = await nearBy.GetNearBy("gas_station", positionLat, positionLong);

            int Count = 0;
            // Cleared so that entries and INDEX values from an earlier sync are not kept.
            allListGS.Clear();

            if (Result.results.Count() == 0)
            {
                // An empty result ends here, with no pins added and ItemsSource left unchanged.
                await this.Navigation.RemovePopupPageAsync(loadingPageMaps, true);
                await DisplayAlert("Info", "Pom Bensin terdekat tidak ditemukan" + Result.results.Count(), "OK");
            }
            else
            {
                foreach (var item in Result.results)
                {
                    // Each pin gets a resource stream of its own as its icon.
                    var stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("MyGoogleMaps.gasstation.png");
                    double lat = item.Geometry.location.lat;
                    double longi = item.Geometry.location.lng;

                    ResultDetail rd = new ResultDetail();
                    rd.name = item.name;
                    rd.vicinity = item.vicinity;
                    rd.lat = item.Geometry.location.lat;
                    rd.lng = item.Geometry.location.lng;
                    // INDEX is the result's position in the response order. It stays with the
                    // entry after sorting by KM and lets the selection handler find the matching
                    // pin.
                    rd.INDEX = Count;

                    // Spherical law of cosines: this is the cosine of the central angle between
                    // the device and the station.
                    double theDistance = (Math.Sin(deg2rad(position.Latitude)) *
                                          Math.Sin(deg2rad(lat)) +
                                          Math.Cos(deg2rad(position.Latitude)) *
                                          Math.Cos(deg2rad(lat)) *
                                          Math.Cos(deg2rad(position.Longitude - longi)));
                    // For identical points the cosine is 1 and acos gives 0, so the distance is 0
                    // km.
                    theDistance = Math.Acos(theDistance);
                    theDistance = rad2deg(theDistance);
                    // Degrees times 60 give nautical miles, and times 1.1515 give statute miles.
                    // The next line converts miles to kilometres, so one degree comes to about
                    // 111.19 km.
                    theDistance = theDistance * 60 * 1.1515;
                    theDistance = theDistance * 1.609344;

                    // Rounds to three decimals by formatting and parsing again; for example,
                    // 1.23456 becomes 1.235.
                    rd.KM = Double.Parse(theDistance.ToString("0.000"));

                    var pombensin = new Pin()
                    {
                        Type = PinType.Place,
                        Label = item.name,
                        Address = item.vicinity,
                        Position = new Xamarin.Forms.GoogleMaps.Position(lat, longi),
                        Icon = BitmapDescriptorFactory.FromStream(stream)
                    };

                    // Tapping a pin passes its label and position to the external maps app for
                    // walking directions. The lambda captures this loop's pin.
                    pombensin.Clicked += (sender, e) =>
                    {
                        CrossExternalMaps.Current.NavigateTo(pombensin.Label, pombensin.Position.Latitude, pombensin.Position.Longitude, NavigationType.Walking);
                    };

                    mapGS.Pins.Add(pombensin);

                    allListGS.Add(rd);

                    Count++;
                }

                if (Count == Result.results.Count())
                {
                    // OrderBy is deferred, so the list view enumerates allListGS nearest first
                    // when it binds.
                    SuggestionsGasStationListView.ItemsSource = allListGS.OrderBy(x => x.KM);

                    await this.Navigation.RemovePopupPageAsync(loadingPageMaps, true);
                }
            }
        }

        private void SuggestionsGasStationListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;

            // A null item arrives when the selection is cleared, for example by setting
            // SelectedItem to null.
            if (item == null)
            {
                return;
            }

            double lat;
            double lng;
            ResultDetail resultDetail = (ResultDetail)item;
            int index = resultDetail.INDEX;

            // INDEX values are unique within one sync, so at most one entry matches. The map zooms
            // to a 500 m radius around it and selects mapGS.Pins[index], the pin added at that
            // loop position.
            foreach (var itemlist in allListGS.Where(C => C.INDEX == index))
            {
                lat = itemlist.lat;
                lng = itemlist.lng;

                mapGS.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(lat, lng), Xamarin.Forms.GoogleMaps.Distance.FromMeters(500)), true);
                mapGS.SelectedPin = mapGS.Pins[index];
            }
        }
    }
}
