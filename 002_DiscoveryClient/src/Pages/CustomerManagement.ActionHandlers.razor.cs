/*
 * Handles user actions on the customer list page: filter edits, bulk actions on selected grid rows
 * through confirmation modals, and mobile paging. Filter edits pass through the shared
 * OnDataGridValueChanged, then refresh either the desktop grid or the mobile list, depending on
 * the media query. Modal callbacks call the customer and termination services and wrap their
 * boolean results in ModalBoolResult, which the click handlers check before showing a success
 * modal. The handlers share paging and filter fields such as _mobilePaginationSkip, _countPages
 * and _mobileFilterBlockApplied with the page's other partial parts.
 */
using Blazored.LocalStorage;
using Privivan.Blazor.Components.DataGrid.Column;
using Privivan.Blazor.Components.DataGrid.Models;
using Privivan.Blazor.Components.DataGrid.Services;
using Privivan.Common.Paginate;
using Discovery.BusinessLogic.Actions;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Helpers;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Resources;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Dto;
using Discovery.ViewModels.FilterContexts;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.Client.Pages
{
    [Authorize]
    [Authorize(Policy = "CustomerManagementPolicy")]
    [Route("/clients/liste")]
    public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
    {
        #region Updates

        public async Task OnDataGridValueChangedWithFilterContext(CustomerManagementModel filterContext, object value,
            string propertyName)
        {
            await OnDataGridValueChanged(filterContext, value, propertyName);
            // The mobile filter block is marked as not applied before the list is reloaded.
            _mobileFilterBlockApplied = false;
            RemoveFilterDuplicate(_resetedFields);
            if (MediaQueries.IsDesktop)
                await _grid.UpdateFilterAsync();
            else
            {
                // On mobile the list restarts from offset zero, so the new filter is not applied
                // to an old page position.
                _mobilePaginationSkip = 0;
                await MobileUpdateItem(true);
            }
        }

        #endregion

        #region CustomerAction

        public async Task OnCustomerActionClick()
        {
            // Keys are (PcfCode, CompanyName) pairs and values are the licence numbers of each
            // row's Detail entries; ToDictionary throws if two selected rows share the same pair.
            _detachCustomerCompanyNamesAndLicenses = _grid.SelectedRows.ToDictionary(k => (k.PcfCode, k.CompanyName),
                v => v.Detail.Select(s => s.LicenceNumber).ToList());
            var modalBoolResult = await _detachCustomerModal.Show() as ModalBoolResult;

            if (modalBoolResult == true)
                await ModalService.ShowSuccessModal(Loc["DetachCustomerRequestSentTitle"],
                    Loc["DetachCustomerRequestSentMessage"]);

            // Runs whatever the modal returned, so the next opening starts from an empty model.
            _detachCustomerModalContent.Reset();
        }

        public async Task OnAddSoftwareDownloadProhibitionClickAsync()
        {
            var res = await _softwareDownloadProhibitionModal.Show();
            var boolRes = res as ModalBoolResult;
            if (boolRes == true)
                await ModalService.ShowSuccessModal(
                    Loc["SoftwareDownloadProhibitionModalConfirmTitle"],
                    Loc["SoftwareDownloadProhibitionModalConfirmText"]);
        }

        public async Task<IModalResult> DetachCustomerCallBack()
        {
            var res = await CustomerManagementService.DetachCustomersAsync(_detachCustomerModalContent.Model);
            return new ModalBoolResult(res);
        }

        public async Task<IModalResult> TerminateContractCallBack()
        {
            var terminationService = await TerminateContractService
                .CustomerManagementTerminateContractRequest(_customerManagementTerminateContractModalContent.Model);
            // Keeps the inverse of the service result, so a false return marks the request as
            // failed.
            _terminateContractRequestFailed = !terminationService;
            _customerManagementTerminateContractModalContent.Reset();
            return new ModalBoolResult(terminationService);
        }

        private async Task OnActionTypeSelectedAsync(object actionType)
        {
        }

        #endregion

        #region Utils

        private async Task MobileLoadMoreAsync()
        {
            // Loads more only on mobile, and only while CanShowMoreMobileItem allows it.
            if (MediaQueries.IsMobile && CanShowMoreMobileItem())
                await MobileUpdateItem(false);
        }

        private async Task MobileRemoveAndClearFilterAsync()
        {
            _mobileFilterBlockApplied = false;
            // Passes the names of every current filter context, and then resets the page count and
            // skip before reloading.
            RemoveFilterDuplicate(_filter.FilterContexts.Select(fc => fc.Name));
            _countPages = 0;
            _mobilePaginationSkip = 0;
            await MobileUpdateItem();
        }

        #endregion

        public IEnumerable<string> GetBreadcrumbItemsPathsToMakeVisible()
        {
            // Only the home path is made visible in the breadcrumb.
            yield return PageUrls.Home;
        }
    }
}
