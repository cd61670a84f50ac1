/*
 * Plain data classes describing tutorial navigation: the clicks to perform and JavaScript
 * functions to run when moving back or forward between steps.
 */
using System.Collections.Generic;

namespace Discovery.Client.Components.Tutorials
{
	public class NavigationClick
	{
		public string TargetQuerySelector { get; set; }
		public string WaitForElementQuerySelector { get; set; }
		public bool Restart { get; set; }
	}
	public class NavigationInfo
	{
		public string CurrentStepElementDataAttribute { get; set; }
		public List<NavigationClick> PreviousClicks { get; set; }
		public List<NavigationClick> NextClicks { get; set; }
		public string JsFunctionToRunOnPrevious { get; set; }
		public string JsFunctionToRunOnNext { get; set; }
	}

	public class NavigationInfos
	{
		public string StartUrl { get; set; }
		/// <summary>
		/// Infos starts as an empty list, but both click lists start as null until assigned.
		/// </summary>
		public List<NavigationInfo> Infos { get; set; } = new List<NavigationInfo>();
		public string OnExitJsFunction { get; set; }
	}
}
