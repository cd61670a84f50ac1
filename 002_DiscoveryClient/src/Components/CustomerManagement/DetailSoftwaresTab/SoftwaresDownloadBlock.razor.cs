/*
 * Backs a Blazor card that shows a licensed software's installed and latest versions, lets the
 * user email the customer a download link for either version, and turns a download prohibition on
 * the license on or off. On initialization it takes the download model from the parameter, then
 * fetches installer and readme URLs and retailer details and copies them onto that same model.
 * Both send actions fill the page-cached send data, open the modal and show a success modal when
 * the modal's result converts to true. The toggle calls the service first and only then updates
 * the lock flag on the parameter model.
 */
using Privivan.Blazor.Components.ToggleSwitches;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.SoftwareDetail.SoftwareDownload;
using Discovery.Client.Extensions;
using Discovery.Client.Shared;
using Privivan.Authentification.Dtos;

namespace Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;

public partial class SoftwaresDownloadBlock : ComponentBase
{
    [Inject] private IStringLocalizer<Softwares> Loc { get; set; }

    [Inject] private IStringLocalizer<Components.SoftwareDetail.SoftwareDownload.SoftwareDownload> DownloadBlockLoc { get; set; }

    [Inject] private ISoftwareDetailService SoftwareDetailService { get; set; }

    [Inject] private ICustomerManagementDetailPageCache CustomerManagementDetailPageCache { get; set; }

    [Inject] private IModalService ModalService { get; set; }

    [Inject] private IUserService UserService { get; set; }

    [Inject] private ICustomerManagementService CustomerManagementService { get; set; }

    [Parameter] public SoftwaresAndServicesModel MySoftwareAndServicesModel { get; set; }

    private Modal _sendDownloadLinkModal;
    private ModalOptions _sendDownloadLinkModalOptions;
    private SendDownloadLinkModalContent _sendDownloadLinkModalContent;

    private ToggleSwitch ProhibitionSwitch { get; set; }

    private SoftwareDownloadModel _softwareDownloadModel;

    private CustomerManagementSendDownloadLinkModel SendDownloadLinkData { get; set; }

    private bool IsLoading => _softwareDownloadModel is null;
    /// <summary>
    /// A null model or a null or zero latest-available id gives 0, so the card treats it as having
    /// no newer version.
    /// </summary>
    private bool HasNewVersion => (_softwareDownloadModel?.LastAvailableFicheTechniqueMaitreId ?? 0) != 0;

    private string LastAvailableVersionAndDate => $"v{string.Join('.', GetVersionParts(_softwareDownloadModel.LastAvailableArticleVersion))} ({_softwareDownloadModel?.LastAvailableArticleReleaseDate:d})";

    private string LastInstalledVersionAndDate => $"v{string.Join('.', GetVersionParts(_softwareDownloadModel.LastInstalledVersion))} ({_softwareDownloadModel?.LastInstalledReleaseDate:d})";

    private string DownloadProhibitionToggleSwitchTooltip =>
        MySoftwareAndServicesModel.HasNewVersionDownloadLock ? Loc["Desactivate"] : Loc["Activate"];

    private bool IsExpert => UserService.TierType.IsExpert(false);

    /// <summary>
    /// Keeps at most three dot-separated parts without padding, so "5.1" gives "v5.1". Only a null
    /// version becomes three zeros.
    /// </summary>
    private static IEnumerable<string> GetVersionParts(string version) =>
        version?.Split('.').Take(3) ?? Enumerable.Repeat("0", 3);

    private bool Expired => SoftwaresAndServicesHelper.Expired(MySoftwareAndServicesModel);

    protected override void OnInitialized()
    {
        _sendDownloadLinkModalOptions = new ModalOptions(ModalType.ActionModal, Loc["SendDownloadLinkModalTitle"])
        {
            CssClass = "modal-max-width"
        };
        // The send data object comes from the page cache, so the retailer phone written here changes
        // the shared cached instance; the article label is written when this card's send is asked.
        SendDownloadLinkData = CustomerManagementDetailPageCache.SendDownloadLinkData;
        SendDownloadLinkData.RetailerPhoneNumber = UserService.AuthentifiedUser.ProfessionalPhoneNumber;
        // This is the same instance as the parameter's SoftwareDownload, so the URL fields filled
        // in later also appear on the parameter model.
        _softwareDownloadModel = MySoftwareAndServicesModel.SoftwareDownload;
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadDownloadUrls();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // The switch reference is set only once the component has rendered, so its starting value
        // is pushed here on the first render. Later renders leave it to the user.
        if (firstRender && ProhibitionSwitch is not null)
        {
            ProhibitionSwitch.Value = MySoftwareAndServicesModel.HasNewVersionDownloadLock;
        }
    }

    private async Task LoadDownloadUrls()
    {
        // Both fiche ids and the license are sent. Only the URL, retailer and download-service
        // fields are copied below, so the versions and dates from the parameter stay as they are.
        var model = await SoftwareDetailService.GetDownloadAsync(MySoftwareAndServicesModel.SoftwareDownload.LastInstalledFicheTechniqueMaitreId, MySoftwareAndServicesModel.SoftwareDownload.LastAvailableFicheTechniqueMaitreId, MySoftwareAndServicesModel.License);
        _softwareDownloadModel.LastAvailableInstallerUrl = model.LastAvailableInstallerUrl;
        _softwareDownloadModel.LastAvailableReadmeUrl = model.LastAvailableReadmeUrl;
        _softwareDownloadModel.LastInstalledInstallerUrl = model.LastInstalledInstallerUrl;
        _softwareDownloadModel.LastInstalledReadmeUrl = model.LastInstalledReadmeUrl;
        _softwareDownloadModel.RetailerPhone = model.RetailerPhone;
        _softwareDownloadModel.RetailerCompanyName = model.RetailerCompanyName;
        _softwareDownloadModel.HasDownloadService = model.HasDownloadService;
    }

    private async Task OnSendLatestDownloadLinkRequest()
    {
        SendDownloadLinkData.FicheTechniqueMaitreId = MySoftwareAndServicesModel.SoftwareDownload?.LastAvailableFicheTechniqueMaitreId ?? 0;
        SendDownloadLinkData.DownloadLatest = true;
        await OnSendDownloadLinkRequest();
    }

    private async Task OnSendCurrentDownloadLinkRequest()
    {
        // A null SoftwareDownload sends id 0, as in the latest-version path.
        SendDownloadLinkData.FicheTechniqueMaitreId = MySoftwareAndServicesModel.SoftwareDownload?.LastInstalledFicheTechniqueMaitreId ?? 0;
        SendDownloadLinkData.DownloadLatest = false;
        await OnSendDownloadLinkRequest();
    }

    private async Task OnSendDownloadLinkRequest()
    {
        SendDownloadLinkData.ArticleLabel = MySoftwareAndServicesModel.ArticleLabel;
        // This waits until the modal closes. The content is reset after each close, whatever the
        // outcome, so the next opening starts from empty input.
        var modalResult = await _sendDownloadLinkModal.Show();
        _sendDownloadLinkModalContent.Reset();
        if ((bool)(modalResult as ModalBoolResult))
        {
            // The email shown is the primary contact from the shared send data, which the modal
            // content may have filled in.
            await ModalService.ShowSuccessModal(Loc["SendDownloadLinkOkModalTitle"],
                string.Format(Loc["SendDownloadLinkOkModalText"], SendDownloadLinkData.PrimaryContactEmail));
        }
    }

    private Task<bool> ValidateSendDownloadLink()
    {
        // The validation runs synchronously and is wrapped in a completed task so it has a
        // Task-returning shape.
        return Task.FromResult(_sendDownloadLinkModalContent.Validate());
    }

    private async Task<IModalResult> OnSendDownloadLinkAsync()
    {
        var res = await CustomerManagementService.SendDownloadLinkToCustomer(SendDownloadLinkData);
        // The service's bool is wrapped in a ModalBoolResult, the type OnSendDownloadLinkRequest
        // converts back to bool.
        return new ModalBoolResult(res);
    }

    private async Task OnToggleDownloadLock(bool value)
    {
        // The prohibition calls take a list of licenses, so this card passes a one-element list.
        var license = new List<int>
        {
            MySoftwareAndServicesModel.License
        };
        // The flag changes only after the service call completes. If the call throws,
        // HasNewVersionDownloadLock keeps its old value and the tooltip text does not change.
        if (value)
        {
            await CustomerManagementService.AddSoftwareDownloadProhibition(license);
            MySoftwareAndServicesModel.HasNewVersionDownloadLock = true;
        }
        else
        {
            await CustomerManagementService.RemoveSoftwareDownloadProhibition(license);
            MySoftwareAndServicesModel.HasNewVersionDownloadLock = false;
        }
    }
}
