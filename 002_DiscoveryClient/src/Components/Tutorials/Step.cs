/*
 * Holds one tutorial step's key, text, target element or selector, and placement.
 */
namespace Discovery.Client.Components.Tutorials
{
	public class Step
	{
		public string Key { get; set; }
		public string Title { get; set; }
		public string Intro { get; set; }
		public object Element { get; set; }
		public string ElementQuerySelector { get; set; }
		public string Position { get; set; }
		/// <summary>
		/// Scrolling stays on unless set false.
		/// </summary>
		public bool ScrollToElement { get; set; } = true;
	}
}
