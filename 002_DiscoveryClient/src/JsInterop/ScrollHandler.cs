using Microsoft.JSInterop;

namespace Discovery.Client.JsInterop;

/// <summary>
/// Utility class to define the javascript method that will be accessed in <see cref="wwwroot/index.html"/>.
/// </summary>
public static class ScrollHandler
{
  public static event Action<double, bool> Scroll;
  /// <summary>
  /// Same as Scroll plus the element id, so each subscriber must filter for its own element.
  /// </summary>
  public static event Action<string, double, bool> ElementScroll;

  [JSInvokable]
  public static void OnScroll(double y, bool isScrollDown)
  {
    Scroll?.Invoke(y, isScrollDown);
  }

  [JSInvokable]
  public static void OnElementScroll(string elementId, double y, bool isScrollDown)
  {
    ElementScroll?.Invoke(elementId, y, isScrollDown);
  }
}
