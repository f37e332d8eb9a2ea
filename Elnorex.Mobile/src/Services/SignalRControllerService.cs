/*
 * Serves controller reads and function calls through an ISignalRService hub connection. The
 * single-device GetVariable maps a variable name to one hub request and casts the reply to T. The
 * multi-device overload starts that request for every device id at once, waits for all of them,
 * then pairs each result with the device id it came from. Failures are recorded rather than thrown
 * straight away, and allowPartialFailure decides whether the caller gets partial results or the
 * recorded exception. PostFunctionCall sends one function call to one controller or to many.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Products;
using Elnorex.Services.CloudApi;
using Newtonsoft.Json;

namespace Elnorex.Mobile.Services
{
    internal class SignalRControllerService : IControllerService
    {
        private readonly ISignalRService _signalRService;

        public SignalRControllerService(ISignalRService signalRService)
        {
            _signalRService = signalRService;
        }

        /// <summary>
        /// Devices are never reported as connected over TCP by this service.
        /// </summary>
        public bool GetIsConnectedWithTcp(string deviceId)
        {
            return false;
        }

        /// <summary>
        /// Unknown variable names return null. So does a reply that isn't a T, because "as" yields
        /// null instead of throwing. bypassDatabase affects only the readings request.
        /// </summary>
        public async Task<T> GetVariable<T>(string deviceId, string variableName, bool bypassDatabase = false, CancellationToken cancellationToken = default) where T : class
        {
            if (variableName == "dosingRecipes")
            {
                return (await _signalRService.GetDosingRecipeStates(deviceId)) as T;
            }
            else if (variableName == "readingsJson")
            {
                return (await _signalRService.GetRawReadings(deviceId, bypassDatabase)) as T;
            }
            else if (variableName == "devicesJson")
            {
                return (await _signalRService.GetStates(deviceId)) as T;
            }
            else if (variableName == "manualTasks")
            {
                return (await _signalRService.GetManualTasks(deviceId)) as T;
            }
            else if (variableName == "newModules")
            {
                return (await _signalRService.GetNewModules(deviceId)) as T;
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing failed and no device produced data, for
        /// example when deviceIds is null or every id is blank.
        /// </summary>
        public async Task<IEnumerable<VariableResult<T>>> GetVariable<T>(string[] deviceIds, string variableName, bool bypassDatabase = false, CancellationToken cancellationToken = default, bool allowPartialFailure = true) where T : class
        {
            List<VariableResult<T>> allItems = null;
            Exception failureException = null;
            var deviceIdLookup = new Dictionary<Task, string>();

            if (deviceIds != null)
            {
                // Every variable except dosingRecipes is fetched as a sequence per device and
                // flattened into one result per item; dosingRecipes is fetched as a single T per
                // device.
                if (variableName != "dosingRecipes")
                {
                    var tasks = new List<Task<IEnumerable<T>>>();

                    foreach (var deviceId in deviceIds)
                    {
                        if (string.IsNullOrWhiteSpace(deviceId))
                        {
                            continue;
                        }

                        try
                        {
                            // Starting a request can throw before a task exists. That device is
                            // then skipped and its exception recorded, replacing any earlier one
                            // from this loop.
                            var task = GetVariable<IEnumerable<T>>(deviceId, variableName, bypassDatabase, cancellationToken);
                            deviceIdLookup[task] = deviceId;
                            tasks.Add(task);
                        }
                        catch (Exception e)
                        {
                            failureException = e;
                        }
                    }

                    try
                    {
                        // WhenAll rethrows a fault only after every task has finished. Its
                        // exception is kept unless one was already recorded, and the loop below
                        // still collects the tasks that succeeded.
                        await Task.WhenAll(tasks);
                    }
                    catch (Exception e)
                    {
                        failureException ??= e;
                    }

                    foreach (var task in tasks)
                    {
                        try
                        {
                            // Awaiting a finished task returns its value at once or rethrows its
                            // own fault, so failures stay per device. Example: with three devices
                            // where the second faults, the results hold devices one and three and
                            // one exception is recorded.
                            var items = (await task)?.ToArray();

                            if (items != null)
                            {
                                allItems ??= new List<VariableResult<T>>();

                                foreach (var item in items)
                                {
                                    allItems.Add(new VariableResult<T>(deviceIdLookup[task], item));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            failureException ??= e;
                        }
                    }
                }
                else
                {
                    var tasks = new List<Task<T>>();

                    foreach (var deviceId in deviceIds)
                    {
                        if (string.IsNullOrWhiteSpace(deviceId))
                        {
                            continue;
                        }

                        try
                        {
                            var task = GetVariable<T>(deviceId, variableName, bypassDatabase, cancellationToken);
                            deviceIdLookup[task] = deviceId;
                            tasks.Add(task);
                        }
                        catch (Exception e)
                        {
                            failureException = e;
                        }
                    }

                    try
                    {
                        await Task.WhenAll(tasks);
                    }
                    catch (Exception e)
                    {
                        failureException ??= e;
                    }

                    foreach (var task in tasks)
                    {
                        try
                        {
                            var item = await task;

                            if (item != null)
                            {
                                allItems ??= new List<VariableResult<T>>();
                                allItems.Add(new VariableResult<T>(deviceIdLookup[task], item));
                            }
                        }
                        catch (Exception e)
                        {
                            failureException ??= e;
                        }
                    }
                }
            }

            // When partial failure is disallowed, any recorded failure is thrown even if other
            // devices returned data.
            if (!allowPartialFailure && failureException != null)
            {
                throw failureException;
            }

            // Even with partial failure allowed, a failure is thrown when no data came back at
            // all, so an all-failed read is never mistaken for an empty one.
            if (allItems == null && failureException != null)
            {
                throw failureException;
            }

            return allItems;
        }

        public async Task PostFunctionCall(string deviceId, string functionName, string arguments, CancellationToken cancellationToken = default)
        {
            await _signalRService.ControllerCall(deviceId, functionName, arguments);
        }

        /// <summary>
        /// Unlike the read overload, blank ids are not skipped and there is no partial-success
        /// mode: any failure is thrown once all started calls have finished.
        /// </summary>
        public async Task PostFunctionCall(string[] deviceIds, string functionName, string arguments, CancellationToken cancellationToken = default)
        {
            if (deviceIds == null)
            {
                return;
            }

            var tasks = new List<Task>();
            Exception failureException = null;

            foreach (var deviceId in deviceIds)
            {
                try
                {
                    var task = _signalRService.ControllerCall(deviceId, functionName, arguments);
                    tasks.Add(task);
                }
                catch (Exception e)
                {
                    // A call that fails to start replaces any earlier recorded exception, and the
                    // remaining calls are still started.
                    failureException = e;
                }
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception e)
            {
                failureException ??= e;
            }

            if (failureException != null)
            {
                throw failureException;
            }
        }
    }
}
