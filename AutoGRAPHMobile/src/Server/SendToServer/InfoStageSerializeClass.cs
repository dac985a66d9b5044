/*
 * Same fields as InfoSerializeClass plus stageName and isGroup, where isGroup is written as JSON
 * true or false.
 */
using System;

namespace AutoGRAPHMobile.Server.SendToServer
{
    public class InfoStageSerializeClass : BaseSerializeClass
    {
        public Int64 id;
        public string sd;
        public string ed;
        public string token;
        public string stageName;
        public bool isGroup;
    }
}
