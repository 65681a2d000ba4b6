/*
 * A relay command whose execute delegate returns a Task. Bindings call Execute, while code can
 * await ExecuteAsync. Both delegates are held as WeakFunc references, so Execute skips the handler
 * once its target object is no longer alive, unless the handler is static.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;

namespace RalmeRia.Common.Utils
{
    public class AsyncRelayCommand : RelayCommand
    {
        private readonly WeakFunc<bool> _canExecuteHandler;

        private readonly WeakFunc<Task> _executeHandler;

        public AsyncRelayCommand(Func<Task> executedHandler, Func<bool> canExecuteHandler)
            : base(async () => { await executedHandler(); }, canExecuteHandler)
        {
            _canExecuteHandler = new WeakFunc<bool>(canExecuteHandler);
            _executeHandler = new WeakFunc<Task>(executedHandler);
        }

        private Func<Task> ExecutedHandler => _executeHandler.Execute;

        public override async void Execute(object parameter)
        {
            if (CanExecute(parameter) && !(_executeHandler is null) && (_executeHandler.IsStatic || _executeHandler.IsAlive))
#pragma warning disable CS4014
                await _executeHandler.Execute();
#pragma warning restore CS4014
        }

        public async Task ExecuteAsync()
        {
            // Unlike Execute, this calls the can-execute delegate directly and awaits the
            // handler's task, so the caller sees any exception that task ends with.
            if (!(_canExecuteHandler is null) && _canExecuteHandler.IsAlive && _canExecuteHandler.Execute())
                await _executeHandler.Execute();
        }
    }
}
