/*
 * Displays one fuel stage result as a view that also acts as its own markup extension, so XAML can
 * place it directly inside an item template. Each time the binding context changes, it shows the
 * first and last level labels only when those levels exist. It collapses the fuel-up and fuel-down
 * rows when their text is empty.
 */
using AutoGRAPHMobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MyElements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FuelItemView : ContentView, IMarkupExtension<ContentView>, IMarkupExtension
	{
		public FuelItemView()
		{
			InitializeComponent();
		}

        public ContentView ProvideValue(IServiceProvider serviceProvider)
        {
            return this; //THIS OVERRIDE ALLOWS THE ITEMTEMPLATE XAML TO FIND THE CONTENT VIEW
        }

        /// <summary>
        /// The non-generic interface member forwards to the typed overload, so both paths hand back
        /// this same instance.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        private void FuelItemCell_BindingContextChanged(object sender, EventArgs e)
        {
            if (this.BindingContext is ParamStageResult p)
            {
                // With no first or last level, the name is the only line and gets 20; if either
                // level exists, it shrinks to 16.
                this.labelName.FontSize = p.FirstLevel == null && p.LastLevel == null ? 20 : 16;
                if (p.FirstLevel != null)
                {
                    this.labelFirstLevel.Text = p.FirstLevel.Name + " " + p.FirstLevel.Level;
                    this.labelFirstLevel.IsVisible = true;
                }
                else
                {
                    this.labelFirstLevel.IsVisible = false;
                }

                if (p.LastLevel != null)
                {
                    this.labelLastLevel.Text = p.LastLevel.Name + " " + p.LastLevel.Level;
                    this.labelLastLevel.IsVisible = true;
                }
                else
                {
                    this.labelLastLevel.IsVisible = false;
                }
                if (String.IsNullOrEmpty(p.FuelUps))
                {
                    // Zero height collapses the whole grid row, so the label takes up no space; 25
                    // restores it.
                    this.rowUp.Height = 0;
                }
                else
                {
                    this.labelFuelUp.Text = p.FuelUps;
                    this.rowUp.Height = 25;
                }
                if (String.IsNullOrEmpty(p.FuelDowns))
                {
                    this.rowDown.Height = 0;
                }
                else
                {
                    this.labelFuelDown.Text = p.FuelDowns;
                    this.rowDown.Height = 25;
                }
            }
            else
            {
                // Any other context, including null, hides the optional parts but leaves the name
                // font size unchanged.
                this.labelFirstLevel.IsVisible = false;
                this.labelLastLevel.IsVisible = false;
                this.rowUp.Height = 0;
                this.rowDown.Height = 0;
            }

        }

    }
}
