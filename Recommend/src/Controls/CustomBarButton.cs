/*
 * Lets an application bar icon button run an ICommand with CommandParameter. The Command setter
 * moves the CanExecuteChanged subscription from the old command to the new one, so the handler
 * keeps IsEnabled in step with CanExecute; each click asks CanExecute again before calling
 * Execute.
 */
using System;
using System.Windows.Input;
using Microsoft.Phone.Shell;

namespace Recommend.Controls
{
    public class CustomBarButton : ApplicationBarIconButton
    {
        private ICommand _command;

        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // Unsubscribing first stops a replaced command from still toggling this button.
                if (_command != null)
                {
                    _command.CanExecuteChanged -= _command_CanExecuteChanged;
                }
                _command = value;
                if (_command != null)
                {
                    _command.CanExecuteChanged += _command_CanExecuteChanged;
                }
            }
        }

        private void _command_CanExecuteChanged(object sender, EventArgs e)
        {
            // IsEnabled is set from CanExecute only when this event fires, not when Command is
            // assigned.
            IsEnabled = _command.CanExecute(CommandParameter);
        }

        public object CommandParameter { get; set; }

        public CustomBarButton()
        {
            Click += CustomBarButton_Click;
        }

        private void CustomBarButton_Click(object sender, EventArgs e)
        {
            if (Command != null)
            {
                // A command that refuses at click time disables the button and skips Execute; only
                // a later CanExecuteChanged enables it again.
                if (!Command.CanExecute(CommandParameter))
                {
                    IsEnabled = false;
                    return;
                }
                Command.Execute(CommandParameter);
            }
        }
    }
}
