/*
 * Command with an untyped parameter, so any value, null included, passes GenericCommand's cast.
 */
using System;

namespace LanvoNor.ViewModel.Helpers
{
    internal class GeneralCommand : GenericCommand<object>
    {

        public GeneralCommand(Action<object> execute) : base(execute)
        {
        }

        public GeneralCommand(Action<object> execute,Predicate<object> canExecute) : base(execute,canExecute)
        {
        }
    }
}
