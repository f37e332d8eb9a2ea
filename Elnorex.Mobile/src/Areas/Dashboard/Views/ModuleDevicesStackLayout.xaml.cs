/*
 * Shows one DeviceStateStackLayout per device state view model and keeps those rows in step with
 * the view model's DeviceStateViewModels collection. Only a change notification for that property
 * causes a rebuild, and the rebuild is always posted to the main thread. It works by reconciling
 * against _uiLookup: rows are added for new items and removed for missing ones, while existing
 * rows are kept. A busy flag and a pending flag fold a request that arrives during a rebuild into
 * one more pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Sensors.Services;
using Elnorex.Models;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    public partial class ModuleDevicesStackLayout
    {
        private readonly ModuleDevicesViewModel _viewModel;
        /// <summary>
        /// Maps each view model to the row built for it, so a row that already exists is reused
        /// across refreshes instead of being rebuilt.
        /// </summary>
        readonly Dictionary<DeviceStateViewModel, DeviceStateStackLayout> _uiLookup = new Dictionary<DeviceStateViewModel, DeviceStateStackLayout>();

        public ModuleDevicesStackLayout(ModuleDevicesViewModel viewModel)
        {
            _viewModel = viewModel;
            BindingContext = _viewModel;
            InitializeComponent();

            _viewModel.PropertyChanged += viewModel_PropertyChanged;
        }

        private void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ModuleDevicesViewModel.DeviceStateViewModels))
                return;

            // Change notifications can arrive on any thread, but Children may only be changed on
            // the UI thread, so the rebuild is queued there.
            Device.BeginInvokeOnMainThread(refreshDeviceStatesStackLayout);
        }

        void refreshDeviceStatesStackLayout()
        {
            // A request made while a pass is running is recorded in pendingWork and carried out
            // once that pass is done, rather than interleaving with it.
            if (isBusy)
            {
                pendingWork = true;
                return;
            }

            try
            {
                // The collection is copied to an array first, so the loop works on a fixed
                // snapshot of the items.
                var views = _viewModel.DeviceStateViewModels.ToArray();

                isBusy = true;

                var stateHash = new HashSet<DeviceStateViewModel>();
                // Rows for new items are added at the end, and existing rows keep their place. For
                // example, with rows A and B and a new collection of B and C, C is appended, A is
                // removed below, and the order becomes B, C. A duplicate item gets only one row.
                foreach (var deviceStateViewModel in views)
                {
                    stateHash.Add(deviceStateViewModel);

                    if (_uiLookup.ContainsKey(deviceStateViewModel))
                        continue;

                    var stackLayout = new DeviceStateStackLayout(deviceStateViewModel);
                    DeviceStatesStackLayout.Children.Add(stackLayout);
                    _uiLookup[deviceStateViewModel] = stackLayout;
                }

                // The keys are copied because entries are removed from _uiLookup inside this loop.
                var toRemove = _uiLookup.Keys.ToArray();
                foreach (var deviceStateViewModel in toRemove)
                {   
                    if (stateHash.Contains(deviceStateViewModel))
                        continue;

                    var stackLayout = _uiLookup[deviceStateViewModel];
                    _uiLookup.Remove(deviceStateViewModel);

                    DeviceStatesStackLayout.Children.Remove(stackLayout);
                }
            }
            finally
            {
                // Clearing the flag in finally stops an exception from leaving the view blocked
                // for all later refreshes.
                isBusy = false;
            }

            // A request that was deferred during this pass starts one more full pass, which
            // rereads the current collection.
            if (pendingWork)
            {
                pendingWork = false;
                refreshDeviceStatesStackLayout();
            }
        }

        bool isBusy;
        bool pendingWork;
    }
}
