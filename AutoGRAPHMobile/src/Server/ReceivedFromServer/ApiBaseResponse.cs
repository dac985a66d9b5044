/*
 * Plain data classes that Newtonsoft.Json fills from server JSON replies, matching public fields
 * by name; the JsonConverter attribute on VehicleData shows that library in use. MobileLoginResult
 * carries lists of OrganizationData, MapData, NameItem and MobileReportItem. VehicleData carries
 * LastPositionStatus, JStageModuleInfo and NameItem arrays. StageResultData holds
 * MobileStageResultItem rows that point to PNT and StageFuelInfo. JStageModuleInfo,
 * LastOnlineItem, MobileStageResultItem and MobileReportItem each hold an array of their own type,
 * so they form trees of any depth.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace AutoGRAPHMobile.Server.ReceivedFromServer
{
    /// <summary>
    /// Members are numbered 0 to 5 in the order written, so reordering them changes what a numeric
    /// Type2FA from the server means.
    /// </summary>
    public enum TwoFA
    {
        Off, Push, SMS, Mail, FIDO, GoogleAuth
    }

    /// <summary>
    /// Collection fields stay null when the reply omits them, and Type2FA falls back to Off, which
    /// is value 0.
    /// </summary>
    public class MobileLoginResult
    {
        public bool ok;
        public string msg;
        public string token;
        public int DefaultOrgID;
        public string DefaultOrgName;
        public int UserID;
        public string UserName;
        public List<OrganizationData> Orgs;
        public List<MapData> MapNames;
        public string Version;
        public NameItem[] ReportFormats;
        public MobileReportItem[] ReportTemplates;
        public string Token2FA;
        public TwoFA Type2FA;
    }

    public sealed class LastPositionStatus
    {
        public bool descVisible;
        public int definedBy;
        public int addValueType;
        public string description;
        public string parmAlias;
        public string parmName;
        public string value;
        public string name;
        public string image;
        public string imageOnlyName;
        public string imageColor;
        public string color;
    }

    public class JStageModuleInfo
    {
        public string Name;
        public string Parm;
        public bool Grp;
        public bool Mask;
        public string Cap;
        public string Img;
        public bool IsTank;
        /// <summary>
        /// Child modules of the same type; a leaf has null or an empty array here.
        /// </summary>
        public JStageModuleInfo[] Items;
    }
    
    public class LastOnlineItem
    {
        public string Name;
        public string Caption;
        public string imageName;
        public string ImageColor;
        public int definedBy;
        public string Value;
        public LastOnlineItem[] Items;
    }

    /// <summary>
    /// Values run from 0 to 10 in declared order, so inserting or moving a member shifts every
    /// later number.
    /// </summary>
    public enum StatusesDefinedType
    {
        Condition, Value, Device, GeoFence, Driver, Implement, Route, GeoFenceType, StatusType, Bits, Task
    }

    public class VehicleGroupData
    {
        public string Name;
        public Int64 ID;

        public int TotalObjects;
    }

    public class VehicleData
    {
        public string Name;
        public string VRN;
        public Int64 ID;
        public int Serial;
        public int State;
        public string Icon;
        public string Color;
        public string Backlayer;
        public string BacklayerColor;
        /// <summary>
        /// LastDT is parsed by CarDateTimeConverter instead of Json.NET's default date handling.
        /// </summary>
        [JsonConverter(typeof(CarDateTimeConverter))]
        public DateTime LastDT;
        public string LastAddr;
        public int LastAddrDist;
        public string LastAddrSource;
        public int r;
        public string DTDiff;
        public LastPositionStatus[] statuses;
        public JStageModuleInfo[] Stages;
        /// <summary>
        /// Lat and Lng are nullable, so a missing position stays null instead of becoming
        /// coordinates 0,0.
        /// </summary>
        public double? Lat;
        public double? Lng;
        public NameItem[] Splitters;
        public int StateColor;
        /// <summary>
        /// A reply without Speed keeps -1, which sets it apart from a real reported 0.
        /// </summary>
        public double Speed = -1;
    }

    public class OrganizationData
    {
        public int ID;
        public string Name;
        public int TotalCars;
        public bool IsOwner;
        public bool State;
    }

    public class StageFuelInfo
    {
        public string Name;
        public string Level;
    }

    /// <summary>
    /// One result row; Items nests child rows, and FirstLocation and LastLocation stay null when
    /// absent.
    /// </summary>
    public class MobileStageResultItem
    {
        public string[] Splitters;
        public int Index;

        public int Status;
        public string Icon;
        public string IconColor;
        public int definedBy;

        public string Name;
        public string Caption;

        public PNT FirstLocation;
        public PNT LastLocation;
        public string[] Values;
        public string[] OptionalValues;

        public MobileStageResultItem[] Items;

        public string[] Names;
        public string[] OptionalNames;

        public string FuelUps;
        public string FuelDowns;
        public StageFuelInfo FirstLevel;
        public StageFuelInfo LastLevel;
    }

    public class NameItem
    {
        public int ID;
        public string Name;
    }

    public class StageResultData
    {
        public string Name;
        public string[] Names;
        public string[] OptionalNames;
        public MobileStageResultItem[] Items;
    }

    public class MapData
    {
        public string value;
        public string id;
    }

    public class MobileReportItem
    {
        public string ID;
        public string Name;
        /// <summary>
        /// Childs makes report templates a tree that can be walked recursively.
        /// </summary>
        public MobileReportItem[] Childs;
    }

    public class ResultSetTokenGcm
    {
        public bool ok;
        public string msg;
    }

    public class PNT
    {
        public int ID;
        public double Distance;
        public double Lat;
        public double Lng;
        /// <summary>
        /// DT is not nullable, so a missing value becomes DateTime.MinValue.
        /// </summary>
        public DateTime DT;
    }

    public class VirtualTree
    {
        public string Icon;
        public int GroupID;
        public int ID;
        public string Name;
    }

    /// <summary>
    /// Each contact field is an array, so one partner can list several entries of a kind.
    /// </summary>
    public class PartnerInfo
    {
        public string[] logo;
        public string[] tel;
        public string[] mail;
        public string[] link;
        public string[] skype;
        public string[] time;
        public string[] fax;
        public string name;

    }
}
