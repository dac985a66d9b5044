/*
 * Shows the name/value pairs of a bound StageResultItem in a two-column grid, plus a button that
 * passes the item to its onClickToMap delegate. The constructor gathers five label pairs from the
 * XAML. Each binding-context change fills those rows, collapses unused ones to zero height and
 * appends rows when there are more names than rows. A null or error item shows the error string in
 * the first row only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoGRAPHMobile.ViewModels;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Cells
{
	public partial class DetailCell : RGBAWMatrixImageBaseCell
    {
        /// <summary>
        /// Row i pairs arrayLabel[i] with arrayValue[i]; both lists grow together as rows are
        /// appended, so Count is always the next grid row index.
        /// </summary>
        List<Label> arrayLabel;
        List<Label> arrayValue;

        public DetailCell()
        {
			InitializeComponent();

            arrayLabel = new List<Label> { l0, l1, l2, l3, l4 };
            arrayValue = new List<Label> { v0, v1, v2, v3, v4 };

            // Reads BindingContext when clicked rather than at construction, when it is not yet
            // set.
            buttomToMap.callback = () =>
            {
                StageResultItem item =
                    this.BindingContext as StageResultItem;
                if (item != null && item.onClickToMap != null)
                {
                    item.onClickToMap(item);
                }
            };
		}

        internal override FFImageLoading.Transformations.ColorSpaceTransformation GetColorSpaceTransformation()
        {
            // Expects a ColorSpaceTransformation as the first transformation on imageDetail;
            // otherwise the as cast yields null.
            return imageDetail.Transformations[0] as ColorSpaceTransformation;
        }

        void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            StageResultItem item =
                this.BindingContext as StageResultItem;
            if (item!=null && !item.IsErrorCell)
            {
                ParamStageResult Params = item.Parent;
                String[] Values = item.GetValues();
                // Skim the values that are to be displayed into the list
                int index = 0;
                // Bounded by arrayLabel.Count, so rows appended by an earlier binding are refilled
                // or collapsed too. Example: with 3 names, rows 0–2 auto-size with text and rows
                // 3–4 get zero height.
                for (int i = 0; i < arrayLabel.Count; i++) {
                    // strNames and Values must hold at least Names.Length entries, since both are
                    // indexed by the Names count.
                    if (index < Params.Names.Length) {
                        gNameValue.RowDefinitions[i].Height = new GridLength(0,GridUnitType.Auto);
                        arrayLabel[i].Text = Params.strNames[index];
                        arrayValue[i].Text = Values[index];
                        index++;
                    } else {
                        // Make the ios grid row disappear by making the height 0
                        gNameValue.RowDefinitions[i].Height = new GridLength(0, GridUnitType.Absolute);
                    }  
                }
                // Add if too few
                while (index < Params.Names.Length) {
                    // Example: 7 names and 5 rows leave index at 5, so rows 5 and 6 are appended.
                    gNameValue.RowDefinitions.Add(
                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

                    // Add First label
                    Label label = GetNewLabel(Params.strNames[index],
                                         LayoutOptions.Fill);
                    // arrayLabel.Count, read before the Add, is the new row's index.
                    gNameValue.Children.Add(label, 0, arrayLabel.Count);
                    arrayLabel.Add(label);

                    // Add second label
                    label = GetNewLabel(Values[index],
                                        LayoutOptions.FillAndExpand);
                    gNameValue.Children.Add(label, 1, arrayValue.Count);
                    arrayValue.Add(label);
                    index++;
                }
            }
            else 
            {
                // Only row 0 stays visible; the loop below also collapses any appended rows.
                gNameValue.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Auto);

                arrayLabel[0].Text = Resources.AGResources.StringError;
                arrayValue[0].Text = Resources.AGResources.StringError;
                for (int i = 1; i < arrayLabel.Count; i++)
                {
                    gNameValue.RowDefinitions[i].Height = new GridLength(0, GridUnitType.Absolute);
                }
            }

        }

        /// <summary>
        /// Single-line label that cuts long text at the tail; platforms other than iOS, Android and
        /// UWP keep the default font.
        /// </summary>
        private Label GetNewLabel(string text, LayoutOptions layoutOptions) {
            Label label = new Label();
            label.IsVisible = true;
            label.Margin = new Thickness(0, 1);
            label.HorizontalOptions = layoutOptions;
            label.Text = text;
            label.LineBreakMode = LineBreakMode.TailTruncation;
            label.TextColor = Color.Black;
            label.FontSize = 14;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    label.FontFamily = "Roboto Condensed";
                    break;
                case Device.Android:
                    label.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
                case Device.UWP:
                    label.FontFamily = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
            }
            return label;
        }
	}
}
