/*
 * Describes detail sections that can be requested for one object over a time range. BaseDetail
 * holds the display data: path, icons, an optional custom cell template and an optional extra
 * button view. It also defines equality by path. RequestParameter is the shared entry point. Both
 * subclasses create an AGRequestParam from the account and pass it to RequestBuilder with the id
 * and time range. StandartStages requests by its fixed path. ExternalStages builds its request
 * from a JStageModuleInfo, and child items turn it into a group request.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Server;
using System;
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    class BaseDetail
    {
        internal Account account;

        public string path { get; set; }
        internal ImageSource iamgeItemDefault;
        internal ImageSource resIcon;
        internal ImageSource resIconChecked;
        internal DataTemplate customCell;
        internal View externalButtonView;

        /// <summary>
        /// The base version returns null, so a usable request comes only from a subclass override.
        /// </summary>
        internal virtual HttpClientAndContent RequestParameter(long ID, DateTime startTime, DateTime endTime)
        {
            return null;
        }

        public override string ToString()
        {
            return path;
        }

        /// <summary>
        /// Details with the same path count as the same entry. GetHashCode dereferences path, so
        /// path must be set before the object goes into a hashed collection.
        /// </summary>
        public override bool Equals(object obj)
        {
            BaseDetail baseDetail = obj as BaseDetail;

            return baseDetail != null && baseDetail.path == this.path;
        }

        public override int GetHashCode()
        {
            return this.path.GetHashCode();
        }
    }

    class StandartStages : BaseDetail
    {

        internal StandartStages(Account account, string path, string imItemDefault, string resIcon, string resIconChecked, DataTemplate customCell, View externalButtonView)
        {
            this.account = account;
            this.path = path;
            this.customCell = customCell;
            // The default item image is loaded only when a name is given; otherwise
            // iamgeItemDefault stays null.
            if (!String.IsNullOrEmpty(imItemDefault))
            {
                this.iamgeItemDefault = AutoGRAPHMobile.Classes.Contents.ContentManager.GetStatusIconsImageSource(imItemDefault, false);
            }
            // The string names convert implicitly to file-based ImageSource values.
            this.resIcon = resIcon;
            this.resIconChecked = resIconChecked;
            this.externalButtonView = externalButtonView;
        }

        /// <summary>
        /// Unlike the constructor, this skips ContentManager and assigns the name directly, relying
        /// on the implicit string-to-ImageSource conversion.
        /// </summary>
        internal void SetImItemDefaultFromResource(string imItemDefault)
        {
            this.iamgeItemDefault = imItemDefault;
        }

        internal override HttpClientAndContent RequestParameter(long ID, System.DateTime startTime, System.DateTime endTime)
        {
            AGRequestParam aGRequestParam = new AGRequestParam(this.account);
            RequestBuilder requestBuilder = new RequestBuilder();
            return requestBuilder.getInfoHttpPost(this.path, ID, startTime, endTime, aGRequestParam);
        }
    }

    class ExternalStages : BaseDetail
    {
        private bool IsGroup;
        private string pathRequest;

        internal ExternalStages(Account account, JStageModuleInfo jStageModuleInfo)
        {
            this.account = account;
            // Equality uses this module Name, while requests go out with pathRequest, which may
            // instead list the child names.
            this.path = jStageModuleInfo.Name;

            this.IsGroup = CheckIsGroup(jStageModuleInfo);
            this.pathRequest = GetPathRequest(jStageModuleInfo);

            // All three icons are built from the same module image, so checked and unchecked
            // states look alike.
            this.resIcon = AgmUtility.GetStatusIcons(jStageModuleInfo.Img, StatusesDefinedType.Condition, true);
            this.resIconChecked = AgmUtility.GetStatusIcons(jStageModuleInfo.Img, StatusesDefinedType.Condition, true);
            this.iamgeItemDefault = AgmUtility.GetStatusIcons(jStageModuleInfo.Img, StatusesDefinedType.Condition, true);

            // Only tank modules get the fuel cell template and FuelItemView; other modules leave
            // both null and fall back to the defaults.
            if (jStageModuleInfo.IsTank)
            {
                this.externalButtonView = new AutoGRAPHMobile.MyElements.FuelItemView();
                this.customCell = new DataTemplate(typeof(AutoGRAPHMobile.Cells.FuelItemCell));
            }
        }

        internal override HttpClientAndContent RequestParameter(long ID, System.DateTime startTime, System.DateTime endTime)
        {
            AGRequestParam aGRequestParam = new AGRequestParam(this.account);
            RequestBuilder requestBuilder = new RequestBuilder();
            return requestBuilder.getInfoStageHttpPost(this.pathRequest, this.IsGroup, ID, startTime, endTime, aGRequestParam);
        }

        /// <summary>
        /// A module counts as a group when Items has at least one element; null or empty Items
        /// means a single module.
        /// </summary>
        private bool CheckIsGroup(JStageModuleInfo jStageModuleInfo)
        {
            JStageModuleInfo[] array = jStageModuleInfo.Items;

            if (array != null && array.Length != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins child names with commas: children named A, B and C give "A,B,C". With no children
        /// it falls back to the module's own Name.
        /// </summary>
        internal static string GetPathRequest(JStageModuleInfo jStageModuleInfo)
        {
            JStageModuleInfo[] array = jStageModuleInfo.Items;

            if (array != null && array.Length != 0)
            {
                string retValue = string.Empty;

                for (int i = 0; i < array.Length; i++)
                {
                    if (i > 0)
                    {
                        retValue += "," + array[i].Name;
                    }
                    else
                    {
                        retValue = array[i].Name;
                    }
                }

                return retValue;
            }
            return jStageModuleInfo.Name;
        }
    }
}
