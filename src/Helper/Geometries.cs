/*
 * Realm-stored wrapper for the JSON geometry object, holding only its location point.
 */
using Newtonsoft.Json;
using Realms;

namespace MyGoogleMaps.Helper
{
    public class Geometries : RealmObject
    {
        [JsonProperty("location")]
        public Location location
        {
            get;
            set;
        }
    }
}
