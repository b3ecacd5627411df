/*
 * Adds a timeout to a task, yielding the default value when the task is slower and optionally
 * cancelling a token source at that point.
 */
namespace PridaRo.Utils;

public static class Extensions
{
  public static async Task<T?> TimeoutAfter<T>(
    this Task<T> task, TimeSpan timeout,
    CancellationTokenSource? cancellationTokenSource = null)
  {
    // After a timeout the original task keeps running and is no longer awaited here.
    var completedTask = await Task.WhenAny(task, Task.Delay(timeout));

    if (completedTask == task)
      return await task;

    cancellationTokenSource?.Cancel();

    return default;
  }
}
