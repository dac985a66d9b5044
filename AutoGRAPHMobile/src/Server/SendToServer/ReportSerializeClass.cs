/*
 * Report request body; tripSplitterIndex is nullable, so when unset it is written as JSON null
 * under default settings.
 */
namespace AutoGRAPHMobile.Server.SendToServer
{
    public class ReportSerializeClass : BaseSerializeClass
    {
        public string token;
        public int id;
        public string ids;
        public string sd;
        public string ed;
        public int? tripSplitterIndex;
        public int format;
        public string reportID;
    }
}
