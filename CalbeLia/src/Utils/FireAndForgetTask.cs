using System;
using System.Threading.Tasks;

namespace CalbeLia.Utils
{
    /// <summary>
    /// Starts work that nobody awaits; its failure is observed and dropped.
    /// </summary>
    public static class FireAndForgetTask
    {
        public static void Run(Func<Task> task)
        {
            task().ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void Run(Action action)
        {
            Run(() => Task.Run(action));
        }
    }
}
