/*
 * Routed Blazor page that serves the whole "/administration-logiciels" console, from the client,
 * folder and collaborator lists to their detail and attribution views, under one component. On
 * each parameter change it compares the current relative path with PageUrls patterns filled with
 * the route parameters and runs the authorization policy for the first match, redirecting on
 * failure or on no match. Initialization must finish first: OnInitializedAsync fills
 * NavigationLinks, which the root redirects read. Modal callbacks are relayed to child list
 * components held by reference fields.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Services;
using FolderExerciceModel = Discovery.BusinessLogic.Models.FolderExerciceModel;
using FolderModel = Discovery.BusinessLogic.Models.FolderModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Discovery.Client.Components.ConsoleSaas.ClientFoldersList;
using Discovery.Client.Components.ConsoleSaas.ClientsList;
using Discovery.Client.Components.ConsoleSaas.ExpertAccessibleFolders;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.FolderList;
using Discovery.Client.Components.ConsoleSaas.SaasCollaborator;
using ZalnoMex.Blazor.MVVM;
using ClientFolderModel = Discovery.BusinessLogic.Models.ClientFolderModel;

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
public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage, IDisposable
{
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IStringLocalizer<SaasConsole> Loc { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private ITierService TierService { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = default!;
    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Awaited both in OnInitializedAsync and again in ApplyPolicy, so policy checks always use
    /// this cascaded state rather than the stored _authenticationState.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;

    [Parameter] public string? PcfCodeClient { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Email { get; set; }

    public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();
    public bool IsMyCollabs { get; set; }
    private string CurrentUserPcfCode = string.Empty;
    private MediaQueries MediaQueries = default!;
    private AuthenticationState? _authenticationState;
    private ErrorScrollerHandle _errorScrollerHandle = default!;

    /// <summary>
    /// Child component references start as null behind default!; a relay method called while its
    /// target component is unassigned throws NullReferenceException.
    /// </summary>
    private ClientsList _clientsList = default!;
    private ClientFoldersList _clientFolderList = default!;
    private SaasCollaboratorList _saasCollaboratorList = default!;
    private FolderList _folderList = default!;
    private FolderDetails _myFolderDetails = default!;
    private FolderCollabAssign _folderCollabAssign = default!;
    private ExpertAccessibleFolders _ClientMixteFolder = default!;

    /// <summary>
    /// ToBaseRelativePath keeps any query string or fragment, so a URL such as a matching path plus
    /// "?x=1" equals no PageUrls pattern below and falls to the NotFound branch.
    /// </summary>
    private string currentRelativePathUrl => "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri);

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Starts from a cleared ViewBag, sets the header styling, image and localized title, and
        // calls Refresh only once every key is in place.
        ViewBag.Clear();
        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-saas-console-png.jpg");
        ViewBag.Set("Title", Loc["PageTitle"].ToString());
        ViewBag.Refresh();

        _errorScrollerHandle = new ErrorScrollerHandle(JSRuntime);
        // Read once at initialization; later changes in TierService are not picked up by this
        // field.
        CurrentUserPcfCode = TierService.PcfCode;

        // Keeps the console root from rendering on client-side navigation: HandleLocationChanged
        // either redirects or re-renders.
        NavigationManager.LocationChanged += HandleLocationChanged;
    }

    private void HandleLocationChanged(object sender, LocationChangedEventArgs e)
    {
        if (PageUrls.SaasConsole.Equals(currentRelativePathUrl))
        {
            // Goes to the first header link when it has an Href; an empty list or a null Href
            // sends the user to Unauthorized instead.
            NavigationManager.NavigateTo(NavigationLinks.FirstOrDefault()?.Href != null ? NavigationLinks.First().Href : PageUrls.Unauthorized);
        }
        else
        {
            StateHasChanged();
        }
    }

    /// <summary>
    /// Blazor awaits OnInitializedAsync before calling this method, so NavigationLinks is already
    /// set up when the root check reads it.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (PageUrls.SaasConsole.Equals(currentRelativePathUrl))
        {
            NavigationManager.NavigateTo(NavigationLinks.FirstOrDefault()?.Href != null ? NavigationLinks.First().Href : PageUrls.Unauthorized);
        }
        else
        {
            // Each case formats a PageUrls pattern with the current route parameters and compares
            // it with the path; the first equal pattern wins. A null PcfCodeClient, Id or Email
            // formats as an empty string, so it can only match a path with that segment empty.
            switch (currentRelativePathUrl)
            {
                //Dossier SaaS/RVD ADMINISTRE
                case var _ when currentRelativePathUrl == PageUrls.ExpertClientsList:
                    // The four client-list routes share one policy; the detail and attribution
                    // routes are matched by filling in both PcfCodeClient and Id.
                    await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient):
                    await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, Id):
                    await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, Id):
                    await ApplyPolicy("CheckTiersIsSaasExpertOrSaasRvd");
                    break;

                //Dossier SaaS
                case var _ when currentRelativePathUrl == PageUrls.Myfolders:
                    await ApplyPolicy("MyfoldersPolicy");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderDetails, Id):
                    await ApplyPolicy("MyfoldersPolicy");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderAttributionCollabs, Id):
                    await ApplyPolicy("MyfoldersPolicy");
                    break;

                //Collaborateurs SaaS
                case var _ when currentRelativePathUrl == PageUrls.MyCollabs:
                    await ApplyPolicy("SaasCollaboratorListPolicy");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.MyCollabDetails, Email):
                    await ApplyPolicy("SaasCollaboratorListPolicy");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.MyCollabsAttributionFolders, Email):
                    await ApplyPolicy("SaasCollaboratorListPolicy");
                    break;

                //Dossiers Expert
                case var _ when currentRelativePathUrl == PageUrls.FolderExpertList:
                    await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderExpertDetailDossier, Id):
                    await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
                    break;

                case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderExpertAttributionCollabs, Id):
                    await ApplyPolicy("CheckTiersIsSaasAdministratedOrMixteClient");
                    break;

                // A path equal to the Unauthorized URL is sent there explicitly rather than to
                // NotFound.
                case var _ when currentRelativePathUrl == PageUrls.Unauthorized:
                    NavigationManager.NavigateTo(PageUrls.Unauthorized);
                    break;

                // Any path that none of the patterns reproduces, including a declared route whose
                // parameters format differently, ends on NotFound.
                default:
                    NavigationManager.NavigateTo(PageUrls.NotFound);
                    break;
            }
        }
    }
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Stored before the header and breadcrumb setup run, which may read it.
        _authenticationState = await authenticationStateTask;
        MediaQueries = MediaQueriesService.GetMediaQueries();
        // Matched by the unsubscription in Dispose.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        // The casts reach the members through the interfaces; the header links must be set up
        // before the root check below reads NavigationLinks.
        await (this as IWithHeaderPage).SetupNavigationLinks();
        await (this as IWithBreadcrumbPage).SetupBreadcrumb();

        // On a first load of the console root, the page moves to the first navigation link when
        // that link differs from the root; a deeper route stays where it was asked.
        if (PageUrls.SaasConsole.Equals(currentRelativePathUrl)
            && (NavigationLinks.FirstOrDefault()?.Href is { } navLinkUrl) && navLinkUrl != PageUrls.SaasConsole)
        {
            NavigationManager.NavigateTo(navLinkUrl);
        }
    }

    /// <summary>
    /// Uses the same pattern matching as OnParametersSetAsync and returns a key string. Paths with
    /// no case here, the expert folder attribution route among them, return "SaasConsole".
    /// </summary>
    string GetPageTitle()
    {
        switch (currentRelativePathUrl)
        {
            case var _ when currentRelativePathUrl == PageUrls.ExpertClientsList:
                return "ExpertClientsList";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient):
                return "ExpertClientsListDetailClient";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, Id):
                return "ExpertClientsListDetailDossier";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, Id):
                return "ExpertClientsAttributionCollabs";
            case var _ when currentRelativePathUrl == PageUrls.Myfolders:
                return "Myfolders";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderDetails, Id):
                return "FolderDetails";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderAttributionCollabs, Id):
                return "FolderAttributionCollabs";
            case var _ when currentRelativePathUrl == PageUrls.MyCollabs:
                return "MyCollabs";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.MyCollabDetails, Email):
                return "MyCollabDetails";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.MyCollabsAttributionFolders, Email):
                return "MyCollabsAttributionFolders";
            case var _ when currentRelativePathUrl == PageUrls.FolderExpertList:
                return "FolderExpertList";
            case var _ when currentRelativePathUrl == string.Format(PageUrls.FolderExpertDetailDossier, Id):
                return "FolderExpertDetailDossier";
            default:
                return "SaasConsole";
        }
    }

    public void Refresh()
    {
        this.StateHasChanged();
    }
    /// <summary>
    /// Keeps the latest breakpoints and re-renders so layout tied to MediaQueries follows the
    /// viewport.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Removes the media query handler so the service stops calling back into a disposed component.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Evaluates the named policy against the current user. On failure it only starts navigation to
    /// Unauthorized and returns normally; on success nothing happens and the page renders the
    /// requested view.
    /// </summary>
    private async Task ApplyPolicy(string policyName)
    {
        var authState = await authenticationStateTask;
        var user = authState.User;

        var policyCheckResult = await AuthorizationService.AuthorizeAsync(user, policyName);

        if (!policyCheckResult.Succeeded)
        {
            NavigationManager.NavigateTo(PageUrls.Unauthorized);
        }
    }

    /// <summary>
    /// Relays the association request from the modal to the clients list, which performs it.
    /// </summary>
    public async Task OnClientAssociationSentAsync(ClientModel client)
    {
        await _clientsList.AssociateClientRequestSent(client);
    }

    public async Task OnCancelClientAssociationAsync()
    {
        await _clientsList.CancelAssociateClientRequest();
    }

    /// <summary>
    /// Relays the cancellation to the client folder list; the creation counterpart is
    /// OnCreateFolderSent.
    /// </summary>
    public async Task OnCancelClientCreateFolderAsync()
    {
        await _clientFolderList.CancelCreateFolderRequest();
    }

    /// <summary>
    /// Breadcrumb entry for this page: its URL is the console root and its title is localized;
    /// Task.FromResult wraps values that are ready at once.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.SaasConsole);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// Iterator yielding the four ancestor URLs in this order each time it is enumerated.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.ExpertClientsList;
            yield return PageUrls.SaasConsole;
            yield return PageUrls.MyCollabs;
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Returns null rather than an empty dictionary, so any reader of the header attributes must
    /// handle null.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
    {
        return null;
    }

    /// <summary>
    /// Gives the FolderDetails header link the current Id as its only format argument; Id may be
    /// null on routes without it.
    /// </summary>
    public string PageName => "SaasConsole"; public Dictionary<string, object[]> GetHeaderUrlArguments()
    {
        var arguments = new Dictionary<string, object[]>
        {
            [nameof(PageUrls.FolderDetails)] = new object[] {Id}
        };
        return arguments;
    }

    #region Modale Onboading

    /// <summary>
    /// Converts the created user with Convert before the collaborator list adds it.
    /// </summary>
    public async Task OnUserCreated(UserModel user)
    {
        await _saasCollaboratorList.AddCollaborator(user.Convert());
    }

    /// <summary>
    /// Closes the collaborator management view in the collaborator list; the FolderDetails variant
    /// below closes the same view in the folder details component.
    /// </summary>
    public async Task OnCallaboratorManaged()
    {
        await _saasCollaboratorList.CloseManageCollaborators();
    }

    public async Task OnCallaboratorManagedFolderDetails()
    {
        await _myFolderDetails.CloseManageCollaborators();
    }

    /// <summary>
    /// Unpacks the folder name, folder id and email tuple and forwards them in that order.
    /// </summary>
    public async Task OnEmailAlreadyInUse((string folderName, string folderId, string email) datas)
    {
        await _saasCollaboratorList.EmailAlreadyInUse(datas.folderName, datas.folderId, datas.email);
    }

    #endregion Modale Onboading

    #region Assignation Collaborateurs aux dossiers

    /// <summary>
    /// Uses ConvertCollabFolderAccess, the folder-access shape the assignment component expects,
    /// instead of Convert.
    /// </summary>
    public async Task OnUserAssignCreated(UserModel user)
    {
        await _folderCollabAssign.AddCollaborator(user.ConvertCollabFolderAccess());
    }

    /// <summary>
    /// Same tuple relay as OnEmailAlreadyInUse, but aimed at the folder assignment component.
    /// </summary>
    public async Task OnEmailAlreadyInUseAssign((string folderName, string folderId, string email) datas)
    {
        await _folderCollabAssign.EmailAlreadyInUse(datas.folderName, datas.folderId, datas.email);
    }

    #endregion Assignation Collaborateurs aux dossiers

    public async Task OnCancelFolderCreation()
    {
        await _folderList.CancelCreateFolderRequest();
    }

    /// <summary>
    /// Forwards the creation model to the folder list, which sends the request;
    /// OnCancelFolderCreation cancels it.
    /// </summary>
    public async Task OnFolderCreation(CreateFolderModel createFolderModel)
    {
        await _folderList.CreateFolderRequestSent(createFolderModel);
    }

    /// <summary>
    /// The expert and reseller association relays both target the folder list.
    /// </summary>
    public async Task OnExpertAssociationSentAsync(ExpertModel expert)
    {
        await _folderList.AssociateExpertRequestSent(expert);
    }

    public async Task OnRvdAssociationSentAsync(RevendeurModel rvd)
    {
        await _folderList.AssociateRvdRequestSent(rvd);
    }

    public async Task OnCancelExpertAssociationAsync()
    {
        await _folderList.CancelAssociateExpertRequest();
    }

    /// <summary>
    /// Only sets the flag; no re-render is triggered here.
    /// </summary>
    public void SetCollab(bool value)
    {
        IsMyCollabs = value;
    }

    public async Task OnCreateFolderSent(CreateFolderModel folder)
    {
        await _clientFolderList.CreateFolderRequestSent(folder);
    }

    /// <summary>
    /// Holds the last licence number passed to SetCurrentLicence and returned by
    /// SendCurrentLicence; it is 0 until set.
    /// </summary>
    private int LicenceSelected;

    public void SetCurrentLicence(int licenceNumber)
    {
        LicenceSelected = licenceNumber;
    }

    public int SendCurrentLicence()
    {
        return LicenceSelected;
    }
}
