/*
 * Wraps one SignalR hub connection to the grow-controller service: request methods invoke server
 * hub methods, and events relay what the server pushes. Connect must run first. It tears down any
 * earlier connection and builds a new one with the access token and unit preferences in the query
 * string. It then creates five hub proxies, registers the streaming callbacks and starts the
 * connection. Until then the proxies are null, so the read methods return null; Disconnect and
 * Dispose null them again and stop the old connection in the background. Server pushes arrive on
 * the streaming proxy and go out through the protected On methods as SignalREventArg values tagged
 * with the controller id.
 */
using Elnorex.Mobile.Resources;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services.Units;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elnorex.Mobile
{
	public class SignalRClient : IDisposable
	{
		/// <summary>
		/// Replaced on every Connect and set to null by Disconnect; IsConnected reads its State and
		/// reports false while it is null.
		/// </summary>
		HubConnection connection;
		IHubProxy readingsHub;
		IHubProxy streamingHub;
		IHubProxy notificationsHub;
		IHubProxy userApiHub;
		IHubProxy interactHub;

		bool isDisposed;

		public bool IsConnected
		{
			get
			{
				var current = connection;
				return current != null && current.State == ConnectionState.Connected;
			}
		}

		public event EventHandler<SignalREventArg<IEnumerable<ParticleDataPoints>>> NewDeviceDataPoints;
		public event EventHandler<SignalREventArg<DeviceStates>> NewDeviceStates;
		public event EventHandler<SignalREventArg<ActiveDosingRecipesResponse>> NewDosingRecipes;
		public event EventHandler<SignalREventArg<bool>> StreamingStarted;
		public event EventHandler<SignalREventArg<bool>> StreamingEnded;

		public event EventHandler<SignalREventArg<string>> FirmwareUpdateStatus;

		public event EventHandler<SignalREventArg<bool>> ConfigAPILoading;
		public event EventHandler<SignalREventArg<bool>> ConfigAPICompleted;

		public event EventHandler<SignalREventArg<bool>> ConfigStorageLoading;
		public event EventHandler<SignalREventArg<bool>> ConfigStorageCompleted;

		public SignalRClient()
		{
		}

		void Connection_StateChanged(StateChange stateChange)
		{
		}

		void Connection_Reconnected()
		{
		}

		/// <summary>
		/// Time of the last restart attempt in ReconnectIfNecessary; starting at MinValue lets the
		/// first check pass the 10-second gap.
		/// </summary>
		DateTimeOffset lastReconnectAttempt = DateTimeOffset.MinValue;

		public async Task<IEnumerable<FormattedDataPoints>> GetReadings(string controllerId)
		{
			// A null proxy means Connect has not run or Disconnect has since cleared it, so
			// callers get null instead of an exception and must handle it.
			if (readingsHub == null)
			{
				return null;
			}

			return await readingsHub.Invoke<IEnumerable<FormattedDataPoints>>("GetReadings", new[] { controllerId });
		}

		public async Task<IEnumerable<ParticleDataPoints>> GetRawReadings(string controllerId, bool bypassDatabase)
		{
			if (readingsHub == null)
			{
				return null;
			}


			// Both server methods take the same single controller id argument; only the method
			// name differs.
			string hubMethod = bypassDatabase ? "GetRawReadingsBypassDatabase" : "GetRawReadings";

			return await readingsHub.Invoke<IEnumerable<ParticleDataPoints>>(hubMethod, new[] { controllerId });
		}

		public async Task<IEnumerable<DeviceStates>> GetStates(string controllerId)
		{
			if (readingsHub == null)
			{
				return null;
			}
			return await readingsHub.Invoke<IEnumerable<DeviceStates>>("GetStates", new[] { controllerId });
		}

		public async Task<IEnumerable<ManualTaskState>> GetManualTasks(string controllerId)
		{
			if (readingsHub == null)
			{
				return null;
			}
			return await readingsHub.Invoke<IEnumerable<ManualTaskState>>("GetManualTasks", new[] { controllerId });
		}

		public async Task<ActiveDosingRecipesResponse> GetDosingRecipeStates(string controllerId)
		{
			if (readingsHub == null)
			{
				return null;
			}
			return await readingsHub.Invoke<ActiveDosingRecipesResponse>("GetDosingRecipeStates", new[] { controllerId });
		}

		public async Task<IEnumerable<NewModule>> GetNewModules(string controllerId)
		{
			if (readingsHub == null)
			{
				return null;
			}
			return await readingsHub.Invoke<IEnumerable<NewModule>>("GetNewModules", new[] { controllerId });
		}

		public async Task ControllerCall(string deviceId, string functionName, string arguments)
		{
			if (interactHub == null)
			{
				return;
			}

			bool didConnect = false;
			// Up to 20 checks spaced 250 ms apart, so the call waits about 5 seconds for the
			// connection started by Connect to come up before throwing.
			int attemptCount = 20;
			for (int i = 0; i < attemptCount; i++)
			{
				if (IsConnected)
				{
					didConnect = true;
					// Invoked at most once, and the break ends the wait; an exception from Invoke
					// propagates with no retry.
					await interactHub.Invoke("ControllerCall", new[] { deviceId, functionName, arguments });
					break;
				}

				await Task.Delay(250);
			}

			if (!didConnect)
			{
				throw new Exception(ErrorMessages.TaskCanceledError);
			}
		}

		public void Connect(string url, string token, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure)
		{
			// Clearing first keeps a repeated Connect from leaving the earlier connection running
			// with its handlers attached.
			Disconnect();

			var queryStringData = new Dictionary<string, string>();
			// The token and each unit's ToString text go in the query string, so the server
			// receives them on every connection start.
			queryStringData.Add("access_token", token);
			queryStringData.Add("tempUnitOfMeasure", tempUnitOfMeasure.ToString());
			queryStringData.Add("tdsUnitOfMeasure", tdsUnitOfMeasure.ToString());
			queryStringData.Add("vpdUnitOfMeasure", vpdUnitOfMeasure.ToString());
			queryStringData.Add("lightLevelUnitOfMeasure", lightLevelUnitOfMeasure.ToString());
			// The url is joined directly with "signalr/", so a base url ending in a slash gives
			// base/signalr/.
			connection = new HubConnection($"{url}signalr/", queryStringData);

			userApiHub = connection.CreateHubProxy("UserApiHub");
			readingsHub = connection.CreateHubProxy("ControllerReadings");
			interactHub = connection.CreateHubProxy("ControllerInteractions");
			streamingHub = connection.CreateHubProxy("ControllerStreaming");
			notificationsHub = connection.CreateHubProxy("Notifications");

			// Callbacks are registered before Start so pushes that arrive right after connecting
			// are handled.
			streamingHub.On<string>("streamingStarted", StreamingStartedCallback);
			streamingHub.On<string>("streamingEnded", StreamingEndedCallback);
			streamingHub.On<string, IEnumerable<ParticleDataPoints>>("newRawDataPoints", (deviceId, dataPoints) => OnNewDeviceDataPoints(deviceId, dataPoints));
			streamingHub.On<string, DeviceStates>("newDeviceStates", (deviceId, deviceStates) => OnNewDeviceStates(deviceId, deviceStates));
			streamingHub.On<string, string>("firmwareUpdateStatus", (deviceId, state) => OnFirmwareUpdateStatus(deviceId, state));

			// Loading messages carry only the device id, so true is passed as the event value.
			streamingHub.On<string>("configAPILoading", (deviceId) => OnConfigAPILoading(deviceId, true));
			streamingHub.On<string, bool>("configAPICompleted", (deviceId, success) => OnConfigAPICompleted(deviceId, success));
			streamingHub.On<string>("configStorageLoading", (deviceId) => OnConfigStorageLoading(deviceId, true));
			streamingHub.On<string, bool>("configStorageCompleted", (deviceId, success) => OnConfigStorageCompleted(deviceId, success));

			connection.Reconnected += Connection_Reconnected;
			connection.StateChanged += Connection_StateChanged;

			// Start is not awaited, so Connect returns before the connection is up, and
			// ControllerCall polls IsConnected to cover that gap.
			connection.Start();
		}

		void StreamingStartedCallback(string controllerId)
		{
			OnStreamingStarted(controllerId);
		}

		void StreamingEndedCallback(string controllerId)
		{
			OnStreamingEnded(controllerId);
		}


		public void Disconnect()
		{
			if (connection != null)
			{
				// The field is swapped to a local so this client no longer refers to the old
				// connection while it is stopped; detaching the handlers keeps its late state
				// events from reaching this client.
				var tempConnection = connection;
				connection = null;

				tempConnection.Reconnected -= Connection_Reconnected;
				tempConnection.StateChanged -= Connection_StateChanged;

				DisposeOldConnection(tempConnection);
			}

			userApiHub = null;
			readingsHub = null;
			interactHub = null;
			streamingHub = null;
			notificationsHub = null;
		}

		/// <summary>
		/// Stop and Dispose run on a thread-pool task so the caller is not blocked, and any
		/// exception they throw is swallowed.
		/// </summary>
		async void DisposeOldConnection(HubConnection connection)
		{
			await Task.Run(() =>
			{
				try
				{
					if (connection != null)
					{
						connection.Stop();
						connection.Dispose();
					}
				}
				catch (Exception)
				{
				}
			});
		}

		public Task StartStreaming(string controllerId)
		{
			// The streaming proxy is used directly, so Connect must have run first.
			return streamingHub.Invoke("StartStreaming", new[] { controllerId });
		}

		public async Task StopStreaming(string controllerId)
		{
			await streamingHub.Invoke("StopStreaming", new[] { controllerId });
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Repeated calls do nothing once isDisposed is set; the connection is torn down only when
		/// called with disposing true.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}

			if (disposing)
			{
				CleanUp();
			}

			isDisposed = true;
		}

		void CleanUp()
		{
			Disconnect();
		}

		public bool ReconnectIfNecessary()
		{
			try
			{
				// Only an existing connection that has dropped to Disconnected is restarted; with
				// no connection the method returns false.
				if (connection != null && connection.State == ConnectionState.Disconnected)
				{
					var now = DateTimeOffset.UtcNow;

					// Attempts are throttled to at least 10 seconds apart: a call 7 seconds after
					// the last attempt returns false, and one 11 seconds after starts again.
					if ((now - lastReconnectAttempt).TotalSeconds > 10.0)
					{
						System.Console.WriteLine("SignalR - Attempt to start");

						lastReconnectAttempt = DateTimeOffset.UtcNow;
						connection.Start();
						// True means a start was begun, not that it succeeded; an exception from
						// Start is swallowed and the method returns false.
						return true;
					}
				}
			}
			catch (Exception)
			{
			}

			return false;
		}


		/// <summary>
		/// Each On method raises its event only when a handler is attached, with this client as
		/// sender and the controller id alongside the payload.
		/// </summary>
		protected virtual void OnNewDeviceDataPoints(string controllerId, IEnumerable<ParticleDataPoints> dataPoints)
		{
			if (NewDeviceDataPoints != null)
			{
				NewDeviceDataPoints(this, new SignalREventArg<IEnumerable<ParticleDataPoints>>(controllerId, dataPoints));
			}
		}

		protected virtual void OnNewDeviceStates(string controllerId, DeviceStates deviceStates)
		{
			if (NewDeviceStates != null)
			{
				NewDeviceStates(this, new SignalREventArg<DeviceStates>(controllerId, deviceStates));
			}
		}

		protected virtual void OnFirmwareUpdateStatus(string controllerId, string status)
		{
			if (FirmwareUpdateStatus != null)
			{
				FirmwareUpdateStatus(this, new SignalREventArg<string>(controllerId, status));
			}
		}

		protected virtual void OnConfigAPILoading(string controllerId, bool success)
		{

			if (ConfigAPILoading != null)
			{
				ConfigAPILoading(this, new SignalREventArg<bool>(controllerId, success));
			}
		}

		protected virtual void OnConfigAPICompleted(string controllerId, bool success)
		{

			if (ConfigAPICompleted != null)
			{
				ConfigAPICompleted(this, new SignalREventArg<bool>(controllerId, success));
			}
		}

		protected virtual void OnConfigStorageLoading(string controllerId, bool success)
		{

			if (ConfigStorageLoading != null)
			{
				ConfigStorageLoading(this, new SignalREventArg<bool>(controllerId, success));
			}
		}

		protected virtual void OnConfigStorageCompleted(string controllerId, bool success)
		{

			if (ConfigStorageCompleted != null)
			{
				ConfigStorageCompleted(this, new SignalREventArg<bool>(controllerId, success));
			}
		}

		protected virtual void OnNewDosingRecipes(string controllerId, ActiveDosingRecipesResponse dosingRecipes)
		{
			if (NewDosingRecipes != null)
			{
				NewDosingRecipes(this, new SignalREventArg<ActiveDosingRecipesResponse>(controllerId, dosingRecipes));
			}
		}

		/// <summary>
		/// The value is always true; the controller id is what tells listeners which controller's
		/// stream changed.
		/// </summary>
		protected virtual void OnStreamingStarted(string controllerId)
		{
			if (StreamingStarted != null)
			{
				StreamingStarted(this, new SignalREventArg<bool>(controllerId, true));
			}
		}

		protected virtual void OnStreamingEnded(string controllerId)
		{
			if (StreamingEnded != null)
			{
				StreamingEnded(this, new SignalREventArg<bool>(controllerId, true));
			}
		}
	}

	/// <summary>
	/// Read-only pair of controller id and payload, set once by the constructor, used for every
	/// event this client raises.
	/// </summary>
	public class SignalREventArg<T> : EventArgs
	{
		public string ControllerId { get; private set; }
		public T Value { get; private set; }

		public SignalREventArg(string controllerId, T value)
		{
			ControllerId = controllerId;
			Value = value;
		}
	}
}
