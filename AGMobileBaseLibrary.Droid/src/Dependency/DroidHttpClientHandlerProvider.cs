/*
 * Registers itself with the Xamarin.Forms dependency service so that shared code asking for a
 * native HTTP client handler gets a new AndroidClientHandler from each Get call.
 */
using Android.Net.Http;
using AutoGRAPHMobile.Dependency;
using Xamarin.Android.Net;
using Xamarin.Forms;

namespace AGMobileBaseLibrary.Droid.Dependency
{
    public class DroidHttpClientHandlerProvider : INativeHttpClientHandlerProvider
    {
        public static void InitDependency()
        {
          DependencyService.Register<INativeHttpClientHandlerProvider, DroidHttpClientHandlerProvider>();
        }

        public System.Net.Http.HttpClientHandler Get()
        {
              return new AndroidClientHandler();
        }
    }
}
