/*
 * Holds the dealer list parsed from the service's "query" array.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace MyGoogleMaps
{
    public class MapsModels
    {
        [JsonProperty(PropertyName = "query")]
        public List<DealerCategoryWS> listDealer { get; set; }
    }
}
