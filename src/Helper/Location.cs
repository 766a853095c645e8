/*
 * Realm-stored latitude and longitude pair, read as numbers from the JSON lat and lng keys.
 */
using Newtonsoft.Json;
using Realms;

namespace MyGoogleMaps.Helper
{
    public class Location : RealmObject
    {
        [JsonProperty("lat")]
        public double lat
        {
            get;
            set;
        }

        [JsonProperty("lng")]
        public double lng
        {
            get;
            set;
        }
    }
}
