/*
 * Feeds a server-paged grid of downloadable software: the grid calls OnSearchingData with its
 * paging, sort and filter state, which becomes a PaginateQuery for the download service, and each
 * returned page is cached in _softwares. OnDataGridValueChangedWithFilterContext replaces one
 * column's filter and makes the grid refresh. ResetFilters clears the selected year, short name
 * and extra fields before resetting the filter context. Whatever AdditionnalFields holds is
 * appended to every query.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Mvvm;
using Discovery.BusinessLogic.OperationResult;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Helpers;
using Discovery.Client.Resources;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Services;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Collections;
using System.ComponentModel;

namespace Discovery.Client.Pages
{
    [Route("/telechargements-logiciels")]
    public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage
    {
        [Inject] private IStringLocalizer<DownloadSoftwareResources>? _localizer { get; set; }
        [Inject] private ILocalStorageService? _localStorageService { get; init; }

        [Inject] public IViewModelActionService<DownloadSoftware, DownloadSoftwareViewModel>? ActionService { get; init; }
        [CascadingParameter]
        private HeaderContext? _headerContext { get; set; }

        /// <summary>
        /// The breadcrumb trail has a single entry, the home page URL.
        /// </summary>
        public IEnumerable<string> GetBreadcrumbUrls()
        {
            yield return PageUrls.Home;
        }

        private async Task<DataGridRemotePageResult<SoftwareModel>> OnSearchingData(int skip, int take, string? sortedColumn, SortDirection? sortDirection, IDictionary<string, DataGridRemoteFilter> filters)
        {
            var sortParameters = new List<SortParameter>();
            // With no sort from the grid, results fall back to SoftwareLabel ascending, so
            // sortedColumn is non-null from here on.
            if (string.IsNullOrEmpty(sortedColumn))
            {
                sortedColumn = "SoftwareLabel";
                sortDirection = SortDirection.Ascending;
            }

            // Unless the grid sorts by DownloadSoftwareFiltre, a descending sort on
            // DownloadSoftware goes first and outranks the chosen column; for example, sorting by
            // SoftwareLabel yields DownloadSoftware descending, then SoftwareLabel ascending.
            if (!sortedColumn.Equals("DownloadSoftwareFiltre"))
            {
                sortParameters.Add(new SortParameter("DownloadSoftware", ListSortDirection.Descending));
            }

            sortParameters.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
                sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

            var fields = new List<Field>();
            // Each grid filter becomes one Field, with its key mapped to the DTO name, its
            // condition converted, its value passed as text, and And as the operator.
            foreach (var filter in filters)
            {
                fields.Add(new Field(ModelPropertyNameToDtoPropertyName(filter.Key), DatagridHelper.ConvertCondition(filter.Value.Condition), filter.Value.Value.ToString(), Operator.And, null));
            }
            fields.AddRange(AdditionnalFields);

            var query = new PaginateQuery(skip, take, sortParameters, fields);
            var softwares = await DowloadSoftwaresService.GetDowloadSoftwaresAsync(query);
            // A null response gives an empty page and leaves _softwares, the pagination values and
            // OnSearchingDatas unchanged.
            if (softwares is null)
            {
                return new DataGridRemotePageResult<SoftwareModel>(0, Array.Empty<SoftwareModel>());
            }

            var result = new DataGridRemotePageResult<SoftwareModel>(softwares.TotalItems, softwares.Datas);
            _softwares = softwares;
            // Pagination choices are rebuilt from the new total item count.
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_softwares.TotalItems);
            StateHasChanged();
            OnSearchingDatas = false;
            return result;
        }

        private async Task ResetFilters()
        {
            // LockGrid stays true while the selections, extra fields and filter context are
            // cleared, and is lifted once the grid has re-applied the emptied filter.
            LockGrid = true;
            YearSelected = null;
            ShortnameSelected = null;
            AdditionnalFields.Clear();
            await _filterContext.ResetDataGridAsync();
            await _grid.UpdateFilterAsync();
            LockGrid = false;
        }

        public async Task OnDataGridValueChangedWithFilterContext(DataGridFilterContext<DownloadSoftware, SoftwareModel> filterContext, object value, string ID)
        {
            _headerContext.ShowLoadingIndicator();

            // Any existing filter for this column is dropped first, so a column holds at most one
            // filter.
            if (filterContext.CurrentValues.TryGetValue(ID, out DataGridRemoteFilter? filter))
            {
                filterContext.RemoveValue(ID);
            }

            // A new equals filter is added only for a non-null, non-string value whose text is not
            // -99999999; any other value leaves the column unfiltered.
            if (value is not null && value is not string stringValue && value.ToString()!.Equals("-99999999") is false)
            {
                filterContext.AddValue(ID, new DataGridRemoteFilter(Condition.FILTER_CONDITION_EQUALS, value));
            }

            // The grid re-applies its filters and reloads data before the loading indicator is
            // hidden.
            await _grid.UpdateFilterAsync();
            await _grid.LoadData();
            _headerContext.HideLoadingIndicator();

        }
    }
}
