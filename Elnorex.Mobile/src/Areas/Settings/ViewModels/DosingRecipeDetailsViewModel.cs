/*
 * Backs the page that creates, edits and deletes a dosing recipe for the selected controller: a
 * name, a set of dosing devices with mL/gal amounts, a percentage scale factor, and optional TDS
 * and pH targets. A null recipe passed to the constructor means create mode; otherwise the fields
 * and selected devices are loaded from that recipe. For each target, the text, numeric and enable
 * properties feed one another, and each change runs DosingRecipeValidation for that field, which
 * fills the per-field error strings. Save builds parts from the selected devices and either
 * creates or updates the recipe. It then mirrors the result into the cached recipes, broadcasts
 * "DosingRecipesUpdated" and pops the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using DosingRecipe = Elnorex.Models.Api.DosingRecipe;
using DosingRecipePart = Elnorex.Models.Api.DosingRecipePart;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class DosingRecipeDetailsViewModel : RuleDetailsViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly INavigation _navigation;
        private readonly IPageFactory _pageFactory;
        private readonly Container _controller;
        private readonly DosingRecipeResponse _dosingRecipe;

        /// <summary>
        /// A percentage, so 100 means unscaled; save divides it by 100, e.g. 125 becomes a factor
        /// of 1.25.
        /// </summary>
        private int _scaleFactor = 100;
        private ICollection<ScaledRecipePartViewModel> _scaledRecipeParts;

        private string _scaledTargetTds;
        private decimal? _targetTds;
        private string _targetTdsText;
        private bool _enableTargetTDS;
        private decimal? _targetPh;
        private string _targetPhText;
        private bool _enableTargetPh;


        private string _nameError;
        private string _devicesError;
        private string _targetTdsError;
        private string _targetPhError;

        /// <summary>
        /// Gates DosingRecipeValidation: while false, it reports no errors. It starts true for a
        /// new recipe, is recomputed by the target setters and is forced true by save.
        /// </summary>
        private bool _showValidationErrors;
        public string Name { get; set; }

        public bool SupportsTargetPh => _controller.FirmwareOptions.PhTargeting;

        public bool IsTargetPhAvailable
        {
            get
            {
                // Needs both the controller's firmware option and at least one pH-type device
                // among the available Devices.
                return SupportsTargetPh && Devices.Any(x => x.Device.SolutionType.IsPh());
            }
        }

        public bool EnableTargetTDS
        {
            get => _enableTargetTDS;
            set
            {
                if (_enableTargetTDS != value)
                {
                    _enableTargetTDS = value;
                    OnPropertyChanged(nameof(EnableTargetTDS));

                    // Turning the target on with no value seeds 0, which validation rejects until
                    // a positive value is entered.
                    if (_enableTargetTDS)
                    {
                        if (!TargetTds.HasValue)
                            TargetTds = default(decimal);
                    }
                }
            }
        }

        public bool EnableTargetPh
        {
            get => _enableTargetPh;
            set
            {
                if (_enableTargetPh != value)
                {
                    _enableTargetPh = value;
                    OnPropertyChanged(nameof(EnableTargetPh));

                    // Seeding 0 here falls outside the 3 to 9 range that validation accepts for
                    // pH.
                    if (_enableTargetPh)
                    {
                        if (!TargetPh.HasValue)
                            TargetPh = default(decimal);
                    }
                }
            }
        }

        public int ScaleFactor
        {
            get => _scaleFactor;
            set
            {
                if (_scaleFactor == value)
                    return;

                _scaleFactor = value;

                // Only visibility is announced for ScaleFactor itself; updateScaledRecipeParts
                // republishes the rescaled text and parts.
                OnPropertyChanged(nameof(ScaledRecipePartsIsVisible));

                updateScaledRecipeParts();
            }
        }

        public decimal? TargetTds
        {
            get => _targetTds;
            set
            {
                if (_targetTds != value)
                {
                    // The flag is taken from the old value before assignment. A first value set
                    // over null sets it false, while changing an existing value sets it true.
                    _showValidationErrors = _targetTds != null;
                    _targetTds = value;
                    OnPropertyChanged(nameof(TargetTds));
                    // Writing the text re-enters TargetTds through TargetTdsText's parse, and the
                    // inequality guard ends the loop. For example, 5 becomes "5", parses back to 5
                    // and returns at once.
                    TargetTdsText = $"{_targetTds}";
                    DosingRecipeValidation(nameof(TargetTds));
                }
            }
        }

        public decimal? TargetPh
        {
            get => _targetPh;
            set
            {
                if (_targetPh != value)
                {
                    // Same old-value rule as TargetTds for whether errors become visible.
                    _showValidationErrors = _targetPh != null;
                    _targetPh = value;

                    OnPropertyChanged(nameof(TargetPh));
                    TargetPhText = $"{_targetPh}";
                    DosingRecipeValidation(nameof(TargetPh));
                }
            }
        }
        
        public string TargetTdsText
        {
            get => _targetTdsText;
            set
            {
                if (_targetTdsText != value)
                {
                    _targetTdsText = value;
                    OnPropertyChanged(nameof(TargetTdsText));

                    // Empty text clears the target. Text that fails to parse leaves the previous
                    // TargetTds in place, and validation then reports it as non-numeric.
                    var val = 0.0m;
                    if (string.IsNullOrEmpty(_targetTdsText))
                    {
                        TargetTds = null;
                    }
                    else if (decimal.TryParse(_targetTdsText, out val))
                    {
                        TargetTds = val;
                    }
                }
            }
        }
        public string TargetPhText
        {
            get => _targetPhText;
            set
            {
                if (_targetPhText != value)
                {
                    _targetPhText = value;
                    OnPropertyChanged(nameof(TargetPhText));

                    // Same parsing rules as TargetTdsText: empty text clears, and unparseable text
                    // keeps the old TargetPh.
                    var val = 0.0m;
                    if (string.IsNullOrEmpty(_targetPhText))
                    {
                        TargetPh = null;
                    }
                    else if (decimal.TryParse(_targetPhText, out val))
                    {
                        TargetPh = val;
                    }
                }
            }
        }

        

        public string Suffix { get; }

        /// <summary>
        /// True for any factor other than 100, when scaled amounts differ from the entered ones.
        /// </summary>
        public bool ScaledRecipePartsIsVisible => !(ScaleFactor == 100);

        public string ScaledTargetTds
        {
            get => _scaledTargetTds;
            set
            {
                _scaledTargetTds = value;

                OnPropertyChanged(nameof(ScaledTargetTds));
            }
        }

        public ICollection<ScaledRecipePartViewModel> ScaledRecipeParts
        {
            get => _scaledRecipeParts;
            set
            {
                _scaledRecipeParts = value;

                OnPropertyChanged(nameof(ScaledRecipeParts));
            }
        }

        public override IEnumerable<string> Descriptions { get; }

        public override IEnumerable<string> OtherRuleDescriptions { get; }

        public string NameError
        {
            get => _nameError;
            set
            {
                if(_nameError != value)
                {
                    _nameError = value;
                    OnPropertyChanged(nameof(NameError));
                }
            }
        }
        public string DevicesError
        {
            get => _devicesError;
            set
            {
                if (_devicesError != value)
                {
                    _devicesError = value;
                    OnPropertyChanged(nameof(DevicesError));
                }
            }
        }
        public string TargetTdsError
        {
            get => _targetTdsError;
            set
            {
                if (_targetTdsError != value)
                {
                    _targetTdsError = value;
                    OnPropertyChanged(nameof(TargetTdsError));
                }
            }
        }
        public string TargetPhError
        {
            get => _targetPhError;
            set
            {
                if (_targetPhError != value)
                {
                    _targetPhError = value;
                    OnPropertyChanged(nameof(TargetPhError));
                }
            }
        }

        public ICommand TargetPhDemoCommand { get; protected set; }

        public DosingRecipeDetailsViewModel(
            DosingRecipeResponse dosingRecipe, 
            IPageFactory pageFactory, 
            IApplicationService applicationService,
            IRulesUpdateService rulesUpdateService, 
            ISensorReadingConverter sensorReadingConverter,
            INavigation navigation,
            IAlertHandler alertHandler)
            : base(null, applicationService, null, rulesUpdateService, alertHandler, true)
        {
            _pageFactory = pageFactory;
            // A new recipe shows validation errors from the start. An existing one hides them
            // until a target changes from a non-null value or save runs.
            _showValidationErrors = dosingRecipe == null ? true : false;
            _applicationService = applicationService;
            _navigation = navigation;
            _controller = applicationService?.SelectedController;

            Suffix = sensorReadingConverter.GetSuffix(ParticleSensor.Electroconductivity);

            SaveCommand = new AsyncCommand(save);
            DeleteConfirmedCommand = new AsyncCommand(delete);

            // Subscribing before the recipe is loaded means the devices added below also get a
            // property handler through selectedDevices_OnCollectionChanged.
            SelectedDevices.CollectionChanged += selectedDevices_OnCollectionChanged;
            TargetPhDemoCommand = new Command(viewTargetPhDemo);

            // Create mode stops here with _dosingRecipe null, which later selects create in save
            // and skips scaled-part updates on device changes.
            if (dosingRecipe == null)
                return;

            _dosingRecipe = dosingRecipe;

            Name = dosingRecipe.Name;
            // The stored factor is a multiplier and the cast truncates, e.g. 1.25 becomes 125 and
            // 1.255 also becomes 125.
            ScaleFactor = (int)(dosingRecipe.ScaleFactor * 100);
            TargetTds = dosingRecipe.TargetTds;
            TargetPh = dosingRecipe.TargetPh;
            // Backing fields are set directly so the Enable setters do not seed a 0 target when
            // the stored target is null.
            _enableTargetTDS = TargetTds.HasValue;
            _enableTargetPh = TargetPh.HasValue;
            foreach (var dosingRecipePart in dosingRecipe.Parts)
            {
                // Recipe parts whose device is not among Devices are dropped without notice.
                var device = Devices.FirstOrDefault(d => d.Device?.Guid == dosingRecipePart.DeviceId);

                if (device != null)
                {
                    device.MillilitersPerGallon = dosingRecipePart.MillilitersPerGallon;
                    device.PropertyChanged += deviceWithThrottle_OnPropertyChanged;

                    SelectedDevices.Add(device);
                }
            }

            // Runs after devices are selected, because the ScaleFactor assignment above could only
            // compute scaled parts while the selection was still empty.
            updateScaledRecipeParts();
        }

        private void deviceWithThrottle_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Scaled parts are recomputed on device edits only for an existing recipe; device
            // validation runs in both modes.
            if (_dosingRecipe != null)
                updateScaledRecipeParts();

            DosingRecipeValidation(nameof(SelectedDevices));
        }

        /// <summary>
        /// Keeps the controller's cached recipe list in step after a create, using the id the
        /// service returned; does nothing when there is no controller.
        /// </summary>
        private void addDosingRecipeToController(Guid id, decimal scaleFactor, decimal? targetTds, decimal? targetPh, ICollection<DosingRecipePartResponse> dosingRecipeParts)
        {
            _controller?.DosingRecipes.Add(
                new DosingRecipeResponse
                {
                    Id = id,
                    Name = Name,
                    ScaleFactor = scaleFactor,
                    TargetTds = targetTds,
                    TargetPh = targetPh,
                    Parts = dosingRecipeParts
                });
        }

        private async Task<Guid> createDosingRecipe(
            decimal scaleFactor,
            decimal? targetTds,
            decimal? targetPh,
            ICollection<DosingRecipePart> dosingRecipeParts)
        {
            var recipe = new DosingRecipe
            {
                ControllerId = _controller.Guid,
                Name = Name,
                ScaleFactor = scaleFactor,
                TargetTds = targetTds,
                targetPh = targetPh,
                Parts = dosingRecipeParts
            };

            // Returns the new recipe's id; the controller's device ids are passed alongside the
            // recipe.
            return await RulesUpdateService.CreateDosingRecipe(recipe, _controller.GetDeviceIds());
        }

        private async Task delete()
        {
            // A declined confirmation leaves everything untouched.
            if (!await Confirm(DialogPrompts.ConfirmDelete))
                return;

            IsProcessing = true;

            try
            {
                // The cached copy is removed only after the service delete succeeds. On failure
                // the alert shows, IsProcessing is reset and the page stays open.
                await RulesUpdateService.DeleteDosingRecipe(_dosingRecipe, _controller);

                var dosingRecipes = _applicationService.SelectedController.DosingRecipes;
                dosingRecipes.Remove(dosingRecipes.FirstOrDefault(r => r.Id == _dosingRecipe.Id));
            }
            catch (Exception ex)
            {
                await DisplayAlert(ex);
                IsProcessing = false;

                return;
            }

            _applicationService.SendMessage(this, "DosingRecipesUpdated");
            await _navigation.PopAsync();
        }

        /// <summary>
        /// Builds the cached-list form of the parts. Devices whose mL/gal is null or zero are left
        /// out, because a lifted comparison with null is false. getDosingRecipeParts applies the
        /// same filter for the request form, so both lists hold the same devices.
        /// </summary>
        private List<DosingRecipePartResponse> getDosingRecipePartResponses()
        {
            var parts = new List<DosingRecipePartResponse>();

            foreach (var d in SelectedDevices.Where(d => d.MillilitersPerGallon > 0m))
            {
                var deviceId = d.Device.Guid;

                parts.Add(new DosingRecipePartResponse
                {
                    DeviceId = deviceId,
                    ExcludeFromScale = getExcludeFromScale(deviceId),
                    MillilitersPerGallon = d.MillilitersPerGallon.GetValueOrDefault()
                });
            }

            return parts;
        }

        private IEnumerable<DosingRecipePart> getDosingRecipeParts()
        {
            var parts = new List<DosingRecipePart>();

            foreach (var d in SelectedDevices.Where(d => d.MillilitersPerGallon > 0m))
            {
                var deviceId = d.Device.Guid;

                parts.Add(new DosingRecipePart
                {
                    DeviceId = deviceId,
                    ExcludeFromScale = getExcludeFromScale(deviceId),
                    MillilitersPerGallon = d.MillilitersPerGallon.GetValueOrDefault()
                });
            }

            return parts;
        }

        /// <summary>
        /// Reads the flag from the current scaled-part view models and defaults to false when the
        /// device has none. SingleOrDefault throws if two share the device id.
        /// </summary>
        private bool getExcludeFromScale(Guid deviceId)
        {
            var scaledRecipePart = ScaledRecipeParts?.SingleOrDefault(p => p.DeviceId == deviceId);

            return scaledRecipePart?.ExcludeFromScale ?? false;
        }

        /// <summary>
        /// The exclude flag prefers the on-screen scaled part, then the stored recipe part, then
        /// false, so a user's toggle survives a recompute.
        /// </summary>
        private ScaledRecipePartViewModel getScaledRecipePartViewModel(DeviceWithThrottle d)
        {
            var dosingRecipePartResponse = _dosingRecipe?.Parts.SingleOrDefault(p => p.DeviceId == d.Device.Guid);
            var scaledRecipePartViewModel = ScaledRecipeParts?.FirstOrDefault(p => p.DeviceId == d.Device.Guid);
            var excludeFromScale = scaledRecipePartViewModel?.ExcludeFromScale ?? dosingRecipePartResponse?.ExcludeFromScale ?? false;

            return new ScaledRecipePartViewModel
            {
                DeviceId = d.Device.Guid,
                DeviceName = d.Device.Name,
                ScaleFactor = ScaleFactor / 100m,
                ExcludeFromScale = excludeFromScale,
                MillilitersPerGallon = d.MillilitersPerGallon.GetValueOrDefault(0.1m)
            };
        }

        private async Task save()
        {
            // Save makes validation errors visible. DosingRecipeValidation returns true when any
            // field fails, which aborts before IsSaving is touched.
            _showValidationErrors = true;
            if(DosingRecipeValidation())
                return;
            // Rejects a second save while one is in flight.
            if (IsSaving) return;
            IsSaving = true;
            try
            {
                var scaleFactor = ScaleFactor / 100.0m;
                decimal? targetTds = null;
                // A target is sent only when it is enabled and set. A disabled target is sent as
                // null even if a value was entered.
                if (EnableTargetTDS)
                    if (TargetTds != null)
                        targetTds = TargetTds.Value;
                decimal? targetPh = null;
                if (EnableTargetPh)
                    if (TargetPh != null)
                        targetPh = TargetPh.Value;
                var dosingRecipePartResponses = getDosingRecipePartResponses();
                var dosingRecipeParts = getDosingRecipeParts().ToList();

                // A null recipe means create mode. Otherwise the service update is followed by
                // copying the same values into the existing cached recipe object.
                if (_dosingRecipe == null)
                {
                    var id = await createDosingRecipe(scaleFactor, targetTds, targetPh, dosingRecipeParts);

                    addDosingRecipeToController(id, scaleFactor, targetTds, targetPh, dosingRecipePartResponses);
                }
                else
                {
                    var dosingRecipe = new DosingRecipe
                    {
                        ControllerId = _controller.Guid,
                        Name = Name,
                        ScaleFactor = scaleFactor,
                        TargetTds = targetTds,
                        targetPh = targetPh,
                        Parts = dosingRecipeParts
                    };

                    await RulesUpdateService.UpdateDosingRecipe(_dosingRecipe.Id, dosingRecipe, _controller.GetDeviceIds());

                    _dosingRecipe.Name = Name;
                    _dosingRecipe.ScaleFactor = scaleFactor;
                    _dosingRecipe.TargetTds = targetTds;
                    _dosingRecipe.TargetPh = targetPh;
                    _dosingRecipe.Parts = dosingRecipePartResponses;
                }

                _applicationService.SendMessage(this, "DosingRecipesUpdated");
                await _navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert(ex);
            }
            // Reset on both paths: after a failure so the user can retry, and after a successful
            // pop.
            IsSaving = false;
        }

        /// <summary>
        /// Moves the property handler from removed devices to added ones, so only selected devices
        /// trigger revalidation, then revalidates the selection itself.
        /// </summary>
        private void selectedDevices_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DeviceWithThrottle dosingPump in e.OldItems)
                    dosingPump.PropertyChanged -= deviceWithThrottle_OnPropertyChanged;
            }

            if (e.NewItems != null)
            {
                foreach (DeviceWithThrottle dosingPump in e.NewItems)
                    dosingPump.PropertyChanged += deviceWithThrottle_OnPropertyChanged;
            }

            DosingRecipeValidation(nameof(SelectedDevices));
        }

        private void updateScaledRecipeParts()
        {
            // Shows the original and scaled TDS with the sensor suffix, e.g. 800 at a factor of
            // 125 reads 800 then 1000. It is blank when the target is off or empty.
            if(EnableTargetTDS && TargetTds != null)
            {
                ScaledTargetTds = $"{TargetTds}{Suffix} -> {TargetTds * _scaleFactor / 100.0m}{Suffix}";
            } else
            {
                ScaledTargetTds = "";
            }

            // Only devices with a positive mL/gal get a scaled part. The array replaces the
            // previous collection and is announced as a whole.
            ScaledRecipeParts =
                SelectedDevices.Where(d => d.MillilitersPerGallon > 0m)
                    .Select(getScaledRecipePartViewModel).ToArray();
        }
        /// <summary>
        /// Opens the pH targeting demo in a web view page; as async void, the command cannot await
        /// it.
        /// </summary>
        private async void viewTargetPhDemo()
        {
            await _pageFactory.PushWebViewPage("TargetPh Demo", "https://youtu.be/VE5vk-GmhyM");
        }


        /// <summary>
        /// Returns true when any checked rule fails. A null or blank validateField checks every
        /// field, while a field name checks only that field, yet ClearErrors still wipes all four
        /// messages first. Messages are written back only when an error was found.
        /// </summary>
        private bool DosingRecipeValidation(string validateField = null)
        {
            int pH_low = 3;
            int pH_high = 9;
            // While errors are hidden, every check is skipped and the result is false, which is
            // why save forces the flag on before calling.
            if (!_showValidationErrors)
                return false;
            var hasError = false;
            
            ClearErrors();
            StringBuilder nameErrorBuilder = new StringBuilder();
            StringBuilder devicesErrorBuilder = new StringBuilder();
            StringBuilder pHErrorBuilder = new StringBuilder();
            StringBuilder tdsErrorBuilder = new StringBuilder();
            if ((string.IsNullOrWhiteSpace(validateField) || validateField == nameof(Name)) && string.IsNullOrWhiteSpace(Name))
            {
                nameErrorBuilder.AppendLine("Please enter a recipe name to continue.");
                hasError = true;
            }
            if (string.IsNullOrWhiteSpace(validateField) || validateField == nameof(SelectedDevices))
            {
                // A null mL/gal does not equal 0, so only an explicit 0 triggers this message.
                if (SelectedDevices.Any(x => x.MillilitersPerGallon == 0))
                {
                    
                    devicesErrorBuilder.AppendLine("mL/gal must be entered for selected devices");
                    hasError = true;
                }
                if (!SelectedDevices.Any())
                {
                    devicesErrorBuilder.AppendLine("Please select at least one device");
                    hasError = true;
                }
            }
           
            if ((string.IsNullOrWhiteSpace(validateField) || validateField == nameof(TargetTds)) && EnableTargetTDS)
            {
                // Checked only when the TDS target is enabled. The numeric branch catches text
                // that failed to parse while an earlier TargetTds is still held, e.g. after typing
                // 80x the value stays 80.
                if (TargetTds == null || TargetTds == 0.0m)
                {
                    tdsErrorBuilder.AppendLine("The Target TDS must be greater than 0");
                    hasError = true;
                }
                else if (!string.IsNullOrEmpty(TargetTdsText) && decimal.TryParse(TargetTdsText, out var _) == false)
                {
                    tdsErrorBuilder.AppendLine("The Target TDS must be numeric");
                    hasError = true;
                }
            }
            if ((string.IsNullOrWhiteSpace(validateField) || validateField == nameof(TargetPh)) && EnableTargetPh)
            {
                // The range is inclusive, e.g. 3 and 9 pass while 2.9 and 9.5 fail.
                if (TargetPh == null || TargetPh < pH_low || TargetPh > pH_high)
                {
                    pHErrorBuilder.AppendLine($"The Target pH value entered must be {pH_low} - {pH_high}.");
                    hasError = true;
                }
                else if (!string.IsNullOrEmpty(TargetPhText) && decimal.TryParse(TargetPhText, out var _) == false)
                {
                    pHErrorBuilder.AppendLine($"The Target pH must be numeric");
                    hasError = true;
                }
            }
            if(hasError)
            {
                TargetPhError = pHErrorBuilder.ToString().TrimEnd();
                TargetTdsError = tdsErrorBuilder.ToString().TrimEnd();
                NameError = nameErrorBuilder.ToString().TrimEnd();
                DevicesError = devicesErrorBuilder.ToString().TrimEnd();

            }
            return hasError;
        }
        
        private void ClearErrors()
        {
            TargetPhError = "";
            TargetTdsError = "";
            NameError = "";
            DevicesError = "";
        }

    }
}
