/*
 * Exposes a single payload-free event, UserInteracted, for subscribers.
 */
using System;

namespace Elnorex.Mobile.Services
{
    public interface IUserInteractionService
    {
        event EventHandler UserInteracted;
    }
}
