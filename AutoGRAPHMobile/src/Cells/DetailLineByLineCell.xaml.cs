/*
 * Shows a stage result as a column of name and value labels in the gNameValue grid, where label i
 * of arrayLabel sits in grid row i. When the binding context changes, the six labels from XAML are
 * filled in pairs and unused pairs are collapsed to zero height. Further pairs come from
 * GetNewLabel and are appended to both the grid and arrayLabel. An error item shows a single error
 * label and collapses every other row, and the map button passes taps to the bound item's handler.
 */
using System;
using System.Collections.Generic;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.ViewModels;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinLibrary;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailLineByLineCell : RGBAWMatrixImageBaseCell
    {
        /// <summary>
        /// Names and values alternate here. Index i matches grid row i, and the list only grows, so
        /// labels added for one item stay for later items.
        /// </summary>
        List<Label> arrayLabel;

        public DetailLineByLineCell ()
        {
            InitializeComponent ();

            arrayLabel = new List<Label>()
            {
                l0,
                l1,
                l2,
                l3,
                l4,
                l5
            };

            // A tap does nothing unless the context is a StageResultItem with a handler set; the
            // item itself is passed to that handler.
            buttomToMap.callback = () =>
            {
                if(BindingContext is StageResultItem stageResultItem && stageResultItem.onClickToMap != null) 
                {
                    stageResultItem.onClickToMap(stageResultItem);
                }
            };
                        
        }

        internal override ColorSpaceTransformation GetColorSpaceTransformation()
        {
            // Takes the first transformation of imageDetail and yields null if it is not a
            // ColorSpaceTransformation.
            return imageDetail.Transformations[0] as ColorSpaceTransformation;
        }

        void RGBAWMatrixImageBaseCell_BindingContextChanged(object sender, EventArgs e)
        {
            if(BindingContext is StageResultItem stageResultItem && !stageResultItem.IsErrorCell) {
                Thickness marginL = (Thickness)Application.Current.Resources["MarginLineByLine"];
                Thickness marginL2 = new Thickness(0, 1);
                Color textCarName = (Color)Application.Current.Resources["TextColorCarName"];
                ParamStageResult param = stageResultItem.Parent;

                string[] values = stageResultItem.GetValues();

                int j = 0;

                // Steps by two so each pass fills one name row and its value row. With three
                // names, passes i=0, 2 and 4 use j=0, 1 and 2; with one name, rows 2 to 5 are
                // collapsed.
                for (int i = 0; i < arrayLabel.Count; i += 2)
                {
                    if (j < param.Names.Length)
                    {
                        gNameValue.RowDefinitions[i].Height = new GridLength(0, GridUnitType.Auto);
                        arrayLabel[i].Text = param.strNames[j];

                        gNameValue.RowDefinitions[i + 1].Height = new GridLength(0, GridUnitType.Auto);
                        // values is indexed by the same j as param.Names, so GetValues must return
                        // at least that many entries.
                        arrayLabel[i + 1].Text = values[j];

                        j++;
                    }
                    else
                    {
                        // Absolute zero height hides the pair without removing its labels, so a
                        // later item with more names can reuse them.
                        gNameValue.RowDefinitions[i + 0].Height = new GridLength(0, GridUnitType.Absolute);
                        gNameValue.RowDefinitions[i + 1].Height = new GridLength(0, GridUnitType.Absolute);
                    }
                }
                
                // Runs only when there are more names than existing pairs. With five names and six
                // labels, j starts at 3 and rows 6 to 9 are added.
                for (; j < param.Names.Length; j++)
                {
                    gNameValue.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(0, GridUnitType.Auto)
                    });
                    Label label = GetNewLabel(param.strNames[j], LayoutOptions.FillAndExpand, textCarName, marginL2);
                    // The row index is arrayLabel.Count before the add, which is the row just
                    // appended as long as grid rows and labels stay in step.
                    gNameValue.Children.Add(label, 0, arrayLabel.Count);
                    arrayLabel.Add(label);

                    gNameValue.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(0, GridUnitType.Auto)
                    });
                    label = GetNewLabel(values[j], LayoutOptions.FillAndExpand, Color.Black, marginL);
                    gNameValue.Children.Add(label, 0, arrayLabel.Count);
                    arrayLabel.Add(label);
                }
            }
            else {
                gNameValue.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Auto);
                arrayLabel[0].Text = AGResources.StringError;
                
                // Collapses every row after the first, including pairs added for earlier items.
                for(int i = 1; i < arrayLabel.Count; i++) {
                    gNameValue.RowDefinitions[i].Height = new GridLength(0, GridUnitType.Absolute);
                }
            }
        }

        Label GetNewLabel(string text, LayoutOptions layoutOptions, Color textColor, Thickness thickness)
        {
            Label l = new Label()
            {
                IsVisible = true,
                Margin = thickness,
                HorizontalOptions = layoutOptions,
                Text = text,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = textColor,
                FontSize = 14
            };

            // Other platforms keep the default font family.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    l.FontFamily = "Roboto Condensed";
                    break;
                case Device.Android:
                    l.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
                case Device.UWP:
                    l.FontFamily = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
            }

            return l;
        }
    }
}
