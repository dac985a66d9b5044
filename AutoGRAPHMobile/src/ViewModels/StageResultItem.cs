/*
 * Turns stage result data from the server into rows for display. ParamStageResult holds a stage's
 * column names and its raw items. Its Init splits names written as "group\nname" into plain labels
 * and "group: name" labels, then GetItems wraps raw items in StageResultItem objects and
 * initialises each one with its parent. A numbered row has an Index of 0 or more; a row with a
 * negative Index is a summary row and is included only for cumulative cells. StageResultItem.Init
 * fills blank values with "-", chooses an icon and a tint, and builds a grouped detail list from
 * the optional names.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    public class StageResultItem
    {
        internal ParamStageResult Parent;
        internal OnClickToMapStages onClickToMap;
        /// <summary>
        /// Filled by Init; group header entries carry an empty value.
        /// </summary>
        internal List<DetailInfoItem> listDetailInfoItem = new List<DetailInfoItem>();
        /// <summary>
        /// True when the names or values are missing or their counts differ; values are then left
        /// as they came.
        /// </summary>
        internal bool IsErrorCell;

        /// <summary>
        /// Starts as AgmUtility.GetColorMatrix(1f), and Init tints it in place when the icon has a
        /// colour.
        /// </summary>
        private float[][] _matrix;
        private MobileStageResultItem _stageResultItemData;
        private int _Index;

        public StageResultItem(MobileStageResultItem stageResultItemData)
        {
            _stageResultItemData = stageResultItemData;
            _Index = _stageResultItemData.Index;
            _matrix = AgmUtility.GetColorMatrix(1f);
        }

        internal int Index { get { return _Index; } }
        internal int Status { get { return _stageResultItemData.Status; } }

        public ImageSource imageDetailIcon { get; set; }
        public float[][] RGBAWMatrix { get { return _matrix; } }
        public int IndexDisplay { get; set; }
        public bool VisibleSummary { get; set; }
        public bool VisibleIndex { get; set; }
        public bool VisibleDetailIcon { get; set; }

        /// <summary>
        /// Call once after construction, because each call appends the detail entries again. Init
        /// depends on Parent's Names and OptionalNames being set already.
        /// </summary>
        internal void Init(ParamStageResult Parent, OnClickToMapStages onClickToMap, ImageSource iamgeItemDefault)
        {
            this.Parent = Parent;
            this.onClickToMap = onClickToMap;

            var values = _stageResultItemData.Values;
            // Example: three names with two values marks the row as an error cell.
            IsErrorCell = Parent == null || Parent.Names == null || values == null || Parent.Names.Length != values.Length;

            // Index 0 is shown as 1; a negative index gives a summary row with no number and no
            // detail icon.
            if (_Index > -1)
            {
                VisibleDetailIcon = true;
                VisibleIndex = true;
                VisibleSummary = false;
                IndexDisplay = _Index + 1;
            }
            else
            {
                VisibleDetailIcon = false;
                VisibleIndex = false;
                VisibleSummary = true;
            }

            if (!string.IsNullOrEmpty(_stageResultItemData.Icon))
            {
                imageDetailIcon = AgmUtility.GetStatusIcons(_stageResultItemData.Icon, (StatusesDefinedType)_stageResultItemData.definedBy, false);

                // The tint is applied only when definedBy is not zero and a hex colour string is
                // given.
                if (_stageResultItemData.definedBy != 0 &&
                    !string.IsNullOrEmpty(_stageResultItemData.IconColor))
                {
                    var color = Color.FromHex(_stageResultItemData.IconColor);
                    AgmUtility.EditColorMatrix(_matrix, color);
                }
            }

            // Falls back to the default image when no icon name is set or GetStatusIcons returned
            // null.
            if (imageDetailIcon == null)
                imageDetailIcon = iamgeItemDefault;

            // Replaces null or empty entries in the server array itself, so ["12", "", null]
            // becomes ["12", "-", "-"] and GetValues returns the filled array.
            if (!IsErrorCell)
                for (int i = 0; i < values.Length; i++)
                {
                    var s = values[i];
                    values[i] = string.IsNullOrEmpty(s) ? "-" : s;
                }

            var optionalValues = _stageResultItemData.OptionalValues;
            // Detail entries are built only when the optional names and values have equal length;
            // otherwise the list stays empty.
            if (Parent.OptionalNames != null && optionalValues != null && optionalValues.Length == Parent.OptionalNames.Length)
            {
                var strGroupName = string.Empty;
                for (int i = 0; i < Parent.OptionalNames.Length; i++)
                {
                    // Example: "Fuel\nStart", "Fuel\nEnd", "Mileage" give a FUEL header, then
                    // Start, End and Mileage. A header is added only when the group differs from
                    // the last group seen, and parts after the second line are ignored.
                    var str = Parent.OptionalNames[i].Split('\n');
                    if (str.Length > 1)
                    {
                        if (strGroupName != str[0])
                        {
                            strGroupName = str[0];
                            listDetailInfoItem.Add(new DetailInfoItem(strGroupName.ToUpper(), string.Empty, true));
                        }
                        listDetailInfoItem.Add(new DetailInfoItem(str[1], optionalValues[i], false));
                    }
                    else
                    {
                        listDetailInfoItem.Add(new DetailInfoItem(Parent.OptionalNames[i], optionalValues[i], false));
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to the current local time when there is no first location; GetEndDate does
        /// the same for the last location.
        /// </summary>
        internal DateTime GetStartDate()
        {
            if (_stageResultItemData.FirstLocation != null)
                return _stageResultItemData.FirstLocation.DT;
            else return DateTime.Now;
        }

        internal DateTime GetEndDate()
        {
            if (_stageResultItemData.LastLocation != null)
                return _stageResultItemData.LastLocation.DT;
            else return DateTime.Now;
        }

        /// <summary>
        /// Returns 0 when there is no first location, as GetLng does.
        /// </summary>
        internal double GetLat()
        {
            if (_stageResultItemData.FirstLocation != null)
                return _stageResultItemData.FirstLocation.Lat;
            else return 0;
        }

        internal double GetLng()
        {
            if (_stageResultItemData.FirstLocation != null)
                return _stageResultItemData.FirstLocation.Lng;
            else return 0;
        }

        internal string[] GetValues()
        {
            return _stageResultItemData.Values;
        }
    }

    /// <summary>
    /// One line of the detail list: a key and value pair, or a group header with IsHeader true and
    /// an empty value.
    /// </summary>
    internal class DetailInfoItem
    {
        internal bool IsHeader;
        internal DetailInfoItem(string key, string value, bool IsHeader)
        {
            this.key = key;
            this.value = value;
            this.IsHeader = IsHeader;
        }

        public string key { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Describes one stage's table: its column names, optional detail names, fuel summary values
    /// and raw items. Only Init sets Items and the label arrays.
    /// </summary>
    internal class ParamStageResult
    {
        internal StageResultItem[] Items;
        internal string NameStage;
        internal string[] Names;
        internal string[] OptionalNames;
        internal string[] strNames;
        internal string[] strGroupNames;
        internal StageFuelInfo FirstLevel;
        internal StageFuelInfo LastLevel;
        internal string FuelUps;
        internal string FuelDowns;

        private MobileStageResultItem[] _ItemsData;

        /// <summary>
        /// A null or empty Caption falls back to NameStage for Name.
        /// </summary>
        internal ParamStageResult(MobileStageResultItem[] arrayItems, string Caption, string NameStage, string[] Names, string[] OptionalNames,
            StageFuelInfo FirstLevel, StageFuelInfo LastLevel, string FuelUps, string FuelDowns)
        {
            this.OptionalNames = OptionalNames;
            this.Names = Names;
            if (string.IsNullOrEmpty(Caption))
                Name = NameStage;
            else
                Name = Caption;

            this.NameStage = NameStage;
            _ItemsData = arrayItems;
            this.FirstLevel = FirstLevel;
            this.LastLevel = LastLevel;
            this.FuelUps = FuelUps;
            this.FuelDowns = FuelDowns;
        }
        /// <summary>
        /// Copies the settings and the reference to the raw items array, but not Items, strNames or
        /// strGroupNames, so the copy needs its own Init.
        /// </summary>
        internal ParamStageResult(ParamStageResult paramStageResult)
        {
            OptionalNames = paramStageResult.OptionalNames;
            Names = paramStageResult.Names;
            Name = paramStageResult.Name;
            NameStage = paramStageResult.NameStage;
            _ItemsData = paramStageResult._ItemsData;
            FirstLevel = paramStageResult.FirstLevel;
            LastLevel = paramStageResult.LastLevel;
            FuelUps = paramStageResult.FuelUps;
            FuelDowns = paramStageResult.FuelDowns;
        }

        public string Name { get; set; }

        /// <summary>
        /// Builds strNames and strGroupNames in parallel with Names and then builds the rows.
        /// Example: "Fuel\nStart" gives "Start" and "Fuel: Start", and "Mileage" gives "Mileage" in
        /// both arrays.
        /// </summary>
        internal void Init(OnClickToMapStages onClickToMap, ImageSource iamgeItemDefault, bool IsCumulativeCell)
        {
            if (Names != null)
            {
                strNames = new string[Names.Length];
                strGroupNames = new string[Names.Length];
                var strGroupName = string.Empty;
                for (int i = 0; i < Names.Length; i++)
                {
                    var str = Names[i].Split('\n');
                    if (str.Length > 1)
                    {
                        if (strGroupName != str[0])
                        {
                            strGroupName = str[0];
                        }
                        strGroupNames[i] = $"{strGroupName}: {str[1]}";
                        strNames[i] = str[1];
                    }
                    else
                    {
                        strNames[i] = Names[i];
                        strGroupNames[i] = Names[i];
                    }
                }
            }

            // The rows are built after the labels, and each row's Init reads Names and
            // OptionalNames from this object.
            Items = GetItems(onClickToMap, iamgeItemDefault, IsCumulativeCell);
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no data or no item passes the filter.
        /// Example: indexes [-1, 0, 1] give 2 rows when IsCumulativeCell is false and 3 when it is
        /// true.
        /// </summary>
        internal StageResultItem[] GetItems(OnClickToMapStages onClickToMap, ImageSource iamgeItemDefault, bool IsCumulativeCell)
        {
            if (_ItemsData != null && _ItemsData.Length > 0)
            {
                var list = new List<StageResultItem>(_ItemsData.Length);
                for (int i = 0; i < _ItemsData.Length; i++)
                {
                    var itemData = _ItemsData[i];
                    if (IsCumulativeCell || itemData.Index > -1)
                    {
                        var item = new StageResultItem(itemData);
                        item.Init(this, onClickToMap, iamgeItemDefault);
                        list.Add(item);
                    }
                }
                return list.Count > 0 ? list.ToArray() : null;
            }
            else
                return null;
        }
    }
}
