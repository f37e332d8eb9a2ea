/*
 * Drives one camera's page. A camera with a public share only exposes its embedded share URL.
 * Otherwise Start launches a background loop that downloads the snapshot URL every few seconds and
 * copies it into two separate streams for the inline and full-screen images. The loop also keeps a
 * copy of the raw bytes under a lock, and the save command posts that copy as a base64 journal
 * image. Stop clears the running flag, which ends the loop at its next check. _runGeneration lets
 * a later Start retire an older loop that has not yet seen that flag. Dashboard membership is read
 * and written through the application service and announced with MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Elnorex.Services.NestApi.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using JournalImage = Elnorex.Services.CloudApi.Models.JournalImage;

namespace Elnorex.Mobile.Areas.Cameras.ViewModels
{
    public class NestCameraViewModel : BaseViewModel
    {
        /// <summary>
        /// Wait in milliseconds after a successful snapshot download before the next one starts.
        /// The next fetch therefore begins about 3 s plus download time after the previous one.
        /// </summary>
        private const int _cloudRefreshInterval = 3000;
        /// <summary>
        /// Wait in milliseconds after a failed download, so repeated errors do not make the loop
        /// spin.
        /// </summary>
        private const int _imageStreamExceptionDelay = 5000;
        
        public NestCamera NestCamera { get; }
        
        /// <summary>
        /// Starts true so a spinner shows until the first snapshot arrives. The constructor sets it
        /// false for public-share cameras, which never download snapshots.
        /// </summary>
        private bool _isLoading = true;

        private bool _isRunning;

        /// <summary>
        /// Incremented by each Start. A running loop compares it with the value it captured and
        /// exits on a mismatch, so Stop followed quickly by Start leaves only the newest loop
        /// running. It is volatile because the background task reads it.
        /// </summary>
        private volatile int _runGeneration;
        
        private readonly IApplicationService _applicationService;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        private readonly ICloudApiClient _cloudApiClient;
        
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                    return;

                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private bool _isSnapshotUrlEnabled;
        public bool IsSnapshotUrlEnabled
        {
            get => _isSnapshotUrlEnabled;
            set
            {
                if (_isSnapshotUrlEnabled == value)
                    return;

                _isSnapshotUrlEnabled = value;
                OnPropertyChanged(nameof(IsSnapshotUrlEnabled));
            }
        }

        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get => _imageSource;
            set
            {
                if (_imageSource == value)
                    return;

                _imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }
        
        private ImageSource _fullScreenImageSource;
        public ImageSource FullScreenImageSource
        {
            get => _fullScreenImageSource;
            set
            {
                if (_fullScreenImageSource == value)
                    return;

                _fullScreenImageSource = value;
                OnPropertyChanged(nameof(FullScreenImageSource));
            }
        }
        
        /// <summary>
        /// Raw bytes of the most recent snapshot. loadImageStream replaces it and saveImage copies
        /// it, both under _imageLock, so a copy never runs while the array is being replaced.
        /// </summary>
        public byte[] LastImageBytes { get; private set; }
        
        private readonly object _imageLock = new object();
        private string _publicShareUri;
        private bool _isPublicShareEnabled;
        public bool IsPublicShareEnabled
        {
            get => _isPublicShareEnabled;
            set
            {
                if (_isPublicShareEnabled == value)
                    return;

                _isPublicShareEnabled = value;
                OnPropertyChanged(nameof(IsPublicShareEnabled));
            }
        }

        public string PublicShareUri
        {
            get => _publicShareUri;
            set
            {
                if(_publicShareUri == value)
                    return;

                _publicShareUri = value;
                OnPropertyChanged(nameof(PublicShareUri));
            }
        }

        /// <summary>
        /// Backed by the application service's dashboard list rather than a field. The setter
        /// always adds or removes the camera and sends DashboardCamerasUpdated, even when the value
        /// is unchanged.
        /// </summary>
        public bool ShowOnDashboard
        {
            get => _applicationService.DashboardCameras.Contains(NestCamera.device_id);
            set
            {
                if (value)
                    _applicationService.AddDashboardCamera(NestCamera.device_id);
                else
                    _applicationService.RemoveDashboardCamera(NestCamera.device_id);
                
                MessagingCenter.Send(this, "DashboardCamerasUpdated");
            }
        }

        public AsyncCommand ImageTappedCommand { get; set; }
        public AsyncCommand SaveImageCommand { get; set; }
        public ICommand ViewPublicShareCommand { get; set; }
        public ICommand ViewInNestAppCommand { get; set; }

        public NestCameraViewModel(NestCamera nestCamera, IApplicationService applicationService, ICloudApiClient cloudApiClient, INavigation navigation, IAlertHandler alertHandler)
        {
            NestCamera = nestCamera;
            _applicationService = applicationService;
            _navigation = navigation;
            _alertHandler = alertHandler;
            _cloudApiClient = cloudApiClient;

            // A public-share camera is shown through its embedded share page instead of snapshots,
            // so the snapshot image and the loading spinner are turned off for it.
            IsSnapshotUrlEnabled = !NestCamera.is_public_share_enabled;
            IsLoading = !NestCamera.is_public_share_enabled;
            IsPublicShareEnabled = NestCamera.is_public_share_enabled;

            ImageTappedCommand = new AsyncCommand(imageTapped);
            SaveImageCommand = new AsyncCommand(saveImage);
            
            ViewPublicShareCommand = new Command(() =>
            {
                _navigation.PushAsync(new WebViewPage(nestCamera.name, PublicShareUri));
            });

            ViewInNestAppCommand = new Command(() =>
            {
                Launcher.TryOpenAsync(NestCamera.app_url);
            });
        }
        
        /// <summary>
        /// For a public-share camera, only publishes the embedded URL and never starts polling.
        /// Otherwise it returns if a loop is already running. If not, it sets the running flag,
        /// bumps the generation that the new loop will capture, and starts runTimer on a pool task.
        /// </summary>
        public void Start()
        {
            if (NestCamera.is_public_share_enabled)
            {
                PublicShareUri = NestCamera.public_share_embedded_url;
                return;
            }

            if (_isRunning ||  NestCamera.is_public_share_enabled)
                return;

            _isRunning = true;
            _runGeneration++;

            Task.Factory.StartNew(runTimer);
        }

        /// <summary>
        /// The loop is not cancelled here. A download or delay already in progress still finishes,
        /// and the loop exits when it next checks _isRunning.
        /// </summary>
        public void Stop()
        {
            if (PublicShareUri != null)
            {
                PublicShareUri = null;
            }
            _isRunning = false;
        }

        /// <summary>
        /// Returns null when the camera has no snapshot URL. Otherwise it reads the whole response
        /// into memory and rewinds the stream to 0, so callers read from the start. Network errors
        /// propagate to runTimer.
        /// </summary>
        private async Task<Stream> getImageFromCloud()
        {
            if (NestCamera.snapshot_url == null)
            {
                return null;
            }
            var req = System.Net.WebRequest.Create(new Uri(NestCamera.snapshot_url));
            var ms = new MemoryStream();
            using (var resp = (System.Net.HttpWebResponse)await req.GetResponseAsync())
            using (var respStream = resp.GetResponseStream())
            {
                await respStream.CopyToAsync(ms);
            }
            ms.Seek(0, SeekOrigin.Begin);
            
            return ms;
        }

        private async Task imageTapped()
        {
            await _navigation.PushAsync(new FullScreenNestCameraPage(this));
        }

        /// <summary>
        /// Each ImageSource gets its own stream, so the inline and full-screen images do not share
        /// one read position.
        /// </summary>
        private async Task loadImageStream()
        {
            var imageStream = await getImageFromCloud();
            if (imageStream == null)
                return;
        
            var imageStream2 = new MemoryStream();
            await imageStream.CopyToAsync(imageStream2);

            // Both streams sit at their end after CopyToAsync, so they are rewound before being
            // read.
            imageStream.Seek(0, SeekOrigin.Begin);
            imageStream2.Seek(0, SeekOrigin.Begin);

            lock (_imageLock)
            {
                // Length is cast to int, so the snapshot must fit in a single array. imageStream
                // is rewound again after Read so the inline image decodes from the start.
                LastImageBytes = new byte[imageStream.Length];
                imageStream.Read(LastImageBytes, 0, (int) imageStream.Length);
                imageStream.Seek(0, SeekOrigin.Begin);
            }

            ImageSource = ImageSource.FromStream(() => imageStream);

            FullScreenImageSource = ImageSource.FromStream(() => imageStream2);

            // Cleared only after a successful download. When the snapshot URL is null the method
            // returns early and the spinner stays on.
            IsLoading = false;
        }

        /// <summary>
        /// Runs until Stop clears _isRunning or a newer Start changes the generation.
        /// InvalidOperationException is retried silently after 5 s. Any other exception is shown as
        /// an alert and then retried after the same delay.
        /// </summary>
        private async Task runTimer()
        {
            var generation = _runGeneration;
            while (_isRunning && generation == _runGeneration)
            {
                try
                {
                    await loadImageStream();
                    await Task.Delay(_cloudRefreshInterval);
                }
                catch (InvalidOperationException)
                {
                    await Task.Delay(_imageStreamExceptionDelay);
                }
                catch (Exception e)
                {
                    // The loop runs on a pool thread, so the alert is dispatched to the UI thread.
                    Device.BeginInvokeOnMainThread(async () => await _alertHandler.DisplayAlert(e));
                    await Task.Delay(_imageStreamExceptionDelay);
                }
            }
        }

        /// <summary>
        /// Does nothing until at least one snapshot has been downloaded. The bytes are copied under
        /// the lock, so the upload uses one consistent snapshot even if the loop replaces
        /// LastImageBytes meanwhile.
        /// </summary>
        private async Task saveImage()
        {
            if (LastImageBytes == null)
                return;
            
            byte[] imageBytes = null;
            
            lock (_imageLock)
            {
                imageBytes = new byte[LastImageBytes.Length];
                LastImageBytes.CopyTo(imageBytes, 0);
            }

            // The image is attached to the currently selected controller. DateTime.Today carries
            // only the date, with the time part at midnight.
            var image = new JournalImage
            {
                ContainerId = _applicationService.SelectedController.Guid,
                Data = Convert.ToBase64String(imageBytes),
                Date = DateTime.Today,
            };

            await _cloudApiClient.PostJournalImage(image);
            
            // Sent only after the post succeeds. A failing post throws out of the command before
            // this line.
            MessagingCenter.Send(this, "JournalImageAdded");
        }
    }
}
