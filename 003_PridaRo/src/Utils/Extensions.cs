/*
 * Races a result-returning task against a delay. If the task finishes first, its result is
 * returned and any fault is rethrown. If the delay wins, the optional token source is cancelled
 * and default is returned, for example 0 for int.
 */
namespace PridaRo.Utils
{
    public static class Extensions
    {
        public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout, CancellationTokenSource cancellationTokenSource = null)
        {
            var completedTask = await Task.WhenAny(task, Task.Delay(timeout));
            if (task == completedTask)
            {
                return await task;
            }
            else
            {
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();
                return default;
            }
        }


    }
}
