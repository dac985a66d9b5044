/*
 * Describes one module node that Json.NET reads and writes under the listed property names. Items
 * holds child nodes of the same type, so a response forms a tree of any depth.
 */
using Newtonsoft.Json;

namespace AutoGRAPHMobile.Server
{
    public class JStageModuleInfo
    {
        [JsonProperty(PropertyName = "Name")]
        public string Name;
        [JsonProperty(PropertyName = "Parm")]
        public string Parm;
        [JsonProperty(PropertyName = "Grp")]
        public bool Grp;
        [JsonProperty(PropertyName = "Mask")]
        public bool Mask;
        [JsonProperty(PropertyName = "Cap")]
        public string Cap;
        [JsonProperty(PropertyName = "Img")]
        public string Img;
        [JsonProperty(PropertyName = "IsTank")]
        public bool IsTank;

        [JsonProperty(PropertyName = "Items")]
        public JStageModuleInfo[] Items;
    }
}
