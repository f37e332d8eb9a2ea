/*
 * The user refused the location permission that a Wi-Fi scan needs; the message is shown to the
 * user.
 */
using System;

namespace Elnorex.Mobile.Exceptions
{
    public class LocationAccessDenied : Exception
    {
        public LocationAccessDenied(string message) : base(message)
        {
        }
    }
}
