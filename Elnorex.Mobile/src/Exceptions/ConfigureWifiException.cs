/*
 * The phone could not join or configure a controller's Wi-Fi network; the message is shown to the
 * user.
 */
using System;

namespace Elnorex.Mobile.Exceptions
{
    public class ConfigureWifiException : Exception
    {
        public ConfigureWifiException(string message) : base(message)
        {
        }
    }
}
