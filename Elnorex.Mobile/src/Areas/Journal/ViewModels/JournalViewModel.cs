/*
 * Drives a journal screen for the selected controller, covering a chosen date range. It fetches
 * journal data points from the cloud API and caches them along with the range they cover. From
 * that cache it builds per-sensor day and night statistics and a chronological list of notes, and
 * it loads images one day at a time. Setting EndDate is the trigger for a reload: it calls
 * loadSelectedDates, which fetches again only when the selection falls outside the cached range.
 * Calendar picks arrive through MessagingCenter and set StartDate before EndDate, so the reload
 * sees both new dates. Photos are resized, posted as base64 and then reloaded, with the newest one
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Journal.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using JournalNote = Elnorex.Services.CloudApi.Models.JournalNote;
using JournalImage = Elnorex.Services.CloudApi.Models.JournalImage;

namespace Elnorex.Mobile.Areas.Journal.ViewModels
{
    public class JournalViewModel : BaseViewModel
    {
        private readonly IPageFactory _pageFactory;
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly IAlertHandler _alertHandler;
        /// <summary>
        /// Cached data points from the last successful fetch. A failed fetch sets this to null,
        /// which forces loadSelectedDates to fetch again on the next date change.
        /// </summary>
        private IEnumerable<JournalDataPoint> _journalDataPoints;
        private bool _isLoading;
        private bool _photoIsUploading;
        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// Together with _journalDataEndDate, records the range the cache covers. Both are updated
        /// only after a successful fetch, so a failure leaves the old range in place.
        /// </summary>
        private DateTime _journalDataStartDate;
        private DateTime _journalDataEndDate;
        private IEnumerable<SensorStatisticViewModel> _sensorStatisticViewModels;
        private bool _imagesAreLoading;
        /// <summary>
        /// Master image collection, handed to every JournalImageViewModel. Each change is copied
        /// into a new list for JournalImageViewModels, so bindings always receive a fresh
        /// reference.
        /// </summary>
        private readonly ObservableCollection<JournalImageViewModel> _observableJournalImageViewModels;
        private IList<JournalImageViewModel> _journalImageViewModels;
        private JournalImageViewModel _selectedJournalImageViewModel;
        private ObservableCollection<JournalNoteViewModel> _journalNoteViewModels;
        private bool _noteIsSaving;
        private string _addNoteText;
        /// <summary>
        /// Number of loadJournalDataPoints calls in flight. IsLoading is cleared only when this
        /// drops back to zero.
        /// </summary>
        private int _loadingCount;

        /// <summary>
        /// Cached points whose Date lies between StartDate and EndDate. It is a deferred query set
        /// by loadSensorStatisticViewModels, so it is evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<JournalDataPoint> SelectedJournalDataPoints { get; private set; }
        
        public JournalViewModel(IPageFactory pageFactory, IApplicationService applicationService, ICloudApiClient cloudApiClient, ISensorReadingFormatter sensorReadingFormatter, IAlertHandler alertHandler)
        {
            _pageFactory = pageFactory;
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _sensorReadingFormatter = sensorReadingFormatter;
            _alertHandler = alertHandler;
            _observableJournalImageViewModels = new ObservableCollection<JournalImageViewModel>();
            _observableJournalImageViewModels.CollectionChanged +=
                (s, e) =>
                {
                    // Runs on every single Add and Clear, so filling n images produces n list
                    // copies and n change notifications.
                    JournalImageViewModels = new List<JournalImageViewModel>(_observableJournalImageViewModels);
                };
            _journalNoteViewModels = new ObservableCollection<JournalNoteViewModel>();
            // The collection keeps the same reference, so this notification is what tells bindings
            // that notes were added or cleared.
            _journalNoteViewModels.CollectionChanged += (s, e) => { OnPropertyChanged(nameof(JournalNoteViewModels)); };
            ShowCalendarCommand = new AsyncCommand(showCalendar);
            TakePhotoCommand = new AsyncCommand(takePhoto);
            UploadExistingPhotoCommand = new AsyncCommand(uploadExistingPhoto);
            AddNoteCommand = new AsyncCommand(addNote);
            MessagingCenter.Subscribe<NestCameraViewModel>(this, "JournalImageAdded",
                async m => await loadJournalImageViewModels());
            // d[0] is the start and d[1] the end. StartDate must be assigned first, because only
            // the EndDate setter triggers the reload that reads both dates.
            MessagingCenter.Subscribe<CalendarPage, DateTime[]>(this, "CalendarDatesSelected",
                (m, d) =>
                {
                    StartDate = d[0];
                    EndDate = d[1];
                });
        }

        public IAlertHandler AlertHandler => _alertHandler;

        /// <summary>
        /// Returns empty text when neither date is set. It shows one short date when the end is
        /// unset or equals the start, and "start - end" otherwise.
        /// </summary>
        public string Title
        {
            get
            {
                if (_startDate == DateTime.MinValue && _endDate == DateTime.MinValue)
                {
                    return "";
                }
                else
                {
                    if (_endDate == DateTime.MinValue || _startDate == _endDate)
                    {
                        return _startDate.ToString("d");
                    }
                    return $"{_startDate:d} - {_endDate:d}";
                }
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Skips the notification when the value is unchanged.
                if (_isLoading == value) return;
                _isLoading = value;

                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool PhotoIsUploading
        {
            get { return _photoIsUploading; }
            set
            {
                if (_photoIsUploading == value) return;
                _photoIsUploading = value;

                OnPropertyChanged(nameof(PhotoIsUploading));
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate == value) return;
                _startDate = value;

                OnPropertyChanged(nameof(StartDate));
                // Title is derived from the dates, so its binding must be refreshed here too.
                OnPropertyChanged(nameof(Title));
            }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                // Reloads even when the end date has not changed, because a calendar pick that
                // changes only the start still arrives through this setter.
                if (_endDate == value)
                {
                    loadSelectedDates();
                    return;
                }
                _endDate = value;
                // The reload starts before the notifications. loadSelectedDates is async void, so
                // it runs until its first await and this setter then continues.
                loadSelectedDates();

                OnPropertyChanged(nameof(EndDate));
                OnPropertyChanged(nameof(Title));
            }
        }

        public IEnumerable<SensorStatisticViewModel> SensorStatisticViewModels
        {
            get { return _sensorStatisticViewModels; }
            set
            {
                _sensorStatisticViewModels = value;
                OnPropertyChanged(nameof(SensorStatisticViewModels));
            }
        }

        public bool ImagesAreLoading
        {
            get { return _imagesAreLoading; }
            set
            {
                _imagesAreLoading = value;
                OnPropertyChanged(nameof(ImagesAreLoading));
            }
        }

        public IList<JournalImageViewModel> JournalImageViewModels
        {
            get { return _journalImageViewModels; }
            set
            {
                _journalImageViewModels = value;
                OnPropertyChanged(nameof(JournalImageViewModels));
            }
        }

        public JournalImageViewModel SelectedJournalImageViewModel
        {
            get { return _selectedJournalImageViewModel; }
            set
            {
                _selectedJournalImageViewModel = value;
                OnPropertyChanged(nameof(SelectedJournalImageViewModel));
            }
        }

        public ObservableCollection<JournalNoteViewModel> JournalNoteViewModels
        {
            get { return _journalNoteViewModels; }
            set
            {
                _journalNoteViewModels = value;
                OnPropertyChanged(nameof(JournalNoteViewModels));
            }
        }

        public string AddNoteText
        {
            get { return _addNoteText; }
            set
            {
                _addNoteText = value;
                OnPropertyChanged(nameof(AddNoteText));
            }
        }

        public bool NoteIsSaving
        {
            get { return _noteIsSaving; }
            set
            {
                _noteIsSaving = value;
                OnPropertyChanged(nameof(NoteIsSaving));
            }
        }
        
        public AsyncCommand ShowCalendarCommand { get; }

        public AsyncCommand TakePhotoCommand { get; }

        public AsyncCommand UploadExistingPhotoCommand { get; }

        public AsyncCommand AddNoteCommand { get; }

        /// <summary>
        /// Fetches today's data before setting the dates. When EndDate = today then triggers
        /// loadSelectedDates, the cache already covers today and is reused, unless that fetch
        /// failed and left the cache null.
        /// </summary>
        public async Task Init()
        {
            var today = DateTime.Today;
            try
            {
                await loadJournalDataPoints(today, today);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }
            StartDate = today;
            EndDate = today;
            // Image loading has its own ImagesAreLoading flag, so it does not keep this one set.
            IsLoading = false;
        }

        /// <summary>
        /// Posts a note dated at StartDate, then fetches the whole selected range again and
        /// rebuilds the notes list so the new note appears. The input text and saving flag are
        /// reset whether or not the post succeeded.
        /// </summary>
        private async Task addNote()
        {
            NoteIsSaving = true;
            var container = _applicationService.SelectedController;
            var journalNote = new JournalNote
            {
                ContainerId =
                    container.GetControllerId(container.DeviceId) ?? container.Guid,
                Body = AddNoteText,
                Date = _startDate
            };
            try
            {
                await _cloudApiClient.PostJournalNote(journalNote);
                // This fetch also resets the cached range to the current selection.
                await loadJournalDataPoints(_startDate, _endDate);
                loadJournalNotes();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }
            AddNoteText = string.Empty;
            NoteIsSaving = false;
        }

        /// <summary>
        /// Rounds to two decimals before conversion and formatting. decimal Math.Round defaults to
        /// rounding half to even, so 12.345 becomes 12.34 and 12.355 becomes 12.36. A missing value
        /// yields "N/A".
        /// </summary>
        private string getFormattedSensorReading(decimal? statistic, ParticleSensor particleSensor,
            UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            return statistic.HasValue
                ? _sensorReadingFormatter.ConvertAndFormat(Math.Round(statistic.Value, 2), particleSensor,
                    unitOfMeasure, dataPointMetric)
                : "N/A";
        }

        private JournalImageViewModel getJournalImageViewModel(JournalImageResponse journalImage)
        {
            // The base64 data is decoded again each time the image source invokes its stream
            // factory. The timestamp is converted to local time for display.
            return new JournalImageViewModel(_observableJournalImageViewModels, _cloudApiClient, _pageFactory,
                _alertHandler)
            {
                Id = journalImage.Id,
                ImageSource = ImageSource.FromStream(
                    () => new MemoryStream(Convert.FromBase64String(journalImage.Data))),
                CreateTimestamp = journalImage.CreateTimestamp.ToLocalTime()
            };
        }

        private IDictionary<DateTime, IEnumerable<JournalNoteResponse>> getSelectedJournalNotes()
        {
            // Extends the end to the last second of the end day: an end at midnight plus one day
            // minus one second gives 23:59:59 on that day. Points stamped during the end day are
            // therefore included.
            var selectedEndDate = _endDate.AddDays(1).AddSeconds(-1);
            // Keyed by point Date, so two points with the same Date would make ToDictionary throw.
            // A null cache gives an empty dictionary.
            return _journalDataPoints?.Where(p => p.Date >= _startDate && p.Date <= selectedEndDate)
                       .ToDictionary(p => p.Date, p => p.Notes)
                   ?? new Dictionary<DateTime, IEnumerable<JournalNoteResponse>>();
        }

        /// <summary>
        /// Replaces the cache with the points for startDate to endDate, with dates converted by
        /// Date.GetIdFromDateTime. The shared counter lets overlapping calls share one loading
        /// indicator.
        /// </summary>
        private async Task loadJournalDataPoints(DateTime startDate, DateTime endDate)
        {
            try
            {
                Interlocked.Increment(ref _loadingCount);
                IsLoading = true;
                _journalDataPoints = await _cloudApiClient.GetJournalDataPoints(_applicationService.SelectedController.Guid,
                    Date.GetIdFromDateTime(startDate), Date.GetIdFromDateTime(endDate));
                _journalDataStartDate = startDate;
                _journalDataEndDate = endDate;
            }
            catch (Exception e)
            {
                _journalDataPoints = null;
                // A cancellation that wraps an ObjectDisposedException gets a message suggesting a
                // shorter date range. Every other error is shown as is.
                if (e is TaskCanceledException && e.InnerException is ObjectDisposedException)
                {
                    await _alertHandler.DisplayAlert(
                        "There was an error communicating with the server. This may be related to the amount of data so try reducing the date range and try again.");
                }
                else
                {
                    await _alertHandler.DisplayAlert(e);
                }
            }
            finally
            {
                // Avoid haywire behavior with loading icon
                Interlocked.Decrement(ref _loadingCount);
                // The flag is cleared only when no other fetch is still running. The counter is
                // forced back to zero in case it went negative.
                if (_loadingCount <= 0)
                {
                    IsLoading = false;
                    _loadingCount = 0;
                }
            }
        }

        /// <summary>
        /// Requests images once per day from StartDate to EndDate inclusive, so a range of the 1st
        /// to the 3rd makes three calls. If EndDate precedes StartDate, no calls are made and the
        /// list is cleared.
        /// </summary>
        private async Task loadJournalImageViewModels(bool selectLastImage = false)
        {
            ImagesAreLoading = true;
            try
            {
                var journalImageResponses = new List<JournalImageResponse>();
                var date = _startDate;
                while (date <= _endDate)
                {
                    journalImageResponses.AddRange(await _cloudApiClient.GetJournalImages(_applicationService.SelectedController.Guid,
                        Date.GetIdFromDateTime(date)));
                    date = date.AddDays(1);
                }
                var journalImageViewModels = journalImageResponses
                    .Select(getJournalImageViewModel);
                // Clearing happens only after every request has succeeded, so a failed request
                // leaves the previous images on screen.
                _observableJournalImageViewModels.Clear();
                foreach (var journalImageViewModel in journalImageViewModels)
                {
                    _observableJournalImageViewModels.Add(journalImageViewModel);
                }

                // After an upload the last image, the newest, is selected; otherwise the first.
                // Either is null when the list is empty.
                SelectedJournalImageViewModel = selectLastImage
                    ? JournalImageViewModels.LastOrDefault()
                    : JournalImageViewModels.FirstOrDefault();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e, "There was an error loading journal images");
            }

            ImagesAreLoading = false;
        }

        /// <summary>
        /// Rebuilds notes ordered by day and then by creation time within each day. For a
        /// single-day selection each note is titled with its local time of day; for a range, with
        /// the day's date.
        /// </summary>
        private void loadJournalNotes()
        {
            var selectedJournalNotes = getSelectedJournalNotes();
            JournalNoteViewModels.Clear();
            foreach (var pair in selectedJournalNotes.OrderBy(p => p.Key))
            {
                foreach (var journalNote in pair.Value.OrderBy(r => r.CreateTimestamp))
                {
                    var title = _startDate == _endDate
                        ? journalNote.CreateTimestamp.ToLocalTime().ToString("t")
                        : pair.Key.ToString("d");
                    JournalNoteViewModels.Add(new JournalNoteViewModel(journalNote, JournalNoteViewModels,
                        _cloudApiClient, _pageFactory, _alertHandler)
                        {
                            Title = title
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Fetches only when the cache is missing or does not cover the selection. With the 1st to
        /// the 7th cached, selecting the 3rd to the 5th reuses the cache. Selecting the 6th to the
        /// 9th fetches exactly the 6th to the 9th and makes that the new cached range.
        /// </summary>
        private async void loadSelectedDates()
        {   
            if (_journalDataPoints == null || _startDate < _journalDataStartDate || _endDate > _journalDataEndDate)
            {
                await loadJournalDataPoints(_startDate, _endDate);
            }
            // Statistics and notes are derived synchronously from the cache. Images are loaded
            // afterwards from the server.
            loadSensorStatisticViewModels();
            loadJournalNotes();
            await loadJournalImageViewModels();
        }

        /// <summary>
        /// Groups the selected points' statistics by sensor id, name and particle sensor, and emits
        /// two entries per group: day (sun icon) and night (moon icon). Each entry takes the
        /// minimum of the minimums, the unweighted average of the daily averages and the maximum of
        /// the maximums. For example, day averages of 10 and 20 give 15.
        /// </summary>
        private void loadSensorStatisticViewModels()
        {
            SelectedJournalDataPoints = _journalDataPoints?.Where(p => p.Date >= _startDate && p.Date <= _endDate);
            var sensorStatisticses = SelectedJournalDataPoints?.SelectMany(p => p.SensorStatisticses);
            // This is null only when the cache is null. An empty cache gives an empty sequence,
            // which the loop turns into an empty list.
            if (sensorStatisticses == null)
            {
                SensorStatisticViewModels = new SensorStatisticViewModel[] { };
                return;
            }
            var sensorStatisticViewModels = new List<SensorStatisticViewModel>();
            // Flattens the sensors of every module of the selected controller. The result is null
            // when there is no controller or no modules.
            var sensors = _applicationService.SelectedController?.Modules?.Where(m => m.Sensors != null).SelectMany(m => m.Sensors).ToArray();
            foreach (var sensorStatisticsGroup in sensorStatisticses.GroupBy(s => new {s.SensorId, s.SensorName, s.ParticleSensor}))
            {
                var sensorId = sensorStatisticsGroup.Key.SensorId;
                var sensorName = sensorStatisticsGroup.Key.SensorName;
                var particleSensor = sensorStatisticsGroup.Key.ParticleSensor;
                // Calibration unit and metric come from the matching controller sensor. Both are
                // null, and the sort id is 0, when the sensor is not found.
                var sensor = sensors?.FirstOrDefault(s => s.Guid == sensorId);
                var unitOfMeasure = sensor?.CalibrationUnitOfMeasure;
                var dataPointMetric = sensor?.CalibrationDataPointMetric;
                var sensorSortId = sensor?.SortId ?? 0;
                var sunSensorStatisticViewModel = new SensorStatisticViewModel
                {
                    IconImageSource = (FileImageSource)ImageSource.FromFile("sun.png"),
                    SensorId = sensorId,
                    SensorName = sensorName,
                    ParticleSensor = particleSensor,
                    UnitOfMeasure = unitOfMeasure,
                    DataPointMetric = dataPointMetric,
                    SensorSortId = sensorSortId,
                    FormattedMin = getFormattedSensorReading(
                        sensorStatisticsGroup.Min(s => s.DayMin), particleSensor, unitOfMeasure,
                        dataPointMetric),
                    FormattedAvg = getFormattedSensorReading(
                        sensorStatisticsGroup.Average(s => s.DayAvg), particleSensor, unitOfMeasure,
                        dataPointMetric),
                    FormattedMax = getFormattedSensorReading(
                        sensorStatisticsGroup.Max(s => s.DayMax), particleSensor, unitOfMeasure,
                        dataPointMetric)
                };
                sensorStatisticViewModels.Add(sunSensorStatisticViewModel);
                var moonSensorStatisticViewModel = new SensorStatisticViewModel
                {
                    IconImageSource = (FileImageSource)ImageSource.FromFile("moon.png"),
                    SensorId = sensorId,
                    SensorName = sensorName,
                    ParticleSensor = particleSensor,
                    UnitOfMeasure = unitOfMeasure,
                    DataPointMetric = dataPointMetric,
                    SensorSortId = sensorSortId,
                    FormattedMin = getFormattedSensorReading(
                        sensorStatisticsGroup.Min(s => s.NightMin), particleSensor, unitOfMeasure,
                        dataPointMetric),
                    FormattedAvg = getFormattedSensorReading(
                        sensorStatisticsGroup.Average(s => s.NightAvg), particleSensor, unitOfMeasure,
                        dataPointMetric),
                    FormattedMax = getFormattedSensorReading(
                        sensorStatisticsGroup.Max(s => s.NightMax), particleSensor, unitOfMeasure,
                        dataPointMetric)
                };
                sensorStatisticViewModels.Add(moonSensorStatisticViewModel);
            }
            // Orders by module sort id and then by sensor sort id. Unknown sensors get 0 for both
            // and sort first. The result is a deferred ordered query.
            SensorStatisticViewModels = sensorStatisticViewModels
                .OrderBy(s => getModuleSortIdForSensor(s.SensorId))
                .ThenBy(s => s.SensorSortId);
        }

        /// <summary>
        /// Returns the sort id of the first module whose sensors include the id, or 0 when no
        /// module matches.
        /// </summary>
        private int getModuleSortIdForSensor(Guid sensorId)
        {
            var module = _applicationService.SelectedController
                ?.Modules?.FirstOrDefault(m => m.Sensors?.Any(s => s.Guid == sensorId) == true);
            return module?.SortId ?? 0;
        }
        
        /// <summary>
        /// Sends the bytes base64-encoded, dated today rather than at StartDate. It then reloads
        /// the selected range's images and selects the last one. Errors are shown as an alert, and
        /// the uploading flag is always cleared.
        /// </summary>
        private async Task postJournalImage(byte[] mediaFileBytes)
        {
            PhotoIsUploading = true;
            var container = _applicationService.SelectedController;
            var journalImage = new JournalImage()
            {
                ContainerId =
                    container.GetControllerId(container.DeviceId) ?? container.Guid,
                Data = Convert.ToBase64String(mediaFileBytes),
                Date = DateTime.Today
            };
            try
            {
                await _cloudApiClient.PostJournalImage(journalImage);
                await loadJournalImageViewModels(true);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }

            PhotoIsUploading = false;
        }

        private async Task showCalendar()
        {
            await _pageFactory.PushCalendarPage(this);
        }

        /// <summary>
        /// Captures a photo, reads it into memory and resizes it to 720 by 1280 with the platform
        /// IImageService, then uploads it. A null file means the user cancelled, and the method
        /// returns without an alert.
        /// </summary>
        private async Task takePhoto()
        {
            try
            {
                var file = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions {Title = "Capture a photo"});
                if (file == null) return;
                byte[] mediaFileBytes = null;
                var newFile = Path.Combine(FileSystem.CacheDirectory, file.FileName);
                using (var stream = await file.OpenReadAsync())
                using (new FileStream(newFile, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.DeleteOnClose))
                using (var memStream = new MemoryStream())
                {
                    stream.CopyTo(memStream);
                    var fileBytes = memStream.ToArray();
                    var imageService = DependencyService.Get<IImageService>();
                    mediaFileBytes = await imageService.ResizeImage(fileBytes, 720, 1280);
                }
                // Runs after all the streams are disposed. postJournalImage catches its own
                // errors, so the catch blocks below cover only capture, reading and resizing.
                await postJournalImage(mediaFileBytes);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
                await _alertHandler.DisplayAlert("This is no feature to capture a photo on this device.");
            }
            catch (PermissionException)
            {
                // Permissions not granted
                await _alertHandler.DisplayAlert("You do not have permission to capture a photo.");
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert("Failed to capture a photo");
            }
        }

        /// <summary>
        /// Follows the same flow as takePhoto, but picks an existing photo from the device instead
        /// of capturing one. Cancelling returns silently.
        /// </summary>
        private async Task uploadExistingPhoto()
        {
            try
            {
                var file = await MediaPicker.PickPhotoAsync(new MediaPickerOptions {Title = "Pick Image"});
                if (file == null) return;
                byte[] mediaFileBytes = null;
                var newFile = Path.Combine(FileSystem.CacheDirectory, file.FileName);
                using (var stream = await file.OpenReadAsync())
                using (new FileStream(newFile, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.DeleteOnClose))
                using (var memStream = new MemoryStream())
                {
                    stream.CopyTo(memStream);
                    var fileBytes = memStream.ToArray();
                    var imageService = DependencyService.Get<IImageService>();
                    mediaFileBytes = await imageService.ResizeImage(fileBytes, 720, 1280);
                }
                await postJournalImage(mediaFileBytes);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
                await _alertHandler.DisplayAlert("This is no feature to pick an image on this device.");
            }
            catch (PermissionException)
            {
                // Permissions not granted
                await _alertHandler.DisplayAlert("You do not have permission to pick an image.");
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert("Failed to pick an image");
            }
        }
    }
}
