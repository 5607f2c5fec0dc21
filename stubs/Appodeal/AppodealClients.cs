// Stand-in for the Appodeal ads plugin: only the client types AppodealAdsClientFactory names; no ad service.
namespace AppodealAds.Unity.Common
{
    public interface IAppodealAdsClient
    {
    }
}

namespace AppodealAds.Unity.Android
{
    public class AndroidAppodealClient : AppodealAds.Unity.Common.IAppodealAdsClient
    {
    }
}

namespace AppodealAds.Unity.IOS
{
    public class AppodealAdsClient : AppodealAds.Unity.Common.IAppodealAdsClient
    {
    }
}
