/*
 * Request body pairing tokengcm with tokengcmold, plus deviceId and pushServerType, which ToString
 * emits as JSON.
 */
namespace AutoGRAPHMobile.Server.SendToServer
{
    public class TokenGcmSerializeClass : BaseSerializeClass
    {
        public string token;
        public string tokengcm;
        public string tokengcmold;
        public string deviceId;
        public int pushServerType;
    }
}
