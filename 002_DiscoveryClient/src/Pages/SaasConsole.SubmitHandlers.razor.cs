/*
 * Submit handlers and lifecycle logic for the administration console page. The submit handlers
 * pass each submitted model to the matching child component: client association, folder creation,
 * expert or Rvd assignment, and collaborator add or e-mail check. On first load, the page prepares
 * the user, media queries, header navigation links and breadcrumb, then redirects to the first
 * navigation link. Whenever parameters are set, the current relative path is mapped to one of four
 * named authorization policies, or the page redirects to the unauthorized or not-found page.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components;
using Discovery.Client.Services;
using Discovery.Client.Store.EbConsole.Action;
using Discovery.Client.ViewModels;
using Discovery.ViewModels;
using Privivan.WebApi.Si.UserAccess;
using Fluxor;
using Microsoft.AspNetCore.Components;
using SwiiT.Blazor.MVVM;

namespace Discovery.Client.Pages
{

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
        private async Task HandleExpertsSubmitOnCreate(CreateCollaboratorModel client)
        {
            // The created collaborator model is handed to the clients list as an association
            // request, and the call completes once that component's request completes.
            await _clientsList.AssociateClientRequestSent(client);
        }

        private async Task HandleFolderSubmitOnCreate(CreateFolderModel folder)
        {
            await _clientFolderList.CreateFolderRequestSent(folder);
        }

        private async Task HandleCollaboratorSubmitOnCreate(CreateCollaboratorModel createCollaboratorModel)
        {
            // Each queued tuple in _updatedtScreen is checked in turn, and each EmailAlreadyInUse
            // call is awaited before the next one starts.
            foreach (var datas in _updatedtScreen)
                await _saasCollaboratorList.EmailAlreadyInUse(datas.Item1, datas.Item2, datas.Item3);
        }

        private async Task HandleCollaboratorSubmitOnAssign(CreateCollaboratorModel createCollaboratorModel)
        {
            // This mirrors the create handler but reads the folder-assignment queue and calls the
            // _folderCollabAssign component instead.
            foreach (var datas in _updatedtScreen_FolderCollabAssign)
                await _folderCollabAssign.EmailAlreadyInUse(datas.Item1, datas.Item2, datas.Item3);
        }

        private async Task HandleExpertSubmitOnAssign(SaasExpert expert)
        {
            await _folderList.AssociateExpertRequestSent(expert);
        }

        private async Task HandleRvdSubmitOnAssign(SaasRvd rvd)
        {
            await _folderList.AssociateRvdRequestSent(rvd);
        }

        private async Task HandleCollabSubmitOnAssign(UserModel user)
        {
            // The user model is converted into a folder-access entry before being added to the
            // folder's collaborators.
            await _folderCollabAssign.AddCollaborator(user.ConvertCollabFolderAccess());
        }

        private async Task HandleCreateFolderSubmit(CreateFolderModel createFolderModel)
        {
            await _folderList.CreateFolderRequestSent(createFolderModel);
        }

        protected override async Task OnInitializedAsync()
        {
            // The user is set up first, and navigation links and the breadcrumb are built only
            // after that await completes.
            await SetupUser();
            MediaQueries = MediaQueriesService.GetMediaQueries();
            // From this point on, MediaQueriesService_MediaQueriesChanged runs whenever the
            // service raises the event.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            await ((IWithHeaderPage)this).SetupNavigationLinks();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

            var pageToShow = NavigationLinks.FirstOrDefault()?.Href;
            // When there are no links, or the first link is the console root, the page stays put;
            // otherwise the browser goes to the first section the user was given.
            if (pageToShow != null && pageToShow != PageUrls.SaasConsole)
                NavigationManager.NavigateTo(pageToShow);
        }

        protected override async Task OnParametersSetAsync()
        {
            // On the bare console root, the user goes to the first navigation link or to
            // Unauthorized when there is none, and the early return skips the policy checks below.
            if (PageUrls.SaasConsole.Equals(currentRelativePathUrl))
            {
                NavigationManager.NavigateTo(NavigationLinks.FirstOrDefault()?.Href != null
                   ? NavigationLinks.First().Href
                   : PageUrls.Unauthorized);
                return;
            }

            var url = currentRelativePathUrl;
            // Each template is filled with the current PcfCodeClient, Id or Email, so the
            // comparison is an exact match against the concrete path, and each section's list,
            // detail and attribution pages share a single policy.
            if (url == PageUrls.ExpertClientsList)
                await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
            else if (url == string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient))
                await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
            else if (url == string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, Id))
                await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
            else if (url == string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, Id))
                await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
            else if (url == PageUrls.Myfolders)
                await ApplyPolicy("MyfoldersPolicy");
            else if (url == string.Format(PageUrls.FolderDetails, Id))
                await ApplyPolicy("MyfoldersPolicy");
            else if (url == string.Format(PageUrls.FolderAttributionCollabs, Id))
                await ApplyPolicy("MyfoldersPolicy");
            else if (url == PageUrls.MyCollabs)
                await ApplyPolicy("SaasCollaboratorListPolicy");
            else if (url == string.Format(PageUrls.MyCollabDetails, Email))
                await ApplyPolicy("SaasCollaboratorListPolicy");
            else if (url == string.Format(PageUrls.MyCollabsAttributionFolders, Email))
                await ApplyPolicy("SaasCollaboratorListPolicy");
            else if (url == PageUrls.FolderExpertList)
                await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
            else if (url == string.Format(PageUrls.FolderExpertDetailDossier, Id))
                await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
            else if (url == string.Format(PageUrls.FolderExpertAttributionCollabs, Id))
                await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
            else if (url == PageUrls.Unauthorized)
                NavigationManager.NavigateTo(PageUrls.Unauthorized);
            else
                NavigationManager.NavigateTo(PageUrls.NotFound);
        }
    }
}
