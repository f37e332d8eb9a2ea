/*
 * Shows the app's alerts, confirmations and prompts on the page it was made for.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Resources;
using Elnorex.Services.WebServices;
using Xamarin.Forms;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Puts the app's dialogs on the one Page it was built with: Yes/No confirmations, alerts
    /// titled "Alert" or "Error", and text prompts, each returning the page's own dialog task.
    /// Exception alerts take their text from GetMessage, which turns any cancellation into a fixed
    /// message and unwraps an AggregateException that holds exactly one inner exception. A
    /// non-blank prefix goes before that text with one space between. The dismiss button uses
    /// DialogPrompts.DismissLabel, or "OK" when that is null.
    /// </summary>
    public class AlertHandler : IAlertHandler
    {
        public const string AlertTitle = "Alert";
        public const string ErrorTitle = "Error";

        private readonly Page _page;

        public AlertHandler(Page page)
        {
            _page = page;
        }

        public Task<bool> Confirm(string message)
            => _page.DisplayAlert("Confirm", message, "Yes", "No");

        public Task DisplayAlert(string message)
            => DisplayAlert(AlertTitle, message, dismissLabel());

        public Task DisplayAlert(string title, string message, string cancel)
            => _page.DisplayAlert(title, message, cancel);

        public Task DisplayAlert(Exception exception)
            => DisplayAlert(exception, null);

        public Task DisplayAlert(Exception exception, string prefix)
        {
            var message = GetMessage(exception);
            if (!string.IsNullOrWhiteSpace(prefix))
                message = prefix + " " + message;

            return DisplayAlert(ErrorTitle, message, dismissLabel());
        }

        public Task<string> DisplayPrompt(string title, string message, string accept, string cancel)
            => _page.DisplayPromptAsync(title, message, accept, cancel);

        /// <summary>
        /// The text shown for an error: a cancelled request, a validation error's messages, or the
        /// innermost message of the exception.
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            if (exception == null)
                return null;

            // TaskCanceledException derives from OperationCanceledException, so every cancellation
            // ends here and shows ErrorMessages.TaskCanceledError rather than the exception's own
            // text.
            if (exception is TaskCanceledException || exception is OperationCanceledException)
                return ErrorMessages.TaskCanceledError;

            if (exception is ModelStateException)
                return exception.Message;

            // Because this recurses, a cancellation wrapped in a one-item aggregate still gets the
            // cancellation text; an aggregate of two or more shows its own message.
            if (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
                return GetMessage(aggregate.InnerException);

            return exception.Message;
        }

        private static string dismissLabel() => DialogPrompts.DismissLabel ?? "OK";
    }
}
