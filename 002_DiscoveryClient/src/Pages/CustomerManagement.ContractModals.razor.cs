/*
 * Handles the customer-management page's detach-customer and terminate-contract modals, and
 * supplies the page's breadcrumb data. Each opener fills the modal content from the grid's
 * selected rows, awaits the modal and resets the content once it closes. It then shows a success
 * notice, or for termination an error notice when the request failed. The validate and save
 * methods hand modal content to the services and wrap the outcome in modal result types.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize("CustomerManagementPolicy")]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
    private async Task ShowDetachCustomerModalAsync()
    {
        // Keys are (PcfCode, CompanyName) pairs and values the licence numbers of each row's
        // details; ToDictionary throws if two selected rows share the same pair.
        _detachCustomerCompanyNamesAndLicenses = _grid.SelectedRows
            .ToDictionary(k => (k.PcfCode, k.CompanyName),
                v => v.Detail
                    .Select(s => s.LicenceNumber)
                    .ToList());

        var result = await _detachCustomerModal.Show() as ModalBoolResult;

        if (result == true)
        {
            await ModalService.ShowSuccessModal(Loc["DetachCustomerRequestSentTitle"],
                Loc["DetachCustomerRequestSentMessage"]);
        }

        // Runs whatever the result, so the next opening starts from empty content.
        _detachCustomerModalContent.Reset();
    }

    private Task<bool> ValidateDetachCustomerAsync(IModalOptions options) =>
        Task.FromResult(_detachCustomerModalContent.Validate());

    private async Task<IModalResult> DetachCustomerAsync()
        => new ModalBoolResult(await CustomerManagementService.DetachCustomersAsync(
            _detachCustomerModalContent.Model));

    private async Task OnTerminateContractAsync()
    {
        // Rows already in the Terminated state are left out, so selecting three rows of which one
        // is terminated preselects two companies.
        _terminateContractPreSelection = _grid.SelectedRows
            .Where(detail => detail.ContractState != ContractState.Terminated)
            .Select(k => new CompanySoftwareLicenseModel
            {
                CompanyName = k.CompanyName,
                PcfCode = k.PcfCode,
                SoftwareLicenses = k.Detail.Select(s => new SoftwareLicenseDetailModel
                {
                    LicenseNumber = s.LicenceNumber,
                    SoftwareName = s.Software,
                    SoftwareCountryCode = s.SoftwareCountryCode
                }).ToList()
            }).ToList();

        // Cleared before each opening so a failure from an earlier attempt cannot show an error
        // after a later cancel.
        _terminateContractRequestFailed = false;
        var modal = await _terminateContractModal.Show();
        _customerManagementTerminateContractModalContent.Reset();
        // Cancel, the close cross and a background click also give a false result; only a failed
        // request shows the generic error notice.
        if (modal is ModalBoolResult { TypedState: true })
            await ModalService.ShowSuccessModal(Loc["CustomerManagementTerminateContractTitle"],
                Loc["CustomerManagementTerminateContractText"]);
        else if (_terminateContractRequestFailed)
            await ModalService.ShowErrorModal(Loc["ErrorModalTitle"],
                Loc["ErrorModalMessage500"]);
    }

    private bool _terminateContractRequestFailed;

    private async Task<IModalResult> SaveTerminateContractAsync()
    {
        var result = await TerminateContractService.CustomerManagementTerminateContractRequest(
            _customerManagementTerminateContractModalContent.Model);
        // Lets OnTerminateContractAsync tell a failed request apart from a cancel, since both end
        // in a false result.
        _terminateContractRequestFailed = !result;
        _customerManagementTerminateContractModalContent.Reset();
        return new ModalBoolResult(result);
    }

    private Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options) =>
        _customerManagementTerminateContractModalContent.ValidateFormAsync();

    public Task<string> Url => Task.FromResult(PageUrls.CustomerManagement);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// The breadcrumb allows only the home page as an ancestor.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }
}
