using Elnorex.Models.Operational;
using Elnorex.Models.Api;
using Elnorex.Models.Particle;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elnorex.Mobile
{
	public class SignalRService : ISignalRService
	{
		private bool needToReconnect = true;
		private string url = "";
		private string token = "";
		private UnitOfMeasure tempUnitOfMeasure;
		private bool isRunning;
		private SignalRClient client;
		private HashSet<string> streamingControllerIds;
		private DateTimeOffset? lastAttemptToStartStreaming;
		private bool isBusyStartingStream;
		private string[] pendingStartControllerIds;

		public SignalRService()
		{
			client = new SignalRClient();
			client.NewDeviceDataPoints += Client_NewDeviceDataPoints;
			client.NewDeviceStates += Client_NewDeviceStates;
			client.NewDosingRecipes += Client_NewDosingRecipes;
			client.FirmwareUpdateStatus += Client_FirmwareUpdateStatus;
			client.ConfigAPILoading += Client_ConfigAPILoading;
			client.ConfigAPICompleted += Client_ConfigAPICompleted;
			client.ConfigStorageLoading += Client_ConfigStorageLoading;
			client.ConfigStorageCompleted += Client_ConfigStorageCompleted;
			client.StreamingStarted += Client_StreamingStarted;
			client.StreamingEnded += Client_StreamingEnded;
		}

		public SignalRService(UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure) : this()
		{
			this.tempUnitOfMeasure = tempUnitOfMeasure;
			this.tdsUnitOfMeasure = tdsUnitOfMeasure;
			this.vpdUnitOfMeasure = vpdUnitOfMeasure;
			this.lightLevelUnitOfMeasure = lightLevelUnitOfMeasure;
		}

		//Track confirmed controllers from server events to avoid assuming subscriptions.
		private HashSet<string> streamingConfirmedControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

		void Client_StreamingStarted(object sender, SignalREventArg<bool> e)
		{
				if (e.ControllerId != null && !streamingConfirmedControllerIds.Contains(e.ControllerId))
				{
						streamingConfirmedControllerIds.Add(e.ControllerId);
				}
		}

		void Client_StreamingEnded(object sender, SignalREventArg<bool> e)
		{
				if (e.ControllerId != null && streamingConfirmedControllerIds.Contains(e.ControllerId))
				{
						streamingConfirmedControllerIds.Remove(e.ControllerId);
				}
		}
		/// <summary>
		/// The url to connect to
		/// </summary>
		public string Url
		{
			get { return url; }
			set 
			{ 
				if (url != value)
				{
					url = value; 
					needToReconnect = true;
				}
			}
		}

		/// <summary>
		/// The token to use
		/// </summary>
		public string Token
		{
			get { return token; }
			set 
			{ 
				if (token != value)
				{
					token = value; 
					needToReconnect = true;
					OnTokenChanged();
				}
			}
		}

		/// <summary>
		/// The temperature unit of measure to use
		/// </summary>
		public UnitOfMeasure TempUnitOfMeasure
		{
			get { return tempUnitOfMeasure; }
			set 
			{ 
				if (tempUnitOfMeasure != value)
				{
					tempUnitOfMeasure = value; 
					needToReconnect = true;
				}
			}
		}

		private UnitOfMeasure tdsUnitOfMeasure = UnitOfMeasure.PartsPerThousand;

		/// <summary>
		/// The TDS unit of measure to use
		/// </summary>
		public UnitOfMeasure TdsUnitOfMeasure
		{
			get { return tdsUnitOfMeasure; }
			set
			{
				if (tdsUnitOfMeasure != value)
				{
					tdsUnitOfMeasure = value;
					needToReconnect = true;
				}
			}
		}

		private UnitOfMeasure vpdUnitOfMeasure = UnitOfMeasure.MilliBarPerKiloPascal;

		/// <summary>
		/// The VPD unit of measure to use
		/// </summary>
		public UnitOfMeasure VpdUnitOfMeasure
		{
			get { return vpdUnitOfMeasure; }
			set
			{
				if (vpdUnitOfMeasure != value)
				{
					vpdUnitOfMeasure = value;
					needToReconnect = true;
				}
			}
		}

		private UnitOfMeasure lightLevelUnitOfMeasure = UnitOfMeasure.Lumen;

		/// <summary>
		/// The light level unit of measure to use
		/// </summary>
		public UnitOfMeasure LightLevelUnitOfMeasure
		{
			get { return lightLevelUnitOfMeasure; }
			set
			{
				if (lightLevelUnitOfMeasure != value)
				{
					lightLevelUnitOfMeasure = value;
					needToReconnect = true;
				}
			}
		}

		/// <summary>
		/// Returns whether or not the service is running
		/// </summary>
		public bool IsRunning
		{
			get { return isRunning; }
			set 
			{ 
				if (isRunning != value)
				{
					isRunning = value; 
					needToReconnect = true;
				}
			}
		}

		/// <summary>
		/// Gets the states for dosing recipes
		/// </summary>
		/// <param name="controllerId">The controller id</param>
		/// <returns>The dosing recipe states for the given controller id</returns>
		public Task<ActiveDosingRecipesResponse> GetDosingRecipeStates(string controllerId)
		{
			return client.GetDosingRecipeStates(controllerId);
		}

		/// <summary>
		/// Gets the states for manual tasks
		/// </summary>
		/// <param name="controllerId">The controller id</param>
		/// <returns>The manual task states for the given controller id</returns>
		public Task<IEnumerable<ManualTaskState>> GetManualTasks(string controllerId)
		{
			return client.GetManualTasks(controllerId);
		}

		/// <summary>
		/// Gets the raw readings
		/// </summary>
		/// <param name="controllerId">The controller id</param>
		/// <param name="bypassDatabase">Whether or not to bypass the database</param>
		/// <returns>The raw readings</returns>
		public Task<IEnumerable<ParticleDataPoints>> GetRawReadings(string controllerId, bool bypassDatabase)
		{
			return client.GetRawReadings(controllerId, bypassDatabase);
		}

		/// <summary>
		/// Gets the states for device
		/// </summary>
		/// <param name="controllerId">The controller id</param>
		/// <returns>The states for device for the given controller id</returns>
		public Task<IEnumerable<DeviceStates>> GetStates(string controllerId)
		{
			return client.GetStates(controllerId);
		}

		/// <summary>
		/// Makes a call to a controller function
		/// </summary>
		/// <param name="deviceId">The device id</param>
		/// <param name="functionName">The function name to call</param>
		/// <param name="arguments">The arguments to pass</param>
		/// <returns>Task</returns>
		public Task ControllerCall(string deviceId, string functionName, string arguments)
		{
			return client.ControllerCall(deviceId, functionName, arguments);
		}

		/// <summary>
		/// Gets the new modules
		/// </summary>
		/// <param name="controllerId">The controller id</param>
		/// <returns>The new modules for the given controller id</returns>
		public Task<IEnumerable<NewModule>> GetNewModules(string controllerId)
		{
			return client.GetNewModules(controllerId);
		}

		public async void Tick()
		{
			if (needToReconnect == true)
			{
				try
				{
					lastAttemptToStartStreaming = null;
					streamingConfirmedControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
					needToReconnect = false;
					if (IsRunning == true)
					{
						client.Connect(Url, Token, TempUnitOfMeasure, TdsUnitOfMeasure, VpdUnitOfMeasure, LightLevelUnitOfMeasure);
					}
					else
					{
						client.Disconnect();
					}
				}
				catch (Exception)
				{
					needToReconnect = true;
				}
			}
			else if (IsRunning == true)
			{
				bool HasConfirmedAll()
				{
					if (streamingControllerIds == null) return false;
					foreach (var id in streamingControllerIds)
					{
						if (!streamingConfirmedControllerIds.Contains(id)) return false;
					}
					return true;
				}

				if (client.IsConnected == true && !HasConfirmedAll() && streamingControllerIds != null && streamingControllerIds.Any())
				{
					var sinceLastAttempt = double.MaxValue;
					if (lastAttemptToStartStreaming != null)
					{
						sinceLastAttempt = (DateTimeOffset.UtcNow - lastAttemptToStartStreaming.Value).TotalSeconds;
					}

					if (sinceLastAttempt >= 30)
					{
						var controllerIds = streamingControllerIds.ToArray();
						await StartStreamingInternal(controllerIds);
					}
				}
				else if (client.ReconnectIfNecessary() == true)
				{
					lastAttemptToStartStreaming = null;
					streamingConfirmedControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
				}
			}
		}

		public async Task StartStreaming(string[] controllerIds)
		{
			if (streamingControllerIds == null || streamingControllerIds.Count != controllerIds.Length || controllerIds.Any(c => !streamingControllerIds.Contains(c)))
			{
				await StartStreamingInternal(controllerIds);
			}
		}

		private async Task StartStreamingInternal(string[] controllerIds)
		{
			if (isBusyStartingStream)
			{
				pendingStartControllerIds = controllerIds;
				return;
			}

			try
			{
				isBusyStartingStream = true;
				lastAttemptToStartStreaming = DateTimeOffset.UtcNow;
				streamingConfirmedControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

				await StopStreaming();
				try
				{
					if (streamingControllerIds == null || streamingControllerIds.Count != controllerIds.Length || controllerIds.Any(c => !streamingControllerIds.Contains(c)))
					{
						streamingControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
						foreach (var controllerId in controllerIds)
						{
							streamingControllerIds.Add(controllerId);
						}
						foreach (var controllerId in controllerIds)
						{
							await client.StartStreaming(controllerId);
						}
					}
				}
				catch (Exception)
				{
					//swallow
				}
			}
			finally
			{
				isBusyStartingStream = false;
				if (pendingStartControllerIds != null)
				{
					if (streamingControllerIds == null || streamingControllerIds.Count != pendingStartControllerIds.Length || pendingStartControllerIds.Any(c => !streamingControllerIds.Contains(c)))
					{
						await StartStreamingInternal(pendingStartControllerIds);
					}
					else
					{
						pendingStartControllerIds = null;
					}
				}
			}
		}

		public async Task StopStreaming()
		{
			lastAttemptToStartStreaming = null;
			streamingConfirmedControllerIds = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			pendingStartControllerIds = null;
			if (streamingControllerIds != null)
			{
				if (streamingControllerIds.Any())
				{
					foreach (var controllerId in streamingControllerIds)
					{
						try
						{
							await client.StopStreaming(controllerId);
						}
						catch(Exception)
						{
							//swallow
						}
					}
				}
			}
			streamingControllerIds = null;
		}

		private void Client_NewDosingRecipes(object sender, SignalREventArg<ActiveDosingRecipesResponse> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnNewDosingRecipes(e);
		}


		private void Client_NewDeviceStates(object sender, SignalREventArg<DeviceStates> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnNewDeviceStates(e);
		}
	
		private void Client_NewDeviceDataPoints(object sender, SignalREventArg<IEnumerable<ParticleDataPoints>> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnNewDeviceDataPoints(e);
		}

		private void Client_FirmwareUpdateStatus(object sender, SignalREventArg<string> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnFirmwareUpdateStatus(e);
		}

		/// <summary>
		/// An event to occur when there are new device data points
		/// </summary>
		public event EventHandler<SignalREventArg<IEnumerable<ParticleDataPoints>>> NewDeviceDataPoints;

		/// <summary>
		/// An event to occur when there are new device states
		/// </summary>
		public event EventHandler<SignalREventArg<DeviceStates>> NewDeviceStates;

		/// <summary>
		/// An event to occur when there are new dosing recipes
		/// </summary>
		public event EventHandler<SignalREventArg<ActiveDosingRecipesResponse>> NewDosingRecipes;

		/// <summary>
		/// An event to occur when there is a firmware update status
		/// </summary>
		public event EventHandler<SignalREventArg<string>> FirmwareUpdateStatus;

		/// <summary>
		/// An event to occur when there is a config api loading status
		/// </summary>
		public event EventHandler<SignalREventArg<bool>> ConfigAPILoading;

		/// <summary>
		/// An event to occur when there is a config api completed status
		/// </summary>
		public event EventHandler<SignalREventArg<bool>> ConfigAPICompleted;

		/// <summary>
		/// An event to occur when there is a config storage loading status
		/// </summary>
		public event EventHandler<SignalREventArg<bool>> ConfigStorageLoading;

		/// <summary>
		/// An event to occur when there is a config storage completed status
		/// </summary>
		public event EventHandler<SignalREventArg<bool>> ConfigStorageCompleted;

		/// <summary>
		/// An event to occur when the token has changed
		/// </summary>
		public event EventHandler TokenChanged;

		private void Client_ConfigStorageCompleted(object sender, SignalREventArg<bool> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnConfigStorageCompleted(e);
		}

		private void Client_ConfigStorageLoading(object sender, SignalREventArg<bool> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId,StringComparison.InvariantCultureIgnoreCase));
			}
			OnConfigStorageLoading(e);
		}

		private void Client_ConfigAPICompleted(object sender, SignalREventArg<bool> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnConfigAPICompleted(e);
		}

		private void Client_ConfigAPILoading(object sender, SignalREventArg<bool> e)
		{
			if (streamingControllerIds != null)
			{
				var anyOnDeviceCount = streamingControllerIds.Any(c => string.Equals(c, e.ControllerId, StringComparison.InvariantCultureIgnoreCase));
			}
			OnConfigAPILoading(e);
		}

		/// <summary>
		/// Runs NewDeviceDataPoints events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnNewDeviceDataPoints(SignalREventArg<IEnumerable<ParticleDataPoints>> e)
		{
			if (NewDeviceDataPoints != null)
			{
				NewDeviceDataPoints(this, e);
			}
		}

		/// <summary>
		/// Runs NewDeviceStates events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnNewDeviceStates(SignalREventArg<DeviceStates> e)
		{
			if (NewDeviceStates != null)
			{
				NewDeviceStates(this, e);
			}
		}

		/// <summary>
		/// Runs NewDosingRecipes events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnNewDosingRecipes(SignalREventArg<ActiveDosingRecipesResponse> e)
		{
			if (NewDosingRecipes != null)
			{
				NewDosingRecipes(this, e);
			}
		}

		/// <summary>
		/// Runs FirmwareUpdateStatus events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnFirmwareUpdateStatus(SignalREventArg<string> e)
		{
			if (FirmwareUpdateStatus != null)
			{
				FirmwareUpdateStatus(this, e);
			}
		}

		/// <summary>
		/// Runs ConfigAPILoading events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnConfigAPILoading(SignalREventArg<bool> e)
		{
			if (ConfigAPILoading != null)
			{
				ConfigAPILoading(this, e);
			}
		}

		/// <summary>
		/// Runs ConfigAPICompleted events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnConfigAPICompleted(SignalREventArg<bool> e)
		{
			if (ConfigAPICompleted != null)
			{
				ConfigAPICompleted(this, e);
			}
		}

		/// <summary>
		/// Runs ConfigStorageLoading events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnConfigStorageLoading(SignalREventArg<bool> e)
		{
			if (ConfigStorageLoading != null)
			{
				ConfigStorageLoading(this, e);
			}
		}

		/// <summary>
		/// Runs ConfigStorageCompleted events
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnConfigStorageCompleted(SignalREventArg<bool> e)
		{
			if (ConfigStorageCompleted != null)
			{
				ConfigStorageCompleted(this, e);
			}
		}
		/// <summary>
		/// Runs TokenChanged events
		/// </summary>
		protected virtual void OnTokenChanged()
		{
			if (TokenChanged != null)
			{
				TokenChanged(this, System.EventArgs.Empty);
			}
		}


	}
}
