/*
 * An empty class that declares no members and holds no data.
 */
namespace MyGoogleMaps.Helper
{
    public class HtmlAttribution
    {
    }
}
