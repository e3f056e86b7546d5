/*
 * Adapts Task-returning delegates to Xamarin.Forms Command.
 */
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public class AsyncCommand : Command
	{
        /// <summary>
        /// Command takes synchronous delegates, so the returned task is discarded: Execute returns
        /// at the first await rather than at completion.
        /// </summary>
        public AsyncCommand(Func<Task> execute) : base(() => execute())
        {
        }
        
        public AsyncCommand(Func<object, Task> execute) : base(o => execute(o))
        {
        }
    }

	public class AsyncCommand<T> : Command
	{
        /// <summary>
        /// The parameter is cast to T, so a parameter of another type makes the cast throw.
        /// </summary>
        public AsyncCommand(Func<T, Task> execute) : base(o => execute((T)o))
        {
        }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => canExecute((T)o))
        {
        }
        
        public AsyncCommand(Func<Task> execute, Func<T, bool> canExecute) : base(o => execute(), o => canExecute((T)o))
        {
        }
    }
}
