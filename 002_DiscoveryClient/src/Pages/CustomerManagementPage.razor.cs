using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ebp.Blazor.Components;
using Ebp.Blazor.Components.DataGrid;
using Ebp.Blazor.Components.DataGrid.Enums;
using Ebp.Blazor.Components.Layout.BusyIndicator;
using Ebp.Blazor.Components.Toast;
using Ebp.Common.ClientCard.Dtos;
using Ebp.Common.Controller;
using Ebp.Common.Paginate;
using Ebp.WebApi.Si.Dto.CompanyLicence;
using Fluxor;
using Discovery.Dto.Dtos.CompanyKeyword;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Discovery.ViewModels.Enums;
using Microsoft.JSInterop;
using Discovery.BusinessLogic.StateManagement.Authentification;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Services;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Helpers;
using Discovery.BusinessLogic.Enumerations;
using Discovery.ViewModels.Helpers;
using Discovery.BusinessLogic.Models.Permissions;
using Discovery.BusinessLogic.FeatureFlags;
using Discovery.BusinessLogic.Providers.CustomerManagement;
using Discovery.BusinessLogic.Shared.Helpers;
using Discovery.BusinessLogic.Shared.Interfaces;

namespace Discovery.Client.Pages
{
    [Route("/clients/liste"), Authorize, Authorize(Policy = "CustomerManagementPolicy")]
    public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
    {
        #region Fields

        /// <summary>
        /// The quick access card model that provides quick filters to select datas
        /// </summary>
        private QuickAccessCardModel _quickAccessCardModel;

        /// <summary>
        /// Mobile pagination take off values
        /// </summary>
        private readonly int _mobilePaginationTake = 20;

        /// <summary>
        /// Current skip to display datas with mobile pagination mode
        /// </summary>
        private int _mobilePaginationSkip = 0;

        /// <summary>
        /// Total number of customers available in mobile pagination mode
        /// </summary>
        private int? _mobileTotalItem;

        /// <summary>
        /// Pagination authorized values to select page size
        /// </summary>
        private int[] _paginationIntValues = { 10, 20, 30, 40, 50 };

        /// <summary>
        /// Filter context instance
        /// </summary>
        private FilterContext<CustomerManagementFilters> _filterContext = new();

        /// <summary>
        /// The user model
        /// </summary>
        private UserModel _user;

        /// <summary>
        /// The data grid pagination state
        /// </summary>
        private DataGridPaginationState _dataGridPaginationState = new();

        /// <summary>
        /// Reference to datagrid filters object to get and set datas
        /// </summary>
        private CustomerManagementFilters _customFilters = new();

        #endregion

        #region Cascading Parameters

        /// <summary>
        /// Reference to toaster to display information if export or copy actions are successful
        /// </summary>
        [CascadingParameter]
        private ToastProvider Toaster { get; set; }

        /// <summary>
        /// Authentication state provided by the cascading mode
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> AuthenticationStateTask { get; set; }

        #endregion

        #region Parameters

        /// <summary>
        /// Paginated response containing the customers to load. Parameter is used to simulate the first request and initial display without the need of virtualize extension.
        /// </summary>
        [Parameter]
        public PaginatedResponse<CustomerManagementModel> InitialDatas { get; set; }

        #endregion

        /// <summary>
        /// Get the customer list
        /// </summary>
        /// <param name="overrideData">Optional parameter to indicate if the data must be overwritten</param>
        /// <returns>Async task</returns>
        private async Task GetMoreCustomersAsync(bool overrideData = false)
        {
            // The mobile list is always sorted by company name ascending and gets the fields from
            // a null filter, so datagrid column sorting and filters do not reach it.
            var customerManagementDatas = await CustomerManagementService.GetAsync(_mobilePaginationSkip, _mobilePaginationTake, new SortParameter("CompanyName", ListSortDirection.Ascending), GetFields(null), default);

            if (overrideData)
            {
                // Overriding starts a fresh list instead of appending, so a caller that has reset
                // the skip gets page one alone and not page one repeated after the previous
                // results.
                MobileModels = new List<CustomerManagementModel>();
            }
            else
            {
                // Appending mode keeps already loaded rows and only creates the list on the first
                // call, when it is still null.
                MobileModels ??= new List<CustomerManagementModel>();
            }

            MobileModels.AddRange(customerManagementDatas.Datas);

            // The total is kept per request so the mobile view can compare it with the number of
            // loaded rows when deciding whether more remain.
            _mobileTotalItem = customerManagementDatas.TotalItems;

            // Advancing the skip only after a successful fetch means a failed call leaves the
            // position unchanged, so the next "load more" asks for the same slice. With a take of
            // 20, three loads request skips 0, 20 and 40.
            _mobilePaginationSkip += _mobilePaginationTake;

            StateHasChanged();
        }
        #region Overrides

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Tooltips are set up only on the first render, once the elements exist in the
                // DOM.
                await JsRuntime.InitTooltip();
            }
        }

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            // The authentication state is awaited before the title, quick access values and
            // breadcrumb are built, since those steps may depend on the user.
            _authenticationState = await AuthenticationStateTask;

            SetTitle();
            await GetQuickAccessCardValues();

            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
            // The first mobile page is loaded last, after the quick access values and breadcrumb.
            await ShowMoreCustomer();
        }

        #endregion

        /// <summary>
        /// Run the action chosen on the selected rows
        /// </summary>
        /// <param name="actionType">the action type on click</param>
        /// <returns></returns>
        private async Task OnActionButtonClickAsync(object actionType)
        {
            // Values that are not a customer management action type, and unknown actions, are
            // ignored without feedback.
            if (actionType is CustomerManagementActionType CustomerManagementActionType)
            {
                switch (CustomerManagementActionType)
                {
                    case CustomerManagementActionType.Export:
                        // Only the PCF codes of the selected rows are exported, in selection
                        // order.
                        await ExportCustomersAsync(_grid.SelectedRows.Select(x => x.PcfCode).ToList());
                        break;
                    case CustomerManagementActionType.Detach:
                        await ShowDetachCustomerModalAsync();
                        break;
                    case CustomerManagementActionType.Prohibition:
                        await SoftwareDownloadProhibition();
                        break;
                    case CustomerManagementActionType.TerminateContract:
                        await OnTerminateContractAsync();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Show terminate contract modal of selected customers detected
        /// </summary>
        /// <returns>Async Task</returns>
        private async Task OnTerminateContractAsync()
        {
            // Customers whose contract is already terminated are left out, so the modal only
            // offers contracts that can still be ended. If every selected row is terminated, the
            // modal opens with an empty list.
            _terminateContractPreSelection = _grid.SelectedRows.Where(detail => detail.ContractState != ContractState.Terminated)
                .Select(k => new CompanySoftwareLicenseModel()
                {
                    CompanyName = k.CompanyName,
                    PcfCode = k.PcfCode,
                    SoftwareLicenses = k.Detail.Select(s => new SoftwareLicenseDetailModel()
                    {
                        LicenseNumber = s.LicenceNumber,
                        SoftwareName = s.Software,
                        SoftwareCountryCode = s.SoftwareCountryCode
                    }).ToList()
                }).ToList();

            _terminateContractRequestFailed = false;
            IModalResult modalResult = await _terminateContractModal.Show(null);

            // Modal content is reset after it closes, whatever the result, so the next opening
            // starts without the previous entries.
            _customerManagementTerminateContractModalContent.Reset();

            // Only a true typed state counts as success; a cancel gives false too, so the generic
            // error modal shows only when the request failed. The cast throws if the modal returns
            // a different result type.
            if (((ModalBoolResult)modalResult).TypedState)
            {
                await ModalService.ShowSuccessModal(Loc["CustomerManagementTerminateContractTitle"], Loc["CustomerManagementTerminateContractText"]);
            }
            else if (_terminateContractRequestFailed)
            {
                await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage500"]);
            }
        }

        /// <summary>
        /// Handle filter rules change in the DataGrid component
        /// </summary>
        /// <param name="filterContext">The filter context</param>
        /// <param name="value">The value after being changed</param>
        /// <returns>An async task</returns>
        private async Task OnDataGridValueChanged(FilterContext<CustomerManagementFilters> filterContext, object value)
        {
            await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
        }

        #region Update filter context

        /// <summary>
        /// Update filter context properties value with a new one
        /// </summary>
        /// <param name="filterContext">The filter context</param>
        /// <param name="value">The new value</param>
        /// <param name="propertyName">The property to update</param>
        private async Task UpdateFilterContextAsync(FilterContext<CustomerManagementFilters> filterContext, object value, string propertyName)
        {
            // The local filter values are updated before the grid is notified, so the grid works
            // with the new value.
            UpdateFilterContext(value, propertyName);
            await OnDataGridValueChanged(filterContext, value);
        }

        #endregion

        /// <summary>
        /// Get grid datas from API with pagination and filter context
        /// </summary>
        /// <param name="skip">Number of elements to skip</param>
        /// <param name="take">Number of elements to be returned</param>
        /// <param name="sortedColumn">Is the name of the column that must be taken in account for the sort</param>
        /// <param name="sortDirection">Indicates if the order is ascending or descending</param>
        /// <param name="filter">Applied filters</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>The cloned state of the data grid</returns>
        private async Task<IDataGridPageResult<CustomerManagementModel>> GetPaginatedCustomersAsync(int skip, int take, string? sortedColumn, SortDirection? sortDirection, IDataGridFilter filter, CancellationToken cancellationToken)
        {
            // An empty or whitespace column falls back to company name so the service always
            // receives a sort key.
            if (string.IsNullOrWhiteSpace(sortedColumn))
            {
                sortedColumn = "CompanyName";
            }

            // A null or ascending direction both map to ascending. Only an explicit descending
            // request sorts descending.
            ListSortDirection sortDirect = sortDirection == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            PaginatedResponse<CustomerManagementModel> datas = await CustomerManagementService.GetAsync(skip, take, new SortParameter(sortedColumn, sortDirect), GetFields(filter), cancellationToken);

            // Page size choices are recomputed from every response's total, so the selector
            // follows the current filtered count and not the whole customer base.
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(datas.TotalItems);
            _totalDataGridItemCount = datas.TotalItems;
            // Render is requested here because the totals and page size choices are displayed
            // outside the grid's own result.
            StateHasChanged();

            // The active customer count starts at -1 as a "not yet known" marker. The first grid
            // response fills it with that response's total, and the title is rebuilt once. Later
            // filtered responses never overwrite it.
            if (-1 == _activeCustomerCount)
            {
                _activeCustomerCount = datas.TotalItems;
                SetTitle();
            }

            return new DataGridRemotePageResult<CustomerManagementModel>(datas.TotalItems, datas.Datas);
        }

        private async Task<bool> ResetDatagrid()
        {
            return await _filterContext.ResetDataGridAsync();
        }

        /// <summary>
        /// Update current filters depending on quick access selections
        /// </summary>
        /// <param name="quickAccessCard">The selected quick access card value</param>
        private async Task OnQuickAccessCardSelectedAsync(QuickAccessCardModel quickAccessCard)
        {
            // Existing filter values are cleared before quick filters are applied, so selecting a
            // card replaces the filters instead of combining with them.
            _customFilters.Clear();

            // Deselecting a card leaves an empty quick filter list, so applying it removes the
            // card's filtering.
            _quickFilterFields = quickAccessCard.IsSelected ? GetQuickAccessFilters(quickAccessCard.Name, _quickAccessCardModel) : new List<Field>();

            // The mobile filter block flag is lowered because the quick access card now owns the
            // active filtering.
            _mobileFilterBlockApplied = false;
            await ApplyFilterAsync();
        }

        /// <summary>
        /// Apply new filters on display with datagrid rendering after mobile reset filters action
        /// </summary>
        /// <returns>Async task</returns>
        private async Task MobileResetFilterBlockAsync()
        {
            await MobileResetFilterBlock(CustomerManagementFilters.AllFields);
            // The shared filter fields are reset after the mobile reset has run over all fields.
            _customFilters.ResetFields();
        }
    }
}
