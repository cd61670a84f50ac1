/*
 * Drives a Blazor page that lists the folders an expert can reach, with server-side paging,
 * sorting, filtering and deletion. The data grid calls RemoteDataAsync with skip/take, its filters
 * and its sort column. That method renames model properties to DTO properties, converts grid
 * conditions to paginate conditions and fetches the page through the view model. Filter inputs
 * update both _filterContext, which drives the reset control, and the grid's own rules. Deletions
 * pass through a confirmation modal and the view model, then set _forceReload, which
 * CanRefreshDataGrid consumes once.
 */
#pragma warning disable 1591

using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.Saas;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components.Web;
using ZalnoMex.Blazor.MVVM;
using Discovery.Dto.Enumerations;
using System;
using Condition = Privivan.Blazor.Components.Condition;

namespace Discovery.Client.Components.ConsoleSaas.ExpertAccessibleFolders;

/// <summary>
/// Page for expert to display / delete accessible folders.
/// </summary>
public partial class ExpertAccessibleFolders : ViewBase<IExpertAccessibleFoldersListViewModel, SaasFolderModel>, IWithBreadcrumbPage
{
	/// <summary>
	/// Grid instance; some calls use null-conditional access, but OnFoldersDelete, OnFolderDelete
	/// and CanRefreshDataGrid dereference it directly, so it must be set before they run.
	/// </summary>
	private DataGrid<SaasFolderModel> _grid;
	/// <summary>
	/// Column used after a deletion to clear the application-name filter and to re-sort the grid.
	/// </summary>
	private DataGridColumn<SaasFolderModel> _applicationNameColumn;
	private const string DataGridId = "folder-data-grid";
	/// <summary>
	/// Starts at 1000 until the first remote load replaces it with the server total.
	/// </summary>
	private int _totalItem = 1000;
	/// <summary>
	/// Stays true until OnSelectionChange receives a non-empty selection.
	/// </summary>
	private bool DeleteFoldersDisabled = true;
	/// <summary>
	/// Page-size choices, recomputed from the total after each remote load.
	/// </summary>
	private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;

	/// <summary>
	/// String localizer to get content from language resource file.
	/// </summary>
	[Inject]
	private IStringLocalizer<ExpertAccessibleFolders> Loc { get; set; }

	/// <summary>
	/// Service to manage navigation.
	/// </summary>
	[Inject]
	public INavigationService NavigationService { get; set; }

	/// <summary>
	/// Service to handle modal display.
	/// </summary>
	[Inject]
	private IModalService ModalService { get; set; }

	/// <summary>
	/// Modal to add folders.
	/// </summary>
	[Parameter]
	public RenderFragment<IModalOptions> AddFolderTemplate { get; set; }

	/// <summary>
	///  Model to delete folders.
	/// </summary>
	[Parameter]
	public RenderFragment<IModalOptions> DeleteFolderTemplate { get; set; }

	/// <summary>
	///  Model to associate expert to folders.
	/// </summary>
	[Parameter]
	public RenderFragment<IModalOptions> AssociateExpertTemplate { get; set; }

	/// <summary>
	/// If no folder is managed by the client, we do not show delete button.
	/// </summary>
	private bool DeleteFoldersButtonUndisplayed { get; set; }

	/// <summary>
	/// Flag indicating that data is being loaded from the server.
	/// </summary>
	private bool OnSearchingDatas { get; set; }

	/// <summary>
	/// Filtering is remote with a loader shown during loads, select boxes allow multi-row deletion,
	/// and auto refresh is on with RefreshElapsedTime 10.
	/// </summary>
	private readonly DataGridOptions _options = new()
	{
		ItemsPerPage = DatagridHelper.PaginationStartValues,
		IsExtended = true,
		ExtendedRows = true,
		ShowSelectBoxes = true,
		ShowSearchBar = false,
		HidePagination = false,
		PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
		NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
		ShowHeader = true,
		HidePageEntries = true,
		InlineFilters = true,
		ShowLoader = true,
		RemoteFiltering = true,
		ShowLoaderOnRemoteLoading = true,
		AllowAutoRefresh = true,
		RefreshElapsedTime = 10,
	};

	/// <summary>
	/// Yields "loaded" once the view model is no longer loading, otherwise an empty class.
	/// </summary>
	private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;

	private void ItemsPerPageChanged(int itemCount)
	{
		// Does nothing if the grid reference is not yet set.
		_grid?.ItemsPerPageChanged(itemCount);
	}

	/// <summary>
	/// Holds the filter values the user typed, separately from the grid, so that FilterDisabled can
	/// tell whether a reset is possible.
	/// </summary>
	private FilterContext<SaasFolderModel> _filterContext = new();

	private bool FilterDisabled => !_filterContext.CanReset();

	/// <summary>
	/// Adds the cursor class only when there is a filter to reset.
	/// </summary>
	private string CancelFilterClass => !FilterDisabled ? "cancel-filter cancel-filter-cursor" : "cancel-filter";

	/// <summary>
	/// One-shot flag set after a delete attempt and cleared by CanRefreshDataGrid.
	/// </summary>
	private bool _forceReload { get; set; }

	/// <summary>
	/// Ids from GetProcessFoldersId, refreshed on every remote load; while non-empty,
	/// CanRefreshDataGrid keeps returning true.
	/// </summary>
	private IEnumerable<int> _deletedFolders = new List<int>();

	Task<string> IWithBreadcrumbPage.Url => Task.FromResult(PageUrls.FolderExpertList);
	
	/// <summary>
	/// Resource message used for breadcrumb. 
	/// </summary>
	public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);
	
	/// <summary>
	/// Returns allowed ancestors urls for breadcrumb page.
	/// </summary>
	public IEnumerable<string> AllowedAncestorUrls => new List<string>
	{
		PageUrls.SaasConsole,
	};
	/// <summary>
	/// Overrides <see cref="ComponentBase.OnInitialized"/>.
	/// </summary>
	protected override void OnInitialized()
	{
		base.OnInitialized();
		// Maps each FolderManagementType value to its localized label.
		ManagementType = new Dictionary<string, string>
		{
			{ FolderManagementType.Tous.Value, Loc["AllFileManagement"] },
			{ FolderManagementType.Prescripteur.Value, Loc["ExpertFileManagement"] },
			{ FolderManagementType.Client.Value, Loc["ClientFileManagement"] }
		};
	}
	
	/// <summary>
	/// Overrides <see cref="ComponentBase.OnInitializedAsync"/>.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		// Registers this page in the breadcrumb after base initialization.
		await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
	}

	/// <summary>
	/// Turns grid column names into the DTO names the server sorts and filters on, e.g. FolderName
	/// becomes FolderLabel; any other column maps to an empty string.
	/// </summary>
	private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
	{
		return modelPropertyName switch
		{
			nameof(SaasFolderModel.ApplicationName) => nameof(Dto.Saas.SaasFolderDto.ArticleLabel),
			nameof(SaasFolderModel.FolderName) => nameof(Dto.Saas.SaasFolderDto.FolderLabel),
			nameof(SaasFolderModel.NbCollabsAttached) => nameof(Dto.Saas.SaasFolderDto.NbCollabsAttached),
			nameof(SaasFolderModel.LicUse) => nameof(Dto.Saas.SaasFolderDto.LicUse),
			_ => string.Empty
		};
	}

	/// <summary>
	/// Converts the UI condition to the paginate condition of the same name; any unlisted value
	/// falls back to Equals.
	/// </summary>
	private static Privivan.Common.Paginate.Condition ConvertCondition(Condition condition)
	{
		return condition switch
		{
			Condition.Equals => Privivan.Common.Paginate.Condition.Equals,
			Condition.GreaterThanOrEquals => Privivan.Common.Paginate.Condition.GreaterThanOrEquals,
			Condition.In => Privivan.Common.Paginate.Condition.In,
			Condition.StartsWith => Privivan.Common.Paginate.Condition.StartsWith,
			Condition.EndsWith => Privivan.Common.Paginate.Condition.EndsWith,
			Condition.LessThanOrEquals => Privivan.Common.Paginate.Condition.LessThanOrEquals,
			Condition.Contains => Privivan.Common.Paginate.Condition.Contains,
			Condition.GreaterThan => Privivan.Common.Paginate.Condition.GreaterThan,
			Condition.LessThan => Privivan.Common.Paginate.Condition.LessThan,
			Condition.TimeSpanEquals => Privivan.Common.Paginate.Condition.TimeSpanEquals,
			_ => Privivan.Common.Paginate.Condition.Equals
		};
	}

	/// <summary>
	/// Builds one sort parameter and one AND rule per grid filter, stores the processed-folder ids,
	/// fetches the page, and updates the total, page sizes and delete-button visibility.
	/// </summary>
	private async Task<DataGridRemotePageResult<SaasFolderModel>> RemoteDataAsync(int skip, int take,
		IReadOnlyDictionary<string, DataGridRemoteFilter> filters, string sortedColumn, SortDirection? sortDirection,
		CancellationToken cancellationToken)
	{
		var sortParams = new List<SortParameter>();
		// With no sort column, sorts by ApplicationName ascending, which the server receives as
		// ArticleLabel.
		if (string.IsNullOrEmpty(sortedColumn))
		{
			sortedColumn = nameof(SaasFolderModel.ApplicationName);
			sortDirection = SortDirection.Ascending;
		}

		// Any direction other than Ascending, including null, is sent as Descending.
		sortParams.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn), sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

		var rules = new List<Field>();
		foreach (var rule in filters)
		{
			// A LicUse filter with Equals becomes Field("LicUse", Equals, value text, And, null).
			rules.Add(new Field(ModelPropertyNameToDtoPropertyName(rule.Key), ConvertCondition(rule.Value.Condition), rule.Value.Value.ToString(), Operator.And, null));
		}

		var paginateQuery = new PaginateQuery(skip, take, sortParams, rules);
		
		// Get the delete folders
		_deletedFolders = await ViewModel.GetProcessFoldersId(); 
		// The processed-folder ids are fetched before the page so CanRefreshDataGrid sees the
		// current list.
		var paginatedResponse = await ViewModel.Get(paginateQuery, cancellationToken);
		
		if (paginatedResponse == null)
		{
			// A null response yields an empty page with a total of 0 and leaves the other state
			// unchanged.
			return new DataGridRemotePageResult<SaasFolderModel>(0, Array.Empty<SaasFolderModel>());
		}
		
		// Checks only the rows of the current page: the button is hidden when none of them is
		// client-managed.
		DeleteFoldersButtonUndisplayed = !paginatedResponse.Datas.Any(w => w.LicUse.Equals(FolderManagementType.Client.Value));
		
		var dataGridPageResult = new DataGridRemotePageResult<SaasFolderModel>(paginatedResponse.TotalItems, paginatedResponse.Datas);
		// The stored total feeds the page-size choices; StateHasChanged re-renders the page with
		// them and the button state.
		_totalItem = dataGridPageResult.TotalItems;
		_paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);
		StateHasChanged();
		OnSearchingDatas = false;
		return dataGridPageResult;
	}

	private void OnSelectionChange(IEnumerable<SaasFolderModel> selection)
	{
		// An empty selection disables deletion and leaves the items' Selected flags as they were.
		if (!selection.Any())
		{
			DeleteFoldersDisabled = true;
			return;
		}

		foreach (var element in ViewModel)
		{
			// Marks each view-model item by whether the grid selection contains it.
			element.Selected = selection.Contains(element);
		}

		DeleteFoldersDisabled = false;
	}

	/// <summary>
	/// Predicate disable some lines.
	/// </summary>
	public bool DisableLine(SaasFolderModel row)
	{
		// A row is disabled when its licence has expired, when it is managed by the prescriber
		// type, or when its FolderId is -1.
		if (row.ExpirationDate < DateTime.Now)
		{
			return true;
		}
		
		if (row.LicUse.Equals(FolderManagementType.Prescripteur.Value))
		{
			return true;
		}
		
		if (row.FolderId == -1)
		{
			return true;
		}
		
		return false;
	}

	private bool IsLicenceExpired(SaasFolderModel row)
	{
		// Same strict expiry test as DisableLine's first check.
		return row.ExpirationDate < DateTime.Now;
	}

	private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SaasFolderModel> filterContext, ChangeEventArgs value, string propertyName)
	{
		// Set before the filter is applied; RemoteDataAsync clears it after loading.
		OnSearchingDatas = true;
		UpdateFilterContext(value, propertyName);
		await OnDataGridValueChanged(filterContext, value);
	}
	
	private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
	{
		// String values go through DatagridHelper.GetValueChangedFromString; other values, null
		// included, are stored as they are.
		var valueType = value.Value?.GetType();
		var valueObject = valueType switch
		{
			{ } when valueType == typeof(string)
				=> DatagridHelper.GetValueChangedFromString(valueType, value.Value as string, null),
			_ => value.Value,
		};
		
		_filterContext.SetValue(propertyName, valueObject);
	}

	private async Task OnDataGridValueChanged(DataGridColumn<SaasFolderModel> filterContext, ChangeEventArgs value)
	{
		// Applies the new value to the grid's filter rule for that column.
		await Utilities.HandleFilterRuleValueChangedAsync(_grid, filterContext, value);
	}
	
	/// <summary>
	/// Render error message if licence is incorrect.
	/// </summary>
	private string ShowLicenceStatusError(DiscoverySaasLicenceStatus licenceStatus)
	{
		// Maps each licence status to its localized message; any unlisted status gets the default
		// error text.
		switch (licenceStatus)
		{
			case DiscoverySaasLicenceStatus.EnAttente:
				return Loc["LicStatusEnAttente"].Value;
			case DiscoverySaasLicenceStatus.ClosSaas:
				return Loc["LicStatusClosSaas"].Value ;
			case DiscoverySaasLicenceStatus.PotentialNotUsed:
				return Loc["LicStatusPotNotUsed"].Value ;
			case DiscoverySaasLicenceStatus.NotUsed:
				return Loc["LicStatusNotUsed"].Value ;
			case DiscoverySaasLicenceStatus.NeedPatch:
				return Loc["LicStatusNeedPatch"].Value ;
			case DiscoverySaasLicenceStatus.NotActive:
				return Loc["LicStatusNotActive"].Value ;
			case DiscoverySaasLicenceStatus.Cancelled:
				return Loc["LicStatusCancelled"].Value ;
			default:
				return Loc["LicStatusDefaultError"].Value ;
		}
	}

	/// <summary>
	/// Reset filter.
	/// </summary>
	public void ResetFilter()
	{
		_filterContext.Reset();
	}

	private string GetFolderDetailsUrl(int folderId)
	{
		// Puts the folder id into the detail URL pattern.
		return string.Format(PageUrls.FolderExpertDetailDossier, folderId.ToString());
	}

	private async Task OnFoldersDelete()
	{
		// Nothing happens unless at least one row is selected.
		if (!_grid.SelectedRows.Any())
		{
			return;
		}

		var ids = _grid.SelectedRows.Select(l => l.FolderId);

		// A single selection is handed to OnFolderDelete, which uses the singular title and error
		// text.
		if (ids.Count() == 1)
		{
			var firstRow = _grid.Data.FirstOrDefault(d => d.FolderId == ids.FirstOrDefault());
			if (firstRow == null)
			{
				return;
			}

			await OnFolderDelete(firstRow.FolderId, firstRow.FolderName);
			return;
		}
		
		// Several selections are listed in the modal, grouped by application name.
		var collapsibleListItems = new List<CollapsibleListItem>();
		foreach (var element in _grid.SelectedRows)
		{
			collapsibleListItems.Add(new CollapsibleListItem
			{
				GroupName = element.ApplicationName,
				Value = element.FolderName
			});
		}

		if (!await DeleteFolders(collapsibleListItems))
		{
			return;
		}

		// The overlay covers the grid only while the delete call runs.
		_grid?.ShowOverlay();
		var isDeleted = await ViewModel.DeleteFolders(ids.ToArray());
		_grid?.HideOverlay();

		// A failure shows an error modal, but the refresh steps below still run.
		if (!isDeleted)
		{
			await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"],
				string.Format(Loc["DeleteErrorMultipleFolders"]));
		}

		// Forces the next CanRefreshDataGrid check to return true, then clears the
		// application-name filter and sorts on that column.
		_forceReload = true;
		await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn, new ChangeEventArgs { Value = null });
		await _grid.Sort(_applicationNameColumn);
	}
	
	/// <summary>
	/// Shows the delete modal with Cancel returning false and Validate returning true, and returns
	/// that choice.
	/// </summary>
	private async Task<bool> DeleteFolders(List<CollapsibleListItem> collapsibleListItems)
		=> (await ModalService.ShowModal(DeleteFolderTemplate,
			new ModalOptionsCollapsibleList(collapsibleListItems,
				ModalType.Question,
				Loc["ModalTitleDeleteFoldersMessage"],
				new ModalCloseButton(true),
				new ModalButton(Loc["UnsaveCancelButtonText"], true,
					ModalButton.BoolResult(false), "btn-2 cta-2"),
				new ModalButton(Loc["Validate"], true,
					ModalButton.BoolResult(true), "btn-2 cta"))) as ModalResult<bool>)!.TypedState;

	private async Task OnFolderDelete(int folderId, string folderName)
	{
		// Takes the group name from the first grid row with this id, so the id must be present in
		// _grid.Data.
		var collapsibleListItems = new List<CollapsibleListItem> { new CollapsibleListItem { GroupName = _grid.Data.Where(w => w.FolderId.Equals(folderId)).Select(s => s.ApplicationName).First(), Value = folderName } };
		if (!await DeleteFolder(collapsibleListItems))
		{
			return;
		}

		// Looks the row up again after the modal and stops if it has left the grid data.
		var element = _grid.Data.FirstOrDefault(f => f.FolderId == folderId);
		if (element == null)
		{
			return;
		}

		_grid?.ShowOverlay();
		var isDeleted = await ViewModel.DeleteFolders(new[] { element.FolderId });
		_grid?.HideOverlay();

		if (!isDeleted)
		{
			await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"],
				string.Format(Loc["DeleteErrorSingleFolder"], folderName));
		}

		_forceReload = true;
		await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn, new ChangeEventArgs { Value = null });
		await _grid.Sort(_applicationNameColumn);
	}
	
	// Display delete item.
	private async Task<bool> DeleteFolder(List<CollapsibleListItem> collapsibleListItems)
		=> (await ModalService.ShowModal(DeleteFolderTemplate,
			new ModalOptionsCollapsibleList(collapsibleListItems,
				ModalType.Question,
				Loc["ModalTitleDeleteFolderMessage"],
				new ModalCloseButton(true),
				new ModalButton(Loc["UnsaveCancelButtonText"], true,
					ModalButton.BoolResult(false), "btn-2 cta-2"),
				new ModalButton(Loc["Validate"], true,
					ModalButton.BoolResult(true), "btn-2 cta"))) as ModalResult<bool>)!.TypedState;

	/// <summary>
	/// Labels for the management types, filled in OnInitialized.
	/// </summary>
	private Dictionary<string, string> ManagementType;

	/// <summary>
	/// Check if user can acces to details
	/// </summary>
	public bool CanAccessFolderDetails(int licStatus, int folderId, DateTime folderExpirationDate)
	{
		// Access needs licStatus 0, a FolderId other than -1 and an expiry strictly in the future;
		// for example, status 0 with id 12 expiring tomorrow gives true, and status 1 gives false.
		if ( licStatus == 0 && folderId!= -1 && folderExpirationDate > DateTime.Now)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Check if refresh condition is met to refresh datagrid.
	/// </summary>
	public bool CanRefreshDataGrid()
	{
		// The forced reload counts only once, since the flag is reset here.
		if (_forceReload)
		{
			_forceReload = false;
			return true;
		}

		// Otherwise refreshing continues while any loaded row has FolderId -1 or processed-folder
		// ids remain.
		return _grid.Data.Any(s => s.FolderId == -1) || _deletedFolders.Any();
	}
}
