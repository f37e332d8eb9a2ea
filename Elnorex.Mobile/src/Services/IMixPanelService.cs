/*
 * A contract for analytics: logging a user in by id and email, logging out, and tracking named
 * events with optional properties and cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface IMixPanelService
    {
        Task<bool> Login(Guid userId, string emailAddress);
        
        void Logout();
        
        Task<bool> TrackAsync(string @event, object properties = null,
                              CancellationToken cancellationToken = default(CancellationToken));
    }
}
