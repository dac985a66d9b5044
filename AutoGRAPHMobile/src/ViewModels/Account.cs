/*
 * Wraps a server login result together with the domain, login and password used for it. The
 * constructor parses the server version string once and turns it into feature flags by comparing
 * it against fixed version thresholds. It also converts the raw organization and map records into
 * Organization and Map wrappers. Account starts with the login's default organization selected.
 * The wrappers define equality so that list lookups can match items by id, or by name and value.
 */
using AutoGRAPHMobile.Server;
using System;
using System.Collections.Generic;

namespace AutoGRAPHMobile.ViewModels
{
    class Account
    {
        internal string MapsStrLog { get; private set; }
        internal int userId { get { return accountBase.userId; } }
        internal string userName { get { return accountBase.userName; } }
        internal string versionString { get { return accountBase.versionString; } }
        internal string token { get { return accountBase.token; } }
        internal bool IsCommercialVersion { get; private set; }

        internal List<Map> maps;
        internal List<Organization> organizations;
        internal MobileLoginResult accountBase;
        internal PartnerInfo partnerInfo;
        internal string strDomain, strLogin, strPassword;
        internal bool IsStagesCar, IsCarFocus, IsContour, IsShowStages, IsStrAddress;
        internal int currentIdOrg = -1;
        internal string currentOrgName = string.Empty;
        /// <summary>
        /// The constructor never sets a group, so currentIdGr stays -1 and currentGrName stays
        /// empty until they are assigned later.
        /// </summary>
        internal long currentIdGr = -1;
        internal string currentGrName = string.Empty;
        internal System.Version versionServer;

        internal Account(MobileLoginResult accountBase, PartnerInfo partnerInfo, string strDomain, string strLogin, string strPassword)
        {
            this.accountBase = accountBase;
            this.partnerInfo = partnerInfo;
            this.strDomain = strDomain;
            this.strLogin = strLogin;
            this.strPassword = strPassword;
            currentIdOrg = accountBase.defaultOrganizationId;
            currentOrgName = accountBase.defaultOrganizationName;

            // System.Version throws when versionString is null or is not of the form
            // major.minor[.build[.revision]], so a malformed value makes the whole constructor
            // fail.
            versionServer = new System.Version(accountBase.versionString);

            // Each flag needs a version strictly greater than its threshold. A server at
            // 2018.4.9.0 leaves IsStagesCar false, while 2018.4.9.1 sets it. A three-part string
            // such as "2018.4.9" parses with revision -1 and also compares below the threshold.
            IsStagesCar = versionServer > new System.Version(2018, 04, 09, 0);
            IsCarFocus = versionServer > new System.Version(2018, 10, 12, 0);
            IsContour = versionServer > new System.Version(2019, 03, 5, 0);
            IsShowStages = versionServer > new System.Version(2019, 05, 15, 0);
            IsStrAddress = versionServer > new System.Version(2019, 08, 27, 0);
            // This is the only check that uses >=, so a server at exactly 2021.1.1.0 already
            // counts as commercial.
            IsCommercialVersion = versionServer >= new Version(2021, 1, 1, 0);

            List<OrganizationData> tempOrganizations = accountBase.organizations;

            // A null list from the server stays null here rather than becoming an empty list, so
            // readers of organizations and maps must check for null.
            organizations = tempOrganizations != null ? new List<Organization>(tempOrganizations.Count) : null;

            if (tempOrganizations != null)
            {
                for (int i = 0; i < tempOrganizations.Count; i++)
                {
                    organizations.Add(new Organization(tempOrganizations[i]));
                }
            }

            List<MapData> tempMaps;

            MapsStrLog = string.Empty;

            tempMaps = accountBase.maps;

            maps = tempMaps != null ? new List<Map>(tempMaps.Count) : null;

            if (tempMaps != null)
            {
                for (int i = 0; i < tempMaps.Count; i++)
                {
                    MapData info = tempMaps[i];

                    maps.Add(new Map(info));
                    // Builds a log line of map names, each followed by ";" and separated by
                    // spaces. Maps named A and B give "A; B;". With no maps the line stays empty.
                    if (i > 0)
                        MapsStrLog += $" {info.name};";
                    else
                        MapsStrLog += $"{info.name};";
                }
            }
        }
    }

    /// <summary>
    /// Equals and GetHashCode both use only organizationData.id, so two wrappers with the same id
    /// match in lists even if their names differ.
    /// </summary>
    class Organization
    {
        internal OrganizationData organizationData;

        public Organization(OrganizationData organizationData)
        {
            this.organizationData = organizationData;
            // The file name converts implicitly to a file-based ImageSource.
            this.image = "GlobeOrg.png";
        }

        public string name
        {
            get { return organizationData.name; }
        }

        public Xamarin.Forms.ImageSource image { get; set; }

        public override bool Equals(object obj)
        {
            Organization item = obj as Organization;

            return item != null && item.organizationData.id == this.organizationData.id;
        }

        public override string ToString()
        {
            return organizationData.name;
        }

        public override int GetHashCode()
        {
            return organizationData.id;
        }
    }

    class Map
    {
        internal MapData mapData;

        public Map(MapData mapData)
        {
            this.mapData = mapData;
            this.image = "GlobeMap.png";
        }

        public string name
        {
            get { return mapData.name; }
        }

        public Xamarin.Forms.ImageSource image { get; set; }

        public override string ToString()
        {
            return mapData.name;
        }

        public override int GetHashCode()
        {
            // The hash uses value alone while Equals also compares the name. Maps that are equal
            // always share a value, which keeps hashing consistent with equality.
            return mapData.value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Map map = obj as Map;

            // Names are compared case-insensitively through ToLower, but values must match
            // exactly.
            return map != null && map.mapData.name.ToLower() == this.mapData.name.ToLower() && map.mapData.value == this.mapData.value;
        }

        /// <summary>
        /// Matches on value alone and ignores the name, unlike Equals.
        /// </summary>
        internal bool CompareValue(string value)
        {
            return mapData.value == value;
        }
    }
}
