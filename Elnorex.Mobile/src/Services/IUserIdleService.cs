/*
 * Declares idle tracking: callers set Enabled and IdleDuration, read IsIdle, and subscribe to
 * IsIdleChanged.
 */
using System;

namespace Elnorex.Mobile.Services
{
    public interface IUserIdleService
    {
        #region Events

        event EventHandler IsIdleChanged;

        #endregion

        #region Properties

        bool IsIdle { get; }
        bool Enabled { get; set; }
        TimeSpan IdleDuration { get; set; }

        #endregion
    }
}
