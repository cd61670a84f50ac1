using Microsoft.JSInterop;

namespace Discovery.Client.JsInterop;

/// <summary>
/// Utility class to define the javascript method that will be accessed in <see cref="wwwroot/index.html"/>.
///
/// This class also define the Event that will be used by the Razor elements to know when to act in response to the
/// javascript method's call. 
/// </summary>
public static class ClickHandler
{
  public static event Action<MousePos> WindowClick;

  [JSInvokable]
  public static void OnWindowClick(MousePos mousePos)
  {
    // Static event: with no subscribers this is a no-op, and subscribers stay referenced until
    // they unsubscribe.
    WindowClick?.Invoke(mousePos);
  }

  // Used to check if the mouse is outside the Rect of an html element
  public static bool IsMouseOutOfElement(MousePos mousePos, DomRect elementBoundingRect)
  {
    // Rect coordinates are truncated to int and edges count as inside. Example: X=10.7, Width=20.6
    // gives 10..30, so X=30 is inside and 31 outside.
    var topMouseOutside = mousePos.Y - (int)elementBoundingRect.Y;
    var bottomMouseOutside = mousePos.Y - ((int)elementBoundingRect.Y + (int)elementBoundingRect.Height);
    var rightMouseOutside = mousePos.X - (int)elementBoundingRect.X;
    var leftMouseOutside = mousePos.X - ((int)elementBoundingRect.X + (int)elementBoundingRect.Width);
    return topMouseOutside < 0 || leftMouseOutside > 0 || bottomMouseOutside > 0 || rightMouseOutside < 0;
  }
}
