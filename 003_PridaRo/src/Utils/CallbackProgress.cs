/*
 * Adapts a delegate into an IProgress<T> that invokes it directly.
 */
namespace PridaRo.Utils;

internal sealed class CallbackProgress<T>(Action<T> report) : IProgress<T>
{
    public void Report(T value) => report(value);
}
