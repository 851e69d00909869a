using System;
using System.Threading.Tasks;

namespace SolneZo.Core
{
    public static class TaskEx
    {
        /// <summary>
        /// Polls the condition every frequency milliseconds. A timeout of -1 waits forever.
        /// </summary>
        public static async Task WaitWhile(Func<bool> condition, int frequency = 25, int timeout = -1)
        {
            var waitTask = Task.Run(async () =>
            {
                while (condition()) await Task.Delay(frequency);
            });

            // On timeout the method returns while the polling task keeps running in the
            // background.
            if (waitTask != await Task.WhenAny(waitTask, Task.Delay(timeout)))
                return;
        }
        
        /// <summary>
        /// Polls until the condition becomes true. A timeout of -1 waits forever.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition, int frequency = 25, int timeout = -1)
        {
            var waitTask = Task.Run(async () =>
            {
                while (!condition()) await Task.Delay(frequency);
            });

            if (waitTask != await Task.WhenAny(waitTask, Task.Delay(timeout)))
                return;
        }
    }
}
