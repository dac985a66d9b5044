/*
 * Smallest request body: just id and token, which ToString emits as JSON.
 */
using System;

namespace AutoGRAPHMobile.Server.SendToServer
{
    public class LastInfoSerializeClass : BaseSerializeClass
    {
        public Int64 id;
        public string token;
    }
}
