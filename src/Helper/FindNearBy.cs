/*
 * Asks the Places nearby-search endpoint for places of one type around a point, ranked by
 * distance, and returns the parsed reply. The constructor wraps the key in a NearConfig and gives
 * it to a NearHttpProvider, which appends the key and sends the request.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MyGoogleMaps.Helper
{
    public class FindNearBy
    {
        private readonly NearHttpProvider httpProvider;
        private readonly NearConfig authConfig;
        private static readonly string GoogleNearbyUrl = Environment.GetEnvironmentVariable("PLACES_NEARBY_URL") ?? "https://maps.googleapis.com/maps/api/place/nearbysearch/json";
        Results results = new Results();
        public FindNearBy(string apikey)
        {
            authConfig = new NearConfig(apikey);
            httpProvider = new NearHttpProvider(authConfig);
        }
        
        public async Task<Results> GetNearBy(String input, double lat, double lng)
        {
            // Invariant culture keeps the decimal point, so 1.5 and 2.25 give "1.5,2.25" rather
            // than a comma-decimal form that would blur the pair.
            var position = lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture);
            String rankby = "distance";
            String type = input;
            var query = "location=" + position +
                "&rankby=" + rankby +
                "&type=" + type;

            var response = await httpProvider.FetchPostContentAsync(GoogleNearbyUrl, query).ConfigureAwait(false);

            var results = new Results();
            results = JsonConvert.DeserializeObject<Results>(response);

            return results;
        }
    }
}
