/*
 * Chooses between two detail cell layouts using a flag set from code, not by looking at the item.
 * ChangeDetailCell switches to or from the line-by-line cell, and every later template selection
 * follows the current flag.
 */
using AutoGRAPHMobile.Cells;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes.DataTemplateSelectors
{
    public class DetailCellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DetailCellTemplate { get; set; }
        public DataTemplate DetailLineByLineCellTemplate { get; set; }

        public DetailCellTemplateSelector()
        {
            DetailCellTemplate = new DataTemplate(typeof(DetailCell));
            DetailLineByLineCellTemplate = new DataTemplate(typeof(DetailLineByLineCell));
        }

        bool _isDetailLineByLineCell = false;
        internal void ChangeDetailCell( bool isDetailLineByLineCell)
        {
            _isDetailLineByLineCell = isDetailLineByLineCell;
        }


        protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {
            // Only selections made after ChangeDetailCell see the new flag value.
            if (_isDetailLineByLineCell)
                return DetailLineByLineCellTemplate;

            return DetailCellTemplate;
        }
    }
}
