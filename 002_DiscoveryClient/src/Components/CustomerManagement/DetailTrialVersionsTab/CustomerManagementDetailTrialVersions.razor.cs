/*
 * Drives the trial-version screen for one customer: a tab container with SaaS and desktop tabs,
 * and a modal for creating a trial version. ShowCreateModal opens the modal; ValidateModal and
 * SaveModal work on the same modal content model, and SaveModal's boolean result decides whether
 * ShowCreateModal refreshes the matching tab and shows a success message.
 */
namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.DiscoveryTab;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

using DiscoveryTabClass = DiscoveryTab.DiscoveryTab;

public partial class CustomerManagementDetailTrialVersions : ComponentBase
{
    [Inject] private IStringLocalizer<CustomerManagementDetailTrialVersions> Loc { get; set; } = default!;

    private ModalOptions _modalOptions = default!;
    private Modal _createModal = null!;
    private CustomerManagementCreateTrialVersionModalContent _modalContent = null!;
    private DiscoveryTabClass _tabContainer = null!;
    private Tab _saasTab = null!;
    private Tab _desktopTab = null!;
    private CustomerManagementDetailTrialVersionsTab _saasTabContent = null!;
    private CustomerManagementDetailTrialVersionsTab _desktopTabContent = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private ICustomerManagementService CustomerManagementService { get; set; } = null!;

    [Inject]
    private IStringLocalizer<CustomerManagementDetailTrialVersions> TrialLoc { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Parameter]
    public string? CustomerPcfCode { get; set; }

    [Parameter]
    public string? CustomerCompanyName { get; set; }

    [Parameter]
    public string? CustomerEmail { get; set; }

    [Parameter]
    public bool IsProspect { get; set; } = false;

    /// <summary>
    /// Prospects get a different localized title from the same localizer.
    /// </summary>
    private string PageTitle => IsProspect ? TrialLoc["ProspectPageTitle"] : TrialLoc["PageTitle"];

    protected override void OnInitialized()
    {
        // Built once at initialization, so the title text is fixed for the component's lifetime.
        _modalOptions = new ModalOptions(ModalType.Info, TrialLoc["CreateModalTitle"])
        {
            CssClass = "customer-management-modal-width with-list",
        };
    }

    private async Task ShowCreateModal()
    {
        // Only a ModalBoolResult holding true counts as a save; any other result skips the refresh
        // and the success message.
        if (await _createModal.Show() is ModalBoolResult { Value: true })
        {
            if (_modalContent.Model.IsSaas!.Value)
            {
                // Switches to the tab matching the kind just created, then reloads that tab's grid
                // and only that kind's article list.
                _tabContainer.SetActiveTab(_saasTab);
                await _saasTabContent.RefreshDataGrid();
                await _modalContent.RefreshArticles(refreshSaas: true);
            }
            else
            {
                _tabContainer.SetActiveTab(_desktopTab);
                await _desktopTabContent.RefreshDataGrid();
                await _modalContent.RefreshArticles(refreshDesktop: true);
            }

            // The localized message is a format string whose first placeholder receives the
            // customer email from the model.
            await ModalService.ShowSuccessModal(TrialLoc["CreateSuccessTitle"], string.Format(TrialLoc["CreateSuccessMessage"], _modalContent.Model.CustomerEmail));
        }

        // Runs after both saved and unsaved closes, so the next opening starts from a reset model.
        _modalContent.Reset();
    }

    /// <summary>
    /// Validation is synchronous and is wrapped in an already completed task.
    /// </summary>
    private Task<bool> ValidateModal(IModalOptions options) => Task.FromResult(_modalContent.Validate());

    private async Task<IModalResult> SaveModal(IModalOptions options, IModal modal)
    {
        if (_modalContent.Model.IsSaas!.Value)
        {
            // Trimming the trailing slash keeps the appended path from producing a double slash.
            var url = NavigationManager.BaseUri.ToString().TrimEnd('/');
            url += PageUrls.TrialVersionsOnLine;
            url = $"{url}?from=email&shortname={_modalContent.GetSelectedArticleShortName()}";
            
            _modalContent.Model.SaasRedirectionUrl = url;
        }
        else
        {
            var url = NavigationManager.BaseUri.ToString().TrimEnd('/');
            // The {0} placeholder stays literal in the stored URL; this code does not fill it.
            url += "?link={0}&cmd=dl";

            _modalContent.Model.SaasRedirectionUrl = url;
        }

        // The service's boolean becomes the modal result that ShowCreateModal tests for true.
        return new ModalBoolResult(await CustomerManagementService.SaveTrialVersionAsync(_modalContent.Model));
    }
}
