/*
 * Gives each request class a ToString that returns its JSON.
 */
using Newtonsoft.Json;

namespace AutoGRAPHMobile.Server.SendToServer
{
    public class BaseSerializeClass
    {
        public override string ToString()
        {
            // Serializing this uses the runtime type, so subclass fields are included.
            return JsonConvert.SerializeObject(this);
        }
    }
}
