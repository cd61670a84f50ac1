using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Navigation contract that wraps URI handling with validation handlers, tracked links and the
/// breadcrumb.
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Raised after the location has changed.
    /// </summary>
    event EventHandler<LocationChangedEventArgs>? LocationChanged;
    /// <summary>
    /// Raised when the breadcrumb list changes.
    /// </summary>
    event Action? BreadcrumbChanged;

    /// <summary>
    /// le nom de la page précédente. <br />
    /// Ce nom de la page est déclaré par la dernière page ayant instancié le INavigationService.LocationChanged en actif. <br />
    /// Le suivi de cette référence doit être faite dans le composant ou service concerné 
    /// </summary>
    string NameOfLastPageUrl { get; set; }

    // Retourne l'URL uri actuelle.
    string Uri { get; }

    /// <summary>
    /// Base URI that relative paths are resolved against.
    /// </summary>
    string BaseUri { get; }

    /// <summary>
    /// Le fil d'ariane
    /// </summary>
    List<BreadcrumbNode> Breadcrumb { get; set; }

    // Converti une url relative en url absolue.
    Uri ToAbsoluteUri(string relativeUri);

    // Convertie uri absolue en une relative utilisable pour la navigation.
    string ToBaseRelativePath(string uri);

    // Permet la naviguation vers une url. 
    Task NavigateTo(string url, string? fromUrl = default, List<Func<Task>>? beforeNavigates = default,
        bool runValidationHandlers = true, bool forceLoad = false);

    /// <summary>
    /// exécute les fonction de validation enregistré via RegisterToLocationChanging
    /// puis retourne l'etat de validation 
    /// </summary>
    /// <returns>état de validation, est bloquant si tout les fonctions n'autorise pas la navigation</returns>
    Task<bool> CheckNavigation();

    /// <summary>
    /// supprime les délégués associés à une page
    /// </summary>
    /// <param name="thisPageUrl"></param>
    /// <returns>true, l'url était enregistré contrairement false</returns>
    bool UnregisterToLocationChanging(string thisPageUrl);

    /// <summary>
    /// Registers a link so the service can refresh it; the link is expected to unregister itself
    /// when disposed.
    /// </summary>
    void RegisterLinkComponent(ITrackedNavLink link);

    /// <summary>
    /// Removes a link registered with RegisterLinkComponent.
    /// </summary>
    void UnregisterLinkComponent(ITrackedNavLink link);

    /// <summary>
    /// Ajouter une page a la liste du fil d'ariane
    /// </summary>
    /// <param name="page"></param>
    /// <param name="isFullPageBase"></param>
    Task PushBreadcrumbPage(IWithBreadcrumbPage page, bool isFullPageBase = false);

    /// <summary>
    /// Enregistre les interupteurs apres validations de l'navigation
    /// </summary>
    /// <param name="thisPageUrl"></param>
    /// <param name="handler"></param>
    /// <param name="match"></param>
    void RegisterToLocationChanging(string thisPageUrl, Func<LocationChangingEventArgs, Task> handler,
        NavLinkMatch match = NavLinkMatch.All);
}
