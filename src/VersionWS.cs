/*
 * One version entry from the service, carrying only its VERSION_NAME text.
 */
using Realms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MyGoogleMaps
{
    public class VersionWS
    {
        [JsonProperty(PropertyName = "VERSION_NAME")]
        public string VERSION_NAME
        {
            get;
            set;
        }
    }
}
