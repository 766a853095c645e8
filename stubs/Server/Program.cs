// Stand-in for the servers the app calls and that can't be reached here: the dealer and version
// service (Services.base_url) and the Places nearby search (FindNearBy). Its answers come from the
// files in data/. Start it with --urls http://127.0.0.1:PORT and point the app at it with
// DEALER_API_URL=http://127.0.0.1:PORT/api and
// PLACES_NEARBY_URL=http://127.0.0.1:PORT/maps/api/place/nearbysearch/json.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

Server.StandIn.Build(args).Run();

namespace Server
{
    public static class StandIn
    {
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateSlimBuilder(args).Build();
            app.MapGet("/api/Data", () => Query("dealers.json"));
            app.MapGet("/api/LornerenEmergency", () => Query("versions.json"));
            app.MapPost("/maps/api/place/nearbysearch/json", (string location, string type) => Nearby(location, type));
            return app;
        }

        static JsonNode Read(string file) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)));

        /// <summary>The service's form: a JSON string whose text is [{"query":[records]}], with
        /// '&amp;' written \u0026 inside that text.</summary>
        static IResult Query(string file)
        {
            var text = new JsonArray(new JsonObject { ["query"] = Read(file) }).ToJsonString();
            var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return Results.Text(JsonSerializer.Serialize(text, options), "application/json");
        }

        /// <summary>The places of that type within 50 km of the location, nearest first, 20 at most.</summary>
        static IResult Nearby(string location, string type)
        {
            var at = location.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var places = (Read("places.json")[type]?.AsArray() ?? new JsonArray())
                .Select(place => (place, km: Km(at[0], at[1], (double)place["geometry"]["location"]["lat"], (double)place["geometry"]["location"]["lng"])))
                .Where(p => p.km <= 50).OrderBy(p => p.km).Take(20)
                .Select(p => p.place.DeepClone()).ToArray();
            var answer = new JsonObject { ["status"] = places.Length > 0 ? "OK" : "ZERO_RESULTS", ["results"] = new JsonArray(places) };
            return Results.Text(answer.ToJsonString(), "application/json");
        }

        static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
                + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(a));
        }
    }
}
