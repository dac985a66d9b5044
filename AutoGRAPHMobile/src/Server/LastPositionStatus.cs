/*
 * Holds one status entry as settable properties with no behaviour. No JsonProperty attributes
 * rename them, so each keeps its lower-case name as written.
 */
using Newtonsoft.Json;

namespace AutoGRAPHMobile.Server
{
    public sealed class LastPositionStatus
    {
        public string parmName { get; set; }
        public string parmAlias { get; set; }
        public int addValueType { get; set; }
        public string value { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public string color { get; set; }
        public string description { get; set; }
        public bool descVisible { get; set; }
        public int definedBy { get; set; }
        public string imageColor { get; set; }
    }
}
