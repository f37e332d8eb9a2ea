/*
 * Registering a controller with the cloud failed; the cause is the inner exception.
 */
using System;

namespace Elnorex.Mobile.Exceptions
{
    public class ControllerRegistrationException : Exception
    {
        public ControllerRegistrationException(Exception innerException)
            : base(innerException?.Message, innerException)
        {
        }
    }
}
