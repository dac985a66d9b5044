using System;
using System.Collections.Generic;
using System.Linq;

namespace XamarinLibrary.Dependency
{
    public class PingResult
    {
        public string Host { get; set; }

        /// <summary>Echo requests sent.</summary>
        public int Sent { get; set; }

        /// <summary>Round-trip times in ms of the replies; null when the host could not be pinged.</summary>
        public List<long> Results { get; set; }

        /// <summary>Why the ping failed, when it did.</summary>
        public string Error { get; set; }

        public override string ToString()
        {
            if (Results == null)
                return $"{Host}: {Error ?? "no result"}";
            var text = $"{Host}: {Results.Count}/{Sent} replies";
            if (Results.Count > 0)
                text += $", min/avg/max {Results.Min()}/{Results.Average():0}/{Results.Max()} ms";
            return text;
        }
    }

    public interface IPingManager
    {
        /// <summary>Pings domain's host in the background; onResult gets the outcome.</summary>
        void GetPing(string domain, Action<PingResult> onResult);
    }
}
