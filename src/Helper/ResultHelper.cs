/*
 * Two place shapes. Result is the Realm-stored form that Json.NET fills from each nearby-search
 * hit, with a name, place id, vicinity and nested geometry. ResultDetail is a flat row that Realm
 * does not store, with the coordinates lifted out beside an index and a KM distance.
 */
using Newtonsoft.Json;
using Realms;

namespace MyGoogleMaps.Helper
{
    public class Result : RealmObject
    {
        [JsonProperty("name")]
        public string name
        {
            get;
            set;
        }

        [JsonProperty("place_id")]
        public string place_id
        {
            get;
            set;
        }

        [JsonProperty("vicinity")]
        public string vicinity
        {
            get;
            set;
        }

        /// <summary>
        /// Nested geometry object whose location holds the point's lat and lng.
        /// </summary>
        [JsonProperty("geometry")]
        public Geometries Geometry
        {
            get;
            set;
        }
    }

    public class ResultDetail
    {
        public int INDEX
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public string place_id
        {
            get;
            set;
        }

        public string vicinity
        {
            get;
            set;
        }

        public double lat
        {
            get;
            set;
        }

        public double lng
        {
            get;
            set;
        }

        public double KM
        {
            get;
            set;
        }
    }
}
