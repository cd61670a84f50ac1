/*
 * Shows a paged list of SaaS collaborators whose data is fetched, filtered and sorted remotely,
 * with admin-only header buttons that open modals for creating or managing users. BuildRenderTree
 * shows a loader while the view model is loading. Otherwise it renders a page-size picker, the
 * header actions and a DataGrid that pulls each page through RemoteDataAsync, which turns the
 * grid's filters into Field objects for the view model. Text filter inputs store their values in
 * _filterContext and forward each change to the grid. The grid and the first-name column are
 * captured by reference during rendering, so ItemsPerPageChanged and AddCollaborator depend on a
 * completed render. The close buttons of both modals ask for confirmation when the modal's view
 * model reports it can save.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.Enumerations;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.ConsoleSaas.SaasCollaborator;

public partial class SaasCollaboratorList : ViewBase<ISaasCollaboratorListViewModel, SaasCollaboratorModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// Page-size choices handed to the DataGridPageEntries picker in the list header. They start at
    /// the helper's defaults and are rebuilt from the total count after every remote load.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;

    /// <summary>
    /// Assigned by AddComponentReferenceCapture in BuildRenderTree once loading has finished, so it
    /// stays null until that render; ItemsPerPageChanged guards it with a null-conditional call.
    /// </summary>
    private DataGrid<SaasCollaboratorModel> _grid;
    /// <summary>
    /// Serves as the grid element's id and as the ContainerId of the tooltips in the reset-filter
    /// and action cells, which ties those tooltips to the grid.
    /// </summary>
    private const string DataGridId = "client-data-grid";
    private int _totalItem;
    private NavMenuMobile _navMenuMobile;

    /// <summary>
    /// Enum values given as raw numbers. AddIcon is shared by both header buttons, ResetFilterIcon
    /// is drawn as SVG in the reset button, and DetailsIcon sits in each row's details link.
    /// </summary>
    private const Icons AddIcon = (Icons)111;
    private const Icons ResetFilterIcon = (Icons)71;
    private const Icons DetailsIcon = (Icons)157;
    private const IconStyle CtaIconStyle = (IconStyle)1;
    private const CtaSize HeaderCtaSize = (CtaSize)2;
    private const IconSize DetailsIconSize = (IconSize)2;
    private const Alignment FolderCountAlignment = (Alignment)1;
    /// <summary>
    /// Set only on the LastName column; the FirstName and Email text filters get no explicit
    /// condition.
    /// </summary>
    private const Privivan.Blazor.Components.Condition LastNameFilterCondition = (Privivan.Blazor.Components.Condition)32;

    /// <summary>
    /// The grid filters remotely and shows its loader during remote loads, with the search bar and
    /// select boxes turned off. Its own page-entry picker is hidden because the list header renders
    /// a DataGridPageEntries that forwards changes through ItemsPerPageChanged. The previous and
    /// next labels are raw HTML for Material icon glyphs.
    /// </summary>
    private readonly DataGridOptions? _options = new()
    {
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = false,
        ShowSearchBar = false,
        HidePagination = false,
        PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = true,
        RemoteFiltering = true,
        ShowLoaderOnRemoteLoading = true
    };

    /// <summary>
    /// Keeps each text filter's current value by property name. It backs the inputs' Value binding,
    /// and through CanReset it decides whether the reset button is enabled.
    /// </summary>
    private FilterContext<SaasCollaboratorModel> _filterContext = new();

    /// <summary>
    /// Adds the "loaded" class to the page wrapper only after the view model stops loading.
    /// </summary>
    private string LoadedClass =>
        (ViewModel.IsLoading)
            ? string.Empty
            : "loaded";

    /// <summary>
    /// Disabled while the filter context has nothing to reset. CancelFilterClass adds the cursor
    /// class only when the button is enabled.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();

    private string CancelFilterClass => FilterDisabled
        ? "cancel-filter"
        : "cancel-filter cancel-filter-cursor";

    /// <summary>
    /// Set when a filter input changes or a remote load starts, and cleared when RemoteDataAsync
    /// returns. EmptyListTemplate reads it so the "no result" text is not shown while a search is
    /// still running.
    /// </summary>
    private bool OnSearchingDatas { get; set; }
    /// <summary>
    /// Captured in RenderColumns. AddCollaborator uses it to clear the first-name filter and sort
    /// on that column.
    /// </summary>
    private DataGridColumn<SaasCollaboratorModel> _firstNameColumn;

    #region Constructor

    /// <summary>
    /// Loc holds this page's strings. The other localizers reuse resources from the
    /// personal-information, users-list and user-information components for modal titles, buttons
    /// and messages.
    /// </summary>
    [Inject] private IStringLocalizer<SaasCollaboratorList> Loc { get; set; }
    [Inject] private IStringLocalizer<Client.Components.UserInformations.PersonalInformations.PersonalInformation> PersonalInfoLoc { get; set; }
    [Inject] private IStringLocalizer<Client.Components.Users.UsersList> UsersListLoc { get; set; }
    [Inject] private IStringLocalizer<Discovery.Client.Pages.UserInformations> UserInfoLoc { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private IModalService ModalService { get; set; }
    [Inject] public INavigationService NavigationService { get; set; }

    /// <summary>
    /// Body of the create-user modal that OnAddCollaboratorClick opens on desktop.
    /// </summary>
    [Parameter] public RenderFragment<IModalOptions> AddUserTemplate { get; set; }

    /// <summary>
    /// Body of the manage-collaborators modal that OnManagedSaasCollaborators opens on desktop.
    /// </summary>
    [Parameter] public RenderFragment<IModalOptions> ManagedUserTemplate { get; set; }

    [Parameter] public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }

    /// <summary>
    /// Passes the size chosen in the header picker on to the grid, and does nothing if the grid has
    /// not been captured yet.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount) => _grid?.ItemsPerPageChanged(itemCount);

    #endregion

    #region Override Methods

    protected override async Task OnInitializedAsync()
    {
        // The base view initialization runs first. The breadcrumb is then set up through the
        // interface, which uses the Url, Title and AllowedAncestorUrls members defined in this
        // class.
        await base.OnInitializedAsync();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    /// <summary>
    /// The grid's remote data provider, called with a skip/take window, the active filters keyed by
    /// column and the sort state. It returns the total count together with the page rows so the
    /// grid can paginate.
    /// </summary>
    private async Task<DataGridRemotePageResult<SaasCollaboratorModel>> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filter, string sortedColumn, SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        OnSearchingDatas = true;

        // When the grid sends no sort column, LastName ascending is used, which matches that
        // column's IsDefaultSort and DefaultSortDirection settings.
        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn = "LastName";
            sortDirection = SortDirection.Ascending;
        }

        // The view model receives the raw filter dictionary and also the Field list that GetFields
        // builds from it.
        var response = await ViewModel?.GetSaasCollaborator(skip, take, filter, sortedColumn,
            sortDirection, GetFields(filter), cancellationToken);

        // The page-size choices are rebuilt from the new total, and the StateHasChanged below
        // re-renders the header picker with them.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(response.TotalItems);

        StateHasChanged();
        // Cleared once data has arrived, so an empty result can now show the "no result" message.
        OnSearchingDatas = false;
        return new DataGridRemotePageResult<SaasCollaboratorModel>(response.TotalItems,response.Datas);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds one Field per grid filter from the filter key, its condition and its value as a
    /// string passed through RemoveDiacritics. A null filter dictionary gives an empty list, so the
    /// view model always receives a list.
    /// </summary>
    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
    {
        if (filter == null)
            return new List<Field>();

        var fields = new List<Field>();

        foreach (var remoteFilter in filter)
        {
            // The cast converts by underlying number, so the grid's condition enum and
            // Privivan.Common.Paginate.Condition must keep matching values for each condition used.
            var condition = (Privivan.Common.Paginate.Condition)remoteFilter.Value.Condition;

            var field = new Field(remoteFilter.Key, condition,
                   Discovery.BusinessLogic.Helper.StringHelper.RemoveDiacritics(remoteFilter.Value.Value.ToString()));

            fields.Add(field);
        }

        return fields;
    }

    private async Task OnDataGridValueChanged(
        DataGridColumn<SaasCollaboratorModel> filterContext, ChangeEventArgs value)
    {
        // The shared utility applies the new value as this column's filter rule on the captured
        // grid.
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, filterContext, value);
    }

    /// <summary>
    /// Sets the searching flag first so the empty-list text stays hidden. It then records the value
    /// in _filterContext so the reset button reflects it, and only after that forwards the change
    /// to the grid.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(
        DataGridColumn<SaasCollaboratorModel> filterContext, ChangeEventArgs value, string propertyName)
    {
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        // A null value has no type, so it takes the else branch and is stored as null.
        var valueType = value.Value?.GetType();
        object valueChanged = null;

        if (valueType != null && valueType == typeof(string))
        {
            // Strings are converted through DatagridHelper.GetValueChangedFromString, while values
            // of any other type are stored unchanged.
            valueChanged = DatagridHelper.GetValueChangedFromString(valueType, value.Value as string);
        }
        else
        {
            valueChanged = value.Value;
        }

        _filterContext.SetValue(propertyName, valueChanged);
    }

    /// <summary>
    /// Exit returns true and Stay returns false. ShowUnsavedModal reads that bool as the user's
    /// choice.
    /// </summary>
    private ModalOptions CreateUnsavedModalOptions()
    {
        return new ModalOptions(ModalType.Medium,
            PersonalInfoLoc["UnsaveTitle"],
            new ModalCloseButton(true),
            new ModalButton(PersonalInfoLoc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
            new ModalButton(PersonalInfoLoc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
    }

    /// <summary>
    /// Shows the unsaved-changes prompt with localized text and returns the chosen button's bool,
    /// where true means leave. The result is cast to ModalResult&lt;bool&gt; before TypedState is
    /// read.
    /// </summary>
    private async Task<bool> ShowUnsavedModal()
    {
        return (await ModalService.ShowModal(new RenderFragment<IModalOptions>(_ =>
                builder =>
                {
                    builder.AddContent(0, UserInfoLoc["PreferencesCenterUnsavedPopupText"].Value);
                }), CreateUnsavedModalOptions())
            as ModalResult<bool>).TypedState;
    }

    /// <summary>
    /// Returns false only when the modal's "ViewModel" property holds a CreateUserViewModel whose
    /// CanSave is true. It returns true when the property is missing or has another type. The
    /// result is passed as a ModalButton argument in OnAddCollaboratorClick.
    /// </summary>
    private static Task<IModalResult> CanCloseAddUserModal(IModalOptions options, IModal modal)
    {
        var canClose = !(options.Properties.TryGetValue("ViewModel", out var viewModel)
                         && viewModel is CreateUserViewModel addUserViewModel
                         && addUserViewModel.CanSave());

        return Task.FromResult<IModalResult>(new ModalResult<bool>() { TypedState = canClose });
    }

    /// <summary>
    /// Same rule as CanCloseAddUserModal, applied to a SaasCollaboratorAssignViewModel in the
    /// manage-collaborators modal.
    /// </summary>
    private static Task<IModalResult> CanCloseManageCollaboratorsModal(IModalOptions options, IModal modal)
    {
        var canClose = !(options.Properties.TryGetValue("ViewModel", out var viewModel)
                         && viewModel is SaasCollaboratorAssignViewModel assignViewModel
                         && assignViewModel.CanSave());

        return Task.FromResult<IModalResult>(new ModalResult<bool>() { TypedState = canClose });
    }

    private void OnAddCollaboratorClick()
    {
        // On mobile the navigation menu opens in place of the modal, and AddCollaborator later
        // closes it.
        if (MediaQueries.IsMobile)
        {
            _navMenuMobile.OpenMenu();
        }
        else
        {
            // The close button's callback asks for confirmation only when the create-user view
            // model can save. Otherwise it returns true at once.
            var addUserButton = new ModalButton(
                "close",
                async options =>
                {
                    if (options.Properties.TryGetValue("ViewModel", out var viewModel)
                        && viewModel is CreateUserViewModel addUserViewModel
                        && addUserViewModel.CanSave())
                    {
                        return await ShowUnsavedModal();
                    }
                    return true;
                },
                CanCloseAddUserModal,
                "btn-round s cta-3 material-icons close");

            ModalService.ShowModal(AddUserTemplate,
                new ModalOptions(ModalType.Small,
                    UsersListLoc["CreateUser"],
                    addUserButton)
                {
                    CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
                });
        }
    }

    /// <summary>
    /// Mirrors OnAddCollaboratorClick for the manage-collaborators modal, checking a
    /// SaasCollaboratorAssignViewModel and using this page's management title.
    /// </summary>
    private void OnManagedSaasCollaborators()
    {
        if (MediaQueries.IsMobile)
        {
            _navMenuMobile.OpenMenu();
        }
        else
        {
            var addUserButton = new ModalButton(
                "close",
                async options =>
                {
                    if (options.Properties.TryGetValue("ViewModel", out var viewModel)
                        && viewModel is SaasCollaboratorAssignViewModel addUserViewModel
                        && addUserViewModel.CanSave())
                    {
                        return await ShowUnsavedModal();
                    }
                    return true;
                },
                CanCloseManageCollaboratorsModal,
                "btn-round s cta-3 material-icons close");

            ModalService.ShowModal(ManagedUserTemplate,
                new ModalOptions(ModalType.Small,
                    Loc["SaasCollabManagement"],
                    addUserButton)
                {
                    CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
                });
        }
    }
    
    /// <summary>
    /// Clears every value stored in _filterContext. Because the inputs bind to CreateValue, the
    /// next render shows them empty, and FilterDisabled turns the reset button off again.
    /// </summary>
    public void ResetFilter()
    {
        _filterContext.Reset();
    }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// Runs once a user has been created. It adds the model to the list view model, re-renders,
    /// closes the mobile menu or the modal, shows a success message with capitalized names, and
    /// finally resets the first-name filter and sort.
    /// </summary>
    public async Task AddCollaborator(SaasCollaboratorModel userModel)
    {
        ((ViewModel as SaasCollaboratorListViewModel)).Add(userModel);
        StateHasChanged();

        if (MediaQueries.IsMobile)
        {
            await _navMenuMobile.CloseMenu();
        }
        else
        {
            // Closes the open modal with a true result before the success modal appears, so the
            // two dialogs are not stacked.
            await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        }

        await ModalService.ShowSuccessModal(UsersListLoc["UserCreatedTitle"],
            string.Format(UsersListLoc["UserCreatedMessage"],
                userModel.FirstName.Capitalize(), userModel.LastName.Capitalize()));

        // A null value clears the first-name filter rule on the grid, and the grid is then sorted
        // by that column.
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _firstNameColumn, new ChangeEventArgs() { Value = null});
        await _grid.Sort(_firstNameColumn);
    }

    public async Task CloseManageCollaborators()
    {
        // Closes the manage-collaborators modal with a true result.
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
    }

    public async Task EmailAlreadyInUse(string firstName, string lastName, string email)
    {
        // Closes the create-user modal first, then warns that the email is taken, naming the
        // person with capitalized names.
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        await ModalService.ShowWarningModal(UsersListLoc["EmailAlreadyInUsePopupTitle"],
            string.Format(UsersListLoc["EmailAlreadyInUsePopupMessage"],
                firstName.Capitalize(), lastName.Capitalize(), email));
    }
    
    /// <summary>
    /// Called on every page change to jump instantly to the pagination element using a JS helper.
    /// The cast to IJSInProcessRuntime needs an in-process runtime such as Blazor WebAssembly.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector",
            ".pagination", null, null, null, "instant");
    }
    
    private string GetCollaboratorDetailsUrl(string email)
    {
        // The email fills the format placeholder in the details page URL.
        return string.Format(PageUrls.MyCollabDetails, email);
    }

    private string SetAccountStatusText(bool isAccountValidated)
    {
        return isAccountValidated
            ? Loc["AccountValidated"]
            : Loc["AccountNotValidated"];
    }

    #endregion

    #region IWithBreadcrumbPage

    /// <summary>
    /// Breadcrumb data. The title comes from this page's localizer.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.MyCollabs);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// The breadcrumb may sit under only the SaaS console and the home page.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.SaasConsole;
            yield return PageUrls.Home;
        }
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals, so the diff engine can match each branch across
    /// renders. While loading, only the loader sits inside the wrapper.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-loading-area " + LoadedClass);

        if (ViewModel.IsLoading)
        {
            builder.OpenComponent<Loader>(2);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sub-content");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "list-header");

            builder.OpenComponent<DataGridPageEntries>(7);
            builder.AddAttribute(8, "Label", Loc["ElementPerPage"].Value);
            builder.AddAttribute(9, "ItemsPerPage", _paginationIntValues);
            builder.AddAttribute(10, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.AddAttribute(11, "ShowAllPagesSwitch", false);
            builder.AddAttribute(12, "ItemsCount", ViewModel.TotalItems);
            builder.CloseComponent();

            // Header action buttons render only for users in the Admin role.
            builder.OpenComponent<AuthorizeView>(13);
            builder.AddAttribute(14, "Roles", Profile.Admin.ToString());
            builder.AddAttribute(15, "Authorized", new RenderFragment<AuthenticationState>(_ => RenderHeaderActions));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<Spacer4>(16);
            builder.AddAttribute(17, "Vertical", true);
            builder.CloseComponent();

            builder.OpenElement(18, "div");
            builder.OpenComponent<DataGrid<SaasCollaboratorModel>>(19);
            // Every page, filter or sort change in the grid is resolved through RemoteDataAsync.
            builder.AddAttribute(20, "RemoteDataProvider", new DataGridRemoteDataProvider<SaasCollaboratorModel>(RemoteDataAsync));
            builder.AddAttribute(21, "Options", _options);
            builder.AddAttribute(22, "id", DataGridId);
            builder.AddAttribute(23, "class", "box-shadow");
            builder.AddAttribute(24, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
            // Renders nothing while a search is running, so "no result" appears only after a load
            // has finished with no rows.
            builder.AddAttribute(25, "EmptyListTemplate", new RenderFragment(emptyBuilder =>
            {
                if (!OnSearchingDatas)
                {
                    emptyBuilder.OpenElement(0, "div");
                    emptyBuilder.AddAttribute(1, "class", "no-result");
                    emptyBuilder.AddContent(2, Loc["NoResult"].Value);
                    emptyBuilder.CloseElement();
                }
            }));
            builder.AddAttribute(26, "OverlayTemplate", new RenderFragment(overlayBuilder =>
            {
                overlayBuilder.OpenElement(0, "div");
                overlayBuilder.AddAttribute(1, "class", "datagrid-loading-overlay");
                // The overlay stops clicks from passing through to the grid while the loader is
                // shown.
                overlayBuilder.AddEventStopPropagationAttribute(2, "onclick", true);
                overlayBuilder.OpenComponent<Loader>(3);
                overlayBuilder.CloseComponent();
                overlayBuilder.CloseElement();
            }));
            builder.AddAttribute(27, "HeaderTemplate", new RenderFragment(headerBuilder =>
            {
                headerBuilder.OpenComponent<DataGridHeader<SaasCollaboratorModel>>(0);
                headerBuilder.AddAttribute(1, "SortNone", DatagridHelper.SortNone);
                headerBuilder.AddAttribute(2, "SortAscending", DatagridHelper.SortAscending);
                headerBuilder.AddAttribute(3, "SortDescending", DatagridHelper.SortDescending);
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(28, "ColumnsTemplate", new RenderFragment(RenderColumns));
            // Stores the grid instance in _grid for ItemsPerPageChanged and AddCollaborator.
            builder.AddComponentReferenceCapture(29, grid => _grid = (DataGrid<SaasCollaboratorModel>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The add-user button is shown to every user who reaches this fragment. The manage-users
    /// button also requires the CheckTiersIsSaasExpert policy and a tier that IsExpiredExpertSaas
    /// does not report as expired.
    /// </summary>
    private void RenderHeaderActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "centered-position");

        builder.OpenComponent<CallToAction>(2);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create(this, OnAddCollaboratorClick));
        builder.AddAttribute(4, "CtaIcon", AddIcon);
        builder.AddAttribute(5, "CtaIconColor", CtaIconStyle);
        builder.AddAttribute(6, "CtaText", Loc["AddUser"].Value);
        builder.AddAttribute(7, "CtaSize", HeaderCtaSize);
        builder.CloseComponent();

        builder.OpenComponent<Spacer2>(8);
        builder.AddAttribute(9, "Horizontal", true);
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(10);
        builder.AddAttribute(11, "Policy", "CheckTiersIsSaasExpert");
        builder.AddAttribute(12, "Authorized", new RenderFragment<AuthenticationState>(_ => expertBuilder =>
        {
            if (!ViewModel.UserTiersType.IsExpiredExpertSaas())
            {
                expertBuilder.OpenComponent<CallToAction>(0);
                expertBuilder.AddAttribute(1, "OnClick", EventCallback.Factory.Create(this, OnManagedSaasCollaborators));
                expertBuilder.AddAttribute(2, "CtaIcon", AddIcon);
                expertBuilder.AddAttribute(3, "CtaIconColor", CtaIconStyle);
                expertBuilder.AddAttribute(4, "CtaText", Loc["ManageUsers"].Value);
                expertBuilder.AddAttribute(5, "CtaSize", HeaderCtaSize);
                expertBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Six columns. Last name, first name and email are sortable with text filters, last name being
    /// the default ascending sort. Account status and folder count are sortable without filters.
    /// The actions column uses its filter cell for the reset button.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(0);
        builder.AddAttribute(1, "Name", Loc["LastName"].Value);
        builder.AddAttribute(2, "IsOrderable", true);
        builder.AddAttribute(3, "IsFilterable", true);
        builder.AddAttribute(4, "PropertyExpression", (Expression<Func<SaasCollaboratorModel, object>>)(model => model.LastName));
        builder.AddAttribute(5, "IsDefaultSort", true);
        builder.AddAttribute(6, "DefaultSortDirection", SortDirection.Ascending);
        builder.AddAttribute(7, "FilterCondition", LastNameFilterCondition);
        builder.AddAttribute(8, "Filter", TextFilter("LastName_Search", "LastName"));
        builder.AddAttribute(9, "Template", CellTemplate(model => model.LastName));
        builder.CloseComponent();

        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(10);
        builder.AddAttribute(11, "Name", Loc["FirstName"].Value);
        builder.AddAttribute(12, "IsOrderable", true);
        builder.AddAttribute(13, "IsFilterable", true);
        builder.AddAttribute(14, "PropertyExpression", (Expression<Func<SaasCollaboratorModel, object>>)(model => model.FirstName));
        builder.AddAttribute(15, "Filter", TextFilter("FirstName_Search", "FirstName"));
        builder.AddAttribute(16, "Template", CellTemplate(model => model.FirstName));
        // Captures the first-name column for AddCollaborator's filter reset and re-sort.
        builder.AddComponentReferenceCapture(17, column => _firstNameColumn = (DataGridColumn<SaasCollaboratorModel>)column);
        builder.CloseComponent();

        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(18);
        builder.AddAttribute(19, "Name", Loc["Email"].Value);
        builder.AddAttribute(20, "IsOrderable", true);
        builder.AddAttribute(21, "IsFilterable", true);
        builder.AddAttribute(22, "PropertyExpression", (Expression<Func<SaasCollaboratorModel, object>>)(model => model.Email));
        builder.AddAttribute(23, "Filter", TextFilter("Email_Search", "Email"));
        builder.AddAttribute(24, "Template", CellTemplate(model => model.Email));
        builder.CloseComponent();

        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(25);
        builder.AddAttribute(26, "Name", Loc["AccountStatus"].Value);
        builder.AddAttribute(27, "IsOrderable", true);
        builder.AddAttribute(28, "IsFilterable", false);
        builder.AddAttribute(29, "PropertyExpression", (Expression<Func<SaasCollaboratorModel, object>>)(model => model.HasValidatedAccount));
        // The status cell gets a "valid" or "invalid" class and a matching localized label from
        // SetAccountStatusText.
        builder.AddAttribute(30, "Template", new RenderFragment<SaasCollaboratorModel>(context => statusBuilder =>
        {
            statusBuilder.OpenElement(0, "div");
            statusBuilder.AddAttribute(1, "class",
                "user-list-name ellipsis datagrid-cell-status " + (context.HasValidatedAccount ? "valid" : "invalid"));
            statusBuilder.AddContent(2, SetAccountStatusText(context.HasValidatedAccount));
            statusBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(31);
        builder.AddAttribute(32, "Name", Loc["AssignedFolderCount"].Value);
        builder.AddAttribute(33, "IsOrderable", true);
        builder.AddAttribute(34, "IsFilterable", false);
        builder.AddAttribute(35, "TextAlignment", FolderCountAlignment);
        builder.AddAttribute(36, "PropertyExpression", (Expression<Func<SaasCollaboratorModel, object>>)(model => model.AssignedFolderCount));
        builder.AddAttribute(37, "Width", "14rem");
        builder.AddAttribute(38, "Template", CellTemplate(model => model.AssignedFolderCount));
        builder.CloseComponent();

        builder.OpenComponent<DataGridColumn<SaasCollaboratorModel>>(39);
        builder.AddAttribute(40, "DisabledDefaultTooltip", true);
        builder.AddAttribute(41, "Name", Loc["Actions"].Value);
        builder.AddAttribute(42, "IsOrderable", false);
        builder.AddAttribute(43, "IsFilterable", true);
        builder.AddAttribute(44, "Width", DatagridHelper.ActionColumnWidth(1));
        // Puts the reset-filter button in the filter row above the action buttons.
        builder.AddAttribute(45, "Filter", new RenderFragment<DataGridColumn<SaasCollaboratorModel>>(_ => RenderResetFilter));
        builder.AddAttribute(46, "Template", new RenderFragment<SaasCollaboratorModel>(RenderActions));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a column's filter input. Both the input and change events go through
    /// OnDataGridValueChangedWithFilterContext, and the displayed value comes from _filterContext
    /// so a reset clears the text.
    /// </summary>
    private RenderFragment<DataGridColumn<SaasCollaboratorModel>> TextFilter(string labelKey, string propertyName)
    {
        return filterContext => builder =>
        {
            builder.OpenComponent<DiscoveryInputText>(0);
            builder.AddAttribute(1, "UseEditForm", false);
            builder.AddAttribute(2, "Label", Loc[labelKey].Value);
            builder.AddAttribute(3, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this,
                value => OnDataGridValueChangedWithFilterContext(filterContext, value, propertyName)));
            builder.AddAttribute(4, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this,
                value => OnDataGridValueChangedWithFilterContext(filterContext, value, propertyName)));
            builder.AddAttribute(5, "Value", _filterContext.CreateValue<string>(propertyName, null));
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this,
                _filterContext.CreateEventCallback<string, string>(propertyName, null)));
            builder.CloseComponent();
        };
    }

    /// <summary>
    /// Wraps a single model value in an ellipsis cell. It is used by the name, email and
    /// folder-count columns.
    /// </summary>
    private static RenderFragment<SaasCollaboratorModel> CellTemplate(Func<SaasCollaboratorModel, object> getValue)
    {
        return context => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user-list-name ellipsis");
            builder.AddContent(2, getValue(context));
            builder.CloseElement();
        };
    }

    /// <summary>
    /// Renders the reset button inside a tooltip. Its disabled state and CSS class both follow
    /// FilterDisabled, and a click calls ResetFilter.
    /// </summary>
    private void RenderResetFilter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(0);
        builder.AddAttribute(1, "ContainerId", DataGridId);
        builder.AddAttribute(2, "TooltipAnchor", new RenderFragment<bool>(_ => anchorBuilder =>
        {
            anchorBuilder.OpenElement(0, "button");
            anchorBuilder.AddAttribute(1, "disabled", FilterDisabled);
            anchorBuilder.AddAttribute(2, "class", CancelFilterClass);
            anchorBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            anchorBuilder.AddContent(4, IconsManager.GetSvg(ResetFilterIcon));
            anchorBuilder.CloseElement();
        }));
        builder.AddAttribute(3, "TooltipContent", new RenderFragment(contentBuilder =>
        {
            contentBuilder.AddContent(0, Loc["ResetFilter"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only rows with a validated account get a details link. For other rows the fragment renders
    /// nothing, which leaves the action cell empty.
    /// </summary>
    private RenderFragment RenderActions(SaasCollaboratorModel context)
    {
        return builder =>
        {
            if (context.HasValidatedAccount)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "grid-btns");
                // The wrapper is keyed by the model's hash code, which helps the diff engine keep
                // each row's action element when rows change.
                builder.SetKey(context.GetHashCode());

                builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(2);
                builder.AddAttribute(3, "ContainerId", DataGridId);
                builder.AddAttribute(4, "TooltipAnchor", new RenderFragment<bool>(_ => anchorBuilder =>
                {
                    anchorBuilder.OpenComponent<TrackedNavLink>(0);
                    // The link targets the details page built from the collaborator's email.
                    anchorBuilder.AddAttribute(1, "href", GetCollaboratorDetailsUrl(context.Email));
                    anchorBuilder.AddAttribute(2, "data-tutorialnav", "show-other-user");
                    anchorBuilder.AddAttribute(3, "ChildContent", new RenderFragment(linkBuilder =>
                    {
                        linkBuilder.OpenComponent<IconComponent>(0);
                        linkBuilder.AddAttribute(1, "Icon", DetailsIcon);
                        linkBuilder.AddAttribute(2, "Size", DetailsIconSize);
                        linkBuilder.CloseComponent();
                    }));
                    anchorBuilder.CloseComponent();
                }));
                builder.AddAttribute(5, "TooltipContent", new RenderFragment(contentBuilder =>
                {
                    contentBuilder.AddContent(0, Loc["CollaboratorDetailTooltip"].Value);
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }
        };
    }

    #endregion
}
