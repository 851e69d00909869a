using System;
using System.Threading.Tasks;

namespace SolneZo.Core
{
    public static class TaskEx
    {
        /// <summary>
        /// Polls the condition every frequency milliseconds. A timeout of -1 waits forever.
        /// Gives false when the timeout came first.
        /// </summary>
        public static async Task<bool> WaitWhile(Func<bool> condition, int frequency = 25, int timeout = -1)
        {
            var timedOut = false;
            var waitTask = Task.Run(async () =>
            {
                while (!timedOut && condition()) await Task.Delay(frequency);
            });

            // On timeout the method returns, and the polling task stops at its next poll.
            timedOut = waitTask != await Task.WhenAny(waitTask, Task.Delay(timeout));
            return !timedOut;
        }
        
        /// <summary>
        /// Polls until the condition becomes true. A timeout of -1 waits forever. Gives false when
        /// the timeout came first.
        /// </summary>
        public static async Task<bool> WaitUntil(Func<bool> condition, int frequency = 25, int timeout = -1)
        {
            var timedOut = false;
            var waitTask = Task.Run(async () =>
            {
                while (!timedOut && !condition()) await Task.Delay(frequency);
            });

            timedOut = waitTask != await Task.WhenAny(waitTask, Task.Delay(timeout));
            return !timedOut;
        }
    }
}
