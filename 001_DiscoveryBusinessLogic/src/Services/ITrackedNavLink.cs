/*
 * A disposable nav link that can be asked to refresh; INavigationService registers and unregisters
 * such links.
 */
using Microsoft.AspNetCore.Components.Routing;

namespace Discovery.BusinessLogic.Services;

public interface ITrackedNavLink : IDisposable
{
    /// <summary>
    /// <see cref="NavLink.Refresh"/>
    /// </summary>
    void Refresh();
}
