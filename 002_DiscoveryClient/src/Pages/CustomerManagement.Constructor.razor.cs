/*
 * Sets up the starting state of the customer management page before any rendering or loading
 * happens. The constructor creates an empty filter context and model, and sets both pagination
 * fields to the same start value from DatagridHelper. It configures the data grid for remote,
 * inline filtering, and prepares empty collections for later detach and terminate actions.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
namespace Discovery.Client.Pages
{
    [Authorize]
    [Authorize("CustomerManagementPolicy")]
    public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
    {
        public CustomerManagement()
        {
            _filterContext = new FilterContext<CustomerManagementModel>();
            _model = new CustomerManagementModel();
            _paginationIntValues = DatagridHelper.PaginationStartValues;
            // A count cannot be negative, so -1 keeps the not-yet-set state apart from a real
            // count of zero.
            _activeCustomerCount = -1;
            // With RemoteFiltering on, filtering happens outside the grid and waits 300 ms after
            // input. The pager shows at most 7 page links, and a loader appears during remote
            // loads.
            _dataGridOptions = new DataGridOptions
            {
                IsExtended = true,
                ExtendedRows = true,
                ShowSelectBoxes = true,
                DisableRowSelection = false,
                ShowSearchBar = false,
                HidePagination = false,
                ItemsPerPage = DatagridHelper.PaginationStartValues,
                PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
                NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
                ShowHeader = true,
                HidePageEntries = true,
                InlineFilters = true,
                ShowLoader = false,
                RemoteFiltering = true,
                MaxPaginationElement = 7,
                ShowLoaderOnRemoteLoading = true,
                RemoteFilteringMillisecondTimeout = 300
            };
            // Each key pairs a customer name with a license number, so the same customer under two
            // licenses gets two entries, each with its own list of integers.
            _detachCustomerCompanyNamesAndLicenses = new Dictionary<(string CustomerName, string LicenseNumber), List<int>>();
            _terminateContractPreSelection = new List<CompanySoftwareLicenseModel>();
            // Ten items per fetch when paging on mobile, kept apart from the grid's desktop page
            // size.
            _mobilePaginationTake = 10;
        }
    }
}
