/*
 * Wraps another ICommand held in a dependency property, so a command can be declared as a
 * Freezable resource and bound from XAML. CanExecute and Execute pass straight to the wrapped
 * command. Changing Command moves the CanExecuteChanged subscription from the old command to the
 * new one, and this object re-raises those events as its own.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DorraRo.Commands
{
    public class CommandReference : Freezable, ICommand
    {
        public CommandReference()
        {
        }
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            // With no command set it reports false, so controls bound to it stay disabled.
            if (Command != null)
                return Command.CanExecute(parameter);
            return false;
        }

        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(OnCommandChanged));

        /// <summary>
        /// The reference listens to the bound command and raises its own CanExecuteChanged
        /// whenever that command raises it.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commandReference = d as CommandReference;
            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;
            // Detaching from the old command stops its changes from still being forwarded after it
            // has been replaced.
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= commandReference.Command_CanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.Command_CanExecuteChanged;
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Freezable requires this factory to create the new instance when the reference is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }
    }
}
