/*
 * Search request body with idc, value and token, which ToString emits as JSON.
 */
namespace AutoGRAPHMobile.Server.SendToServer
{
    public class FindSerializeClass : BaseSerializeClass
    {
        public int idc;
        public string value;
        public string token;
    }
}
