using Microsoft.JSInterop;

namespace Discovery.Client.JsInterop;

/// <summary>
/// Utility class to define the javascript method that will be accessed in <see cref="wwwroot/index.html"/>.
///
/// This class also define the Event that will be used by the Razor elements to know when to act in response to the
/// javascript method's call. 
/// </summary>
public static class KeyboardHandler
{
    public static event Action CtrlPressed;
    public static event Action CtrlReleased;

    private static bool _ctrlKeyPressed;

    [JSInvokable]
    public static void OnCtrlPressed()
    {
        // Key repeat sends repeated presses; CtrlPressed fires once per physical press.
        if (_ctrlKeyPressed)
        {
            return;
        }

        _ctrlKeyPressed = true;
        CtrlPressed?.Invoke();
    }

    [JSInvokable]
    public static void OnCtrlReleased()
    {
        // A release without a tracked press is ignored, keeping the two events paired.
        if (!_ctrlKeyPressed)
        {
            return;
        }

        _ctrlKeyPressed = false;
        CtrlReleased?.Invoke();
    }
}
