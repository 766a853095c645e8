// The start of the app here (see Phone.cs): `dotnet run --project stubs/Phone -- [gps off] [net off] [at LAT LNG]`,
// then one command a line. REALM_FOLDER, if set, is where the local store is kept.
using Realms;

RealmConfiguration.DefaultFolder = Environment.GetEnvironmentVariable("REALM_FOLDER")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyGoogleMaps");
var device = new List<string>();
foreach (var word in args.SelectMany(a => a.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
{
    if (word is "gps" or "net" or "at" || device.Count == 0) device.Add(word);
    else device[^1] += " " + word;
}
Console.WriteLine("Commands: " + Phone.Phone.Commands);
using var phone = new Phone.Phone(device.ToArray());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    if (line.Trim().Length > 0)
        phone.Run(line);
}
