/*
 * Top level of a nearby-search reply, holding the status string and the list of place results.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MyGoogleMaps.Helper
{
    public class Results
    {
        [JsonProperty("status")]
        public string status
        {
            get;
            set;
        }

        [JsonProperty("results")]
        public List<Result> results
        {
            get;
            set;
        }
    }
}
