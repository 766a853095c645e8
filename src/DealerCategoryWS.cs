/*
 * A dealer record that Realm stores and Json.NET fills from the dealer service. Each property is
 * mapped to the upper-case JSON key of the same name. Services.LoadDealerCoordinate parses these
 * inside MapsModels, then copies each one into a new instance before adding it to the realm.
 */
using Realms;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MyGoogleMaps
{
    public class DealerCategoryWS : RealmObject
    {
        [JsonProperty(PropertyName = "NAMA")]
        public string NAMA
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "KOTA")]
        public string KOTA
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "ALAMAT")]
        public string ALAMAT
        {
            get;
            set;
        }
        /// <summary>
        /// Coordinates arrive and are stored as text, not as numbers.
        /// </summary>
        [JsonProperty(PropertyName = "LAT")]
        public string LAT
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "LNG")]
        public string LNG
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "KODE_MD")]
        public string KODE_MD
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "NO_TELP")]
        public string NO_TELP
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "NO_TELP2")]
        public string NO_TELP2
        {
            get;
            set;
        }
    }
}
