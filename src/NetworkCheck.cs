using Plugin.Connectivity;

namespace MyGoogleMaps
{
    /// <summary>
    /// Reports only that a connection exists, not that the service answers.
    /// </summary>
    public class NetworkCheck
    {
        //метод будет проверять есть ли на девайсе подключение
        public static bool isInternet()
        {
            //запрашиваем у плагина
            if (CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
