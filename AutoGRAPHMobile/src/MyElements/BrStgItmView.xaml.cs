/*
 * Item view that draws one stage button and keeps the bar's items mutually exclusive. When its
 * binding context arrives, it subscribes once to value changes of the shared manager's
 * UncheckButtonCommand property and copies the images and checked state to the button. A tap
 * checks this item, runs the manager's command, unchecks the previous LastVm and records this item
 * in its place. Other items receive UncheckButton and clear themselves unless the event names
 * their own view model.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SDPropertyDescriptor = System.ComponentModel.PropertyDescriptor;
using SDPropertyDescriptorCollection = System.ComponentModel.PropertyDescriptorCollection;
using SDTypeDescriptor = System.ComponentModel.TypeDescriptor;

namespace AutoGRAPHMobile.MyElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrStgItmView : ContentView
    {
        SDPropertyDescriptorCollection propertyDescriptorCollection;

        BarElementManager _manager;

        public BrStgItmView()
        {
            InitializeComponent();
            abStageSelector.callback = () => 
            {
                SetCheckButton();
            };
        }

        private void SetCheckButton()
        {
            BrStgItmViewModel vm = BindingContext as BrStgItmViewModel;
            if (vm != null)
            {
                vm.IsChecked = true;
                abStageSelector.SetChecked(vm.IsChecked);
                _manager?.UncheckButtonCommand.Execute(vm);
                // The previous selection is cleared through its view model, so the button state
                // stays right even if that item's view has been recycled.
                if (_manager.LastVm != null & _manager.LastVm != vm)
                {
                    _manager.LastVm.IsChecked = false;
                }
                _manager.LastVm = vm;
            }
        }

        private void UncheckButton(Object sender, EventArgs e)
        {
            CvButtonEventArgs ev = e as CvButtonEventArgs;
            BrStgItmViewModel vm = BindingContext as BrStgItmViewModel;
            // The item that raised the event keeps its check, and every other bound item drops its
            // check.
            if (vm != null && ev.vm != vm)
            {
                vm.IsChecked = false;
                abStageSelector.SetChecked(vm.IsChecked);
            }
        }

        private void ContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            BrStgItmViewModel vm = BindingContext as BrStgItmViewModel;
            if (vm != null && e.PropertyName == "BindingContext")
            {
                // Recycled views get new binding contexts, so this guard keeps the manager
                // subscription to a single registration per view.
                if (propertyDescriptorCollection == null)
                {
                    _manager = vm.Manager;
                    propertyDescriptorCollection = SDTypeDescriptor.GetProperties(_manager);
                    propertyDescriptorCollection["UncheckButtonCommand"].AddValueChanged(_manager, UncheckButton);
                }
                // Images and checked state are reapplied on every rebind, because a recycled view
                // may have shown another item.
                abStageSelector.ImageButton = vm.ImageUnchecked;
                abStageSelector.ImageButtonChecked = vm.ImageChecked;
                abStageSelector.SetChecked(vm.IsChecked);
            }
        }
    }
}
