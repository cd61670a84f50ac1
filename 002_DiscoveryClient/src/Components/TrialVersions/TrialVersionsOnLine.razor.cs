/*
 * Backs a page that lists the user's online trial folders in a server-paged data grid and lets
 * them create, open and delete those folders. The grid fetches each page through RemoteDataAsync.
 * That method turns the shared _filterContext into paginate fields and asks the view model for the
 * rows. Filter inputs write into _filterContext first and then ask the grid to filter again.
 * Creation goes through the _editModal dialog and deletion through a confirmation modal, and the
 * grid is refreshed after either one succeeds. Setup builds the breadcrumb, reports a demo hash
 * when one is given, and passes a .NET reference to script code after the first render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privivan.Blazor.Components;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.TrialVersions;
using Discovery.ViewModels.ViewModel;
using Privivan.Authentification.Dtos;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Privivan.Blazor.Components.Icon;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.TrialVersions;

public partial class TrialVersionsOnLine
    : ViewBase<ITrialVersionsOnLineViewModel, TrialVersionsOnLineModel>,
        IWithBreadcrumbPage
{
    [Inject]
    private IStringLocalizer<TrialVersionsOnLine> Loc { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IModalService ModalService { get; set; }

    [Inject]
    private IUserService UserService { get; set; }

    [Inject]
    public INavigationService NavigationService { get; set; }

    [Inject]
    public IConfiguration Configuration { get; set; }

    [Inject]
    public ISaasFolderService SaasFolderService { get; set; }

    [Inject]
    public ICustomerManagementService CustomerManagementService { get; set; }

    /// <summary>
    /// Template that DeleteFolders passes to ModalService.ShowModal to render the collapsible list
    /// of folders in the delete confirmation.
    /// </summary>
    [Parameter] public RenderFragment<IModalOptions> DeleteFolderTemplate { get; set; }

    /// <summary>
    /// Given to the creation form's Reset when the creation modal opens, and cleared once the modal
    /// has been answered, whichever button was used.
    /// </summary>
    [Parameter] public string PreselectedShortName { get; set; }

    /// <summary>
    /// While this is non-empty, OnAfterRenderAsync opens the creation modal after a render;
    /// OnTrialVersionsOnLineFolderCreation clears it on both confirm and cancel.
    /// </summary>
    [Parameter] public string QueryFrom { get; set; }

    /// <summary>
    /// When set, OnInitializedAsync passes it to
    /// CustomerManagementService.NotifyCustomerEmailClickedAsync before the page finishes
    /// initialising.
    /// </summary>
    [Parameter] public string DemoHash { get; set; }

    private const string Vitrine = "vitrine";

    /// <summary>
    /// Used as the grid's element id, as its IdDatagrid, and as the ContainerId of every tooltip in
    /// the grid, so all of these must stay the same string.
    /// </summary>
    private const string DataGridId = "trial-versions-online-data-grid";

    private ModalOptions _editModalOptions;
    private Modal _editModal;

    private TrialVersionsOnLineCreateModalContent _trialVersionsOnLineCreateModalContent;

    private DataGrid<TrialVersionsOnLineModel> _grid;

    /// <summary>
    /// Read from configuration on each access and handed to the SaasLaunchOpenFolder script
    /// function when a folder is opened.
    /// </summary>
    private string SoftwareOnlineUrl => Configuration["ManageSaasUrl"];

    /// <summary>
    /// CSS suffix for the page area: empty while the view model reports IsLoading, "loaded" once
    /// loading has finished.
    /// </summary>
    private string LoadedClass => ((IViewModel<TrialVersionsOnLineModel>)ViewModel).IsLoading ? string.Empty : "loaded";

    /// <summary>
    /// Created once in OnInitialized and handed to script after the first render, so script holding
    /// it can call the [JSInvokable] PopupBlockerMessageAsync.
    /// </summary>
    private DotNetObjectReference<TrialVersionsOnLine> _dotNetReference;
    /// <summary>
    /// Computed once at initialisation and passed unchanged to the creation form as
    /// IsProspectOrClient.
    /// </summary>
    private bool _isProspectOrClient;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The reference must exist before the first render, because OnAfterRender only hands it
        // over when firstRender is true.
        _dotNetReference = DotNetObjectReference.Create(this);

        _editModalOptions = new ModalOptions(ModalType.Danger, Loc["FolderCreation"], null) { CssClass = "modal-min-width" };

        // True for the PROSPECT tier, or when the tier's integer value equals that of CUSTOMER.
        _isProspectOrClient = UserService.TierType == TierType.PROSPECT ||
                              (int)UserService.TierType == (int)TierType.CUSTOMER;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The breadcrumb setup relies on the Url, Title and AllowedAncestorUrls members defined at
        // the end of this class.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        if (!string.IsNullOrEmpty(DemoHash))
        {
            // Awaited here, so the notification finishes before initialisation is considered
            // complete.
            await CustomerManagementService.NotifyCustomerEmailClickedAsync(DemoHash);
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // The firstRender check registers the reference only once. The cast to IJSInProcessRuntime
        // succeeds only with the in-process runtime; otherwise the ?. skips the call.
        if (firstRender && _dotNetReference is not null)
        {
            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("SetSaasFolderDotNetObject", _dotNetReference);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs after every render, but the creation handler clears QueryFrom whatever the outcome,
        // so the modal opens automatically only for the pending query. The modal is rendered
        // outside the loading area, so _editModal is available here.
        if (!string.IsNullOrEmpty(QueryFrom))
        {
            await OnTrialVersionsOnLineFolderCreation();
        }
    }

    /// <summary>
    /// Page-size choices shown by the page-entries control. They start from DatagridHelper's
    /// defaults and are replaced after each successful page load, based on the new total.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;

    private string CancelFilterClass => FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";

    /// <summary>
    /// True when _filterContext has nothing to reset. This drives both the disabled state and the
    /// CSS class of the reset-filter button.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();

    /// <summary>
    /// Raised while a fetch or a filter change is in progress. BuildEmptyList renders nothing while
    /// it is set, so the empty-state message does not appear in the middle of a search.
    /// </summary>
    private bool OnSearchingDatas { get; set; }
    /// <summary>
    /// Creation is disabled while the view model has no list of demo articles or the list is empty.
    /// </summary>
    public bool IsCreateFolderDisabled => ViewModel.AvailableDemoArticles == null || ViewModel.AvailableDemoArticles.Count == 0;

    private void ItemsPerPageChanged(int itemCount)
    {
        if (ViewModel != null)
        {
            // Keeps the view model's page size the same as the grid's before the grid is told
            // about the change.
            ViewModel.ItemsPerPage = itemCount;
        }

        _grid?.ItemsPerPageChanged(itemCount);
    }

    private void OnSelectionChange(IEnumerable<TrialVersionsOnLineModel> selectedItems)
    {
        // The toolbar delete button is enabled as soon as any row is selected. Rows the user may
        // not delete cannot be selected, because the grid receives CannotSelectFolder as its
        // DisableRowPredicate.
        _trialVersionsOnLineDeleteDisabled = !selectedItems.Any();

        StateHasChanged();
    }

    /// <summary>
    /// Scrolls to the first ".pagination" element with "instant" behaviour; the null arguments fill
    /// the script function's positional parameters in between.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null,
            "instant");
    }

    /// <summary>
    ///     Gets the datas for the grid in server-side
    /// </summary>
    /// <param name="skip"></param>
    /// <param name="take"></param>
    /// <param name="filter"></param>
    /// <param name="sortedColumn"></param>
    /// <param name="sortDirection"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<DataGridRemotePageResult<TrialVersionsOnLineModel>> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filter, string sortedColumn, SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        // Builds the page request: the raw grid filter plus its GetFields translation, a default
        // sort column, and the grid's paging, sort direction and cancellation token. It returns
        // the rows with ViewModel.TotalItems as the total.
        OnSearchingDatas = true;

        // With no sort column from the grid, rows are sorted by StartDateUtc. This matches the
        // start-date column, which is marked IsDefaultSort.
        if (string.IsNullOrWhiteSpace(sortedColumn))
        {
            sortedColumn = nameof(TrialVersionsOnLineModel.StartDateUtc);
        }

        var result = await ViewModel?.GetTrialVersionsOnLineAsync(
            skip,
            take,
            filter,
            sortedColumn,
            sortDirection,
            GetFields(filter),
            cancellationToken)!;

        // A null result becomes an empty page with a total of 0; the pagination choices are left
        // as they were.
        if (result == null)
        {
            OnSearchingDatas = false;
            return new DataGridRemotePageResult<TrialVersionsOnLineModel>(0, Enumerable.Empty<TrialVersionsOnLineModel>());
        }

        // Page-size choices are recalculated from the new total so the picker only offers sizes
        // that make sense for the current result count.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(ViewModel.TotalItems);

        // Re-renders so the page-entries control picks up the new total and choices; the searching
        // flag is cleared only after that.
        StateHasChanged();
        OnSearchingDatas = false;

        return new DataGridRemotePageResult<TrialVersionsOnLineModel>(ViewModel.TotalItems, result);
    }

    private List<Privivan.Common.Paginate.Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
    {
        // A null filter dictionary produces an empty field list, meaning no field conditions are
        // sent.
        if (filter == null)
            //default value
            return new List<Privivan.Common.Paginate.Field>();

        var fields = new List<Privivan.Common.Paginate.Field>();
        foreach (var field in filter)
        {
            var condition = field.Value.Condition;
            Privivan.Common.Paginate.Field f;
            // The two date columns are not filtered on the grid's own value. Their bounds are read
            // from the local From/To properties held in _filterContext, under the property names
            // the date filters bind in the render code.
            if (field.Key == nameof(TrialVersionsOnLineModel.StartDateUtc))
            {
                var startStartDate = (DateTime)_filterContext.GetPropertyValue(nameof(TrialVersionsOnLineModel.StartStartDateLocal));
                // If either bound is still DateTime.MinValue, meaning not chosen, the whole column
                // is left out of the fields instead of sending a half-open range.
                if (startStartDate == DateTime.MinValue)
                    continue;

                var startEndDate = (DateTime)_filterContext.GetPropertyValue(nameof(TrialVersionsOnLineModel.StartEndDateLocal));
                if (startEndDate == DateTime.MinValue)
                    continue;

                // The end bound is moved forward by 86399 seconds, which is 23:59:59, so the
                // chosen last day is included in full. For example, From and To both at midnight
                // of one day give the range 00:00:00 to 23:59:59 of that day, and both bounds are
                // then converted from local time to UTC.
                f = new Privivan.Common.Paginate.Field(
                    field.Key,
                    condition,
                    new[] { startStartDate.ToUniversalTime(), startEndDate.AddSeconds(86399).ToUniversalTime() });

                fields.Add(f);
            }
            else if (field.Key == nameof(TrialVersionsOnLineModel.EndDateUtc))
            {
                var endStartDate = (DateTime)_filterContext.GetPropertyValue(nameof(TrialVersionsOnLineModel.EndStartDateLocal));
                if (endStartDate == DateTime.MinValue)
                    continue;

                var endEndDate = (DateTime)_filterContext.GetPropertyValue(nameof(TrialVersionsOnLineModel.EndEndDateLocal));
                if (endEndDate == DateTime.MinValue)
                    continue;

                f = new Privivan.Common.Paginate.Field(
                    field.Key,
                    condition,
                    new[] { endStartDate.ToUniversalTime(), endEndDate.AddSeconds(86399).ToUniversalTime() });

                fields.Add(f);
            }
            else
            {
                // Other columns send the filter's value as a string after
                // StringHelper.RemoveDiacritics, using the column's own condition.
                f = new Privivan.Common.Paginate.Field(
                    field.Key,
                    condition,
                    BusinessLogic.Helper.StringHelper.RemoveDiacritics(field.Value.Value.ToString()));

                fields.Add(f);
            }
        }

        return fields;
    }

    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<TrialVersionsOnLineModel> filterContext,
        ChangeEventArgs value, string propertyName)
    {
        // The searching flag is raised first so the empty-list template stays hidden while the
        // typed value is stored and the grid filters again.
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    private async Task OnTrialVersionsOnLineFolderCreation()
    {
        // The form is reset before the modal is shown, either to the preselected short name or to
        // empty when none is set.
        _trialVersionsOnLineCreateModalContent.Reset(PreselectedShortName, true);

        // Waits until the modal is answered. A confirmed creation returns the ModalBoolResult
        // produced by OnCreateTrialVersionsOnLineAsync.
        var result = await _editModal.Show(null);

        if ((bool)(result as ModalBoolResult))
        {
            PreselectedShortName = null;
            QueryFrom = null;
            // On success the modal is closed and the grid reloaded. The view model's demo article
            // list is then updated with null, and the form is reset and refreshed so the next
            // opening starts empty.
            await _editModal.Close(result);

            await _grid.UpdateFilterAsync();

            ViewModel?.UpdateAvailableDemoArticles(null);
            _trialVersionsOnLineCreateModalContent.Reset(null, true);

            _trialVersionsOnLineCreateModalContent.Refresh();
        }
        else
        {
            // Cleared on cancel too; otherwise OnAfterRenderAsync would open the modal again after
            // the next render.
            PreselectedShortName = null;
            QueryFrom = null;
        }
    }

    private async Task<bool> OnValidateTrialVersionOnLineFolderCreation(IModalOptions options)
    {
        // Wired as the confirm button's CloseModalFunction, so the modal's closing depends on
        // whether the form validates.
        return await _trialVersionsOnLineCreateModalContent.ValidateFormAsync();
    }

    private async Task<IModalResult> OnCreateTrialVersionsOnLineAsync(IModalOptions options, IModal modal)
    {
        // Creates the folder from the form's model and country, wrapping the view model's success
        // flag as the modal's result.
        return new ModalBoolResult(await ViewModel.CreateTrialVersionsOnLineAsync(
            _trialVersionsOnLineCreateModalContent.Model,
            _trialVersionsOnLineCreateModalContent.Country));
    }

    /// <summary>
    /// Deletes a single row after a confirmation that lists only that folder, grouped under its
    /// application name.
    /// </summary>
    private async Task TrialVersionsOnLineDeleteAsync(TrialVersionsOnLineModel onLine)
    {
        // Confirm deletion
        var result = await DeleteFolders(
            Loc["DeleteDemoApprovementTitle"],
            new[]
            {
                new CollapsibleListItem { GroupName = onLine.ApplicationName, Value = onLine.FolderName }
            }.ToList()
        );

        if (!result)
        {
            return;
        }

        // The grid is reloaded only when the view model reports that the deletion succeeded; a
        // refusal or failure leaves the grid as it was.
        if (await ViewModel.DeleteTrialVersionsOnLineAsync(onLine))
        {
            await _grid.UpdateFilterAsync();
        }
    }

    private async Task TrialVersionsOnLineDeleteAsync()
    {
        // Does nothing when no row is selected.
        if (!_grid.SelectedRows.Any())
        {
            return;
        }

        // Only selected rows that pass CanDeleteFolder are listed and deleted. The singular title
        // is used when exactly one remains, and the plural title in every other case.
        var selectedRows = _grid.SelectedRows.Where(CanDeleteFolder).ToList();

        string title;
        var collapsibleListItems = new List<CollapsibleListItem>();

        if (selectedRows.Count == 1)
        {
            var folder = selectedRows.First();
            title = Loc["DeleteDemoApprovementTitle"];

            collapsibleListItems.Add(new CollapsibleListItem { GroupName = folder.ApplicationName, Value = folder.FolderName });
        }
        else
        {
            title = Loc["DeleteDemosApprovementTitle"];

            foreach (var folder in selectedRows)
            {
                collapsibleListItems.Add(new CollapsibleListItem { GroupName = folder.ApplicationName, Value = folder.FolderName });
            }
        }

        // Confirm deletion
        var result = await DeleteFolders(title, collapsibleListItems);
        if (!result)
        {
            return;
        }

        if (await ViewModel.DeleteTrialsVersionsOnLineAsync(selectedRows))
        {
            await _grid.UpdateFilterAsync();
        }
    }

    private async Task<bool> DeleteFolders(string title, List<CollapsibleListItem> collapsibleListItems)
    {
        // The confirmation has a close button, Cancel (false) and Confirm (true); the chosen
        // button's result is converted to the returned bool.
        var deleteDemoTask = await ModalService.ShowModal(
            DeleteFolderTemplate,
            new ModalOptionsCollapsibleList(
                collapsibleListItems,
                ModalType.Primary,
                title,
                new ModalCloseButton(true),
                new ModalButton(Loc["Cancel"], true, ModalButton.BoolResult(false), "btn-2 cta-2"),
                new ModalButton(Loc["Confirm"], true, ModalButton.BoolResult(true), "btn-2 cta")
            )
        );

        return (bool)(deleteDemoTask as ModalBoolResult);
    }

    //--------------------------------------------------------------------
    ///<summary>
    ///     Update the filter context with the value of the property
    /// </summary>
    ///<param name="value"></param>
    ///<param name="propertyName"></param>
    //--------------------------------------------------------------------
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        // Strings are converted with DatagridHelper.GetValueChangedFromString, based on their
        // runtime type. Any other value, including null (which leaves typeValue null), is stored
        // in _filterContext as it is.
        var typeValue = value.Value?.GetType();

        object al;

        // switch (true) with a when guard works like an if/else on the value's type.
        switch (true)
        {
            case true when typeValue == typeof(string):
                al = DatagridHelper.GetValueChangedFromString(typeValue, (string)value.Value, null);
                break;
            default:
                al = value.Value;
                break;
        }

        _filterContext.SetValue(propertyName, al);
    }

    //--------------------------------------------------------------------
    ///<summary>
    ///    Call the remote function in the ViewModel for updated the datas in Table
    /// </summary>
    ///<param name="filterContext"> define a columun with value </param>
    ///<param name="value"> the value in the input</param>
    //--------------------------------------------------------------------
    private async Task OnDataGridValueChanged(DataGridColumn<TrialVersionsOnLineModel> filterContext, ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        // Hands the changed rule to the grid, which owns filtering again and fetching the data.
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
    }

    //--------------------------------------------------------------------
    ///<summary>
    ///    Reset the filters and datas
    /// </summary>
    //--------------------------------------------------------------------
    private async Task ResetFilter()
    {
        // The filter context is cleared before the grid reloads, so GetFields sees no date bounds
        // and no filter values on that reload.
        _filterContext.Reset();
        await _grid.UpdateFilterAsync();
    }

    private MarkupString GetTrialVersionValidityDate(TrialVersionsOnLineModel model)
    {
        string dateString;
        string cssClass;

        if (!IsFolderExpired(model))
        {
            // Not yet expired: the day count from DateHelper.GetValidityDayCount is formatted into
            // the localized text, and the span gets the "valid" class. Otherwise it shows the
            // expired text with the "invalid" class.
            dateString = string.Format(Loc["DemoNotExpired"], DateHelper.GetValidityDayCount(model.EndDateUtc));
            cssClass = "valid";
        }
        else
        {
            dateString = Loc["DemoExpired"];
            cssClass = "invalid";
        }

        // Returned as a MarkupString so the span is rendered as HTML in the end-date cell.
        return (MarkupString)$"<span class=\"datagrid-cell-status {cssClass}\">{dateString}</span>";
    }

    private static bool IsFolderExpired(TrialVersionsOnLineModel model)
    {
        // Strict comparison: a folder whose UTC end equals the current instant still counts as not
        // expired.
        return model.EndDateUtc < DateTime.UtcNow;
    }

    /// <summary>
    ///     Like deleted and not enabled
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    private string GetPendingStateString(TrialVersionsOnLineModel model)
    {
        // When a folder is both deleting and creating, the deleting label wins; without a pending
        // flag the tag text is empty.
        if (model.IsDeleting)
        {
            return Loc["DemoDeleting"];
        }

        if (model.IsCreating || model.IsContactAttachmentPending)
        {
            return Loc["DemoCreating"];
        }

        return string.Empty;
    }

    private static bool FolderHasPendingTask(TrialVersionsOnLineModel model)
    {
        // Any one of the three flags counts as pending. This hides the open button and blocks
        // deletion and selection.
        return model.IsCreating || model.IsDeleting || model.IsContactAttachmentPending;
    }

    private bool CanOpenFolder(TrialVersionsOnLineModel model)
    {
        // A folder can be opened only by its attached contact, and only before its end date.
        return IsAuthentifiedUserFolder(model) && !IsFolderExpired(model);
    }

    private bool IsAuthentifiedUserFolder(TrialVersionsOnLineModel model)
    {
        // Ownership is an exact string comparison between the attached contact email and the
        // signed-in user's email.
        return model.AttachedContactEmail == UserService.AuthentifiedUser.Email;
    }

    private bool CanDeleteFolder(TrialVersionsOnLineModel model)
    {
        // Deletion needs both no pending task and ownership. The same check filters bulk deletions
        // and, through CannotSelectFolder, decides which rows can be selected.
        return !FolderHasPendingTask(model) && IsAuthentifiedUserFolder(model);
    }

    private bool CannotSelectFolder(TrialVersionsOnLineModel model)
    {
        return !CanDeleteFolder(model);
    }

    private async Task RefreshDataGrid()
    {
        await _grid.UpdateFilterAsync();
    }

    private void RunTrialVersionApplication()
    {
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("SaasLaunchOpenFolder", SoftwareOnlineUrl);
    }

    /// <summary>
    /// Marked invokable so script holding _dotNetReference can ask for the popup-blocker warning
    /// modal.
    /// </summary>
    [JSInvokable]
    public async Task PopupBlockerMessageAsync()
    {
        await ModalService.ShowWarningModal(Loc["PopupBlockerTitle"], Loc["PopupBlockerMessage"]);
    }

    //*--------------------------------------------------------------------*/
    /// <summary>
    ///     Url of the page (voir PageUrls)
    /// </summary>
    /// <returns></returns>
    public Task<string> Url => Task.FromResult(PageUrls.TrialVersionsOnLine);

    //*--------------------------------------------------------------------*/
    /// <summary>
    ///     Title of the page
    /// </summary>
    /// <returns></returns>
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// Breadcrumb ancestors under which this page may appear, yielded in this order.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.TrialVersionsBase;
            yield return PageUrls.Home;
        }
    }
	
	/// <summary>
	/// Shared filter state. The filter inputs bind to it, GetFields reads the date bounds from it,
	/// and the empty-list template and reset button check whether it is empty or can be reset.
	/// </summary>
	private readonly FilterContext<TrialVersionsOnLineModel> _filterContext = new FilterContext<TrialVersionsOnLineModel>();

	/// <summary>
	/// Starts disabled, because no row is selected before the first SelectionChanged.
	/// </summary>
	private bool _trialVersionsOnLineDeleteDisabled = true;
}
