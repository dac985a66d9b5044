/*
 * View model for one row of the latest-info display. Init picks one of three templates: header,
 * data cell or image only. It then fills the caption, value, icon, icon column width and the
 * colour matrix used to tint the icon. The one-argument Init reads all of this from the wrapped
 * LastOnlineItem. The image-only Init takes the icon and matrix directly.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using DataTemplateSelectors = AutoGRAPHMobile.Classes.DataTemplateSelectors;
using System;
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    public class JLastInfoItem
    {
        internal LastOnlineItem lastInfoItemData;
        internal DataTemplateSelectors.TypeLastInfoTemplate typeTemplate;

        public JLastInfoItem(LastOnlineItem lastInfoItemData)
        {
            this.lastInfoItemData = lastInfoItemData;
            // Every item starts with the matrix from GetColorMatrix(1), which it keeps unless Init
            // tints or replaces it.
            this._matrix = AgmUtility.GetColorMatrix(1);
        }

        public ImageSource imageLastInfoIcon { get; set; }
        public GridLength ColumnImageLength { get; set; }
        public string strCaption { get; set; }

        public string strValue { get; set; }

        private float[][] _matrix;
        public float[][] RGBAWMatrix { get { return _matrix; } }
        internal void Init(bool IsGroup)
        {
            // Without wrapped data this does nothing and leaves the item unchanged.
            if (this.lastInfoItemData != null)
            {
                Init(IsGroup, lastInfoItemData.Caption, lastInfoItemData.Value, lastInfoItemData.imageName, (StatusesDefinedType)lastInfoItemData.definedBy, lastInfoItemData.ImageColor);
            }
        }

        internal void Init(bool IsGroup, string Caption, string Value, string imageName, StatusesDefinedType statusesDefinedType, string colorHue)
        {
            if (IsGroup)
            {
                this.typeTemplate = DataTemplateSelectors.TypeLastInfoTemplate.HEADER;
                // Headers show the caption upper-cased in strValue, falling back to
                // AGResources.StringParameters when the caption is null or empty. Caption and icon
                // are not set for headers.
                this.strValue = string.IsNullOrEmpty(Caption) ? AGResources.StringParameters.ToUpper() : Caption.ToUpper();
            }
            else
            {
                this.typeTemplate = DataTemplateSelectors.TypeLastInfoTemplate.CELL;
                this.strCaption = Caption;
                this.strValue = Value;
                if (!string.IsNullOrEmpty(imageName))
                {
                    this.imageLastInfoIcon = AutoGRAPHMobile.Classes.AgmUtility.GetStatusIcons(imageName, statusesDefinedType, false);
                    // Auto width lets the column fit the icon. Without an icon the column gets an
                    // absolute width of 0 and takes no space.
                    this.ColumnImageLength = new Xamarin.Forms.GridLength(0, GridUnitType.Auto);

                    // Tinting needs a colour string and a status not defined by Condition. The hex
                    // colour is handed to EditColorMatrix together with this item's matrix, which
                    // RGBAWMatrix then returns.
                    if (!String.IsNullOrEmpty(colorHue) && statusesDefinedType != StatusesDefinedType.Condition)
                    {
                        var color = Color.FromHex(colorHue);
                        AgmUtility.EditColorMatrix(this._matrix, color);
                    }
                }
                else
                {
                    this.imageLastInfoIcon = null;
                    this.ColumnImageLength = new Xamarin.Forms.GridLength(0, GridUnitType.Absolute);
                }
            }
        }
        internal void Init(ImageSource imageLastInfoIcon,float[][] matrix)
        {
            this.imageLastInfoIcon = imageLastInfoIcon;
            // Stores the caller's array rather than a copy, so later changes to it show through
            // RGBAWMatrix.
            this._matrix = matrix;
            typeTemplate = DataTemplateSelectors.TypeLastInfoTemplate.ONLY_IMAGE;
        }
    }
}
