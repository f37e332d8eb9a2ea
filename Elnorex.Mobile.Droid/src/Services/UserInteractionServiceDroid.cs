/*
 * Lets platform code announce user interaction. FireUserInteracted raises UserInteracted with
 * empty arguments, and nothing happens while no handler is attached.
 */
using Android.Content;
using Android.OS;
using AndroidX.Core.View;
using Elnorex.Mobile.Services;
using System;

namespace Elnorex.Mobile.Droid.Services
{
    public class UserInteractionServiceDroid : IUserInteractionService
    {
        public UserInteractionServiceDroid()
        {

        }

        public event EventHandler UserInteracted;

        public void FireUserInteracted()
        {
            OnUserInteracted();
        }

        protected virtual void OnUserInteracted()
        {
            if (UserInteracted != null)
                UserInteracted(this, EventArgs.Empty);
        }
    }
}
