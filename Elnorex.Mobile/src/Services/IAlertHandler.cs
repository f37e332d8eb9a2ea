/*
 * A contract for user dialogs: confirmations, alerts built from text or from exceptions, and text
 * prompts.
 */
using System;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface IAlertHandler
    {
        /// <summary>
        /// The bool reports the user's choice.
        /// </summary>
        Task<bool> Confirm(string message);
        Task DisplayAlert(string message);
        Task DisplayAlert(string title, string message, string cancel);
        Task DisplayAlert(Exception exception);
        Task DisplayAlert(Exception exception, string prefix);
        /// <summary>
        /// Returns the text that was entered.
        /// </summary>
        Task<string> DisplayPrompt(string title, string message, string accept, string cancel);
    }
}
