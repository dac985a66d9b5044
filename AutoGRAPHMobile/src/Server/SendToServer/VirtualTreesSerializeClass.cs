/*
 * Request body of id and token; id is an int here, unlike the Int64 ids of several other request
 * classes.
 */
namespace AutoGRAPHMobile.Server.SendToServer
{
    public class VirtualTreesSerializeClass : BaseSerializeClass
    {
        public int id;
        public string token;
    }
}
