/*
 * Login request body; the inherited ToString writes these fields as JSON keys spelled exactly as
 * declared.
 */
namespace AutoGRAPHMobile.Server.SendToServer
{
    public class ApiMobileLoginModel: BaseSerializeClass
    {
        public string login;
        public string pass;
        public int utcoffset;
        public int carCount;
        public string locale;
        public string token2fa;
        public string userCode;
        public string deviceId;
    }
}
