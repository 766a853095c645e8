// The start, a stand-in for the phone platform's part of the app (on a phone, the platform project
// calls Forms.Init and LoadApplication(new App()), draws the pages, passes on taps, shows alerts
// and popups and tells pages when they appear). Here the pages are shown as text and typed
// commands are the taps. It does the platform's part and nothing more.
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using MyGoogleMaps;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using MyGoogleMaps.BottomBar;

namespace Phone;

public class Phone : IDisposable
{
    public const string Commands = "show, tab N, row N, pin N, press NAME, back, yes, no, ok, gps on|off, net on|off, at LAT LNG, wait S, quit";

    readonly MainThread main;
    readonly StringBuilder log = new();
    readonly List<AlertArguments> alerts = new();
    NavigationPage nav;

    /// <summary>Sets up the device (GPS on, connected, at the app's default centre, then the given
    /// device commands), does what Forms.Init does, loads App and shows its MainPage.</summary>
    public Phone(params string[] device)
    {
        foreach (var command in new[] { "gps on", "net on", "at -6.175297 106.827145" }.Concat(device))
            SetDevice(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        PopupNavigation.PopupStack.Clear();
        // An exception from the app's work is printed as a crash line and the run goes on. On a
        // phone, an unhandled exception ends the app.
        main = new MainThread(e => Print("crash: " + e));
        main.Send(_ =>
        {
            Device.PlatformServices = new PlatformServices(main);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                alerts.Add(alert);
                Print($"alert {alert.Title}: {alert.Message} [{string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]");
            });
            nav = (NavigationPage)new App().MainPage;
            nav.Pushed += (s, e) => { nav.Navigation.NavigationStack[^2].SendDisappearing(); Appear(e.Page); };
            nav.Popped += (s, e) => { e.Page.SendDisappearing(); Appear(nav.CurrentPage); };
            Appear(nav);
        }, null);
        main.WaitIdle(500);
    }

    /// <summary>Takes one command, waits until the app is idle and returns what was printed.</summary>
    public string Run(string command)
    {
        int start;
        lock (log) start = log.Length;
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words[0] == "wait")
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
            else
                main.Send(_ => Do(words), null);
        }
        catch (Exception e)
        {
            Print($"? {command}: {e.Message}");
        }
        main.WaitIdle(500);
        lock (log) return log.ToString(start, log.Length - start);
    }

    /// <summary>All that was printed since the start.</summary>
    public string Printed
    {
        get { lock (log) return log.ToString(); }
    }

    public void Dispose()
    {
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        main.Stop();
    }

    void Print(string line)
    {
        lock (log) log.AppendLine(line);
        Console.WriteLine(line);
    }

    static void SetDevice(string[] words)
    {
        switch (words[0])
        {
            case "gps": CrossGeolocator.Current.IsGeolocationEnabled = words[1] == "on"; break;
            case "net": CrossConnectivity.Current.IsConnected = words[1] == "on"; break;
            case "at":
                CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position(
                    double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            default: throw new ArgumentException("unknown command; the commands: " + Commands);
        }
    }

    void Do(string[] words)
    {
        var page = Shown();
        switch (words[0])
        {
            case "show": Print(Screen(page)); break;
            case "tab":
                var tabs = (TabbedPage)nav.CurrentPage;
                var tab = tabs.Children[int.Parse(words[1]) - 1];
                if (tab == tabs.CurrentPage) break;
                tabs.CurrentPage.SendDisappearing();
                tabs.CurrentPage = tab;
                Appear(tab);
                break;
            case "row":
                var list = Find<ListView>(page).First();
                list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(int.Parse(words[1]) - 1);
                break;
            case "pin": Find<Map>(page).First().Pins[int.Parse(words[1]) - 1].SendTap(); break;
            case "press": Press(page, words[1]); break;
            case "back": nav.PopAsync(); break;
            case "yes": case "no": case "ok":
                alerts[0].SetResult(words[0] == "yes");
                alerts.RemoveAt(0);
                break;
            default: SetDevice(words); break;
        }
    }

    /// <summary>The page on screen: the top of the navigation stack, or its current tab.</summary>
    Page Shown() => nav.CurrentPage is TabbedPage tabs ? tabs.CurrentPage : nav.CurrentPage;

    void Appear(Page page)
    {
        Enable(page);
        page.SendAppearing();
    }

    static void Enable(Element element)
    {
        if (element is not Page page) return;
        page.IsPlatformEnabled = true;
        foreach (var child in ((IElementController)page).LogicalChildren)
            Enable(child);
    }

    void Press(Page page, string name)
    {
        var item = nav.CurrentPage.ToolbarItems.FirstOrDefault(t => t.Text == name);
        if (item != null)
        {
            ((IMenuItemController)item).Activate();
            return;
        }
        switch (page.FindByName<View>(name))
        {
            case Button button when button.IsVisible: ((IButtonController)button).SendClicked(); break;
            case Label label when label.IsVisible:
                foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(label);
                break;
            default: throw new ArgumentException("nothing to press by that name");
        }
    }

    static IEnumerable<T> Find<T>(Element element)
    {
        if (element is T found) yield return found;
        if (element is ListView) yield break;
        foreach (var child in ((IElementController)element).LogicalChildren)
            foreach (var inner in Find<T>(child))
                yield return inner;
    }

    string Screen(Page page)
    {
        var screen = new StringBuilder($"== {nav.CurrentPage.Title} ==\n");
        if (nav.CurrentPage is TabbedPage tabs)
            screen.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select((t, i) =>
                $"{(t == tabs.CurrentPage ? "*" : "")}{i + 1} {t.Title} ({BottomBarPageExtensions.GetTabColor(t).ToHex()})")));
        if (nav.CurrentPage.ToolbarItems.Count > 0)
            screen.AppendLine("toolbar: " + string.Join(" | ", nav.CurrentPage.ToolbarItems.Select(t => t.Text)));
        foreach (var view in Find<View>(page).Where(v => v.IsVisible))
        {
            if (view is Label label)
                screen.AppendLine($"label {label.StyleId}: {label.Text}");
            else if (view is Button button)
                screen.AppendLine($"button {button.StyleId}: {button.Text}");
            else if (view is Map map)
            {
                var region = map.VisibleRegion;
                screen.AppendLine(FormattableString.Invariant($"map: centre {region.Center.Latitude}, {region.Center.Longitude}, radius {region.Radius.Meters:0} m"));
                for (int i = 0; i < map.Pins.Count; i++)
                {
                    var pin = map.Pins[i];
                    screen.AppendLine($"pin {i + 1}: {pin.Label} | {pin.Address} | {IconName(pin.Icon)}{(pin == map.SelectedPin ? " (selected)" : "")}");
                }
            }
            else if (view is ListView list && list.ItemsSource != null)
            {
                int row = 1;
                foreach (var item in list.ItemsSource)
                {
                    var cell = (ViewCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    var texts = Find<Label>(cell.View).Where(l => l.IsVisible).Select(l => l.Text);
                    screen.AppendLine($"row {row++}: {string.Join(" | ", texts)}{(item == list.SelectedItem ? " (selected)" : "")}");
                }
            }
        }
        foreach (var popup in PopupNavigation.PopupStack)
            screen.AppendLine("popup: " + popup.GetType().Name);
        return screen.ToString().TrimEnd();
    }

    /// <summary>The app's image resource whose PNG header gives the same size as the icon's.</summary>
    static string IconName(BitmapDescriptor icon)
    {
        var app = typeof(App).Assembly;
        var size = PngSize(icon.Stream);
        return app.GetManifestResourceNames().First(name => PngSize(app.GetManifestResourceStream(name)) == size);
    }

    static long PngSize(Stream png)
    {
        var header = new byte[8];
        png.Position = 16;
        png.ReadExactly(header);
        png.Position = 0;
        return BitConverter.ToInt64(header);
    }
}

public class SystemResources : ISystemResourcesProvider
{
    /// <summary>
    /// This gives an empty dictionary, while a phone's provider fills it with the platform's text
    /// styles.
    /// </summary>
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>What Forms.Init gives Device: the main thread, timers, sizes and hashes.</summary>
class PlatformServices(MainThread main) : IPlatformServices
{
    public bool IsInvokeRequired => !main.IsCurrent;
    /// <summary>
    /// This is always Light, while a phone reports the theme the user chose.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    public string RuntimePlatform => Device.Android;
    public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
        size switch { NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, _ => 14 };
    public Color GetNamedColor(string name) => Color.Default;
    /// <summary>
    /// Every view measures as 0 by 0, while on a phone a renderer measures the native control.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(0, 0));
    /// <summary>
    /// This member and the five after it throw NotSupportedException, while the platform supplies a
    /// ticker for animations, streams from URIs, isolated storage, opening URIs and timers.
    /// </summary>
    public Ticker CreateTicker() => throw new NotSupportedException();
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public void OpenUriAction(Uri uri) => throw new NotSupportedException();
    public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    public void QuitApplication() => throw new NotSupportedException();
}
