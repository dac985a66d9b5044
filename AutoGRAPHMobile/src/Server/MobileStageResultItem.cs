/*
 * One node of a stage-result tree as the server sends it, with values, start and end points, and
 * nested Items. LoaderDetail copies Items, Caption, Name, Names, OptionalNames and the fuel fields
 * into ParamStageResult.
 */
using System;

namespace AutoGRAPHMobile.Server
{
    public class MobileStageResultItem
    {
        public string[] Splitters { get; set; }
        public int Index { get; set; }
        public int Status { get; set; }
        public string Icon { get; set; }
        public string IconColor { get; set; }
        public int definedBy { get; set; }
        public String Name { get; set; }
        public String Caption { get; set; }
        public PNT FirstLocation { get; set; }
        public PNT LastLocation { get; set; }
        public String[] Values { get; set; }
        public String[] OptionalValues { get; set; }
        public MobileStageResultItem[] Items { get; set; }

        //  Для накопительной строки
        public String[] Names { get; set; }
        public String[] OptionalNames { get; set; }
        public String FuelUps { get; set; }
        public String FuelDowns { get; set; }
        public StageFuelInfo FirstLevel { get; set; }
        public StageFuelInfo LastLevel { get; set; }
    }

    public class PNT
    {
        public int ID { get; set; }
        public double Distance { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        /// <summary>
        /// When read through GetDetails, DT has already been converted to local time by that
        /// method's serializer settings.
        /// </summary>
        public DateTime DT { get; set; }
    }
}
