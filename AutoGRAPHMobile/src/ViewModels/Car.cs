/*
 * Turns one server vehicle record, or an error message, into the values a vehicle list row binds
 * to: name, speed and address labels, icon, colours, a brightness/tint matrix, status icons and an
 * optional stage list. The constructors copy only the name, billing marker, address and
 * time-difference text. InitCarBase then uses the account's feature flags to fill in everything
 * else, and it can turn billing off for a vehicle that has never reported. IsStrAddress decides
 * how the address is formatted, and IsStagesCar decides whether stages are built. GetAllNameStages
 * and GetAllNameStagesString walk the same two-level stage tree as InitCarBase.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    /// <summary>
    /// Vehicle row. It is built from server data or from a parse error message, and InitCarBase
    /// must run before the display properties are set.
    /// </summary>
    public class Car : CarBase
    {
        /// <summary>
        /// Null only for the error placeholder; id, gosNumber, GetLat, GetLng, GetLocalLastTime and
        /// the stage-name methods all fall back to empty, zero or null values in that case.
        /// </summary>
        public VehicleData vehicleData;

        internal bool IsErrorParse;
        internal string msgErrorParse = string.Empty;
        /// <summary>
        /// Stays null when the server sends no statuses; otherwise it holds only the statuses whose
        /// icon could be resolved.
        /// </summary>
        internal PropImageStatus[] arrayIsStatuses;
        /// <summary>
        /// Left null unless stages exist, the account allows them and at least one second-level
        /// item was found.
        /// </summary>
        internal BaseDetail[] arrayExternalStages;

        private string _name;
        private int _r;
        private string _address;
        private string _DTDiff;
        /// <summary>
        /// Null until InitCarBase runs; both of its branches assign a fresh matrix here before any
        /// tint is applied.
        /// </summary>
        private float[][] _matrix;

        public Car(VehicleData vehicleData)
        {
            this.vehicleData = vehicleData;
            _name = vehicleData.name;
            // r == 1 marks billing as disabled; IsEnabledBilling tests exactly that.
            _r = vehicleData.r;
            _address = vehicleData.address;
            _DTDiff = vehicleData.DTDiff;
        }

        /// <summary>
        /// Error placeholder: no vehicleData, so id is 0 and billing is disabled.
        /// </summary>
        public Car(string strError)
        {
            vehicleData = null;
            _name = AGResources.StringError;
            _r = 1;
            _address = strError;
            _DTDiff = string.Empty;
            IsErrorParse = true;
            msgErrorParse = strError;

            // Uses the same single space that SetSpeedLabel writes for no data, so the placeholder
            // has a speed label even before InitCarBase.
            this.speedLabelText = " ";
        }

        private const int CAR_EMPTY_ID = 0;

        public string name { get { return this._name; } }
        public long id { get { return vehicleData != null ? vehicleData.id : CAR_EMPTY_ID; } }
        public string speedLabelText { get; set; }
        public string addressLabelText { get; set; }
        public ImageSource imageCarIcon { get; set; }
        public Color colorDTDiff { get; set; }
        public Color colorSpeed { get; set; }
        public Color colorTextName { get; set; }
        public string gosNumber { get { return vehicleData != null ? vehicleData.gosNumber : string.Empty; } }
        public bool gosNumberTable { get; set; }
        public float[][] RGBAWMatrix { get { return _matrix; } }
        public PropImageStatus[] ImageStatuses { get { return arrayIsStatuses; } }
        public string DTDiff { get { return _DTDiff; } }

        public override string ToString()
        {
            // Falls back to CAR_EMPTY_ID in the same way as the id property, so a placeholder
            // prints ID: 0.
            return string.Format("Name: \"{0}\" ID: {1:d}", _name, vehicleData != null ? vehicleData.id : CAR_EMPTY_ID);
        }

        internal bool IsEnabledBilling()
        {
            return _r != 1;
        }

        internal override void InitCarBase(Account account, ManagerCarCellEvent managerEvent)
        {
            // The base class is initialised first, before any of this class's display values are
            // set.
            base.InitCarBase(account, managerEvent);

            if (vehicleData != null)
            {
                // The plate-number flag is set only on tablets and only when a plate number
                // exists; phones always get false.
                if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet && !string.IsNullOrEmpty(vehicleData.gosNumber))
                {
                    this.gosNumberTable = true;
                }
                else
                {
                    this.gosNumberTable = false;
                }

                // A vehicle that has never reported is switched to billing-disabled with a "no
                // data" error, and is then rendered greyed.
                if (vehicleData.lastTime == DateTime.MinValue && _r != 1)
                {
                    _r = 1;
                    IsErrorParse = true;
                    msgErrorParse = AGResources.StringNoData;
                }

                // Read after the never-reported check, so a vehicle that was just switched to r =
                // 1 is treated as not billed below.
                var IsBilling = IsEnabledBilling();

                // Formatting with distance and source happens only on older servers and for billed
                // vehicles; otherwise the raw address is shown.
                SetAddressLabel(this._address, vehicleData.lastAddressDist, vehicleData.lastAddressSource, IsBilling, account.IsStrAddress);

                // The integer is cast without a range check, so an unknown value reaches the
                // colour and label helpers as an undefined CarState.
                CarState state = (CarState)vehicleData.stateInteger;

                SetSpeedLabel(vehicleData.speed, state); 

                this.imageCarIcon = ContentManager.GetCarImageSource(vehicleData.icon, true);

                LastPositionStatus[] statuses = vehicleData.statuses;

                if (statuses != null)
                {
                    List<PropImageStatus> list = new List<PropImageStatus>();
                    for (int i = 0; i < statuses.Length; i++)
                    {
                        LastPositionStatus status = statuses[i];
                        if (!String.IsNullOrEmpty(status.image))
                        {
                            // A null icon lookup drops the status, so the resulting array can be
                            // shorter than the server's list.
                            var imageStatus = AgmUtility.GetStatusIcons(status.image, (StatusesDefinedType)status.definedBy, false);
                            if (imageStatus != null)
                            {
                                // Each status gets its own matrix, so tinting one icon does not
                                // affect the others.
                                var matrix = AgmUtility.GetColorMatrix(1);
                                // Only statuses with a non-zero definedBy are tinted with
                                // imageColor; the others keep the neutral matrix.
                                if (status.definedBy != 0 && !string.IsNullOrEmpty(status.imageColor))
                                {
                                    var colorImg = Color.FromHex(status.imageColor);
                                    AgmUtility.EditColorMatrix(matrix, colorImg);
                                }
                                list.Add(new PropImageStatus(imageStatus, matrix));
                            }
                        }
                    }
                    this.arrayIsStatuses = list.ToArray();
                }

                // 0 means no server colour, so the colour comes from the state.
                if (vehicleData.StateColor == 0)
                {
                    this.colorDTDiff = AgmUtility.SetBackgroundColorDtDiff(state);
                }
                else
                {
                    int c = vehicleData.StateColor;
                    // StateColor is packed ARGB; for example 0x80FF0000 gives r=255, g=0, b=0,
                    // a=128.
                    this.colorDTDiff = Color.FromRgba((c >> 16) & 0xFF, (c >> 8) & 0xFF, c & 0xFF, (c >> 24) & 0xFF);
                }

                this.colorSpeed = AgmUtility.SetBackgroundColorSpeed(state);
                // A non-billed vehicle gets the fixed grey #C0C0C0 instead of the theme's car-name
                // colour.
                this.colorTextName = IsBilling ? (Color)(Xamarin.Forms.Application.Current.Resources["TextColorCarName"]) : Color.FromHex("#C0C0C0");
                // Non-billed vehicles draw their icon at 0.2 brightness.
                this._matrix = AgmUtility.GetColorMatrix(IsBilling ? 1.0f : 0.2f);

                var strColor = vehicleData.color;

                var colorCar = String.IsNullOrEmpty(strColor) ? Color.Transparent : Color.FromHex(strColor);
                // The tint is applied only when the parsed colour has some alpha; an empty string
                // gives Transparent, which is skipped.
                if (colorCar.A > 0)
                {
                    AgmUtility.EditColorMatrix(this._matrix, colorCar);
                }

                JStageModuleInfo[] arrayStages = vehicleData.Stages;

                // Only the second-level Items of each stage group become stages; top-level entries
                // are never added themselves.
                if (arrayStages != null && arrayStages.Length > 0 && account.IsStagesCar)
                {
                    List<BaseDetail> listExternalStages = new List<BaseDetail>();
                    for (int i = 0; i < arrayStages.Length; i++)
                    {
                        // A group with null or empty Items adds nothing.
                        JStageModuleInfo[] arrayStage = arrayStages[i].Items;
                        if (arrayStage != null && arrayStage.Length > 0)
                        {
                            for (int j = 0; j < arrayStage.Length; j++)
                            {
                                listExternalStages.Add(new ExternalStages(account, arrayStage[j]));
                            }
                        }
                    }

                    if (listExternalStages.Count > 0)
                    {
                        // When any external stage exists, the built-in trips stage is placed
                        // first.
                        StandartStages standartStages = new StandartStages(account, "InfoTrips", string.Empty, "TripsNew.png", "TripsNew.png", null, null);
                        standartStages.SetImItemDefaultFromResource("TripsNew.png");
                        // The trips stage is inserted at index 0 after the loop, so it comes
                        // before all external stages.
                        listExternalStages.Insert(0, standartStages);
                        this.arrayExternalStages = listExternalStages.ToArray();
                    }
                    else
                        this.arrayExternalStages = null;
                }
            }
            else
            {
                // Placeholder branch: everything is rendered as no data, with the fixed "ural2"
                // icon, no address formatting and a 0.2-brightness matrix.
                this.gosNumberTable = false;
                SetAddressLabel(this._address, 0, string.Empty, false, account.IsStrAddress);
                SetSpeedLabel(-1, CarState.NODATA);
                this.imageCarIcon = ContentManager.GetCarImageSource("ural2", true);
                this.colorDTDiff = AgmUtility.SetBackgroundColorDtDiff(CarState.NODATA);
                this.colorSpeed = AgmUtility.SetBackgroundColorSpeed(CarState.NODATA);
                this.colorTextName = Color.FromHex("#C0C0C0");
                this._matrix = AgmUtility.GetColorMatrix(0.2f);
                // Opaque black is applied to the dimmed matrix, the same way InitCarBase applies a
                // vehicle's own colour.
                AgmUtility.EditColorMatrix(this._matrix, Color.FromHex("#000000"));
            }

            // Removes the Russian "ago" word and shortens day, second and minute units, for
            // example "5 мин назад" -> "5 м".
            if (!string.IsNullOrEmpty(this._DTDiff))
            {
                // The form with the leading space is removed first, so "5 мин назад" leaves no
                // trailing space. The bare form then catches text without that space.
                this._DTDiff = this._DTDiff.Replace(" назад", string.Empty).Replace("назад", string.Empty);
                // Only the exact substrings are shortened, so other grammatical forms of the day
                // word stay unchanged.
                this._DTDiff = this._DTDiff.Replace("дней", "д").Replace("сек", "с").Replace("мин", "м");
            }
        }

        private void SetSpeedLabel(double _speed, CarState _state)
        {
            // -1 is the no-speed value used for error placeholders.
            if (_speed == -1 || _state == CarState.NODATA)
            {
                this.speedLabelText = " ";
            }
            else if (_speed < 0.1)
            {
                this.speedLabelText = "■ " + AGResources.StringStoped;
            }
            else
            {
                this.speedLabelText = AgmUtility.FormatSpeed(_speed);
            }
        }

        private void SetAddressLabel(string _address, int _lastAddressDist, string _lastAddressSource, bool _IsBilling, bool isNewAddr)
        {
            // For example, when IsStrAddress is true, or when the vehicle is not billed, the
            // server address is shown unchanged and the distance and source are ignored.
            if (!isNewAddr && _IsBilling)
            {
                this.addressLabelText = AgmUtility.FormatAddress(_address, _lastAddressDist, _lastAddressSource);
            }
            else
            {
                this.addressLabelText = _address;
            }
        }

        /// <summary>
        /// One name per leaf child, or the module's own name when it has no children.
        /// </summary>
        internal string[] GetAllNameStages()
        {
            List<string> retList = new List<string>();
            // With no vehicleData or no stages, the method returns an empty array rather than
            // null.
            JStageModuleInfo[] arrayStages = vehicleData != null ? vehicleData.Stages : null;

            if (arrayStages != null && arrayStages.Length > 0)
            {
                for (int i = 0; i < arrayStages.Length; i++)
                {
                    JStageModuleInfo[] arrayStage = arrayStages[i].Items;

                    if (arrayStage != null && arrayStage.Length > 0)
                    {
                        for (int j = 0; j < arrayStage.Length; j++)
                        {
                            // Only second-level items are expanded, so top-level group names never
                            // appear in the result.
                            retList.AddRange(GetNamesStage(arrayStage[j]));
                        }
                    }
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Same walk as GetAllNameStages, but grouped modules contribute their comma-joined
        /// children through GetPathRequest.
        /// </summary>
        internal string GetAllNameStagesString()
        {
            string retString = string.Empty;
            JStageModuleInfo[] arrayStages = vehicleData != null ? vehicleData.Stages : null;
            if (arrayStages != null && arrayStages.Length > 0)
            {
                for (int i = 0; i < arrayStages.Length; i++)
                {
                    JStageModuleInfo[] arrayStage = arrayStages[i].Items;
                    if (arrayStage != null && arrayStage.Length > 0)
                    {
                        for (int j = 0; j < arrayStage.Length; j++)
                        {
                            // A comma is added only between entries, so two items give "a,b" with
                            // no leading or trailing comma.
                            if (retString.Length > 0)
                            {
                                retString = retString + "," + ExternalStages.GetPathRequest(arrayStage[j]);
                            }
                            else
                            {
                                retString += ExternalStages.GetPathRequest(arrayStage[j]);
                            }
                        }
                    }
                }
            }
            return retString;
        }

        internal DateTime GetLocalLastTime()
        {
            // The placeholder reports DateTime.MinValue; a real vehicle's lastTime is converted
            // with ToLocalTime.
            if (vehicleData == null)
                return DateTime.MinValue;
            return vehicleData.lastTime.ToLocalTime();
        }

        internal double? GetLat()
        {
            // Returns null for the placeholder, so callers must handle a missing position.
            return vehicleData?.Lat;
        }

        internal double? GetLng()
        {
            return vehicleData?.Lng;
        }

        private string[] GetNamesStage(JStageModuleInfo jStageModuleInfo)
        {
            JStageModuleInfo[] array = jStageModuleInfo.Items;

            if (array != null && array.Length > 0)
            {
                // Child names are copied as they are, so null names pass through into the result.
                string[] retValue = new string[array.Length];

                for (int i = 0; i < array.Length; i++)
                    retValue[i] = array[i].Name;

                return retValue;
            }
            else
            {
                string[] retValue = new string[1];
                retValue[0] = jStageModuleInfo.Name;
                return retValue;
            }
        }
    }
}
