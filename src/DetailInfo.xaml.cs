/*
 * Shows one dealer on a page: its name, phone numbers and address as text, plus a map zoomed to a
 * 500 m radius around the dealer with a single custom pin. The constructor copies its arguments
 * into fields that the button handlers read later. The call handlers dial one of the two numbers
 * through the device dialer, the direction handlers open walking navigation in an external maps
 * app, and the share handler sends a link built from the user's own coordinates, not the dealer's.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

using Plugin.Messaging;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace MyGoogleMaps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailInfo : ContentPage
    {
        /// <summary>
        /// The second number is kept separately so callTask2 can dial it on its own.
        /// </summary>
        string namadealer, nodealer, nodealer2;
        double lat, longi;
        double mylat, mylong;
        string kodemd;
        Pin dealer;

        public DetailInfo(double lat, double longi, string namadealer, string nodealer, string nodealer2, string alamatdealer, double mylat, double mylong, string kodemd)
        {

            InitializeComponent();

            this.namadealer = namadealer;
            this.lat = lat;
            this.longi = longi;
            this.nodealer = nodealer; this.nodealer2 = nodealer2;
            this.mylat = mylat; this.mylong = mylong;
            this.kodemd = kodemd;

            // Each empty number swaps its call button for the alternate one, for example nodealer
            // "" and nodealer2 "123" hide call1 and show call3 while call2 stays. Only the exact
            // empty string counts, so a null number keeps its button visible.
            call1.IsVisible = true;
            call2.IsVisible = true;
            call3.IsVisible = false;
            call4.IsVisible = false;

            if (nodealer == "") { call1.IsVisible = false; call3.IsVisible = true; }
            if (nodealer2 == "") { call2.IsVisible = false; call4.IsVisible = true; }
            if (nodealer == "" && nodealer2 == "") { call1.IsVisible = false; call2.IsVisible = false; call3.IsVisible = true; call4.IsVisible = true; }
            // Both logo streams are read from the assembly that contains MainPage, and the
            // resource names must match the embedded files.
            var assembly = typeof(MainPage).GetTypeInfo().Assembly;
            Stream lornerenLogo = assembly.GetManifestResourceStream("MyGoogleMaps.hondalogo.png");
            Stream poskoLogo = assembly.GetManifestResourceStream("MyGoogleMaps.poskologo.png");
            map.MyLocationEnabled = true;
            map.UiSettings.MyLocationButtonEnabled = true;
            NamaDealer.Text = namadealer;
            // A null second number is not equal to "", so it still takes this branch, while "021"
            // and "022" display as "021 / 022".
            if (nodealer2 != "")
            {
                NoDealer.Text = nodealer + " / " + nodealer2;
            }
            else
            {
                NoDealer.Text = nodealer;
            }
            AlamatDealer.Text = alamatdealer;
            // The final true animates the camera move.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, longi), Distance.FromMeters(500)), true);
            // Only the exact code "0600" gets the posko logo; any other code, including null, gets
            // the Lorneren logo.
            if (kodemd == "0600")
            {
                dealer = new Pin
                {
                    Type = PinType.Place,
                    Label = namadealer,
                    Address = alamatdealer,
                    Position = new Position(lat, longi),
                    Icon = BitmapDescriptorFactory.FromStream(poskoLogo)
                };

            }
            else
            {
              dealer = new Pin
                {
                    Type = PinType.Place,
                    Label = namadealer,
                    Address = alamatdealer,
                    Position = new Position(lat, longi),
                    Icon = BitmapDescriptorFactory.FromStream(lornerenLogo)
                };
            }

            // The page map only ever holds this one pin.
            map.Pins.Add(dealer);
        }

        /// <summary>
        /// callTask and callTask1 both dial the first number, and nothing happens if the device
        /// cannot place calls.
        /// </summary>
        void callTask(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
            {
                phoneDialer.MakePhoneCall(nodealer, namadealer);
            }
        }

        void callTask1(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
            {
                phoneDialer.MakePhoneCall(nodealer, namadealer);
            }
        }

        /// <summary>
        /// Dials the second number under the dealer's name.
        /// </summary>
        void callTask2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
            {
                phoneDialer.MakePhoneCall(nodealer2, namadealer);
            }
        }

        /// <summary>
        /// Both direction handlers navigate to the dealer's position, not the user's.
        /// </summary>
        void directionTask(object sender, EventArgs e)
        {
            CrossExternalMaps.Current.NavigateTo(namadealer, lat, longi, NavigationType.Walking);
        }

        void directionTask1(object sender, EventArgs e)
        {
            CrossExternalMaps.Current.NavigateTo(namadealer, lat, longi, NavigationType.Walking);
        }

        /// <summary>
        /// Returns quietly when sharing is unsupported on the platform.
        /// </summary>
        async void shareTask(object sender, EventArgs e)
        {
            if (!CrossShare.IsSupported)
                return;

            // InvariantCulture keeps a dot as the decimal separator, so the comma between the two
            // values stays unambiguous, for example -6.2 and 106.8 give ".../place/-6.2,106.8".
            await CrossShare.Current.Share(new ShareMessage
            {
                Text = "Check my location",
                Title = "My location",
                Url = "https://www.google.com/maps/place/"+mylat.ToString(CultureInfo.InvariantCulture) + ","+ mylong.ToString(CultureInfo.InvariantCulture)
            }); 
        }
    }
}
