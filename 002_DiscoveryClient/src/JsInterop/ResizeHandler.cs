using Microsoft.JSInterop;

namespace Discovery.Client.JsInterop;

/// <summary>
/// Utility class to define the javascript method that will be accessed in <see cref="wwwroot/index.html"/>.
///
/// This class also define the Event that will be used by the Razor elements to know when to act in response to the
/// javascript method's call. 
/// </summary>
public static class ResizeHandler
{
    public static event Action<DomRect> Resize;

    [JSInvokable]
    public static void OnWindowResize(DomRect rect)
    {
        // The script sends the new window rect; nothing happens when no component is listening.
        Resize?.Invoke(rect);
    }
}
