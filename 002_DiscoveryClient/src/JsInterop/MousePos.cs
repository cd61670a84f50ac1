/*
 * Integer mouse coordinates that JavaScript passes to the window click handler.
 */
namespace Discovery.Client.JsInterop;

public class MousePos
{
  public int X { get; set; }
  public int Y { get; set; }
}
