using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidPingManager : IPingManager
    {
        private const int Count = 4;
        private const int TimeoutMs = 2000;

        /// <summary>
        /// Sends four echo requests to the host of domain (a URL or a bare host name) off the UI
        /// thread; onResult gets the round-trip times of the replies on the UI thread. Results is
        /// null when the ping itself failed (unknown host, no network).
        /// </summary>
        public void GetPing(string domain, Action<PingResult> onResult)
        {
            var host = Uri.TryCreate(domain, UriKind.Absolute, out var uri) ? uri.Host : domain;

            Task.Run(() =>
            {
                var result = new PingResult { Host = host, Sent = Count };
                try
                {
                    var results = new List<long>();
                    using (var ping = new Ping())
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            var reply = ping.Send(host, TimeoutMs);
                            if (reply.Status == IPStatus.Success)
                                results.Add(reply.RoundtripTime);
                        }
                    }
                    result.Results = results;
                }
                catch (Exception ex)
                {
                    result.Error = ex.GetBaseException().Message;
                }

                Device.BeginInvokeOnMainThread(() => onResult(result));
            });
        }
    }
}
