/*
 * An ICommand over an asynchronous action, for buttons, taps, toolbar items and refresh gestures.
 * Execute() can also be awaited from code. While the action runs the command cannot execute again:
 * a second Execute returns the running task instead of starting the action twice (a double tap
 * on Save saves once).
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elnorex.Mobile.Commands
{
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private Task _running;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool IsExecuting => _running != null;

        public bool CanExecute(object parameter) => !IsExecuting;

        public Task Execute()
        {
            if (_running != null)
                return _running;

            var running = run();
            // a run that ended at once (an early return) has already cleared _running in its finally
            _running = running.IsCompleted ? null : running;

            return running;
        }

        private async Task run()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);

            try
            {
                await _execute();
            }
            finally
            {
                _running = null;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        async void ICommand.Execute(object parameter) => await Execute();
    }
}
