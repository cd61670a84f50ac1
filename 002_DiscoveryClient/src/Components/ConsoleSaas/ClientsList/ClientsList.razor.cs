/*
 * Renders the client list page: a data grid whose pages are fetched on demand through the view
 * model, with filter inputs in most columns, sorting, and a modal for associating a client. When
 * the component starts, it builds the management-type labels. It then checks the
 * "CheckTiersIsSaasRvd" policy and stores the answer in IsRvd. IsRvd decides which view-model
 * query fills the grid, which columns are rendered, and whether following a row link also calls
 * SetLicence. The filter inputs and the reset button share one _filterContext. RemoteDataAsync
 * turns the grid's paging, sort and filter state into a PaginateQuery and records the returned
 * total, which drives the page-size control in the header.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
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
using Discovery.Client.Components.ConsoleSaas.ClientsList;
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
using Microsoft.Extensions.Options;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Field = Privivan.Common.Paginate.Field;
using Condition = Privivan.Common.Paginate.Condition;
using SortDirection = Privivan.Blazor.Components.SortDirection;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.Client.Components.ConsoleSaas.ClientsList
{
    /// <summary>
    /// Page component that renders its markup by hand in BuildRenderTree and also supplies
    /// breadcrumb data through IWithBreadcrumbPage.
    /// </summary>
    public class ClientsList : ViewBase<IClientsListViewModel, ClientModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the grid
        /// has rendered once; the per-page and filter handlers forward to it.
        /// </summary>
        private DataGrid<ClientModel> _grid;
        /// <summary>
        /// Used both as the grid's DOM id and as the ContainerId of every tooltip, so the tooltips
        /// are positioned inside the grid element.
        /// </summary>
        private const string DataGridId = "client-data-grid";
        /// <summary>
        /// Added as a bare attribute on each element this component emits, so that scoped
        /// stylesheet rules match them.
        /// </summary>
        private const string CssScope = "b-w0esw6b5h3";
        /// <summary>
        /// Shown as ItemsCount in the page-size control until the first remote page comes back;
        /// after that it holds the server's TotalItems.
        /// </summary>
        private int _totalItem = 1000;
        /// <summary>
        /// The page-size choices offered in the list header; RemoteDataAsync recomputes them from
        /// the latest total.
        /// </summary>
        private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
        /// <summary>
        /// RemoteFiltering sends column filters to RemoteDataAsync instead of applying them in
        /// memory. HidePageEntries hides the grid's own page-size control, because BuildRenderTree
        /// renders DataGridPageEntries in the list header instead.
        /// </summary>
        private readonly DataGridOptions _options = new DataGridOptions
        {
            ItemsPerPage = DatagridHelper.PaginationStartValues,
            IsExtended = true,
            ExtendedRows = true,
            ShowSelectBoxes = false,
            ShowSearchBar = false,
            HidePagination = false,
            PreviousPageLabel = $"<div class=\"material-icons\">keyboard_arrow_left</div>",
            NextPageLabel = $"<div class=\"material-icons\">keyboard_arrow_right</div>",
            ShowHeader = true,
            HidePageEntries = true,
            InlineFilters = true,
            ShowLoader = false,
            RemoteFiltering = true,
            ShowLoaderOnRemoteLoading = true,

        };

        /// <summary>
        /// Maps each FolderManagementType value to its localized label. It is filled in
        /// OnInitialized and read both by the management-type select filter and by that column's
        /// cell text.
        /// </summary>
        private Dictionary<string, string> ManagementType = null;

        /// <summary>
        /// Holds the current value of every filter input, keyed by the names passed in
        /// BuildColumnsTemplate. Its CanReset answer also enables or disables the reset button and
        /// selects the empty-list message.
        /// </summary>
        private FilterContext<ClientModel> _filterContext = new FilterContext<ClientModel>();
        /// <summary>
        /// Adds the "loaded" class to the page wrapper once the view model is no longer loading.
        /// </summary>
        private string LoadedClass => ViewModel.IsLoading ? string.Empty : "loaded";

        /// <summary>
        /// Forwards the page-size choice from the header control to the grid; the null-conditional
        /// makes this a no-op until the grid reference has been captured.
        /// </summary>
        private void ItemsPerPageChanged(int itemCount) => _grid?.ItemsPerPageChanged(itemCount);

        [Inject] private IStringLocalizer<ClientsList> Loc { get; set; }

        [Inject] private IModalService ModalService { get; set; }

        [Inject] public INavigationService NavigationService { get; set; }

        [Inject] private IAuthorizationService AuthorizationService { get; set; }

        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Parameter] public RenderFragment<IModalOptions> AddClientTemplate { get; set; }

        [Parameter] public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }

        /// <summary>
        /// Called from RedirectTo with the row's licence number while IsRvd is true, so it must be
        /// supplied in that mode.
        /// </summary>
        [Parameter] public Action<int> SetLicence { get; set; }

        /// <summary>
        /// Starts false and is set by IsSaasRvd during OnInitializedAsync. It switches the data
        /// source, the licence and management columns, and folder access.
        /// </summary>
        public bool IsRvd { get; set; }

        /// <summary>
        /// True when the filter context has nothing to reset, i.e. no filter value is active.
        /// </summary>
        private bool FilterDisabled => !_filterContext.CanReset();

        /// <summary>
        /// Set when a filter input changes and cleared when RemoteDataAsync returns a non-null
        /// response; while it is true the empty-list template renders nothing.
        /// </summary>
        private bool OnSearchingDatas { get; set; }

        /// <summary>
        /// Adds a pointer-cursor class to the reset button only when there is a filter to clear.
        /// </summary>
        private string CancelFilterClass => FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";

        protected override void OnInitialized()
        {
            // The base call runs first, then the label dictionary is built; it must exist before
            // the first render, because the management-type column indexes it for every row.
            base.OnInitialized();
            ManagementType = new Dictionary<string, string>
            {
                { FolderManagementType.Tous.Value, Loc["AllFileManagement"] },
                { FolderManagementType.Prescripteur.Value, Loc["ExpertFileManagement"] },
                { FolderManagementType.Client.Value, Loc["ClientFileManagement"] },
                { FolderManagementType.Mixte.Value, Loc["MixteFileManagement"] },
            };
        }

        protected override async Task OnInitializedAsync()
        {
            // The breadcrumb is set up before the policy check, so IsRvd is still false at that
            // point.
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
            await IsSaasRvd();
        }

        /// <summary>
        /// Builds the folder-list URL for a client row. It is called while rendering each row's
        /// links, so SetLicence runs as a side effect every time such an href is produced in RVD
        /// mode.
        /// </summary>
        private string RedirectTo(string pcfCode, int licenceNumber)
        {
            if (IsRvd)
                SetLicence(licenceNumber);

            return Discovery.ViewModels.ViewModel.ClientFoldersListViewModel.ViewUrl(pcfCode);
        }

        /// <summary>
        /// Opens the association form in a modal. Its close button first asks for confirmation if
        /// the embedded view model still has changes it could save.
        /// </summary>
        private void OnClientAssociation()
        {
            // The first delegate decides whether closing may proceed. If the modal has no
            // "ViewModel" property, or that property is not an ExpertClientAssociationViewModel,
            // it allows the close. If CanSave reports pending changes, it shows a confirm dialog
            // and returns the user's choice: the exit button gives true and the stay button gives
            // false.
            ModalButton unsavedExitButton = new ModalButton("close", async (options) =>
            {
                if (options.Properties.TryGetValue("ViewModel", out var viewModel))
                {
                    if (viewModel is not ExpertClientAssociationViewModel vm)
                        return true;

                    if (vm.CanSave())
                    {
                        ModalOptions modalOptions = new(ModalType.Confirm,
                            Loc["UnsaveTitle"],
                            new ModalCloseButton(true),
                            new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                            new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));

                        // The confirm dialog's body is a single localized text string rendered
                        // through an inline fragment; the awaited result is read as a typed bool
                        // result.
                        ModalResult<bool> result =
                            await ModalService.ShowModal((RenderFragment<IModalOptions>)(context => builder => builder.AddContent(0, (string)Loc["PreferencesCenterUnsavedPopupText"])), modalOptions) as ModalResult<bool>;
                        return result.TypedState;
                    }
                }
                return true;
            }, async (options, _) =>
            {
                // The second delegate produces the modal result. TypedState is true only when
                // there is nothing left to save; when the view model is absent or of another type,
                // it is true as well.
                if (options.Properties.TryGetValue("ViewModel", out var viewModel) && viewModel is ExpertClientAssociationViewModel vm)
                    return await Task.FromResult(new ModalResult<bool>() { TypedState = !vm.CanSave() });

                return new ModalResult<bool>() { TypedState = true };
            }, "btn-round s cta-3 material-icons close");

            // Mobile layouts get no extra class, while other layouts get "reset-overflow" on the
            // modal.
            ModalService.ShowModal(AddClientTemplate, new ModalOptions(ModalType.Form, Loc["AssociateClient"], unsavedExitButton)
            {
                CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
            });
        }

        /// <summary>
        /// Closes the association modal with a true result, re-renders, then shows a success dialog
        /// with the client's company name formatted into the localized text.
        /// </summary>
        public async Task AssociateClientRequestSent(ClientModel client)
        {
            await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
            StateHasChanged();
            await ModalService.ShowSuccessModal(Loc["AssociationCreatedTitle"], string.Format(Loc["AssociationPopupText"], client.CompanyName));
        }

        /// <summary>
        /// Closes the association modal with a true result and re-renders without showing any
        /// message.
        /// </summary>
        public async Task CancelAssociateClientRequest()
        {
            await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
            StateHasChanged();
        }

        /// <summary>
        /// Evaluates the RVD policy for the current user and re-renders so the columns and data
        /// source follow the new IsRvd value.
        /// </summary>
        public async Task IsSaasRvd()
        {
            IsRvd = await ApplyPolicy("CheckTiersIsSaasRvd");

            StateHasChanged();
        }

        /// <summary>
        /// Folder access is refused only when both IsRvd and the expiry flag are true. For example,
        /// IsRvd=true with an expired service gives false, IsRvd=false with an expired service
        /// gives true, and IsRvd=true without expiry gives true.
        /// </summary>
        public bool CanAccessFolders(bool IsServiceExpired)
        {
            if (!(IsRvd && IsServiceExpired))
                return true;

            return false;
        }

        /// <summary>
        /// Awaits the cascaded authentication state, then asks the authorization service whether
        /// that user satisfies the named policy; only the Succeeded flag is returned.
        /// </summary>
        private async Task<bool> ApplyPolicy(string policyName)
        {
            var res = await authenticationStateTask;
            var user = res.User;
            var authorized = await AuthorizationService.AuthorizeAsync(user, policyName);
            return authorized.Succeeded;
        }

        /// <summary>
        /// Remote data provider called by the grid with its paging window, active filters and sort
        /// state. It builds a PaginateQuery, queries the RVD or the expert endpoint depending on
        /// IsRvd, and updates the header's total and page-size choices from the response.
        /// </summary>
        private async Task<DataGridRemotePageResult<ClientModel>> RemoteDataAsync(int skip, int take, IReadOnlyDictionary<string, DataGridRemoteFilter> filters, string sortedColumn, SortDirection? sortDirection, CancellationToken cancellationToken)
        {
            List<SortParameter> sortParameters = new List<SortParameter>();

            // With no sorted column the query falls back to CompanyName ascending, which matches
            // the default sort declared on the company-name column.
            if (string.IsNullOrEmpty(sortedColumn))
            {
                sortedColumn = "CompanyName";
                sortDirection = SortDirection.Ascending;
            }

            // Any direction other than Ascending, including null when a column is given, becomes
            // Descending. For example, ("LicenceNumberString", Descending) becomes a sort on
            // TiersDto.LicenceNumber, descending.
            sortParameters.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
                sortDirection == SortDirection.Ascending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending));

            List<Field> filterParameters = new();

            // Each grid filter becomes one Field: the property name is mapped to its DTO name, the
            // condition is translated, and the value is sent as its string form.
            foreach (KeyValuePair<string, DataGridRemoteFilter> filter in filters)
            {
                 filterParameters.Add(new Field(ModelPropertyNameToDtoPropertyName(filter.Key), ConvertCondition(filter.Value.Condition), filter.Value.Value.ToString()));
            }

            var request = new PaginateQuery(skip, take, sortParameters, filterParameters);

            var response = IsRvd ? 
                await base.ViewModel.GetRvdClientsListPaginated(request, cancellationToken) : 
                await base.ViewModel.GetExpertClientsListPaginated(request, cancellationToken);

            // A null response yields an empty page with a total of zero. _totalItem, the page-size
            // choices and OnSearchingDatas are left unchanged in that case.
            if (response is null)
                return new DataGridRemotePageResult<ClientModel>(0, new ClientModel[0]);

            var result = new DataGridRemotePageResult<ClientModel>(response.TotalItems, response.Datas);
            // The server total replaces _totalItem and recomputes the page-size choices;
            // StateHasChanged is needed because the page-size control lives outside the grid and
            // would not otherwise pick up the new values.
            _totalItem = result.TotalItems;
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);
            StateHasChanged();

            // Clears the searching flag so the empty-list template can render again once this page
            // is shown.
            OnSearchingDatas = false;

            return result;
        }

        /// <summary>
        /// Hands a filter input's new value to the grid, which uses it for its remote filtering;
        /// _grid must already be captured.
        /// </summary>
        private async Task OnDataGridValueChanged(DataGridColumn<ClientModel> filterContext, ChangeEventArgs value)
        {
            await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
        }

        /// <summary>
        /// Marks a search as in progress and records the value in the shared filter context before
        /// the grid reloads, so the empty-list template stays blank and the reset button state is
        /// current during the request.
        /// </summary>
        private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<ClientModel> filterContext,
            ChangeEventArgs value, string propertyName)
        {
            OnSearchingDatas = true;
            UpdateFilterContext(value, propertyName);
            await OnDataGridValueChanged(filterContext, value);
        }

        /// <summary>
        /// String values pass through DatagridHelper.GetValueChangedFromString with their type; any
        /// other value, including null (whose type is null, so the string case does not match), is
        /// stored as is.
        /// </summary>
        private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
        {
            var valueType = value.Value?.GetType();
            object convertedValue = valueType switch
            {
                _ when valueType == typeof(string) => DatagridHelper.GetValueChangedFromString(valueType, value.Value as string),
                _ => value.Value
            };
            _filterContext.SetValue(propertyName, convertedValue);
        }
        /// <summary>
        /// Clears every value in the shared filter context; the reset button in the actions column
        /// calls this.
        /// </summary>
        public void ResetFilter()
        {
            _filterContext.Reset();
        }

        /// <summary>
        /// Translates a grid column or filter key into the property name the server query expects.
        /// Both LicenceNumber and LicenceNumberString map to TiersDto.LicenceNumber, CompanyName
        /// maps to TiersDto.CompanyName, and every other name, listed or not, passes through
        /// unchanged.
        /// </summary>
        private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
        {
            return modelPropertyName switch
            {
                nameof(ClientModel.CompanyName) => nameof(Discovery.Dto.Models.TiersDto.CompanyName),
                nameof(ClientModel.PcfCode) => nameof(ClientModel.PcfCode),
                nameof(ClientModel.ManagementType) => nameof(ClientModel.ManagementType),
                nameof(ClientModel.ExpertCompanyName) => nameof(ClientModel.ExpertCompanyName),
                nameof(ClientModel.LicenceNumber) or nameof(ClientModel.LicenceNumberString) => nameof(Discovery.Dto.Models.TiersDto.LicenceNumber),
                _ => modelPropertyName,
            };
        }

        /// <summary>
        /// Maps the component library's filter condition to the paginate query's condition of the
        /// same name; any value not listed falls back to Contains.
        /// </summary>
        private static Condition ConvertCondition(Privivan.Blazor.Components.Condition condition)
        {
            return condition switch
            {
                Privivan.Blazor.Components.Condition.Contains => Condition.Contains,
                Privivan.Blazor.Components.Condition.DoesNotContains => Condition.DoesNotContains,
                Privivan.Blazor.Components.Condition.EndsWith => Condition.EndsWith,
                Privivan.Blazor.Components.Condition.EqualsCondition => Condition.EqualsCondition,
                Privivan.Blazor.Components.Condition.GreaterThan => Condition.GreaterThan,
                Privivan.Blazor.Components.Condition.GreaterThanOrEqualTo => Condition.GreaterThanOrEqualTo,
                Privivan.Blazor.Components.Condition.LessThan => Condition.LessThan,
                Privivan.Blazor.Components.Condition.LessThanOrEqualTo => Condition.LessThanOrEqualTo,
                Privivan.Blazor.Components.Condition.NotEquals => Condition.NotEquals,
                Privivan.Blazor.Components.Condition.StartsWith => Condition.StartsWith,
                _ => Condition.Contains
            };
        }

        /// <summary>
        /// Breadcrumb data for IWithBreadcrumbPage: the page URL, its localized title, and the
        /// pages it may be reached from, yielded in the order SaasConsole then Home.
        /// </summary>
        public Task<string> Url => Task.FromResult(PageUrls.ExpertClientsList);
        public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.SaasConsole;
                yield return PageUrls.Home;
            }
        }

        /// <summary>
        /// Builds the page by hand. The sequence numbers passed to the builder identify source
        /// positions for Blazor's diffing, so each call site keeps a fixed number that is unique in
        /// this component. While the view model is loading, only a loader is shown inside the
        /// wrapper.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-loading-area client-list-page " + LoadedClass);
            builder.AddAttribute(2, CssScope);
            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "sub-content");
                builder.AddAttribute(6, CssScope);
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "discovery-input-with-country");
                builder.AddAttribute(9, CssScope);
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "list-header");
                builder.AddAttribute(12, CssScope);
                // Page-size control rendered outside the grid and bound to the values
                // RemoteDataAsync keeps up to date; its change event is routed to the grid through
                // ItemsPerPageChanged.
                builder.OpenComponent<DataGridPageEntries>(13);
                builder.AddAttribute(14, "Label", (string)Loc["ElementPerPage"]);
                builder.AddAttribute(15, "ItemsPerPage", _paginationIntValues);
                builder.AddAttribute(16, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
                builder.AddAttribute(17, "ShowAllPagesSwitch", (bool?)false);
                builder.AddAttribute(18, "ItemsCount", _totalItem);
                builder.CloseComponent();
                builder.AddMarkupContent(19, "\n");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, CssScope);
                // The association call-to-action appears only for users in the Admin role who also
                // satisfy the CheckTiersIsSaasExpert policy; no fallback content is rendered for
                // anyone else.
                builder.OpenComponent<AuthorizeView>(22);
                builder.AddAttribute(23, "Roles", Profile.Admin.ToString());
                builder.AddAttribute(24, "Authorized", (RenderFragment<AuthenticationState>)(context => roleBuilder =>
                {
                    roleBuilder.OpenComponent<AuthorizeView>(25);
                    roleBuilder.AddAttribute(26, "Policy", "CheckTiersIsSaasExpert");
                    roleBuilder.AddAttribute(27, "Authorized", (RenderFragment<AuthenticationState>)(expert => expertBuilder =>
                    {
                        expertBuilder.OpenComponent<Privivan.Blazor.Components.CallToAction.CallToAction>(28);
                        expertBuilder.AddAttribute(29, "CtaIcon", (Icons?)Icons.PersonAdd);
                        expertBuilder.AddAttribute(30, "CtaText", (string)Loc["AssociatePrivivanClient"]);
                        expertBuilder.AddAttribute(31, "CtaSize", CtaSize.Small);
                        expertBuilder.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, OnClientAssociation));
                        expertBuilder.CloseComponent();
                    }));
                    roleBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(33, "\n");
                builder.OpenComponent<Spacer4>(34);
                builder.AddAttribute(35, "Vertical", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, CssScope);
                // The grid gets RemoteDataAsync as its data source, plus four templates built by
                // the methods below. The component reference capture stores the instance in _grid
                // for the page-size and filter handlers.
                builder.OpenComponent<DataGrid<ClientModel>>(39);
                builder.AddAttribute(40, "RemoteDataProvider", new DataGridRemoteDataProvider<ClientModel>(RemoteDataAsync));
                builder.AddAttribute(41, "Options", _options);
                builder.AddAttribute(42, "id", DataGridId);
                builder.AddAttribute(43, "class", "box-shadow");
                builder.AddAttribute(44, "IdDatagrid", DataGridId);
                builder.AddAttribute(45, "EmptyListTemplate", (RenderFragment)BuildEmptyListTemplate);
                builder.AddAttribute(94, "OverlayTemplate", (RenderFragment)BuildOverlayTemplate);
                builder.AddAttribute(100, "HeaderTemplate", (RenderFragment)BuildHeaderTemplate);
                builder.AddAttribute(105, "ColumnsTemplate", (RenderFragment)BuildColumnsTemplate);
                builder.AddComponentReferenceCapture(223, component => _grid = (DataGrid<ClientModel>)component);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Content the grid shows when a page has no rows. It renders nothing while a filter search
        /// is pending. When a filter is active, it shows a plain no-result message. Otherwise the
        /// message depends on the user's role and policies.
        /// </summary>
        private void BuildEmptyListTemplate(RenderTreeBuilder builder)
        {
            if (OnSearchingDatas)
                return;

            if (!FilterDisabled)
            {
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "no-result");
                builder.AddAttribute(92, CssScope);
                builder.AddContent(93, (string)Loc["NoResult"]);
                builder.CloseElement();
                return;
            }

            // With no filter active, only Admin users see a message. Those who satisfy
            // CheckTiersIsSaasExpertOrSaasRvd get the expert and/or RVD blocks below (both can
            // appear if both inner policies pass). Admins who do not satisfy it get the plain
            // no-result text.
            builder.OpenComponent<AuthorizeView>(46);
            builder.AddAttribute(47, "Roles", Profile.Admin.ToString());
            builder.AddAttribute(48, "Authorized", (RenderFragment<AuthenticationState>)(context => roleBuilder =>
            {
                roleBuilder.OpenComponent<AuthorizeView>(49);
                roleBuilder.AddAttribute(50, "Policy", "CheckTiersIsSaasExpertOrSaasRvd");
                roleBuilder.AddAttribute(51, "Authorized", (RenderFragment<AuthenticationState>)(expertOrRvd => policyBuilder =>
                {
                    policyBuilder.OpenComponent<AuthorizeView>(52);
                    policyBuilder.AddAttribute(53, "Policy", "CheckTiersIsSaasExpert");
                    policyBuilder.AddAttribute(54, "Authorized", (RenderFragment<AuthenticationState>)(expert => expertBuilder =>
                    {
                        expertBuilder.OpenElement(55, "div");
                        expertBuilder.AddAttribute(56, "class", "no-result");
                        expertBuilder.AddAttribute(57, CssScope);
                        expertBuilder.OpenElement(58, "span");
                        expertBuilder.AddAttribute(59, CssScope);
                        expertBuilder.AddContent(60, (string)Loc["AssociateClientMessage"]);
                        expertBuilder.CloseElement();
                        expertBuilder.AddMarkupContent(61, "\n");
                        expertBuilder.OpenComponent<Spacer3>(62);
                        expertBuilder.AddAttribute(63, "Vertical", true);
                        expertBuilder.CloseComponent();
                        expertBuilder.AddMarkupContent(64, "\n");
                        expertBuilder.OpenElement(65, "button");
                        expertBuilder.AddAttribute(66, "class", "btn-2 cta s deactivable icon-left");
                        // Same association modal as the header call-to-action, opened from the
                        // empty-list prompt.
                        expertBuilder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClientAssociation));
                        expertBuilder.AddAttribute(68, CssScope);
                        expertBuilder.OpenElement(69, "span");
                        expertBuilder.AddAttribute(70, "class", "material-icons");
                        expertBuilder.AddAttribute(71, CssScope);
                        expertBuilder.AddContent(72, IconsManager.GetSvg(Icons.PersonAdd));
                        expertBuilder.CloseElement();
                        expertBuilder.AddMarkupContent(73, "\n");
                        expertBuilder.OpenElement(74, "span");
                        expertBuilder.AddAttribute(75, CssScope);
                        expertBuilder.AddContent(76, (string)Loc["AssociatePrivivanClient"]);
                        expertBuilder.CloseElement();
                        expertBuilder.CloseElement();
                        expertBuilder.CloseElement();
                    }));
                    policyBuilder.CloseComponent();
                    policyBuilder.AddMarkupContent(77, "\n");
                    policyBuilder.OpenComponent<AuthorizeView>(78);
                    policyBuilder.AddAttribute(79, "Policy", "CheckTiersIsSaasRvd");
                    policyBuilder.AddAttribute(80, "Authorized", (RenderFragment<AuthenticationState>)(rvd => rvdBuilder =>
                    {
                        rvdBuilder.OpenElement(81, "div");
                        rvdBuilder.AddAttribute(82, "class", "no-result text-center");
                        rvdBuilder.AddAttribute(83, CssScope);
                        // Rendered as a MarkupString, so the localized text is inserted as HTML
                        // rather than escaped.
                        rvdBuilder.AddContent(84, new MarkupString(Loc["NoSilverClients"]));
                        rvdBuilder.CloseElement();
                    }));
                    policyBuilder.CloseComponent();
                }));
                roleBuilder.AddAttribute(85, "NotAuthorized", (RenderFragment<AuthenticationState>)(expertOrRvd => noPolicyBuilder =>
                {
                    noPolicyBuilder.OpenElement(86, "div");
                    noPolicyBuilder.AddAttribute(87, "class", "no-result");
                    noPolicyBuilder.AddAttribute(88, CssScope);
                    noPolicyBuilder.AddContent(89, (string)Loc["NoResult"]);
                    noPolicyBuilder.CloseElement();
                }));
                roleBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Overlay shown over the grid while it loads; stopping click propagation keeps clicks on
        /// the overlay from reaching the elements beneath it.
        /// </summary>
        private void BuildOverlayTemplate(RenderTreeBuilder builder)
        {
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "datagrid-loading-overlay");
            builder.AddEventStopPropagationAttribute(97, "onclick", true);
            builder.AddAttribute(98, CssScope);
            builder.OpenComponent<Loader>(99);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Grid header with the sort icons shared through DatagridHelper.
        /// </summary>
        private void BuildHeaderTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridHeader<ClientModel>>(101);
            builder.AddAttribute(102, "SortNone", DatagridHelper.SortNone);
            builder.AddAttribute(103, "SortAscending", DatagridHelper.SortAscending);
            builder.AddAttribute(104, "SortDescending", DatagridHelper.SortDescending);
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines the grid columns. The licence column appears only in RVD mode. The company-name
        /// column always appears. The expert-company and management-type columns appear only
        /// outside RVD mode, and the actions column always appears.
        /// </summary>
        private void BuildColumnsTemplate(RenderTreeBuilder builder)
        {
            // Licence column: it filters with Contains on the licence string and shows an expiry
            // tag when the client's RVD service has expired.
            if (IsRvd)
            {
                builder.OpenComponent<DataGridColumn<ClientModel>>(106);
                builder.AddAttribute(107, "Name", (string)Loc["LicenceNumber"]);
                builder.AddAttribute(108, "IsOrderable", true);
                builder.AddAttribute(109, "IsFilterable", true);
                builder.AddAttribute(110, "PropertyExpression", (Expression<Func<ClientModel, object>>)(model => model.LicenceNumberString));
                builder.AddAttribute(111, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Contains);
                builder.AddAttribute(112, "Filter", (RenderFragment<DataGridColumn<ClientModel>>)(filterContext => filterBuilder =>
                {
                    filterBuilder.OpenComponent<DiscoveryInputText>(113);
                    filterBuilder.AddAttribute(114, "UseEditForm", false);
                    filterBuilder.AddAttribute(115, "Label", (string)Loc["LicenceNumberPlaceHolder"]);
                    // The input and change events write to the filter context under different
                    // keys, while the input's displayed value is read back from the
                    // "FilterLicenceNumber" key.
                    filterBuilder.AddAttribute(116, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "LicenceNumberString")));
                    filterBuilder.AddAttribute(117, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "FilterLicenceNumber")));
                    filterBuilder.AddAttribute(118, "Value", _filterContext.CreateValue<string>("FilterLicenceNumber", null));
                    filterBuilder.AddAttribute(119, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("FilterLicenceNumber", null)));
                    filterBuilder.CloseComponent();
                }));
                builder.AddAttribute(120, "Template", (RenderFragment<ClientModel>)(context => templateBuilder =>
                {
                    templateBuilder.OpenComponent<TrackedNavLink>(121);
                    templateBuilder.AddAttribute(122, "ChildContent", (RenderFragment)(linkBuilder =>
                    {
                        linkBuilder.OpenElement(123, "div");
                        linkBuilder.AddAttribute(124, "class", "user-list-name");
                        linkBuilder.AddAttribute(125, CssScope);
                        linkBuilder.AddContent(126, context.LicenceNumberString);
                        linkBuilder.CloseElement();
                        if (context.HasClientRvdServiceExpired)
                        {
                            linkBuilder.OpenElement(127, "a");
                            linkBuilder.AddAttribute(128, "class", "datagrid-line-tag");
                            linkBuilder.AddAttribute(129, CssScope);
                            linkBuilder.AddContent(130, (string)Loc["ExpiredClientService"]);
                            linkBuilder.CloseElement();
                        }
                    }));
                    templateBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Company-name column, marked as the default sort in ascending order to match the
            // fallback in RemoteDataAsync. Its cell links to the client's folders through
            // RedirectTo.
            builder.OpenComponent<DataGridColumn<ClientModel>>(131);
            builder.AddAttribute(132, "Name", (string)Loc["CompanyName"]);
            builder.AddAttribute(133, "IsOrderable", true);
            builder.AddAttribute(134, "IsFilterable", true);
            builder.AddAttribute(135, "PropertyExpression", (Expression<Func<ClientModel, object>>)(model => model.CompanyName));
            builder.AddAttribute(136, "IsDefaultSort", true);
            builder.AddAttribute(137, "DefaultSortDirection", SortDirection.Ascending);
            builder.AddAttribute(138, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Contains);
            builder.AddAttribute(139, "Filter", (RenderFragment<DataGridColumn<ClientModel>>)(filterContext => filterBuilder =>
            {
                filterBuilder.OpenComponent<DiscoveryInputText>(140);
                filterBuilder.AddAttribute(141, "UseEditForm", false);
                filterBuilder.AddAttribute(142, "Label", (string)Loc["CompanyNamePlaceHolder"]);
                filterBuilder.AddAttribute(143, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "CompanyName")));
                filterBuilder.AddAttribute(144, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "CompanyName")));
                filterBuilder.AddAttribute(145, "Value", _filterContext.CreateValue<string>("CompanyName", null));
                filterBuilder.AddAttribute(146, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("CompanyName", null)));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(147, "Template", (RenderFragment<ClientModel>)(context => templateBuilder =>
            {
                templateBuilder.OpenComponent<TrackedNavLink>(148);
                templateBuilder.AddAttribute(149, "href", RedirectTo(context.PcfCode, context.LicenceNumber));
                templateBuilder.AddAttribute(150, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.OpenElement(151, "div");
                    linkBuilder.AddAttribute(152, "class", "user-list-name");
                    linkBuilder.AddAttribute(153, CssScope);
                    linkBuilder.AddContent(154, context.CompanyName);
                    linkBuilder.CloseElement();
                }));
                templateBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            if (!IsRvd)
            {
                // The expert company column is added only when the view model's ExpertTiersType is
                // exactly "PRI" or "XPRI".
                if (ViewModel.ExpertTiersType == "PRI" || ViewModel.ExpertTiersType == "XPRI")
                {
                    builder.OpenComponent<DataGridColumn<ClientModel>>(155);
                    builder.AddAttribute(156, "Name", (string)Loc["ExpertCompanyName"]);
                    builder.AddAttribute(157, "IsOrderable", true);
                    builder.AddAttribute(158, "IsFilterable", true);
                    builder.AddAttribute(159, "PropertyExpression", (Expression<Func<ClientModel, object>>)(model => model.ExpertCompanyName));
                    builder.AddAttribute(160, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Contains);
                    builder.AddAttribute(161, "Filter", (RenderFragment<DataGridColumn<ClientModel>>)(filterContext => filterBuilder =>
                    {
                        filterBuilder.OpenComponent<DiscoveryInputText>(162);
                        filterBuilder.AddAttribute(163, "UseEditForm", false);
                        filterBuilder.AddAttribute(164, "Label", (string)Loc["ExpertCompanyNamePlaceHolder"]);
                        filterBuilder.AddAttribute(165, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "ExpertCompanyName")));
                        filterBuilder.AddAttribute(166, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "ExpertCompanyName")));
                        filterBuilder.AddAttribute(167, "Value", _filterContext.CreateValue<string>("ExpertCompanyName", null));
                        filterBuilder.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("ExpertCompanyName", null)));
                        filterBuilder.CloseComponent();
                    }));
                    builder.AddAttribute(169, "Template", (RenderFragment<ClientModel>)(context => templateBuilder =>
                    {
                        templateBuilder.OpenElement(170, "div");
                        templateBuilder.AddAttribute(171, "class", "user-list-name");
                        templateBuilder.AddAttribute(172, CssScope);
                        templateBuilder.AddContent(173, context.ExpertCompanyName);
                        templateBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                // Management-type column with a select filter fed by the ManagementType
                // dictionary; it sets no FilterCondition of its own.
                builder.OpenComponent<DataGridColumn<ClientModel>>(174);
                builder.AddAttribute(175, "Name", (string)Loc["ManagementType"]);
                builder.AddAttribute(176, "IsOrderable", true);
                builder.AddAttribute(177, "IsFilterable", true);
                builder.AddAttribute(178, "PropertyExpression", (Expression<Func<ClientModel, object>>)(model => model.ManagementType));
                builder.AddAttribute(179, "Filter", (RenderFragment<DataGridColumn<ClientModel>>)(filterContext => filterBuilder =>
                {
                    filterBuilder.OpenComponent<DiscoveryInputSelect>(180);
                    filterBuilder.AddAttribute(181, "placeholder", (string)Loc["StatusPlaceHolder"]);
                    filterBuilder.AddAttribute(182, "Data", (IReadOnlyDictionary<string, string>)ManagementType);
                    filterBuilder.AddAttribute(183, "Value", _filterContext.CreateValue<string>("ManagementType", null));
                    filterBuilder.AddAttribute(184, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "ManagementType")));
                    filterBuilder.CloseComponent();
                }));
                builder.AddAttribute(185, "Template", (RenderFragment<ClientModel>)(context => templateBuilder =>
                {
                    templateBuilder.OpenElement(186, "div");
                    templateBuilder.AddAttribute(187, "class", "user-list-name");
                    templateBuilder.AddAttribute(188, CssScope);
                    // The label is read through the dictionary indexer, so each row's
                    // ManagementType has to be one of the four keys built in OnInitialized.
                    templateBuilder.AddContent(189, ManagementType[context.ManagementType]);
                    templateBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Actions column: it cannot be sorted, its filter cell holds the reset-filters button,
            // and each row cell holds the link to that client's folders.
            builder.OpenComponent<DataGridColumn<ClientModel>>(190);
            builder.AddAttribute(191, "DisabledDefaultTooltip", true);
            builder.AddAttribute(192, "Name", (string)Loc["Actions"]);
            builder.AddAttribute(193, "IsOrderable", false);
            builder.AddAttribute(194, "IsFilterable", true);
            builder.AddAttribute(195, "Width", "6rem");
            builder.AddAttribute(196, "Filter", (RenderFragment<DataGridColumn<ClientModel>>)(filterContext => filterBuilder =>
            {
                filterBuilder.OpenComponent<Privivan.Blazor.Components.Tooltip>(197);
                filterBuilder.AddAttribute(198, "ContainerId", DataGridId);
                filterBuilder.AddAttribute(199, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => anchorBuilder =>
                {
                    anchorBuilder.OpenElement(200, "button");
                    // The button is disabled and loses its pointer class whenever the filter
                    // context has nothing to reset.
                    anchorBuilder.AddAttribute(201, "disabled", FilterDisabled);
                    anchorBuilder.AddAttribute(202, "class", CancelFilterClass);
                    anchorBuilder.AddAttribute(203, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
                    anchorBuilder.AddAttribute(204, CssScope);
                    anchorBuilder.AddContent(205, IconsManager.GetSvg(Icons.FilterAltOff));
                    anchorBuilder.CloseElement();
                }));
                filterBuilder.AddAttribute(206, "TooltipContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(207, (string)Loc["ResetFilter"])));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(208, "Template", (RenderFragment<ClientModel>)(context => templateBuilder =>
            {
                templateBuilder.OpenElement(209, "div");
                templateBuilder.AddAttribute(210, "class", "grid-btns");
                templateBuilder.AddAttribute(211, CssScope);
                // Keys each row's button container by the model's hash code, so Blazor's diff
                // keeps the element tied to that row across re-renders.
                templateBuilder.SetKey(context.GetHashCode());
                templateBuilder.OpenComponent<Privivan.Blazor.Components.Tooltip>(212);
                templateBuilder.AddAttribute(213, "ContainerId", DataGridId);
                templateBuilder.AddAttribute(214, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => anchorBuilder =>
                {
                    // The arrow link is rendered only when CanAccessFolders allows it; for an RVD
                    // user whose client service has expired, the tooltip has no anchor.
                    if (CanAccessFolders(context.HasClientRvdServiceExpired))
                    {
                        anchorBuilder.OpenComponent<TrackedNavLink>(215);
                        anchorBuilder.AddAttribute(216, "href", RedirectTo(context.PcfCode, context.LicenceNumber));
                        anchorBuilder.AddAttribute(217, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.OpenComponent<IconComponent>(218);
                            linkBuilder.AddAttribute(219, "Icon", Icons.ArrowForward);
                            linkBuilder.AddAttribute(220, "Size", IconSize.Medium);
                            linkBuilder.CloseComponent();
                        }));
                        anchorBuilder.CloseComponent();
                    }
                }));
                templateBuilder.AddAttribute(221, "TooltipContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(222, (string)Loc["ShowUserTooltip"])));
                templateBuilder.CloseComponent();
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

    }
}
