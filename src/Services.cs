/*
 * Fetches dealer data and the latest version name from the dealer web service. Both methods check
 * connectivity and GET a URL under base_url. They strip backslashes, cut the body down to the text
 * inside its outermost square brackets, and parse that into a model whose "query" list holds the
 * records. LoadDealerCoordinate then replaces the dealers stored in the given realm, and
 * GetLatestVersion keeps the last version name. Each method returns a one-item tuple.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft;
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Net;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;

namespace MyGoogleMaps
{
    public class Services : NavigationPage
    {

        /// <summary>
        /// Service root comes from DEALER_API_URL when it is set, otherwise from the built-in
        /// address.
        /// </summary>
        private string base_url = Environment.GetEnvironmentVariable("DEALER_API_URL") ?? "https://api.dealers.example:19756/api";
        /// <summary>
        /// These hold the last parsed dealer and version replies, and each call overwrites them.
        /// </summary>
        MapsModels mapsModels = new MapsModels();
        VersionModels versionModels = new VersionModels();
        public async Task<Tuple<string>> LoadDealerCoordinate(Realm realm)
        {
            // This stays empty when offline or when the trimmed body is empty, so callers get ""
            // in those cases.
            String resultLoad = "";

            HttpClient httpClient = new HttpClient();
            if (NetworkCheck.isInternet())
            {
                 String url = base_url + "/Data";
                HttpResponseMessage result = await httpClient.GetAsync(url);

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    String json = result.Content.ReadAsStringAsync().Result;
                    // Backslashes are removed, so escaped quotes such as \" become plain quotes
                    // before parsing.
                    json = json.Replace("\\", "");
                    // The length works out to LastIndexOf("]") minus the start, so only the text
                    // between the first '[' and the last ']' is kept: [{"query":[...]}] becomes
                    // {"query":[...]}.
                    json = json.Substring((json.IndexOf("[") + 1), (((json.Length) - (json.Length - json.LastIndexOf("]"))) - (json.IndexOf("[") + 1)));
                    MapsModels res = new MapsModels();
                    if (json != "")
                    {
                        res = JsonConvert.DeserializeObject<MapsModels>(json);
                        mapsModels = res;

                        if (mapsModels.listDealer.Count > 0)
                        {
                            // Old dealers are cleared only once a non-empty list has parsed, so an
                            // error status or an empty list leaves the stored set untouched.
                            realm.Write(() => realm.RemoveAll<DealerCategoryWS>());

                            for (int i = 0; i < mapsModels.listDealer.Count; i++)
                            {
                                DealerCategoryWS dealer = new DealerCategoryWS();
                                dealer.NAMA = mapsModels.listDealer[i].NAMA.Replace("u0026", "&");
                                dealer.KOTA = mapsModels.listDealer[i].KOTA;
                                dealer.ALAMAT = mapsModels.listDealer[i].ALAMAT;
                                dealer.LAT = mapsModels.listDealer[i].LAT;
                                dealer.LNG = mapsModels.listDealer[i].LNG;
                                dealer.KODE_MD = mapsModels.listDealer[i].KODE_MD;
                                dealer.NO_TELP = mapsModels.listDealer[i].NO_TELP;
                                dealer.NO_TELP2 = mapsModels.listDealer[i].NO_TELP2;

                                // Each dealer is added in its own write transaction, separate from
                                // the earlier removal.
                                realm.Write(() => realm.Add(dealer));
                            }
                            resultLoad = "OK";
                        }
                        else
                        {
                            resultLoad = "JSON Error";
                        }
                    }
                }
                else
                {
                    resultLoad = "Error " + result.StatusCode;
                }
            }
            return Tuple.Create(resultLoad);
        }

        public async Task<Tuple<String>> GetLatestVersion()
        {
            // Null is returned when offline, when the trimmed body is empty or when the list has
            // no entries.
            String resultVersion = null;

            HttpClient httpClient = new HttpClient();
            if (NetworkCheck.isInternet())
            {
                String url = base_url + "/LornerenEmergency?VERSION_NAME={VERSION_NAME}";
                HttpResponseMessage result = await httpClient.GetAsync(url);

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    String json = result.Content.ReadAsStringAsync().Result;

                    json = json.Replace("\\", "");

                    json = json.Substring((json.IndexOf("[") + 1), (((json.Length) - (json.Length - json.LastIndexOf("]"))) - (json.IndexOf("[") + 1)));

                    VersionModels res = new VersionModels();
                    if (json != "")
                    {
                        res = JsonConvert.DeserializeObject<VersionModels>(json);
                        versionModels = res;

                        VersionWS latest = new VersionWS();

                        // Every pass overwrites the value, so the last entry's VERSION_NAME wins.
                        for (int i = 0; i < versionModels.version.Count; i++)
                        {
                            latest.VERSION_NAME = versionModels.version[i].VERSION_NAME;
                            resultVersion = latest.VERSION_NAME;
                        }
                    }
                }
                else
                {
                    resultVersion = "Error " + result.StatusCode;
                }
            }
            return Tuple.Create(resultVersion);
        }
    }
}
