/*
 * Holds the version entries parsed from the service's "query" array.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace MyGoogleMaps
{
    public class VersionModels
    {
        [JsonProperty(PropertyName = "query")]
        public List<VersionWS> version { get; set; }
    }
}
