using Microsoft.JSInterop;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Synchronous JS calls through an IJSRuntime that runs in process (WebAssembly).
    /// </summary>
    public static class JSRuntimeInProcessExtensions
    {
        public static T InvokeIJSInProcess<T>(this IJSRuntime jsRuntime, string identifier, params object?[]? args)
            => ((IJSInProcessRuntime)jsRuntime).Invoke<T>(identifier, args);

        public static void InvokeVoidIJSInProcess(this IJSRuntime jsRuntime, string identifier, params object?[]? args)
            => ((IJSInProcessRuntime)jsRuntime).InvokeVoid(identifier, args);
    }
}
