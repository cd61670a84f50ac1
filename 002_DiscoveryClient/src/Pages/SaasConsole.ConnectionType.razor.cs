/*
 * Handles the connection-type toggle and the breadcrumb ancestors for the partial SaasConsole page
 * component, which answers a whole family of administration URLs. When a toggle event arrives, the
 * user is converted and handed to the collaborator list, and the call is awaited. The breadcrumb
 * logic gets a fixed, ordered set of ancestor page URLs that may appear before this page.
 */
#region Using

using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Interface.Services;
using QueryObjects.Base.Shared.Enumerations;
using Constants = Discovery.BusinessLogic.Services.Constants;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Services;
using Ebp.Blazor.Components.DataGrid;
using Ebp.Blazor.Components.MaterialSwitcher;
using Ebp.Common.Paginate;
using Ebp.Models.SessionParameters;
using Discovery.BusinessLogic.Mappers;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

#endregion Using

namespace Discovery.Client.Pages;

#region Routes

// Every template below routes to this one component, and each segment in braces binds to the
// component parameter with the same name, so a single page serves the list, detail and attribution
// views.
[Route("/administration-logiciels/")]
[Route("/administration-logiciels/dossiers-clients")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}/attribution")]
[Route("/administration-logiciels/mes-dossiers")]
[Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}")]
[Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}/attribution")]
[Route("/administration-logiciels/mes-collaborateurs")]
[Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}")]
[Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}/attribution")]
[Route("/administration-logiciels/dossiers-expert")]
[Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}")]
[Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}/attribution")]
#endregion Routes

#region Class

public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
{
    #region Methods


    /// <summary>
    /// The chosen type does not affect the outcome: the user is converted with Convert() and passed
    /// to AddCollaborator, and the handler finishes only once that call has completed.
    /// </summary>
    private async Task OnConnectionTypeToggled(CollaboratorConnectionType type, User user)
    {
        await _saasCollaboratorList.AddCollaborator(user.Convert());
    }

    #endregion Methods

    #region IWithBreadcrumbPage

    /// <summary>
    /// The iterator is lazy and runs again on every enumeration, yielding these four URLs in this
    /// order each time.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return Discovery.BusinessLogic.Services.PageUrls.ExpertClientsList;
            yield return Discovery.BusinessLogic.Services.PageUrls.SaasConsole;
            yield return Discovery.BusinessLogic.Services.PageUrls.MyCollabs;
            yield return Discovery.BusinessLogic.Services.PageUrls.Home;
        }
    }

    #endregion IWithBreadcrumbPage
}

#endregion Class
