// Drives the app through the start's platform part (stubs/Phone), against the stand-in server.
using Realms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class AppTest : IDisposable
{
    /// <summary>
    /// The field is static, so one server serves every test. Port 0 lets the system pick a free
    /// port, which Urls reports once the server has started.
    /// </summary>
    protected static readonly string Url = StartServer();
    readonly List<Phone.Phone> phones = new();
    protected readonly string Store = Directory.CreateTempSubdirectory().FullName;

    protected AppTest()
    {
        // DefaultFolder and the environment variables are shared by the whole process, which is
        // why the assembly turns off parallel tests.
        RealmConfiguration.DefaultFolder = Store;
        Environment.SetEnvironmentVariable("DEALER_API_URL", Url + "/api");
    }

    static string StartServer()
    {
        var server = Server.StandIn.Build(["--urls", "http://127.0.0.1:0"]);
        server.StartAsync().Wait();
        var url = server.Urls.First();
        Environment.SetEnvironmentVariable("PLACES_NEARBY_URL", url + "/maps/api/place/nearbysearch/json");
        return url;
    }

    protected Phone.Phone Start(params string[] device)
    {
        var phone = new Phone.Phone(device);
        phones.Add(phone);
        return phone;
    }

    public void Dispose()
    {
        foreach (var phone in phones)
            phone.Dispose();
    }
}
