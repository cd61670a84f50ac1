/*
 * Code-behind for a Blazor component that shows a customer's trial versions in a data grid that
 * pages, sorts and filters on the server. The IsSaas, CustomerPcfCode and IsProspect parameters
 * choose which trials the service returns and which status enum (SaaS or desktop) is used for
 * filters and labels. When the grid asks for a page, RemoteDataAsync builds a PaginateQuery from
 * GetSortParameters and GetFields, calls the service, and refreshes the page-size choices. Filter
 * edits are written into _filterContext before the grid re-filters, because GetDateField reads the
 * From/To dates back from that context. _filterContext is linked to the grid only after the first
 * render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

public partial class CustomerManagementDetailTrialVersionsTab : ComponentBase
{
    [Inject] private IStringLocalizer<CustomerManagementDetailTrialVersionsTab> Loc { get; set; } = default!;

    [Inject]
    private ICustomerManagementService CustomerManagementService { get; set; }
    /// <summary>
    /// Localizer keyed on CustomerManagementDetailTrialVersions; it supplies the status labels and
    /// end-date texts, separate from Loc.
    /// </summary>
    [Inject]
    private IStringLocalizer<CustomerManagementDetailTrialVersions> TrialLoc { get; set; }
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Chooses between the SaaS and desktop status enums in OnInitialized, GetFields and
    /// GetStatusString, and is also passed to the service query.
    /// </summary>
    [Parameter]
    public bool IsSaas { get; set; }
    [Parameter]
    public string CustomerPcfCode { get; set; }
    [Parameter]
    public bool IsProspect { get; set; }

    /// <summary>
    /// Null until the component has rendered; ItemsPerPageChanged uses a null-conditional call,
    /// while RefreshDataGrid and OnDataGridValueChanged call it directly.
    /// </summary>
    private DataGrid<CustomerManagementDetailTrialVersionModel> _grid;
    private const string DataGridId = "27C10714-58B8-4AC5-A7E3-BFA6BEEA15F2";

    /// <summary>
    /// Static, so every instance of this component shares one options object; RemoteFiltering is
    /// on, so filtering and paging are meant to be served by the query built in RemoteDataAsync.
    /// </summary>
    private static readonly DataGridOptions _options = new DataGridOptions
                                                       {
                                                           IsExtended = true,
                                                           ExtendedRows = true,
                                                           ShowSelectBoxes = false,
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
                                                           RemoteFilteringMillisecondTimeout = 300,
                                                       };

    private readonly CustomerManagementDetailTrialVersionModel _modelRoot = new CustomerManagementDetailTrialVersionModel();
    /// <summary>
    /// Holds filter input values by property name, such as CreationDateUtcFrom and
    /// CreationDateUtcTo, which GetDateField reads; its CanReset result drives FilterDisabled.
    /// </summary>
    private readonly FilterContext<CustomerManagementDetailTrialVersionModel> _filterContext = new FilterContext<CustomerManagementDetailTrialVersionModel>();

    /// <summary>
    /// Page-size choices, recomputed from the total item count after each successful load.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    private int _totalItems;

    private Dictionary<string, string> _statusDictionary;
    /// <summary>
    /// True while a query is in progress: set when a filter changes and when RemoteDataAsync
    /// starts, cleared only when RemoteDataAsync returns normally.
    /// </summary>
    private bool OnSearchingDatas { get; set; }

    /// <summary>
    /// The cursor class is added only when the filter can be reset.
    /// </summary>
    private string CancelFilterClass =>
        FilterDisabled ? "cancel-filter"
                       : "cancel-filter cancel-filter-cursor";

    private bool FilterDisabled => !_filterContext.CanReset();
    
    /// <summary>
    /// Static, so it is computed once, when the type is initialized: local time ten years before
    /// that moment. It is the lower bound of the default creation-date range that GetFields adds.
    /// </summary>
    private static readonly DateTime DefaultStartDate = DateTime.Now.AddYears(-10);

    /// <summary>
    /// The status filter dictionary is built once, from whichever enum IsSaas selects at
    /// initialization.
    /// </summary>
    protected override void OnInitialized()
    {
        if (IsSaas)
        {
            _statusDictionary = FilterHelper.EnumToFilterDictionary<SaasTrialVersionsStatus>(this, true, typeof(CustomerManagementDetailTrialVersions).FullName);
        }
        else
        {
            _statusDictionary = FilterHelper.EnumToFilterDictionary<DesktopTrialVersionsStatus>(this, true, typeof(CustomerManagementDetailTrialVersions).FullName);
        }
    }

    /// <summary>
    /// The grid reference exists only after rendering, so the filter context is linked to it on the
    /// first render only.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            _filterContext.DataGrid = _grid;
        }
    }

    /// <summary>
    /// Public so a parent can reload the grid with its current filters.
    /// </summary>
    public async Task RefreshDataGrid()
    {
        await _grid.UpdateFilterAsync();
    }

    private void ItemsPerPageChanged(int itemCount)
    {
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Works only when JSRuntime is an in-process runtime, because the as-cast gives null
    /// otherwise; it calls a JavaScript function by name with the ".pagination" selector and
    /// "instant".
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }

    /// <summary>
    /// Remote page loader for the grid: it turns skip/take, filters and sorting into a
    /// PaginateQuery and returns the page together with the total count.
    /// </summary>
    private async Task<DataGridRemotePageResult<CustomerManagementDetailTrialVersionModel>> RemoteDataAsync(int skip,
                                                                                                            int take,
                                                                                                            IReadOnlyDictionary<string, DataGridRemoteFilter?> filter,
                                                                                                            string sortedColumn,
                                                                                                            SortDirection? sortDirection,
                                                                                                            CancellationToken cancellationToken)
    {
        OnSearchingDatas = true;
        // With no sort column, the newest trials come first (CreationDateUtc, descending).
        if (string.IsNullOrWhiteSpace(sortedColumn))
        {
            sortedColumn = nameof(CustomerManagementDetailTrialVersionModel.CreationDateUtc);
            sortDirection = SortDirection.Descending;
        }
        
        var query = new PaginateQuery(skip: skip, take: take, sortParams: GetSortParameters(sortedColumn, sortDirection), fields: GetFields(filter));

        var datas = await CustomerManagementService.GetTrialVersionsAsync(IsProspect, CustomerPcfCode, IsSaas, query);

        // A null result gives an empty page and leaves the pagination values unchanged.
        if (datas == null)
        {
            OnSearchingDatas = false;
            return new DataGridRemotePageResult<CustomerManagementDetailTrialVersionModel>(0, Enumerable.Empty<CustomerManagementDetailTrialVersionModel>());
        }

        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(datas.TotalItems);
        _totalItems = datas.TotalItems;
        // Re-renders so the page-size selector shows the values recomputed from the new total.
        StateHasChanged();
        OnSearchingDatas = false;
        return new DataGridRemotePageResult<CustomerManagementDetailTrialVersionModel>(datas.TotalItems, datas.Datas);
    }
    
    /// <summary>
    /// Builds a single sort parameter. A null or Descending direction maps to Descending, Ascending
    /// maps to Ascending, and any other value also falls back to Descending.
    /// </summary>
    private static List<SortParameter> GetSortParameters(string sortedColumn, SortDirection? componentSortDirection)
    {
        var sortParameters = new List<SortParameter>();

        ListSortDirection direction;
        if (componentSortDirection is null or SortDirection.Descending)
        {
            direction = ListSortDirection.Descending;
        }
        else
        {
            direction = componentSortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }

        sortParameters.Add(new SortParameter(propertyName: sortedColumn, direction: direction));
        
        return sortParameters;
    }
    /// <summary>
    /// Turns grid filters into paginate fields. Date keys take their range from _filterContext
    /// rather than from the filter value. The status key becomes a boolean IsSetup field, and every
    /// other key passes its value with diacritics removed. A creation-date range is appended when
    /// none was given.
    /// </summary>
    private List<Privivan.Common.Paginate.Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter?> filter)
    {
        SaasTrialVersionsStatus convertedSaasValue = default;
        DesktopTrialVersionsStatus convertedDesktopValue = default; 
        
        // A null filter returns an empty list, so no default creation-date range is added in that
        // case.
        if (filter == null)
        {
            return new List<Privivan.Common.Paginate.Field>();
        }
        
        var fields = new List<Privivan.Common.Paginate.Field>();

        foreach (var f in filter)
        {
            var condition = f.Value.Condition;
            Privivan.Common.Paginate.Field field;
            
            if (f.Key == nameof(CustomerManagementDetailTrialVersionModel.CreationDateUtc)
             || f.Key == nameof(CustomerManagementDetailTrialVersionModel.TestStartDateUtc)
             || f.Key == nameof(CustomerManagementDetailTrialVersionModel.TestEndDateUtc))
            {
                // Skipped when either end of the date range is unset.
                field = GetDateField(f.Key);
                if (field == null) continue;
            }
            else if(f.Key == nameof(CustomerManagementDetailTrialVersionModel.StatusAsString))
            {
                // The status text is parsed, and only the SaaS FolderCreated status or the desktop
                // Downloaded status yields "True" for IsSetup; all other parsed statuses yield
                // "False". Text that cannot be parsed drops the filter, and the grid's own
                // condition is kept.
                var testStatus = false;
                if (IsSaas)
                {
                     if (!SaasTrialVersionsStatusExtensions.SaasTrialVersionsStatusFromString((string)f.Value!.Value, out convertedSaasValue))
                         continue;

                     testStatus = convertedSaasValue is SaasTrialVersionsStatus.FolderCreated;
                }
                else
                {
                    if (!DesktopTrialVersionsStatusExtensions.DesktopTrialVersionsStatusFromString((string)f.Value!.Value, out convertedDesktopValue))
                        continue;

                    testStatus = convertedDesktopValue is DesktopTrialVersionsStatus.Downloaded;
                }

                field = new Privivan.Common.Paginate.Field(propertyName: nameof(CustomerManagementDetailTrialVersionModel.IsSetup),
                    condition: condition,
                    value: testStatus.ToString());
            }
            else
            {
                field = new Privivan.Common.Paginate.Field(propertyName: f.Key,
                                                      condition: condition,
                                                      value: StringHelper.RemoveDiacritics(f.Value!.Value!.ToString()));
            }
            fields.Add(field);
        }

        // Default range from DefaultStartDate to 23:59:59 today (86399 seconds after local
        // midnight), left in local time, unlike the UTC conversion in GetDateField.
        if (!fields.Any(a => a.PropertyName == nameof(CustomerManagementDetailTrialVersionModel.CreationDateUtc)))
        {
            fields.Add(new Privivan.Common.Paginate.Field(propertyName: nameof(CustomerManagementDetailTrialVersionModel.CreationDateUtc), condition: Privivan.Common.Paginate.Condition.DateRange, value: new[] { DefaultStartDate, DateTime.Today.AddSeconds(86399) }));
        }

        return fields;
    }

    /// <summary>
    /// Reads PropertyName+"From" and PropertyName+"To" from the filter context. For example, if
    /// both are midnight of the same day, the range covers that whole day up to 23:59:59, with both
    /// ends converted to UTC.
    /// </summary>
    private Privivan.Common.Paginate.Field GetDateField(string propertyName)
    {
        var fromValue = (DateTime)_filterContext.GetPropertyValue(propertyName + "From")!;
        // DateTime.MinValue stands for "not set", so the date filter is left out.
        if (fromValue == DateTime.MinValue) return null;
        var toValue = (DateTime)_filterContext.GetPropertyValue(propertyName + "To")!;
        if (toValue == DateTime.MinValue) return null;

        return new Privivan.Common.Paginate.Field(propertyName, 
                                             Privivan.Common.Paginate.Condition.DateRange, 
                                             new[] { fromValue.ToUniversalTime(), toValue.AddSeconds(86399).ToUniversalTime() });
    }

    /// <summary>
    /// The filter context is updated before the grid handles the change, so the GetFields call
    /// triggered by the grid sees the new From/To values.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<CustomerManagementDetailTrialVersionModel> filterContext, Microsoft.AspNetCore.Components.ChangeEventArgs value, string propertyName)
    {
        OnSearchingDatas = true;
        
        UpdateFilterContext(value, propertyName);

        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// String values are converted by DatagridHelper, other values are stored as they are, and a
    /// null value is stored as null.
    /// </summary>
    private void UpdateFilterContext(Microsoft.AspNetCore.Components.ChangeEventArgs value, string propertyName)
    {
        var valueType = value.Value?.GetType();
        var type = valueType;
        object v;
        if (type != null && type == typeof(string))
        {
            v = DatagridHelper.GetValueChangedFromString(type, value.Value as string);
        }
        else
        {
            v = value.Value;
        }

        _filterContext.SetValue(propertyName, v);
    }

    private async Task OnDataGridValueChanged(DataGridColumn<CustomerManagementDetailTrialVersionModel> filterContext,
                                              Microsoft.AspNetCore.Components.ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
    }

    /// <summary>
    /// Compares the UTC end date with the current UTC time.
    /// </summary>
    private static bool IsFolderExpired(CustomerManagementDetailTrialVersionModel model)
    {
        return model.TestEndDateUtc < DateTime.UtcNow;
    }
    
    /// <summary>
    /// Compares TestEndDateUtc with the local DateTime.Now; a trial that has not expired shows the
    /// localized text with the remaining day count from DateHelper.
    /// </summary>
    private string GetEndDateString(CustomerManagementDetailTrialVersionModel model)
    {
        if (model.TestEndDateUtc > DateTime.Now)
            return string.Format(TrialLoc["DemoNotExpired"], DateHelper.GetValidityDayCount(model.TestEndDateUtc));

        return TrialLoc["DemoExpired"];
    }

    private static string GetEndDateCssClass(CustomerManagementDetailTrialVersionModel model)
    {
        return model.TestEndDateUtc > DateTime.Now ? "valid"
                                           : "invalid";
    }

    /// <summary>
    /// Maps the base status to the SaaS or desktop enum and looks up a localized key such as
    /// "SaasTrialVersionsStatus_" followed by the enum value.
    /// </summary>
    private string GetStatusString(CustomerManagementDetailTrialVersionModel model)
    {
        if (IsSaas)
        {
            var status = model.Status.SaasFromBaseStatus();
            return TrialLoc[$"{nameof(SaasTrialVersionsStatus)}_{status}"];
        }
        else
        {
            var status = model.Status.DesktopFromBaseStatus();
            return TrialLoc[$"{nameof(DesktopTrialVersionsStatus)}_{status}"];
        }
    }

    /// <summary>
    /// Only the Pending status is styled "valid"; every other status is styled "invalid".
    /// </summary>
    private static string GetStatusCssClass(CustomerManagementDetailTrialVersionModel model)
    {
        return model.Status == CustomerManagementDetailTrialVersionModel.TrialVersionStatus.Pending ? "valid"
                                           : "invalid";
    }

    /// <summary>
    /// Clears the filter values through the filter context, which acts on the grid linked in
    /// OnAfterRender.
    /// </summary>
    private async Task ResetFilter()
    {
        await _filterContext.ResetDataGridAsync();
    }
}
