/*
 * Renders the online backup page in two parts: a storage usage panel built from the view model's
 * per-application file sizes, and a grid of backups that is paged, sorted and filtered remotely,
 * with edit, download and delete actions for admins. The grid pulls each page through
 * RemoteDataAsync, which turns the grid's filter dictionary and the shared FilterContext into a
 * list of Field conditions for the view model. Column filter inputs and the storage panel's
 * cleanup buttons write into that FilterContext, and the reset button clears it, before the grid
 * is asked to filter again. Admin status is resolved once in OnInitializedAsync and then gates
 * select boxes, action buttons and the delete selected button. The edit modal receives the chosen
 * backup through a cascading value and saves through the captured modal content component.
 */
using System.Linq.Expressions;
using System.Net;
using System.Security.Claims;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using ZalnoMex.Blazor.MVVM.Services;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.CallToAction;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Options;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Icon;
using Discovery.Client.Components.Inputs;
using Field = Privivan.Common.Paginate.Field;

namespace Discovery.Client.Components.OnlineBackups;

/// <summary>
/// Page component bound to IOnlineBackupViewModel. It also implements IWithBreadcrumbPage through
/// the Url, Title and AllowedAncestorUrls members near the end. Most state held here is UI state:
/// filter values, selection, modal references and the admin flag. Paging data and storage figures
/// come from the view model.
/// </summary>
public class OnlineBackupList
    : ViewBase<IOnlineBackupViewModel,
        OnlineBackupModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// Percentage at or above which an application's storage counts as saturated. A value of 79
    /// gives the yellow progress bar; 80 gives the red bar, the red text class and the extend
    /// message.
    /// </summary>
    private const int FilesSpaceUsageSaturation = 80;
    /// <summary>
    /// Used as the grid's element id, as the container id of every tooltip inside the grid, and as
    /// the scroll target in ScrollToAndFilterApp.
    /// </summary>
    private const string DataGridId = "online-backup-data-grid";

    /// <summary>
    /// Page size choices offered by the page entries selector. They start from the helper's
    /// defaults and are recomputed from the total item count after every remote fetch.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Captured from the rendered DataGrid, so it is still unset during OnInitialized. Members that
    /// run from user actions use it to reload the grid, read the selected rows and change the page
    /// size.
    /// </summary>
    private DataGrid<OnlineBackupModel> _grid = null!;

    /// <summary>
    /// Holds the values typed or picked in the column filters, keyed by model property name.
    /// GetFields reads the date column's From and To values back from here, and CanReset drives the
    /// reset filter button.
    /// </summary>
    private readonly FilterContext<OnlineBackupModel> _filterContext = new();

    /// <summary>
    /// Stays true until SetupAuthorization finishes. While it is true the page renders only the
    /// loader, so admin-only parts do not appear before the admin flag is known.
    /// </summary>
    private bool _authorizationSetup = true;
    /// <summary>
    /// Reference to the edit modal, captured during rendering. OnBackupEditAsync shows it, and the
    /// content reference below lets SaveBackupAsync call into the modal body.
    /// </summary>
    private Modal _editModal = null!;
    private OnlineBackupEditModal _editModelContent = null!;

    /// <summary>
    /// Backup chosen for editing, passed to the edit modal as the cascading value named Backup. It
    /// keeps the last chosen backup after the modal closes.
    /// </summary>
    private OnlineBackupModel? _editingBackup;
    /// <summary>
    /// Grid configuration handed to the DataGrid component. Filtering and paging happen remotely
    /// through RemoteDataAsync. ShowSelectBoxes is overwritten with the admin flag once
    /// authorization is known, and GetFields sets DetailDefaultVisible to false whenever a filter
    /// dictionary arrives.
    /// </summary>
    private readonly DataGridOptions _options = new()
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
        RemoteFilteringMillisecondTimeout = 300,
    };
    /// <summary>
    /// Reference to the software column, captured during rendering. ScrollToAndFilterApp uses it to
    /// apply a filter to that column without the user typing in its input.
    /// </summary>
    private DataGridColumn<OnlineBackupModel> _softwareColumn = null!;
    /// <summary>
    /// The only accepted pattern for the date column filter: day, month, then a two-digit year.
    /// </summary>
    private static readonly string[] DateTimeFormats = { "dd/MM/yy" };

    /// <summary>
    /// Supplied by the authentication cascade and awaited once, in SetupAuthorization, to get the
    /// current user.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;

    [Inject]
    private IAuthorizationService AuthorizationService { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IStringLocalizer<OnlineBackupList> Loc { get; set; } = null!;

    [Inject]
    private IOptions<ServerOptions> ServerOptions { get; set; } = null!;

    [Inject]
    private IOptions<OpenIdConnectOptions> OidcOptions { get; set; } = null!;

    [Inject]
    private IErrorsService ErrorService { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    public INavigationService NavigationService { get; set; } = null!;

    /// <summary>
    /// CSS class of the reset filter button. The cursor class is added only when the filter context
    /// has something to reset.
    /// </summary>
    private string CancelFilterClass
    {
        get
        {
            return FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";
        }
    }
    /// <summary>
    /// True when the filter context has nothing to reset. This disables the reset button and
    /// removes its cursor class.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();
    /// <summary>
    /// Adds the loaded class to the page container once the view model stops loading.
    /// </summary>
    private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;
    /// <summary>
    /// Set while a filter change or a remote fetch is running. The grid's empty template hides the
    /// no result message during that time, so an empty list is not reported as having no results
    /// while data is still coming.
    /// </summary>
    private bool OnSearchingDatas { get; set; } = false;
    /// <summary>
    /// Starts true because nothing is selected at first. OnSelectionChange keeps it in step with
    /// the grid selection, and it enables or disables the delete selected button.
    /// </summary>
    private bool _onBackupListDeleteDisabled = true;
    /// <summary>
    /// Set from the CheckUserIsAdmin policy in SetupAuthorization and false until then. It gates
    /// the select boxes, the action column content, the delete selected button and the cleanup
    /// buttons.
    /// </summary>
    private bool IsCurrentUserAdmin { get; set; }
    private string[]? _bytesOrder;
    /// <summary>
    /// Unit labels built lazily from the localizer on first use and then reused. Index 0 is
    /// kilobytes, 1 is megabytes and 2 is gigabytes, matching the scale index that
    /// FilesSpaceUsageString counts.
    /// </summary>
    private string[] BytesOrder { get => _bytesOrder ??= new string[] { Loc["KBytes"], Loc["MBytes"], Loc["GBytes"] }; }
    /// <summary>
    /// Non-admins get an empty header, since their action cells are empty too.
    /// </summary>
    private string ActionColumnTitle
    {
        get
        {
            return IsCurrentUserAdmin ? Loc["ActionHeader"] : string.Empty;
        }
    }
    /// <summary>
    /// Width from the helper for three icons for admins, matching the edit, download and delete
    /// buttons, and for zero icons otherwise.
    /// </summary>
    private string ActionColumnWidth
    {
        get
        {
            return IsCurrentUserAdmin ? DatagridHelper.ActionColumnWidth(3) : DatagridHelper.ActionColumnWidth(0);
        }
    }
    private ModalOptions _editModalOptions = null!;

    /// <summary>
    /// Runs before the first render. It seeds the page size into the view model so the first remote
    /// fetch uses it, and it creates the edit modal options with their localized title.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (ViewModel != null)
            ViewModel.ItemsPerPage = _grid?.ItemsPerPage ?? _options.ItemsPerPage.First();

        _editModalOptions = new ModalOptions(ModalType.Default, Loc["EditModalTitle"], null);
    }

    /// <summary>
    /// Authorization runs before the breadcrumb setup and before ShowSelectBoxes is set, because
    /// the select boxes depend on the admin flag resolved there.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await SetupAuthorization();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        _options.ShowSelectBoxes = IsCurrentUserAdmin;
    }

    /// <summary>
    /// Keeps the view model and the grid on the same page size. The grid call is skipped if the
    /// grid has not been captured.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        if (ViewModel != null)
            ViewModel.ItemsPerPage = itemCount;

        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Called by the grid whenever its selection changes. An empty selection disables the delete
    /// selected button, and the rerender applies the change.
    /// </summary>
    private void OnSelectionChange(IEnumerable<OnlineBackupModel> selectedItems)
    {
        _onBackupListDeleteDisabled = !selectedItems.Any();
        StateHasChanged();
    }

    /// <summary>
    /// Remote data provider that the DataGrid calls for every page, sort or filter change. It
    /// defaults the sort to the creation date, converts the grid filters with GetFields and fetches
    /// through the view model. It then rebuilds the page size choices from the total count and
    /// returns the total with the page rows.
    /// </summary>
    private async Task<DataGridRemotePageResult<OnlineBackupModel>> RemoteDataAsync(
        int skip,
        int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter>? filter,
        string? sortedColumn,
        SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        OnSearchingDatas = true;
        // An empty or whitespace sort column means the grid has no explicit sort, so the creation
        // date is used as the fallback.
        if (string.IsNullOrWhiteSpace(sortedColumn))
            sortedColumn = nameof(OnlineBackupModel.CreatedDateTimeUtc);
        var result = await ViewModel?.GetOnlineBackupsAsync(skip, take, sortedColumn, sortDirection, GetFields(filter), cancellationToken);

        // StateHasChanged is needed because the page entries selector sits outside the grid and
        // reads _paginationIntValues and the view model's total.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(result.TotalItems);
        StateHasChanged();

        // Reset once the page has been fetched. The flag decides whether the empty template shows
        // the no result message.
        OnSearchingDatas = false;
        return new DataGridRemotePageResult<OnlineBackupModel>(result.TotalItems, result.Datas);
    }

    /// <summary>
    /// Turns the grid's filter dictionary into Field conditions. Date filters take their bounds
    /// from the filter context rather than from the grid value. The software and saved name filters
    /// each expand into two conditions, so one typed value is matched against two properties.
    /// </summary>
    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter>? filter)
    {
        // A null dictionary yields an empty list and leaves the grid options untouched.
        if (filter == null)
        {
            return new List<Field>();
        }

        // Any filtering sets row details to collapsed by default.
        _options.DetailDefaultVisible = false;
        var listFields = new List<Field>();

        foreach (var item in filter)
        {
            var condition = item.Value.Condition;
            Field field;
            if (item.Key == nameof(OnlineBackupModel.CreatedDateTimeUtc))
            {
                // The date filter needs both bounds. If either bound is still DateTime.MinValue,
                // the whole date condition is skipped, so a half-filled range does not filter at
                // all.
                var startDateTimeLocal = (DateTime)_filterContext.GetPropertyValue(nameof(OnlineBackupModel.FilterStartDateTimeLocal))!;
                if (startDateTimeLocal == DateTime.MinValue) continue;

                // This second bound is the To date, read from FilterEndDateTimeLocal.
                var startDateTimeUtc = (DateTime)_filterContext.GetPropertyValue(nameof(OnlineBackupModel.FilterEndDateTimeLocal))!;
                if (startDateTimeUtc == DateTime.MinValue) continue;

                // Both bounds are local dates converted to UTC. The end is moved forward by 86399
                // seconds, one second short of a day, so a To date at midnight covers its whole
                // day up to 23:59:59 local time before conversion.
                field = new Field(
                    item.Key,
                    condition,
                    new DateTime[] { startDateTimeLocal.ToUniversalTime(), startDateTimeUtc.AddSeconds(86399).ToUniversalTime() },
                    Privivan.Common.Paginate.Operator.None);
            }
            else if (item.Key == nameof(OnlineBackupModel.ApplicationName))
            {
                // The software filter becomes ApplicationName with Operator.Or, paired with a
                // LicenceNumber condition that uses the same typed value. The LicenceNumber field
                // is added to the list first, and this one is added after it at the end of the
                // loop.
                field = new Field(
                item.Key,
                condition,
                item.Value.Value!.ToString(),
                Privivan.Common.Paginate.Operator.Or);

                // Matching on the licence number is what lets ScrollToAndFilterApp filter the grid
                // by putting a licence number into the software filter.
                listFields.Add(new Field(
                nameof(OnlineBackupModel.LicenceNumber),
                condition,
                item.Value.Value!.ToString(),
                Privivan.Common.Paginate.Operator.None));
            }
            else if (item.Key == nameof(OnlineBackupModel.Title))
            {
                // The saved name filter follows the same pattern: Title with Operator.Or, plus a
                // CustomName condition with the same value added ahead of it. CustomName is the
                // name the column shows on its first row.
                field = new Field(
                item.Key,
                condition,
                item.Value.Value!.ToString(),
                Privivan.Common.Paginate.Operator.Or);

                listFields.Add(new Field(
                nameof(OnlineBackupModel.CustomName),
                condition,
                item.Value.Value!.ToString(),
                Privivan.Common.Paginate.Operator.None));
            }
            else
            {
                // Any other key passes through with its value converted to a string and no
                // operator.
                field = new Field(
                item.Key,
                condition,
                item.Value.Value!.ToString(),
                Privivan.Common.Paginate.Operator.None);
            }

            // Reached by every branch except a skipped date filter, where continue bypasses it.
            listFields.Add(field);
        }

        return listFields;
    }

    /// <summary>
    /// Called on every page change. It casts to IJSInProcessRuntime to make a synchronous call that
    /// scrolls instantly to the pagination element.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }

    /// <summary>
    /// Shared path for text filters and for the storage panel's cleanup buttons. The value is
    /// stored in the filter context first, which feeds the input's bound value and the reset
    /// button's state, and is then handed to the grid to filter.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(
        DataGridColumn<OnlineBackupModel> filterContext,
        ChangeEventArgs value,
        string propertyName)
    {
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// String values are converted through DatagridHelper.GetValueChangedFromString with a null
    /// third argument. Values of other types, and null, are stored as they arrive.
    /// </summary>
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        var valueType = value.Value?.GetType();
        object? filterValue = (valueType != null && valueType == typeof(string))
                            ? DatagridHelper.GetValueChangedFromString(valueType, value.Value as string, null)
                            : value.Value;
        _filterContext.SetValue(propertyName, filterValue);
    }

    /// <summary>
    /// Marks the search as running, then passes the changed value and the column to the component
    /// library helper, which works on the grid's own filter rules. The date column calls this
    /// directly with the selected range.
    /// </summary>
    private async Task OnDataGridValueChanged(DataGridColumn<OnlineBackupModel> filterContext, ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        await Privivan.Blazor.Components.Utilities.HandleFilterRuleValueChangedAsync(_grid, filterContext, value);
    }

    /// <summary>
    /// The backup is stored before the modal opens, so the cascading value carries it to the edit
    /// content.
    /// </summary>
    private async Task OnBackupEditAsync(OnlineBackupModel backup)
    {
        _editingBackup = backup;
        await _editModal.Show();
    }

    /// <summary>
    /// Starts a download for one backup without awaiting it. FileDownloadHelper tracks the download
    /// under its URL and is given the expected size. The file is saved under the backup's custom
    /// name with .zip appended.
    /// </summary>
    private void OnBackupDownloadAsync(OnlineBackupModel backup)
    {
        var url = CreateFileDownloadUrl(backup);
        // The first callback runs when the download ends normally and the second on failure. Both
        // end the download entry, so IsDownloading turns false again and the rerender re-enables
        // the delete icon. The failure path also reports a localized error.
        FileDownloadHelper.SetupDownload(url,
            parameters =>
            {
                FileDownloadHelper.EndDownload(parameters.DownloadFileUrl);
                StateHasChanged();
                return Task.CompletedTask;
            },
            async parameters =>
            {
                FileDownloadHelper.EndDownload(parameters.DownloadFileUrl);
                StateHasChanged();
                await ErrorService.OnViewModelError(new ErrorReturn()
                {
                    ErrorMessage = Loc["DownloadErrorMessage"]
                });
            },
            (ulong)backup.Size);
        // The OIDC options are passed along with the start call, which also uses the JS runtime.
        FileDownloadHelper.StartDownload(url, JSRuntime, OidcOptions.Value, $"{backup.CustomName}.zip");
    }

    /// <summary>
    /// Handed to the download icon as its cancellation hook. It returns false and leaves the
    /// download running when the user declines; otherwise it stops the download, rerenders and
    /// returns true.
    /// </summary>
    private async Task<bool> OnBackupDownloadCancellationRequested(string downloadFileUrl)
    {
        // An empty backup list limits the confirmation to the plain message, without the details
        // list.
        if (!await ConfirmActionModal(
                        Loc["StopDownloadApprovementTitle"],
                        Loc["StopDownloadApprovementMessage"],
                        Enumerable.Empty<OnlineBackupModel>()))
        {
            return false;
        }

        FileDownloadHelper.StopDownload(downloadFileUrl, JSRuntime);
        StateHasChanged();

        return true;
    }

    /// <summary>
    /// Deletes one backup after confirmation. Nothing changes if the user cancels or if the view
    /// model reports that the delete did not succeed.
    /// </summary>
    private async Task OnBackupDeleteAsync(OnlineBackupModel backup)
    {
        // The custom name is HTML-encoded because ConfirmModalContent adds the message as markup,
        // so characters in the name show as text.
        if (!await ConfirmActionModal(
                        Loc["DeleteBackupApprovementTitle"],
                        string.Format(Loc["DeleteBackupApprovementMessage"], WebUtility.HtmlEncode(backup.CustomName)),
                        Enumerable.Empty<OnlineBackupModel>()))
        {
            return;
        }

        var deleted = await ViewModel!.DeleteOnlineBackupAsync(backup.Id);
        // On success the page rerenders and the grid's UpdateFilterAsync runs, the same call
        // ResetFilter makes after clearing the filters.
        if (deleted)
        {
            StateHasChanged();
            await _grid.UpdateFilterAsync();
        }
    }

    /// <summary>
    /// Deletes every selected row after a single confirmation. With no rows selected it returns
    /// before any modal opens.
    /// </summary>
    private async Task OnBackupListDeleteAsync()
    {
        if (!_grid!.SelectedRows.Any())
        {
            return;
        }

        string modalTitle;
        string modalMessage;
        // One selected row gets the singular wording with its encoded name. More rows get the
        // plural wording with the count, and ConfirmActionModal then adds the list of the selected
        // backups below it.
        if (_grid!.SelectedRows.Count == 1)
        {
            var backup = _grid!.SelectedRows.First();
            modalTitle = Loc["DeleteBackupApprovementTitle"];
            modalMessage = string.Format(Loc["DeleteBackupApprovementMessage"], WebUtility.HtmlEncode(backup.CustomName));
        }
        else
        {
            modalTitle = Loc["DeleteBackupsApprovementTitle"];
            modalMessage = string.Format(Loc["DeleteBackupsApprovementMessage"], _grid.SelectedRows.Count);
        }

        if (!await ConfirmActionModal(modalTitle, modalMessage, _grid.SelectedRows))
        {
            return;
        }

        // All selected ids are sent in one call, and the grid is updated only if the view model
        // reports success.
        var deleted = await ViewModel!.DeleteOnlineBackupsAsync(_grid!.SelectedRows.Select(s => s.Id));
        if (deleted)
        {
            StateHasChanged();
            await _grid.UpdateFilterAsync();
        }
    }

    /// <summary>
    /// Shows a yes/no confirmation through the modal service and returns the user's choice. Cancel
    /// maps to false and Confirm to true through the buttons' BoolResult values.
    /// </summary>
    private async Task<bool> ConfirmActionModal(string title, string message, IEnumerable<OnlineBackupModel> backups)
    {
        var modalOptions = new ModalOptions(ModalType.YesNoCancel, title, new ModalCloseButton(true),
            new ModalButton(Loc["Cancel"], true, ModalButton.BoolResult(false), cssClass: "btn-2 cta-2"),
            new ModalButton(Loc["Confirm"], true, ModalButton.BoolResult(true), cssClass: "btn-2 cta")
        )
        {
            CssClass = "modal-min-width delete-backups with-collapsible-detail"
        };

        // The modal result is cast to ModalBoolResult and then converted to bool.
        return (bool)(await ModalService.ShowModal(ConfirmModalContent(message, backups), modalOptions) as ModalBoolResult);
    }

    /// <summary>
    /// Builds the modal body. The message is always added as raw markup. With more than one backup,
    /// an OnlineBackupListDeleteDetails component listing them is added below it; with one or none,
    /// only the message appears.
    /// </summary>
    private static RenderFragment<IModalOptions> ConfirmModalContent(string message, IEnumerable<OnlineBackupModel> backups)
    {
        if (backups.Count() > 1)
        {
            return (options) => (builder) =>
            {
                builder.AddMarkupContent(0, message);
                builder.OpenComponent<OnlineBackupListDeleteDetails>(1);
                // The backups are copied into a list when the fragment renders.
                builder.AddAttribute(2, nameof(OnlineBackupListDeleteDetails.Backups), backups.ToList());
                builder.CloseComponent();
            };
        }

        return (options) => (builder) =>
        {
            builder.AddMarkupContent(0, message);
        };
    }

    /// <summary>
    /// Clears every value in the filter context, then has the grid update its filter. The inputs
    /// bound to the context empty out as well.
    /// </summary>
    private async Task ResetFilter()
    {
        _filterContext.Reset();
        await _grid.UpdateFilterAsync();
    }

    /// <summary>
    /// The URL is also the key that FileDownloadHelper uses to track a download, so CanDeleteBackup
    /// and the download icon rebuild the same string for the same backup id.
    /// </summary>
    private string CreateFileDownloadUrl(OnlineBackupModel backup)
    {
        // Host ends with a slash in the settings; "//api" would not reach the API.
        return $"{ServerOptions.Value.Host.TrimEnd('/')}/api/v1/OnlineBackup/download/{backup.Id}";
    }

    /// <summary>
    /// A backup whose download is in progress cannot be deleted; the action column then shows a
    /// disabled delete icon with no click handler.
    /// </summary>
    private bool CanDeleteBackup(OnlineBackupModel backup)
    {
        return !FileDownloadHelper.IsDownloading(CreateFileDownloadUrl(backup));
    }

    /// <summary>
    /// Evaluates the CheckUserIsAdmin policy for the current user and stores the result. It then
    /// ends the loading phase and rerenders, so the admin-dependent parts appear.
    /// </summary>
    private async Task SetupAuthorization()
    {
        ClaimsPrincipal user = (await AuthenticationStateTask).User;
        var authorizationResult = await AuthorizationService.AuthorizeAsync(user, "CheckUserIsAdmin");
        IsCurrentUserAdmin = authorizationResult.Succeeded;

        _authorizationSetup = false;
        StateHasChanged();
    }

    /// <summary>
    /// Used as the edit modal's confirm callback. It returns the content component's result to the
    /// modal and rerenders the page.
    /// </summary>
    private async Task<IModalResult> SaveBackupAsync()
    {
        var response = await _editModelContent?.SaveBackupAsync()!;
        StateHasChanged();
        return response;
    }

    /// <summary>
    /// Heading used when exactly one application's storage is shown. The localized text receives
    /// the usage percentage.
    /// </summary>
    private String FilesSpaceUsageTitle(OnlineBackupFileSizeModel model)
    {
        var percentage = FilesSpaceUsagePercentage(model);

        return string.Format(Loc["FilesSpaceUsageTitle"], percentage);
    }

    /// <summary>
    /// Per-application heading in the multi-application panel. Names longer than 20 characters are
    /// shortened at a word boundary before being formatted with the percentage.
    /// </summary>
    private String PerAppFilesSpaceUsageTitle(OnlineBackupFileSizeModel model)
    {
        var percentage = FilesSpaceUsagePercentage(model);

        var appName = model.ApplicationName;
        if (appName.Length > 20)
        {
            // Cut the name at the first space found from the 20th character on
            var lastSpace = 0;
            // Moves from one space to the next, starting the search at index 1, until it finds a
            // space at index 20 or beyond or runs out of spaces. For "Accounting Suite
            // Professional Edition" it visits the spaces at 10, 16 and 29 and stops at 29, so the
            // title becomes "Accounting Suite Professional...".
            while (lastSpace != -1 && lastSpace < 20) { lastSpace = appName.IndexOf(' ', lastSpace + 1); }
            // If no space follows index 20, the whole name is kept but the ellipsis is still
            // appended.
            appName = appName.Substring(0, lastSpace == -1 ? appName.Length : lastSpace) + "...";
        }


        return string.Format(Loc["PerAppFilesSpaceUsageTitle"], appName, percentage);
    }

    /// <summary>
    /// Puts the used and total space, each scaled by FilesSpaceUsageString, into one localized
    /// line.
    /// </summary>
    private String FilesSpaceUsageOn(OnlineBackupFileSizeModel model)
    {
        return string.Format(Loc["FilesSpaceUsageOn"],
            FilesSpaceUsageString(model.UsedSpace),
            FilesSpaceUsageString(model.TotalSpace));
    }

    /// <summary>
    /// Red text once the storage is saturated, otherwise no class.
    /// </summary>
    private String FilesSpaceUsageOnCssClass(OnlineBackupFileSizeModel model)
    {
        return IsFilesSpaceUsageSaturated(model) ? "red" : string.Empty;
    }

    /// <summary>
    /// Formats a byte count as kilobytes, megabytes or gigabytes: whole numbers below gigabytes,
    /// two decimals from gigabytes on.
    /// </summary>
    private String FilesSpaceUsageString(long bytes)
    {
        // Starts at -1 because the loop body always runs once, so the smallest unit reached is
        // kilobytes; 500 bytes gives 0 KBytes.
        var scaleIndex = -1;
        var previous = 0L;
        // Divide by 1024 at least once, then as long as the number is big enough and a larger unit
        // exists, keeping the last remainder
        do
        {
            // Trace for 5,000,000 bytes: the first pass leaves 4882 at scale 0, the second leaves
            // 4 at scale 1, and 4 is not above 1024, so the result is 4 MBytes. The test is
            // strictly greater, so exactly 1,048,576 bytes stops at 1024 KBytes, and the scale
            // never goes past 2.
            previous = bytes % 1_024;
            bytes /= 1_024;
            scaleIndex++;
        } while (bytes > 1_024 && scaleIndex < BytesOrder.Length - 1);

        // From GBytes on, the remainder is kept as decimals
        if (scaleIndex >= 2)
        {
            // Only the last remainder is added back, as a fraction of 1024. For 3,758,096,384
            // bytes the loop ends with 3 and a remainder of 512, giving 3 + 0.5 = 3.50 GBytes.
            // Sizes beyond the gigabyte range keep growing in this unit.
            var result = bytes + (previous / 1024d);
            return $"{result:F2}{BytesOrder[scaleIndex]}";
        }
        
        // Below gigabytes any remainder is dropped, so the value is rounded down.
        return $"{bytes}{BytesOrder[scaleIndex]}";
    }

    /// <summary>
    /// The percentage itself comes from the view model, and every colour and saturation decision on
    /// the page is based on it.
    /// </summary>
    private int FilesSpaceUsagePercentage(OnlineBackupFileSizeModel model)
    {
        return ViewModel.FilesUsagePercentage(model);
    }

    private bool IsFilesSpaceUsageSaturated(OnlineBackupFileSizeModel model)
    {
        var percentage = FilesSpaceUsagePercentage(model);
        return percentage >= FilesSpaceUsageSaturation;
    }

    /// <summary>
    /// Progress bar classes: red when saturated, yellow otherwise.
    /// </summary>
    private String FilesSpaceUsageProgressCssClass(OnlineBackupFileSizeModel model)
    {
        return IsFilesSpaceUsageSaturated(model) ? "w3 red" : "w3 yellow";
    }

    /// <summary>
    /// The localized text is wrapped as a MarkupString, so it renders as HTML rather than as
    /// escaped text.
    /// </summary>
    private MarkupString FilesSpaceUsageExtendMessage()
    {
        return new MarkupString(Loc["FilesSpaceUsageExtend"]);
    }

    /// <summary>
    /// Bound to the Cleanup button of each application in the storage panel. It puts the
    /// application's licence number into the software filter as if it had been typed, which
    /// GetFields matches against both ApplicationName and LicenceNumber. It then scrolls the page
    /// to the grid.
    /// </summary>
    private async Task ScrollToAndFilterApp(OnlineBackupFileSizeModel model)
    {
        var args = new ChangeEventArgs()
        {
            Value = model.LicenceNumber.ToString()
        };
        // Relies on _softwareColumn, which is captured when the grid's columns render.
        await OnDataGridValueChangedWithFilterContext(_softwareColumn, args, nameof(OnlineBackupModel.ApplicationName));

        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToY", DataGridId);
    }

    /// <summary>
    /// Breadcrumb members: the page URL, its localized title, and the pages allowed before it in
    /// the trail, which are the online backup base page and then home.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.OnlineBackup);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.OnlineBackupBase;
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Builds the page markup. A loader replaces everything while the view model loads or
    /// authorization is pending. On mobile the container stays empty; otherwise the storage panel,
    /// the list header and the grid render. The edit modal and its cascading value render outside
    /// that container in every case.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        __builder.AddAttribute(1, "Value", RuntimeHelpers.TypeCheck<string>(Loc["TitlePage"]));
        __builder.CloseComponent();
        __builder.AddMarkupContent(2, "\n");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);
        if (ViewModel.IsLoading || _authorizationSetup)
        {
            __builder.OpenComponent<Loader>(5);
            __builder.CloseComponent();
        }
        else if (!MediaQueries.IsMobile)
        {
            // The storage panel depends on how many applications the view model reports sizes for.
            // One gives a single summary, more give collapsible groups, and none skips the panel
            // and the grid heading.
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "sub-content");
            if (ViewModel.BackupFilesSize.Count == 1)
            {
                __builder.OpenElement(8, "h3");
                __builder.AddContent(9, FilesSpaceUsageTitle(ViewModel.BackupFilesSize[0]));
                __builder.CloseElement();
                __builder.AddMarkupContent(10, "\n                    ");
                __builder.OpenElement(11, "progress");
                __builder.AddAttribute(12, "class", FilesSpaceUsageProgressCssClass(ViewModel.BackupFilesSize[0]));
                __builder.AddAttribute(13, "max", "100");
                __builder.AddAttribute(14, "value", FilesSpaceUsagePercentage(ViewModel.BackupFilesSize[0]));
                __builder.CloseElement();
                __builder.AddMarkupContent(15, "\n                    ");
                __builder.OpenElement(16, "p");
                __builder.AddAttribute(17, "class", FilesSpaceUsageOnCssClass(ViewModel.BackupFilesSize[0]));
                __builder.AddContent(18, FilesSpaceUsageOn(ViewModel.BackupFilesSize[0]));
                __builder.CloseElement();
                // Saturated usage adds the extend message between spacers; otherwise a single
                // spacer keeps the layout.
                if (IsFilesSpaceUsageSaturated(ViewModel.BackupFilesSize[0]))
                {
                    __builder.OpenComponent<Spacer2>(19);
                    __builder.AddAttribute(20, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                    __builder.CloseComponent();
                    __builder.AddContent(21, FilesSpaceUsageExtendMessage());
                    __builder.OpenComponent<Spacer4>(22);
                    __builder.AddAttribute(23, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<Spacer3>(24);
                    __builder.AddAttribute(25, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                    __builder.CloseComponent();
                }
                __builder.AddMarkupContent(26, "<hr>");
            }
            else if (ViewModel.BackupFilesSize.Count > 1)
            {
                __builder.OpenElement(27, "h3");
                __builder.AddContent(28, Loc["MultipleFilesSpaceUsageTitle"]);
                __builder.CloseElement();
                __builder.AddMarkupContent(29, "\n                    ");
                __builder.OpenComponent<Spacer3>(30);
                __builder.AddAttribute(31, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                __builder.CloseComponent();
                // Applications are split by saturation. Ordering the boolean key descending puts
                // the saturated group first.
                foreach (var group in ViewModel.BackupFilesSize.GroupBy(g => IsFilesSpaceUsageSaturated(g)).OrderByDescending(o => o.Key))
                {
                    __builder.OpenComponent<Collapsible>(32);
                    __builder.AddAttribute(33, "ToggleButtonClass", "collapsible-btn");
                    __builder.AddAttribute(34, "Underlined", RuntimeHelpers.TypeCheck<bool>(false));
                    // The saturated group starts expanded and the other group collapsed.
                    __builder.AddAttribute(35, "Collapsed", RuntimeHelpers.TypeCheck<bool>(!group.Key));
                    __builder.AddAttribute(36, "SmallArrowSVG", "true");
                    __builder.AddAttribute(37, "class", "mfs");
                    __builder.AddAttribute(38, "HeaderTemplate", (RenderFragment)((__builder2) =>
                    {
                        // The header shows either a warning icon with the saturated title, or an
                        // empty icon slot with the available title.
                        if (group.Key)
                        {
                            __builder2.OpenElement(39, "span");
                            __builder2.AddAttribute(40, "class", "mfs-icon");
                            __builder2.AddContent(41, IconsManager.GetSvg(Icons.Warning));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(42, "\n                                    ");
                            __builder2.OpenElement(43, "span");
                            __builder2.AddAttribute(44, "class", "mfs-title");
                            __builder2.AddContent(45, Loc["FilesSpaceUsageSaturated"]);
                            __builder2.CloseElement();
                        }
                        else
                        {
                            __builder2.AddMarkupContent(46, "<span class=\"mfs-icon\"></span>\n                                    ");
                            __builder2.OpenElement(47, "span");
                            __builder2.AddAttribute(48, "class", "mfs-title");
                            __builder2.AddContent(49, Loc["FilesSpaceUsageAvailable"]);
                            __builder2.CloseElement();
                        }
                    }));
                    __builder.AddAttribute(50, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        if (group.Key)
                        {
                            __builder2.OpenElement(51, "div");
                            __builder2.AddAttribute(52, "class", "mfs-extend-msg");
                            __builder2.AddContent(53, FilesSpaceUsageExtendMessage());
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(54, "\n                                    ");
                            __builder2.OpenComponent<Spacer2>(55);
                            __builder2.AddAttribute(56, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                            __builder2.CloseComponent();
                        }
                        __builder2.OpenElement(57, "div");
                        __builder2.AddAttribute(58, "class", "mfs-app-ctn");
                        // One row per application with its title, its progress bar, its
                        // used-of-total line and, for admins, a Cleanup button.
                        foreach (var model in group)
                        {
                            __builder2.OpenElement(59, "div");
                            __builder2.AddAttribute(60, "class", "mfs-app");
                            __builder2.OpenElement(61, "div");
                            __builder2.OpenElement(62, "div");
                            __builder2.AddContent(63, PerAppFilesSpaceUsageTitle(model));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(64, "\n                                                ");
                            __builder2.OpenElement(65, "progress");
                            __builder2.AddAttribute(66, "class", FilesSpaceUsageProgressCssClass(model));
                            __builder2.AddAttribute(67, "max", "100");
                            __builder2.AddAttribute(68, "value", FilesSpaceUsagePercentage(model));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(69, "\n                                                ");
                            __builder2.OpenElement(70, "p");
                            __builder2.AddAttribute(71, "class", FilesSpaceUsageOnCssClass(model));
                            __builder2.AddContent(72, FilesSpaceUsageOn(model));
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(73, "\n                                            ");
                            __builder2.OpenElement(74, "div");
                            __builder2.AddAttribute(75, "class", "mfs-app-cleanup");
                            if (IsCurrentUserAdmin)
                            {
                                __builder2.OpenComponent<CallToAction>(76);
                                __builder2.AddAttribute(77, "CtaStyle", RuntimeHelpers.TypeCheck<CtaStyle?>(CtaStyle.Line));
                                __builder2.AddAttribute(78, "CtaSize", RuntimeHelpers.TypeCheck<CtaSize>(CtaSize.Small));
                                __builder2.AddAttribute(79, "CtaText", RuntimeHelpers.TypeCheck<string>(Loc["Cleanup"]));
                                // Each button captures its own model, so clicking it filters the
                                // grid by that application.
                                __builder2.AddAttribute(80, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(
                                this,
                                () => ScrollToAndFilterApp(model))));
                                __builder2.CloseComponent();
                            }
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                        }
                        __builder2.CloseElement();
                    }));
                    __builder.CloseComponent();

                }
                __builder.OpenComponent<Spacer3>(81);
                __builder.AddAttribute(82, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                __builder.CloseComponent();
            }
            // The grid heading appears only when the storage panel above it was shown.
            if (ViewModel.BackupFilesSize.Count >= 1)
            {
                __builder.OpenComponent<Spacer4>(83);
                __builder.AddAttribute(84, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                __builder.CloseComponent();
                __builder.OpenElement(85, "h3");
                __builder.AddContent(86, Loc["DataGridPartTitle"]);
                __builder.CloseElement();
                __builder.AddMarkupContent(87, "\n                    ");
                __builder.OpenComponent<Spacer4>(88);
                __builder.AddAttribute(89, "Vertical", RuntimeHelpers.TypeCheck<bool>(true));
                __builder.CloseComponent();
            }
            __builder.OpenElement(90, "div");
            __builder.AddAttribute(91, "class", "list-header");
            // Page size selector, fed with the choices recomputed in RemoteDataAsync and with the
            // view model's total item count.
            __builder.OpenComponent<DataGridPageEntries>(92);
            __builder.AddAttribute(93, "Label", RuntimeHelpers.TypeCheck<string>(Loc["ElementPerPage"]));
            __builder.AddAttribute(94, "ItemsPerPage", RuntimeHelpers.TypeCheck<int[]>(_paginationIntValues));
            __builder.AddAttribute(95, "ItemsPerPageChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(
                this,
                ItemsPerPageChanged)));
            __builder.AddAttribute(96, "ShowAllPagesSwitch", RuntimeHelpers.TypeCheck<bool?>(false));
            __builder.AddAttribute(97, "ItemsCount", RuntimeHelpers.TypeCheck<int>(ViewModel.TotalItems));
            __builder.CloseComponent();
            // Delete selected button, for admins only. OnSelectionChange keeps its disabled state
            // in step with the grid selection.
            if (IsCurrentUserAdmin)
            {
                __builder.OpenComponent<CallToAction>(98);
                __builder.AddAttribute(99, "CtaIcon", RuntimeHelpers.TypeCheck<Icons?>(Icons.Delete));
                __builder.AddAttribute(100, "CtaText", RuntimeHelpers.TypeCheck<string>(Loc["DeleteBackups"]));
                __builder.AddAttribute(101, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(
                this,
                async () =>
                {
                    await OnBackupListDeleteAsync();
                })
            ));
                __builder.AddAttribute(102, "disabled", _onBackupListDeleteDisabled);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(103, "\n\n                ");
            __builder.OpenElement(104, "div");
            __builder.OpenComponent<DataGrid<OnlineBackupModel>>(105);
            // Every page, sort and filter request goes through RemoteDataAsync.
            __builder.AddAttribute(106, "RemoteDataProvider", (DataGridRemoteDataProvider<OnlineBackupModel>)RemoteDataAsync);
            __builder.AddAttribute(107, "Options", RuntimeHelpers.TypeCheck<DataGridOptions>(_options));
            __builder.AddAttribute(108, "id", DataGridId);
            __builder.AddAttribute(109, "class", "box-shadow");
            __builder.AddAttribute(110, "IdDatagrid", RuntimeHelpers.TypeCheck<string>(DataGridId));
            __builder.AddAttribute(111, "SelectionChanged", RuntimeHelpers.TypeCheck<EventCallback<IEnumerable<OnlineBackupModel>>>(EventCallback.Factory.Create<IEnumerable<OnlineBackupModel>>(
                this,
                OnSelectionChange)));
            // Each page change scrolls back to the pagination buttons.
            __builder.AddAttribute(112, "OnPageChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(
                this,
                (_) =>
                {
                    ScrollToPaginationButtons();
                })));
            // Shows no result only when no search is running.
            __builder.AddAttribute(113, "EmptyListTemplate", (RenderFragment)((__builder2) =>
            {
                if (!OnSearchingDatas)
                {
                    __builder2.OpenElement(114, "div");
                    __builder2.AddAttribute(115, "class", "no-result");
                    __builder2.AddContent(116, Loc["NoResult"]);
                    __builder2.CloseElement();
                }
            }));
            __builder.AddAttribute(117, "OverlayTemplate", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(118, "div");
                __builder2.AddAttribute(119, "class", "datagrid-loading-overlay");
                // The overlay stops click propagation, so clicks on it while loading do not reach
                // the grid underneath.
                __builder2.AddEventStopPropagationAttribute(120, "onclick", true);
                __builder2.OpenComponent<Loader>(121);
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(122, "HeaderTemplate", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<DataGridHeader<OnlineBackupModel>>(123);
                __builder2.AddAttribute(124, "SortNone", DatagridHelper.SortNone);
                __builder2.AddAttribute(125, "SortAscending", DatagridHelper.SortAscending);
                __builder2.AddAttribute(126, "SortDescending", DatagridHelper.SortDescending);
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(127, "ColumnsTemplate", (RenderFragment)((__builder2) =>
            {
                // Software column: sorted and filtered on ApplicationName with a contains
                // condition. It shows the licence number on its second row.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(128);
                __builder2.AddAttribute(129, "Name", RuntimeHelpers.TypeCheck<string>(Loc["SoftwareHeader"]));
                __builder2.AddAttribute(130, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(131, "IsFilterable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(132, "FilterCondition", RuntimeHelpers.TypeCheck<Privivan.Blazor.Components.Condition?>(Privivan.Blazor.Components.Condition.Contains));
                __builder2.AddAttribute(133, "PropertyExpression", RuntimeHelpers.TypeCheck<Expression<Func<OnlineBackupModel, object>>>(model => model.ApplicationName));
                __builder2.AddAttribute(134, "DefaultSortDirection", RuntimeHelpers.TypeCheck<SortDirection>(SortDirection.Ascending));
                __builder2.AddAttribute(135, "Filter", (RenderFragment<DataGridColumn<OnlineBackupModel>>)((colFilterContext) => (__builder3) =>
                {
                    __builder3.OpenComponent<EditForm>(136);
                    __builder3.AddAttribute(137, "Model", RuntimeHelpers.TypeCheck<object>(ViewModel));
                    __builder3.AddAttribute(138, "ChildContent", (RenderFragment<EditContext>)((context) => (__builder4) =>
                    {
                        __builder4.OpenComponent<DiscoveryInputText>(139);
                        __builder4.AddAttribute(140, "UseEditForm", RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.AddAttribute(141, "Label", RuntimeHelpers.TypeCheck<string>(Loc["SoftwarePlaceholder"]));
                        __builder4.AddAttribute(142, "Value", RuntimeHelpers.TypeCheck<string>(_filterContext.CreateValue<string>(nameof(OnlineBackupModel.ApplicationName))));
                        // Value and ValueChanged keep the input bound to the filter context, so
                        // ResetFilter empties it.
                        __builder4.AddAttribute(143, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>(
                        this,
                        _filterContext.CreateEventCallback<string, string>(nameof(OnlineBackupModel.ApplicationName)))));
                        // Input and change events run the same filter path, so the grid filters
                        // while the user types as well as on commit.
                        __builder4.AddAttribute(144, "OnInputCallBack", RuntimeHelpers.TypeCheck<EventCallback<ChangeEventArgs>>(EventCallback.Factory.Create<ChangeEventArgs>(
                        this,
                        async (value) =>
                        {
                            await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(OnlineBackupModel.ApplicationName));
                        })
                    ));
                        __builder4.AddAttribute(145, "OnChangeCallBack", RuntimeHelpers.TypeCheck<EventCallback<ChangeEventArgs>>(EventCallback.Factory.Create<ChangeEventArgs>(
                        this,
                        async (value) =>
                        {
                            await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(OnlineBackupModel.ApplicationName));
                        })
                    ));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(146, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    __builder3.OpenElement(147, "div");
                    __builder3.AddAttribute(148, "class", "sub-cell");
                    __builder3.OpenElement(149, "div");
                    __builder3.AddContent(150, context.ApplicationName);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(151, "\n                                        ");
                    __builder3.OpenElement(152, "div");
                    __builder3.AddAttribute(153, "class", "second-row");
                    __builder3.AddContent(154, context.LicenceNumber);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }));
                // Captures this column for ScrollToAndFilterApp.
                __builder2.AddComponentReferenceCapture(155, obj =>
                {
                    _softwareColumn = (DataGridColumn<OnlineBackupModel>)obj;
                });
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(156, "\n                            ");
                // Date column: the default sort, a between condition parsed with the day-first
                // format, and a calendar filter.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(157);
                __builder2.AddAttribute(158, "Name", RuntimeHelpers.TypeCheck<string>(Loc["DateHeader"]));
                __builder2.AddAttribute(159, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(160, "IsFilterable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(161, "FilterCondition", RuntimeHelpers.TypeCheck<Privivan.Blazor.Components.Condition?>(Privivan.Blazor.Components.Condition.Between));
                __builder2.AddAttribute(162, "PropertyExpression", RuntimeHelpers.TypeCheck<Expression<Func<OnlineBackupModel, object>>>(model => model.CreatedDateTimeUtc));
                __builder2.AddAttribute(163, "Width", "9rem");
                __builder2.AddAttribute(164, "FilterFormats", RuntimeHelpers.TypeCheck<IEnumerable<string>>(DateTimeFormats));
                __builder2.AddAttribute(165, "DefaultSortDirection", RuntimeHelpers.TypeCheck<SortDirection>(SortDirection.Ascending));
                __builder2.AddAttribute(166, "IsDefaultSort", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(167, "Filter", (RenderFragment<DataGridColumn<OnlineBackupModel>>)((colFilterContext) => (__builder3) =>
                {
                    __builder3.OpenComponent<EditForm>(168);
                    __builder3.AddAttribute(169, "Model", RuntimeHelpers.TypeCheck<object>(ViewModel));
                    __builder3.AddAttribute(170, "ChildContent", (RenderFragment<EditContext>)((context) => (__builder4) =>
                    {
                        __builder4.OpenComponent<DiscoveryInputCalendar>(171);
                        __builder4.AddAttribute(172, "Label", RuntimeHelpers.TypeCheck<string>(Loc["DatePlaceholder"]));
                        __builder4.AddAttribute(173, "UseEditForm", RuntimeHelpers.TypeCheck<bool>(true));
                        // RangeChanged goes straight to the grid. From and To are stored in the
                        // filter context through their own callbacks, and GetFields reads them
                        // back from there.
                        __builder4.AddAttribute(174, "RangeChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime[]>>(EventCallback.Factory.Create<DateTime[]>(
                        this,
                        async range => await OnDataGridValueChanged(colFilterContext, new ChangeEventArgs() { Value = range }))));

                        __builder4.AddAttribute(175, "From", RuntimeHelpers.TypeCheck<DateTime>(_filterContext.CreateValue<DateTime>(nameof(OnlineBackupModel.FilterStartDateTimeLocal))));
                        __builder4.AddAttribute(176, "FromChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>(
                        this,
                        _filterContext.CreateEventCallback<DateTime, DateTime>(nameof(OnlineBackupModel.FilterStartDateTimeLocal)))));

                        __builder4.AddAttribute(177, "To", RuntimeHelpers.TypeCheck<DateTime>(_filterContext.CreateValue<DateTime>(nameof(OnlineBackupModel.FilterEndDateTimeLocal))));
                        __builder4.AddAttribute(178, "ToChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>(
                        this,
                        _filterContext.CreateEventCallback<DateTime, DateTime>(nameof(OnlineBackupModel.FilterEndDateTimeLocal)))));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(179, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    __builder3.OpenElement(180, "div");
                    __builder3.AddAttribute(181, "class", "sub-cell");
                    __builder3.OpenElement(182, "div");
                    // Shows the stored creation time on two rows, using the current culture's
                    // short date and short time patterns.
                    __builder3.AddContent(183, context.CreatedDateTimeUtc.ToString("d"));
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(184, "\n                                        ");
                    __builder3.OpenElement(185, "div");
                    __builder3.AddAttribute(186, "class", "second-row");
                    __builder3.AddContent(187, context.CreatedDateTimeUtc.ToString("t"));
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(188, "\n                            ");
                // Saved name column: filters on Title, which GetFields also matches against
                // CustomName. It shows the custom name with the file name below it.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(189);
                __builder2.AddAttribute(190, "Name", RuntimeHelpers.TypeCheck<string>(Loc["SavedNameHeader"]));
                __builder2.AddAttribute(191, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(192, "IsFilterable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(193, "FilterCondition", RuntimeHelpers.TypeCheck<Privivan.Blazor.Components.Condition?>(Privivan.Blazor.Components.Condition.Contains));
                __builder2.AddAttribute(194, "PropertyExpression", RuntimeHelpers.TypeCheck<Expression<Func<OnlineBackupModel, object>>>(model => model.Title));
                __builder2.AddAttribute(195, "DefaultSortDirection", RuntimeHelpers.TypeCheck<SortDirection>(SortDirection.Ascending));
                __builder2.AddAttribute(196, "Filter", (RenderFragment<DataGridColumn<OnlineBackupModel>>)((colFilterContext) => (__builder3) =>
                {
                    __builder3.OpenComponent<EditForm>(197);
                    __builder3.AddAttribute(198, "Model", RuntimeHelpers.TypeCheck<object>(ViewModel));
                    __builder3.AddAttribute(199, "ChildContent", (RenderFragment<EditContext>)((context) => (__builder4) =>
                    {
                        __builder4.OpenComponent<DiscoveryInputText>(200);
                        __builder4.AddAttribute(201, "UseEditForm", RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.AddAttribute(202, "Label", RuntimeHelpers.TypeCheck<string>(Loc["SavedNamePlaceholder"]));
                        __builder4.AddAttribute(203, "Value", RuntimeHelpers.TypeCheck<string>(_filterContext.CreateValue<string>(nameof(OnlineBackupModel.Title))));
                        __builder4.AddAttribute(204, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>(
                        this,
                        _filterContext.CreateEventCallback<string, string>(nameof(OnlineBackupModel.Title)))));
                        __builder4.AddAttribute(205, "OnInputCallBack", RuntimeHelpers.TypeCheck<EventCallback<ChangeEventArgs>>(EventCallback.Factory.Create<ChangeEventArgs>(
                        this,
                        async (value) =>
                        {
                            await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(OnlineBackupModel.Title));
                        })
                    ));
                        __builder4.AddAttribute(206, "OnChangeCallBack", RuntimeHelpers.TypeCheck<EventCallback<ChangeEventArgs>>(EventCallback.Factory.Create<ChangeEventArgs>(
                        this,
                        async (value) =>
                        {
                            await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(OnlineBackupModel.Title));
                        })
                    ));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(207, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    __builder3.OpenElement(208, "div");
                    __builder3.AddAttribute(209, "class", "sub-cell");
                    __builder3.OpenElement(210, "div");
                    __builder3.AddContent(211, context.CustomName);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(212, "\n                                        ");
                    __builder3.OpenElement(213, "div");
                    __builder3.AddAttribute(214, "class", "second-row");
                    __builder3.AddContent(215, context.FileName);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(216, "\n                            ");
                // Version column: it can be sorted but not filtered.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(217);
                __builder2.AddAttribute(218, "Name", RuntimeHelpers.TypeCheck<string>(Loc["VersionHeader"]));
                __builder2.AddAttribute(219, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(220, "IsFilterable", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(221, "Width", "9rem");
                __builder2.AddAttribute(222, "PropertyExpression", RuntimeHelpers.TypeCheck<Expression<Func<OnlineBackupModel, object>>>(model => model.SoftwareVersion));
                __builder2.AddAttribute(223, "DefaultSortDirection", RuntimeHelpers.TypeCheck<SortDirection>(SortDirection.Ascending));
                __builder2.AddAttribute(224, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    __builder3.OpenElement(225, "div");
                    __builder3.AddAttribute(226, "class", "sub-cell");
                    __builder3.AddContent(227, context.SoftwareVersion);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(228, "\n                            ");
                // Size column: sorts on the raw Size value and shows the preformatted SizeString.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(229);
                __builder2.AddAttribute(230, "Name", RuntimeHelpers.TypeCheck<string>(Loc["SizeHeader"]));
                __builder2.AddAttribute(231, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(232, "Width", "9rem");
                __builder2.AddAttribute(233, "PropertyExpression", RuntimeHelpers.TypeCheck<Expression<Func<OnlineBackupModel, object>>>(model => model.Size));
                __builder2.AddAttribute(234, "DefaultSortDirection", RuntimeHelpers.TypeCheck<SortDirection>(SortDirection.Ascending));
                __builder2.AddAttribute(235, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    __builder3.OpenElement(236, "div");
                    __builder3.AddAttribute(237, "class", "sub-cell");
                    __builder3.AddContent(238, context.SizeString);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(239, "\n                            ");
                // Action column. Its filter slot holds the reset filter button instead of an
                // input, and its cells hold the admin actions.
                __builder2.OpenComponent<DataGridColumn<OnlineBackupModel>>(240);
                __builder2.AddAttribute(241, "DisabledDefaultTooltip", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(242, "Name", RuntimeHelpers.TypeCheck<string>(ActionColumnTitle));
                __builder2.AddAttribute(243, "IsOrderable", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(244, "IsFilterable", RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(245, "Width", RuntimeHelpers.TypeCheck<string>(ActionColumnWidth));
                __builder2.AddAttribute(246, "Filter", (RenderFragment<DataGridColumn<OnlineBackupModel>>)((filterContext) => (__builder3) =>
                {
                    __builder3.OpenComponent<Privivan.Blazor.Components.Tooltip>(247);
                    __builder3.AddAttribute(248, "ContainerId", RuntimeHelpers.TypeCheck<string>(DataGridId));
                    __builder3.AddAttribute(249, "TooltipAnchor", (RenderFragment<bool>)((context) => (__builder4) =>
                    {
                        __builder4.OpenElement(250, "button");
                        // Disabled when the filter context has nothing to reset.
                        __builder4.AddAttribute(251, "disabled", FilterDisabled);
                        __builder4.AddAttribute(252, "class", CancelFilterClass);
                        __builder4.AddAttribute<MouseEventArgs>(253, "onclick", EventCallback.Factory.Create<MouseEventArgs>(
        this,
        () => ResetFilter()));
                        __builder4.AddContent(254, IconsManager.GetSvg(Icons.CancelFilter));
                        __builder4.CloseElement();
                    }));
                    __builder3.AddAttribute(255, "TooltipContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(256, Loc["ResetFilter"]);
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(257, "Template", (RenderFragment<OnlineBackupModel>)((context) => (__builder3) =>
                {
                    // Non-admins get an empty cell.
                    if (IsCurrentUserAdmin)
                    {
                        __builder3.OpenElement(258, "div");
                        __builder3.AddAttribute(259, "class", "grid-btns");
                        // Keys the block of buttons by the model's hash code.
                        __builder3.SetKey(context.GetHashCode());
                        __builder3.OpenComponent<Privivan.Blazor.Components.Tooltip>(260);
                        __builder3.AddAttribute(261, "ContainerId", RuntimeHelpers.TypeCheck<string>(DataGridId));
                        __builder3.AddAttribute(262, "TooltipAnchor", (RenderFragment<bool>)((anchorContext) => (__builder4) =>
                        {
                            __builder4.OpenComponent<IconComponent>(263);
                            __builder4.AddAttribute(264, "Icon", RuntimeHelpers.TypeCheck<Icons>(Icons.Pen));
                            __builder4.AddAttribute(265, "Size", RuntimeHelpers.TypeCheck<IconSize>(IconSize.Large));
                            __builder4.AddAttribute(266, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(
        this,
        async () =>
        {
            await OnBackupEditAsync(context);
        })
    ));
                            __builder4.CloseComponent();
                        }));
                        __builder3.AddAttribute(267, "TooltipContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(268, Loc["Edit"]);
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(269, "\n                                            ");
                        __builder3.OpenComponent<Privivan.Blazor.Components.Tooltip>(270);
                        __builder3.AddAttribute(271, "ContainerId", RuntimeHelpers.TypeCheck<string>(DataGridId));
                        __builder3.AddAttribute(272, "TooltipAnchor", (RenderFragment<bool>)((anchorContext) => (__builder4) =>
                        {
                            __builder4.OpenComponent<IconDownloadComponent>(273);
                            __builder4.AddAttribute(274, "Icon", RuntimeHelpers.TypeCheck<Icons>(Icons.Download));
                            __builder4.AddAttribute(275, "Size", RuntimeHelpers.TypeCheck<IconSize>(IconSize.Large));
                            // The download icon receives the same URL that OnBackupDownloadAsync
                            // registers with FileDownloadHelper, and routes cancellation requests
                            // to OnBackupDownloadCancellationRequested.
                            __builder4.AddAttribute(276, "FileDownloadUrl", RuntimeHelpers.TypeCheck<string>(CreateFileDownloadUrl(context)));
                            __builder4.AddAttribute(277, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(
        this,
        () =>
        {
            OnBackupDownloadAsync(context);
        })));
                            __builder4.AddAttribute(278, "OnDownloadCancellationRequested", (Func<string, Task<bool>>)OnBackupDownloadCancellationRequested);
                            __builder4.CloseComponent();
                        }));
                        __builder3.AddAttribute(279, "TooltipContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(280, Loc["Download"]);
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(281, "\n                                            ");
                        __builder3.OpenComponent<Privivan.Blazor.Components.Tooltip>(282);
                        __builder3.AddAttribute(283, "ContainerId", RuntimeHelpers.TypeCheck<string>(DataGridId));
                        __builder3.AddAttribute(284, "TooltipAnchor", (RenderFragment<bool>)((anchorContext) => (__builder4) =>
                        {
                            // While this backup is downloading, a disabled delete icon with no
                            // handler replaces the active one.
                            if (CanDeleteBackup(context))
                            {
                                __builder4.OpenComponent<IconComponent>(285);
                                __builder4.AddAttribute(286, "Icon", RuntimeHelpers.TypeCheck<Icons>(Icons.Delete));
                                __builder4.AddAttribute(287, "Size", RuntimeHelpers.TypeCheck<IconSize>(IconSize.Large));
                                __builder4.AddAttribute(288, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(
        this,
        async () =>
        {
            await OnBackupDeleteAsync(context);
        })
    ));
                                __builder4.CloseComponent();
                            }
                            else
                            {
                                __builder4.OpenComponent<IconComponent>(289);
                                __builder4.AddAttribute(290, "Icon", RuntimeHelpers.TypeCheck<Icons>(Icons.Delete));
                                __builder4.AddAttribute(291, "Size", RuntimeHelpers.TypeCheck<IconSize>(IconSize.Large));
                                __builder4.AddAttribute(292, "IconStyle", RuntimeHelpers.TypeCheck<IconStyle>(IconStyle.Disabled));
                                __builder4.CloseComponent();
                            }
                        }));
                        __builder3.AddAttribute(293, "TooltipContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(294, Loc["DeleteBackups"]);
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }
                }));
                __builder2.CloseComponent();
            }));
            __builder.AddComponentReferenceCapture(295, obj =>
            {
                _grid = (DataGrid<OnlineBackupModel>)obj;
            });
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(296, "\n");
        // The edit modal sits outside the loading area and receives _editingBackup as the
        // cascading value named Backup. IsFixed is false, so a newly chosen backup reaches it.
        __builder.OpenComponent<CascadingValue<OnlineBackupModel>>(297);
        __builder.AddAttribute(298, "Value", RuntimeHelpers.TypeCheck<OnlineBackupModel?>(_editingBackup));
        __builder.AddAttribute(299, "IsFixed", RuntimeHelpers.TypeCheck<bool>(false));
        __builder.AddAttribute(300, "Name", "Backup");
        __builder.AddAttribute(301, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Modal>(302);
            __builder2.AddAttribute(303, "Options", RuntimeHelpers.TypeCheck<IModalOptions>(_editModalOptions));
            // Captures the edit content so that SaveBackupAsync and the confirm button's disabled
            // state can reach it.
            __builder2.AddAttribute(304, "Content", (RenderFragment<IModalOptions>)((context) => (__builder3) =>
            {
                __builder3.OpenComponent<OnlineBackupEditModal>(305);
                __builder3.AddComponentReferenceCapture(306, obj =>
                {
                    _editModelContent = (OnlineBackupEditModal)obj;
                });
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(307, "Buttons", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<ModalSecondaryButton>(308);
                __builder3.AddAttribute(309, "Text", RuntimeHelpers.TypeCheck<string>(Loc["Cancel"]));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(310, "\n            ");
                // Confirm button: runs SaveBackupAsync as its callback and closes the modal. It is
                // disabled unless the content reports that it can save.
                __builder3.OpenComponent<ModalLoadingButton>(311);
                __builder3.AddAttribute(312, "Text", RuntimeHelpers.TypeCheck<string>(Loc["Confirm"]));
                __builder3.AddAttribute(313, "LoadingText", RuntimeHelpers.TypeCheck<string>(Loc["Saving"]));
                __builder3.AddAttribute(314, "IsWhite", RuntimeHelpers.TypeCheck<bool>(false));
                __builder3.AddAttribute(315, "CloseModal", RuntimeHelpers.TypeCheck<bool>(true));
                __builder3.AddAttribute(316, "Callback", (ModalButtonCallback)(async (a, b) =>
                {
                    return await SaveBackupAsync();
                }));
                __builder3.AddAttribute(317, "disabled", !_editModelContent?.CanSave());
                __builder3.CloseComponent();
            }));
            // Captures the modal so OnBackupEditAsync can show it.
            __builder2.AddComponentReferenceCapture(318, obj =>
            {
                _editModal = (Modal)obj;
            });
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
