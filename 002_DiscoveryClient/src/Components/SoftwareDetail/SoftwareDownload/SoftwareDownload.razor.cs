/*
 * Shows a software item's installed version and its latest available version, with download links,
 * retailer contact and modal actions. On startup it takes the download model from the parameter
 * and fetches installer and readme URLs, retailer contact and the service flag into that same
 * model. It then reads the current media queries and subscribes to their changes, and Dispose
 * removes that subscription. The manage-software modal handlers pass validation and saving to the
 * modal's content component.
 */
using System.Linq;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.SoftwareDetail.SoftwareDownload;

public partial class SoftwareDownload : IDisposable
{
    private Modal? _callbackRequestModal;

    private ModalOptions? _modalOptions;

    private ManageSoftwareModal? _manageSoftwareModalContent = null;

    [Inject]
    private IStringLocalizer<SoftwareDownload> Loc { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    private IUserService UserService { get; set; } = null!;

    private MediaQueries MediaQueries { get; set; } = null!;

    [Inject]
    private ISoftwareDetailService SoftwareDetailService { get; set; } = null!;

    [Inject]
    private IStringLocalizer<ManageSoftwareModal> LocModal { get; set; } = null!;

    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; } = null!;

    [Parameter] public SoftwaresAndServicesModel? MySoftwareAndServicesModel { get; set; }

    private SoftwareDownloadModel _softwareDownloadModel = null!;

    /// <summary>
    /// The localized template receives the retailer company name as {0} and the phone as {1}, and
    /// the result is rendered as raw markup without HTML encoding.
    /// </summary>
    private MarkupString _updateAvailableMessage => new MarkupString(string.Format(Loc["UpdateAvailableText"], _softwareDownloadModel.RetailerCompanyName, _softwareDownloadModel.RetailerPhone));

    /// <summary>
    /// Stays true until OnInitializedAsync has set both values; the model is set before the
    /// download fetch and the media queries only after it.
    /// </summary>
    private bool IsLoading => _softwareDownloadModel == null || MediaQueries == null;

    /// <summary>
    /// A missing or zero id means there is no newer version to offer.
    /// </summary>
    private bool HasNewVersion => (_softwareDownloadModel?.LastAvailableFicheTechniqueMaitreId ?? 0) != 0;

    private string LastAvailableVersionAndDate => $"v{string.Join('.', GetVersionParts(_softwareDownloadModel.LastAvailableArticleVersion))} ({string.Format("{0:d}", _softwareDownloadModel?.LastAvailableArticleReleaseDate)})";

    private string LastInstalledVersionAndDate => $"v{string.Join('.', GetVersionParts(_softwareDownloadModel.LastInstalledVersion))} ({string.Format("{0:d}", _softwareDownloadModel?.LastInstalledReleaseDate)})";

    /// <summary>
    /// True only when the installed version, its date and its installer URL are all absent.
    /// </summary>
    private bool EmptyDownloadData => String.IsNullOrEmpty(_softwareDownloadModel.LastInstalledVersion) && !_softwareDownloadModel.LastInstalledReleaseDate.HasValue && String.IsNullOrEmpty(_softwareDownloadModel.LastInstalledInstallerUrl);

    private static IEnumerable<string> GetVersionParts(string? version)
    {
        if (version == null)
        {
            // Fallback used when there is no version, so the label still shows three parts.
            return Enumerable.Repeat("0", 3);
        }
        // Keeps at most the first three parts, and fewer are kept as they are, so "3.1" becomes
        // "v3.1".
        return version.Split('.').Take(3);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // A yes/no modal, built once before the async initialization runs.
        _modalOptions = new ModalOptions(ModalType.Bool, Loc["CallBackRequestModaleTitle"]);
    }

    protected override async Task OnInitializedAsync()
    {
        // Shares the parameter's model instance, so the assignments in LoadDownloadUrls also
        // change the parent's object.
        _softwareDownloadModel = MySoftwareAndServicesModel.SoftwareDownload;

        await LoadDownloadUrls();

        MediaQueries = MediaQueriesService.GetMediaQueries();
        // Paired with the removal in Dispose so the service stops calling back into this component
        // once it is gone.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        // The change arrives through a plain C# event rather than a Blazor event callback, so a
        // re-render must be requested explicitly.
        StateHasChanged();
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    private async Task LoadDownloadUrls()
    {
        SoftwareDownloadModel downloadData = await SoftwareDetailService.GetDownloadAsync( MySoftwareAndServicesModel.SoftwareDownload.LastInstalledFicheTechniqueMaitreId, MySoftwareAndServicesModel.SoftwareDownload.LastAvailableFicheTechniqueMaitreId, MySoftwareAndServicesModel.License);

        // Only URLs, retailer contact and the service flag are copied in; the versions and dates
        // keep the values that came from the parameter.
        _softwareDownloadModel.LastAvailableInstallerUrl = downloadData.LastAvailableInstallerUrl;
        _softwareDownloadModel.LastAvailableReadmeUrl = downloadData.LastAvailableReadmeUrl;
        _softwareDownloadModel.LastInstalledInstallerUrl = downloadData.LastInstalledInstallerUrl;
        _softwareDownloadModel.LastInstalledReadmeUrl = downloadData.LastInstalledReadmeUrl;
        _softwareDownloadModel.RetailerPhone= downloadData.RetailerPhone;
        _softwareDownloadModel.RetailerCompanyName= downloadData.RetailerCompanyName;
        _softwareDownloadModel.HasDownloadService= downloadData.HasDownloadService;
        StateHasChanged();
    }

    private async Task OnPurchaseNeeded()
    {
        // The success modal appears only when the user confirms the callback request.
        if ((bool)(await _callbackRequestModal!.Show(null) as ModalBoolResult)!)
        {
            await ModalService.ShowSuccessModal(Loc["CallBackRequestConfirmTitle"], Loc["CallBackRequestConfirmText"]);
        }
        // Runs whether the user confirmed or declined.
        _manageSoftwareModalContent.Reset();
    }

    private async Task<IModalResult> SaveManageSoftwareAsync()
    {
        return await _manageSoftwareModalContent?.SaveManageSoftwareAsync();
    }

    private async Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options)
    {
        return await _manageSoftwareModalContent?.ValidateFormAsync();
    }
}
