namespace Discovery.BusinessLogic.Extensions;

/// <summary>
/// Awaits every handler of an asynchronous event in turn. An event with no handler does nothing.
/// </summary>
public static class FuncExtensions
{
    public static async Task InvokeAsync(this Func<Task>? handlers)
    {
        if (handlers is null)
        {
            return;
        }

        foreach (Func<Task> handler in handlers.GetInvocationList())
        {
            await handler();
        }
    }

    public static async Task InvokeAsync<T>(this Func<T, Task>? handlers, T arg)
    {
        if (handlers is null)
        {
            return;
        }

        foreach (Func<T, Task> handler in handlers.GetInvocationList())
        {
            await handler(arg);
        }
    }

    public static async Task InvokeAsync<T1, T2, T3>(this Func<T1, T2, T3, Task>? handlers, T1 arg1, T2 arg2, T3 arg3)
    {
        if (handlers is null)
        {
            return;
        }

        foreach (Func<T1, T2, T3, Task> handler in handlers.GetInvocationList())
        {
            await handler(arg1, arg2, arg3);
        }
    }

    /// <summary>
    /// Runs every handler in turn and folds their results with aggregate, e.g. (a, b) => a &amp;&amp; b.
    /// With no handler the result is default.
    /// </summary>
    public static async Task<TResult> InvokeAsync<T, TResult>(this Func<T, Task<TResult>>? handlers, T arg, Func<TResult, TResult, TResult> aggregate)
    {
        if (handlers is null)
        {
            return default!;
        }

        var first = true;
        TResult result = default!;

        foreach (Func<T, Task<TResult>> handler in handlers.GetInvocationList())
        {
            var value = await handler(arg);
            result = first ? value : aggregate(result, value);
            first = false;
        }

        return result;
    }
}
