/*
 * Maps each last-info entry to a cell by its typeTemplate value. Headers and image-only entries
 * get their own cells, and all other kinds share the standard cell.
 */
using AutoGRAPHMobile.Cells;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using AutoGRAPHMobile.ViewModels;

namespace AutoGRAPHMobile.Classes.DataTemplateSelectors
{
    public class LastInfoTemplateSelector : DataTemplateSelector
    {
        public LastInfoTemplateSelector()
        {
            LastInfoCellTemplate = new DataTemplate(typeof(LastInfoCell));
            LastInfoHeaderCellTemplate = new DataTemplate(typeof(LastInfoHeaderCell));
            LastInfoCellImageTemplate = new DataTemplate(typeof(LastInfoImageCell));
        }

        public DataTemplate LastInfoCellTemplate { get; set; }
        public DataTemplate LastInfoHeaderCellTemplate { get; set; }
        public DataTemplate LastInfoCellImageTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {
            JLastInfoItem jLastInfoItem = item as JLastInfoItem;
            // Null items, and items that are not JLastInfoItem, get the standard cell through the
            // final return.
            if (jLastInfoItem != null)
            {
                switch (jLastInfoItem.typeTemplate)
                {
                    case TypeLastInfoTemplate.HEADER:
                        return LastInfoHeaderCellTemplate;
                    case TypeLastInfoTemplate.ONLY_IMAGE:
                        return LastInfoCellImageTemplate;
                    case TypeLastInfoTemplate.LIST_ONROW:
                    case TypeLastInfoTemplate.LIST:
                    case TypeLastInfoTemplate.CONV:
                    // LIST_ONROW, LIST, CONV and any other enum value land on the standard cell,
                    // so a new kind needs its own case here to get a different layout.
                    default:
                        return LastInfoCellTemplate;
                }
            }
            return LastInfoCellTemplate;
        }
    }
}
