using SubscriptionsDtos;
using System.Collections.Generic;

namespace Discovery.Client.Components.UserInformations.PreferencesCenters;

/// <summary>
/// Orders the preferences-center groups by their category.
/// </summary>
public class PreferencesCenterGroupComparer : IComparer<SubscriptionCategory>
{
	public int Compare(SubscriptionCategory x, SubscriptionCategory y) => ((int)x).CompareTo((int)y);
}
