/*
 * Maps the URLs under /administration-logiciels to the SaasConsole page: the bare root plus four
 * route families (dossiers-clients, mes-dossiers, mes-collaborateurs and dossiers-expert), each
 * with a detail route bound from {PcfCodeClient}, {Id} or {Email} and a deeper /attribution route,
 * while initialization adds nothing beyond the base component.
 */
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.DataGrid;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Discovery.Client.Components.ConsoleSaas.Clients;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Routing;
using Discovery.Client.Components.ConsoleSaas.ClientsList;
using Discovery.BusinessLogic.Removal;
using Microsoft.Extensions.Options;
using Discovery.Client.Configuration;
using Discovery.BusinessLogic.Resources;
using Microsoft.Extensions.Localization;
using Discovery.Client.Services;
using Discovery.Client.Components.Users;
using Discovery.BusinessLogic.Addition;
using Discovery.Client.Components.Addition;
using Discovery.Client.Extensions;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Common;
using Discovery.Client.Components.ConsoleSaas.ClientFoldersList;
using Discovery.Client.Components.ConsoleSaas.ExpertClientAssociation;
using Discovery.Client.Components.ConsoleSaas.CreateFolder;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Store.LicenceStore;
using Discovery.Client.Components.Inputs.Helper;
using System;
using System.Threading.Tasks;
using Discovery.Client.Components.Modals;

namespace Discovery.Client.Pages;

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
public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
{
    /// <summary>
    /// Blazor calls this once per component instance, after route parameters are first assigned and
    /// before the first render; moving between these routes while the page stays shown reuses the
    /// same instance and does not call it again, so work that depends on PcfCodeClient, Id or Email
    /// cannot rely on this method alone.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // ComponentBase's default implementation returns a completed task, so this await finishes
        // at once and the override adds no work before the page renders.
        await base.OnInitializedAsync();
    }
}
