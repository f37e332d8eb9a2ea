/*
 * Flag set of MFA channels; Email | Sms gives 3, and None = 0 means neither.
 */
using System;

namespace Elnorex.Models.Operational
{
    [Flags]
    public enum MFAProvider : byte
    {
        None = 0,
        Email = 1,
        Sms = 2
    }
}
