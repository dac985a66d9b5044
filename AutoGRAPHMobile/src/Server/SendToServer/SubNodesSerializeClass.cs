/*
 * Request body of id, nodeType and token, which the inherited ToString turns into JSON.
 */
using System;

namespace AutoGRAPHMobile.Server.SendToServer
{
    public class SubNodesSerializeClass : BaseSerializeClass
    {
        public Int64 id;
        public int nodeType;
        public string token;
    }
}
