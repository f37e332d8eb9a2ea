/*
 * A contract for talking to controllers by device id: reading typed variables from one device or
 * from many, posting function calls, and checking whether a device is reachable over TCP. The
 * variable reads allow a database bypass and cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Services.CloudApi;

namespace Elnorex.Mobile.Services
{
    public interface IControllerService
    {
        bool GetIsConnectedWithTcp(string deviceId);
        /// <summary>
        /// T must be a reference type.
        /// </summary>
        Task<T> GetVariable<T>(string deviceId, string variableName, 
                               bool bypassDatabase = false,
                               CancellationToken cancellationToken = default(CancellationToken))
            where T : class;
        
        /// <summary>
        /// The multi-device form returns one VariableResult per device. allowPartialFailure
        /// defaults to true; pass false to request all-or-nothing behaviour.
        /// </summary>
        Task<IEnumerable<VariableResult<T>>> GetVariable<T>(string[] deviceIds, string variableName,
                                           bool bypassDatabase = false,
                                           CancellationToken cancellationToken = default(CancellationToken),
                                           bool allowPartialFailure = true)
            where T : class;

        Task PostFunctionCall(string deviceId, string functionName, string arguments,
                              CancellationToken cancellationToken = default(CancellationToken));
        
        /// <summary>
        /// Same call fanned out to several device ids.
        /// </summary>
        Task PostFunctionCall(string[] deviceId, string functionName, string arguments,
                              CancellationToken cancellationToken = default(CancellationToken));
    }
}
