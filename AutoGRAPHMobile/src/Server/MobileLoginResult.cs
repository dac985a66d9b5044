/*
 * Describes the JSON shapes of the login answer and of the organization, map, report and
 * partner-info data nested in or alongside it. MobileLoginResult is what LoaderAccount
 * deserializes the login body into, and PartnerInfo is the type it receives from GetPartnerInfo.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace AutoGRAPHMobile.Server
{
    class MobileLoginResult
    {
        /// <summary>
        /// The attributes are required because these fields are internal, and Newtonsoft binds
        /// non-public members only when they are marked; an unmarked field would keep its default
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "ok")]
        internal bool ok;
        [JsonProperty(PropertyName = "msg")]
        internal string msg;
        [JsonProperty(PropertyName = "token")]
        internal string token;
        [JsonProperty(PropertyName = "DefaultOrgID")]
        internal int defaultOrganizationId;
        [JsonProperty(PropertyName = "DefaultOrgName")]
        internal string defaultOrganizationName;
        [JsonProperty(PropertyName = "UserID")]
        internal int userId;
        [JsonProperty(PropertyName = "UserName")]
        internal string userName;
        [JsonProperty(PropertyName = "Orgs")]
        internal List<OrganizationData> organizations;
        [JsonProperty(PropertyName = "MapNames")]
        internal List<MapData> maps;
        /// <summary>
        /// The empty default is parsed as a Version by LoaderAccount; if the field is missing, that
        /// parse throws, and the login ends with an error.
        /// </summary>
        [JsonProperty(PropertyName = "Version")]
        internal string versionString = "";
        //  Reports
        [JsonProperty(PropertyName = "ReportFormats")]
        internal NameItem[] ReportFormats;
        [JsonProperty(PropertyName = "ReportTemplates")]
        internal MobileReportItem[] ReportTemplates;
        //  2FA
        [JsonProperty(PropertyName = "Token2FA")]
        internal String Token2FA;
        /// <summary>
        /// Any value other than TwoFA.Off means a second factor is needed, and the token must then
        /// be sent back.
        /// </summary>
        [JsonProperty(PropertyName = "Type2FA")]
        internal TwoFA Type2FA; 
    }

    
    /// <summary>
    /// These public classes have no attributes, so their fields bind by name, which Newtonsoft
    /// matches case-insensitively by default; Childs nests the same type to form a tree.
    /// </summary>
    public class MobileReportItem
    {
        public String ID;
        public String Name;
        public MobileReportItem[] Childs;
    }
    public class NameItem
    {
        public Int32 ID;
        public String Name;
    }
    class MapData
    {
        /// <summary>
        /// The JSON "value" is stored in name and the JSON "id" in value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        internal string name;
        [JsonProperty(PropertyName = "id")]
        internal string value;
    }
    class OrganizationData
    {
        [JsonProperty(PropertyName = "ID")]
        internal int id;
        [JsonProperty(PropertyName = "Name")]
        internal string name;
        [JsonProperty(PropertyName = "TotalCars")]
        internal int totalCars;
        [JsonProperty(PropertyName = "IsOwner")]
        internal bool owner;
        [JsonProperty(PropertyName = "State")]
        internal bool state;
    }
    class PartnerInfo
    {
        /// <summary>
        /// PartnerInfo's fields are public, so they bind by name without attributes; each field
        /// except name holds an array of strings.
        /// </summary>
        public String[] logo;
        public String[] tel;
        public String[] mail;
        public String[] link;
        public String[] skype;
        public String[] time;
        public String[] fax;
        public String name;
    }
}
