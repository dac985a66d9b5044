/*
 * Gives DetailInfoItem rows marked IsHeader the header cell, and every other item, including null
 * and other types, the ordinary detail row cell.
 */
using AutoGRAPHMobile.Cells;
using AutoGRAPHMobile.ViewModels;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes.DataTemplateSelectors
{
    public class DetailInfoItemTemplateSelector : DataTemplateSelector
    {
        public DetailInfoItemTemplateSelector()
        {
            DetailInfoItemTemplate = new DataTemplate(typeof(DetailInfoItemCell));
            DetailInfoItemHeaderTemplate = new DataTemplate(typeof(DetailInfoItemHeaderCell));
        }

        /// <summary>
        /// Both templates have public setters, so they can be replaced after construction.
        /// </summary>
        public DataTemplate DetailInfoItemTemplate { get; set; }
        public DataTemplate DetailInfoItemHeaderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {
            DetailInfoItem detailInfoItem = item as DetailInfoItem;
            // The null check makes any item that is not a DetailInfoItem fall through to the
            // ordinary template instead of throwing.
            if (detailInfoItem != null && detailInfoItem.IsHeader)
                return DetailInfoItemHeaderTemplate;
            return DetailInfoItemTemplate;
        }
    }
}
