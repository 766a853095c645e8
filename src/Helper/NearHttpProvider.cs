/*
 * Sends Places queries as POST requests with an empty body, putting the parameters and the API key
 * in the URL, and returns the response body as text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MyGoogleMaps.Helper
{
    public class NearHttpProvider
    {
        private readonly HttpClient client;
        private readonly NearConfig authConfig;

        public NearHttpProvider(NearConfig config)
        {
            client = new HttpClient();
            authConfig = config;
        }

        public async Task<string> FetchPostContentAsync(string url, string postContent)
        {
            var postUrl = url + "?" +
                postContent + "&key=" + authConfig.ApiKey;

            var response = await client.PostAsync(new Uri(postUrl), new StringContent("")).ConfigureAwait(false);

            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The body is read first, but a non-success status still throws here, so that text is
            // not returned.
            response.EnsureSuccessStatusCode();
            return json;
        }
    }
}
