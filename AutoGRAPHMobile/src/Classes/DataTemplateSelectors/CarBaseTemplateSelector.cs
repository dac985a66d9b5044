/*
 * Picks the list cell for each item. Car objects get a car cell, with the phone or tablet layout
 * decided once at construction. Everything else, including null and items that are not CarBase,
 * gets the group cell.
 */
using AutoGRAPHMobile.Cells;
using AutoGRAPHMobile.ViewModels;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes.DataTemplateSelectors
{
    // Селектор отображения списка - группа или Автомобиль
    public class CarBaseTemplateSelector : DataTemplateSelector
    {
        public CarBaseTemplateSelector()
        {
            CarTemplate = Device.Idiom == TargetIdiom.Tablet ? new DataTemplate(typeof(CarTabletCell)) : new DataTemplate(typeof(CarCell));
            GroupTemplate = new DataTemplate(typeof(CarGroupCell));
        }

        public DataTemplate CarTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }

        /// <summary>
        /// Returns the stored template instances rather than creating new ones on each call, as
        /// Xamarin.Forms list views require.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {
            CarBase carBase = item as CarBase;
            if (carBase is Car)
                return CarTemplate;
            return GroupTemplate;
        }
    }
}
