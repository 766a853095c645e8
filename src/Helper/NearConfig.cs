/*
 * Holds the API key that NearHttpProvider appends to each request.
 */
namespace MyGoogleMaps.Helper
{
    public class NearConfig
    {
        public NearConfig(string apiKey)
        {
            ApiKey = apiKey;
        }
        public string ApiKey { get; set; }
    }
}
