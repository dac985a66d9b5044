/*
 * Request body of id, sd, ed and token, which ToString emits as JSON.
 */
using System;

namespace AutoGRAPHMobile.Server.SendToServer
{
    public class InfoSerializeClass : BaseSerializeClass
    {
        public Int64 id;
        public string sd;
        public string ed;
        public string token;
    }
}
