/*
 * Shows the current account's e-learning training courses in a remotely paged data grid, and lets
 * an admin or accounting user assign a course to an active contact through a modal form. The grid
 * calls RemoteDataAsync, which turns the grid's paging, sort and filter state into a
 * PaginateQuery, loads an ElearningModel and stores it so the page-entries selector, loading class
 * and empty-list template can read it. Each row's contact cell chooses between a course-access
 * button, the assigned contact's name or an assign button that opens the modal. The modal edits
 * the shared ElearningAssignementModel: ModalShow fills the course identifiers, the confirm button
 * is wired to Validate and Save, and ModalShow then refreshes the grid and clears the chosen
 * contact. Media-query changes are pushed in by an event subscribed at initialization and removed
 * in Dispose.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Discovery.Client.Components.ElearningManager
{
    public class ElearningManager : ComponentBase, IDisposable
    {
        //PRIVATE
        //PrivateField
        private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
        /// <summary>
        /// Consulted only by BuildEmptyList to decide whether the empty grid shows the catalog call
        /// to action or the plain no-result text.
        /// </summary>
        private readonly FilterContext<TrainingCourseModel> _filterContext = new FilterContext<TrainingCourseModel>();

        /// <summary>
        /// Passed to the grid both as its HTML id and as IdDatagrid, so the two always match.
        /// </summary>
        private const string DataGridId = "elearning-data-grid";

        /// <summary>
        /// Static, so every instance of this component hands the same options object to its grid.
        /// Pagination and filtering are delegated to the server through RemoteDataAsync, and the
        /// page-size list starts from the same defaults as _paginationIntValues.
        /// </summary>
        private static readonly DataGridOptions _options = new()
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

            AllowAutoRefresh = true,
            RefreshElapsedTime = 10,
        };

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree; it stays null while the mobile
        /// layout is shown, because the grid is then not rendered.
        /// </summary>
        private DataGrid<TrainingCourseModel> _grid;
        /// <summary>
        /// Captured in BuildModalContent and used by Validate to reach the form's EditContext.
        /// </summary>
        private EditForm _modalEditForm;

        //PrivateProperties
        [Inject]
        private INavigationService? navigationService { get; set; }

        [Inject]
        private IStringLocalizer<ElearningManager>? Loc { get; set; } = null;

        [Inject]
        private IJSRuntime? JSRuntime { get; set; } = null;

        [Inject]
        private IConfiguration Configuration { get; set; } = null;

        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; } = null;

        [Inject]
        private IElearningService ElearningService { get; set; } = null;

        [Inject]
        private IUserService UserService { get; set; } = null;

        [Inject]
        private IModalService ModalService { get; set; } = null;

        [Inject]
        private ILoginService LoginService { get; set; } = null;

        private MediaQueries MediaQueries { get; set; }
        private ElearningModel Elearning { get; set; }
        /// <summary>
        /// Shared by the modal form, ModalShow, Save and ModalReset; one instance lives for the
        /// component's lifetime and is refilled for each assignment.
        /// </summary>
        public ElearningAssignementModel ElearningAssignementModel { get; } = new ElearningAssignementModel();

        /// <summary>
        /// Elearning stays null until the first RemoteDataAsync call completes, so the page counts
        /// as loading until then.
        /// </summary>
        private bool IsLoading => Elearning == null;
        private string LoadedClass => IsLoading ? string.Empty : "loaded";

        /// <summary>
        /// Inserts the lower-case two-letter UI language into the configured catalog URL template;
        /// with a French UI culture, "fr" replaces the template's first placeholder.
        /// </summary>
        private string GetCoursesUrl => string.Format(Configuration["TrainingCatalogUrl"], System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower());
        /// <summary>
        /// Only admin or accounting users may see the assign button in ContactCell.
        /// </summary>
        private bool IsUserAllowed => UserService.AuthentifiedUser.IsAdmin || UserService.AuthentifiedUser.IsAccounting;
        /// <summary>
        /// Picks the singular text when exactly one premium course is available; for 3 courses the
        /// plural resource is formatted with 3.
        /// </summary>
        private MarkupString GetPremiumCourses => new MarkupString(Elearning?.AvailablePremiumCourse == 1 ? Loc["GetPremiumCoursesOne"] : string.Format(Loc["GetPremiumCoursesMany"], Elearning.AvailablePremiumCourse));
        private MarkupString WithoutContact => new MarkupString(Elearning?.WithoutContact == 1 ? Loc["WithoutContactOne"] : string.Format(Loc["WithoutContactMany"], Elearning.WithoutContact));
        private UserModel[] Users { get; set; }

        /// <summary>
        /// Subscribes before reading the current media queries, so a change arriving in between is
        /// not lost. Also prepares the modal options and stamps the account code onto the
        /// assignment model.
        /// </summary>
        protected override void OnInitialized()
        {
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();
            _modalOptions = new ModalOptions(ModalType.None, Loc["AssignementModalTitle"])
            {
                CssClass = "modal-min-width",
            };
            ElearningAssignementModel.PcfCode = UserService.PcfCode;
        }
        protected override async Task OnInitializedAsync()
        {
            // Loads the account's users once; ModalUsers and the email lookup in ModalShow both
            // rely on this array.
            Users = await LoginService.GetUsers(UserService.PcfCode);
            foreach (var user in Users)
            {
                // Only active users become choices in the modal select, keyed by the string form
                // of their ContactId; Dictionary.Add throws if the same ContactId appears twice.
                if (user.Status == UserStatus.Actif)
                {
                    ModalUsers.Add(user.ContactId.ToString(), user.CompleteName);
                }
            }
        }

        /// <summary>
        /// Raised by the service, outside Blazor's own event handling, so StateHasChanged is needed
        /// to switch between the mobile and desktop layout.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;

            StateHasChanged();
        }

        public void Dispose()
        {
            // Removes the handler so the service no longer holds this component or calls
            // StateHasChanged on it after disposal.
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        #region Datagrid
        /// <summary>
        /// True while a remote load is running; BuildEmptyList renders nothing then, so "no result"
        /// does not flash during loading. An exception from the service leaves it set.
        /// </summary>
        private bool OnSearchingDatas { get; set; }
        private int ItemCount => Elearning?.TotalItems ?? 0;

        private void ItemsPerPageChanged(int itemCount)
        {
            // The null-conditional call makes page-size changes a no-op when no grid has been
            // captured.
            _grid?.ItemsPerPageChanged(itemCount);
        }

        /// <summary>
        /// Called by the grid for each page, sort or filter change. It falls back to sorting by
        /// ArticleLabel, builds the sort and filter lists, loads the page for the current account
        /// and stores it in Elearning. It then recomputes the page-size choices from the total and
        /// re-renders so the header and loading class update before handing the total and rows back
        /// to the grid.
        /// </summary>
        private async Task<DataGridRemotePageResult<TrainingCourseModel>> RemoteDataAsync(int skip, int take, IReadOnlyDictionary<string, DataGridRemoteFilter> filter, string sortedColumn, SortDirection? sortDirection, CancellationToken cancellationToken)
        {
            OnSearchingDatas = true;

            if (string.IsNullOrWhiteSpace(sortedColumn))
            {
                sortedColumn = "ArticleLabel";
            }

            var sortParameters = GetSortParameters(sortedColumn, sortDirection);
            var fields = GetFields(filter);

            var paginateQuery = new PaginateQuery(skip, take, sortParameters, fields);

            Elearning = await ElearningService.GetElearningAsync(UserService.PcfCode, paginateQuery, cancellationToken);
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(Elearning.TotalItems);
            StateHasChanged();

            OnSearchingDatas = false;

            return new DataGridRemotePageResult<TrainingCourseModel>(Elearning.TotalItems, Elearning.TrainingCourses);
        }

        /// <summary>
        /// Works only when the JS runtime is in-process; otherwise the cast gives null and nothing
        /// is scrolled. It asks the page's JS helper to jump instantly to the first ".pagination"
        /// element.
        /// </summary>
        private void ScrollToPaginationButtons()
        {
            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
        }

        /// <summary>
        /// Always returns exactly one sort parameter. Only an explicit Ascending maps to ascending;
        /// null, Descending and any other value map to descending.
        /// </summary>
        private static List<SortParameter> GetSortParameters(string sortedColumn, SortDirection? componentSortDirection)
        {
            List<SortParameter> sortParameters = new();

            ListSortDirection direction = componentSortDirection == null || componentSortDirection == SortDirection.Descending
                ? ListSortDirection.Descending
                : componentSortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;

            sortParameters.Add(new SortParameter(sortedColumn, direction));

            return sortParameters;
        }

        /// <summary>
        /// Turns each grid filter entry into a Field of column name, condition and value; a null
        /// filter dictionary gives an empty list.
        /// </summary>
        private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
        {
            if (filter == null)
                return new List<Field>();

            var fields = new List<Field>();

            foreach (var kvp in filter)
            {
                var colName = kvp.Key;
                var condition = kvp.Value.Condition;
                // The filter value is converted to text and passed through the diacritics helper
                // before being sent to the server.
                var value = StringHelper.RemoveDiacritics(kvp.Value.Value.ToString());
                var filters = new Field(colName, condition, value);

                fields.Add(filters);
            }

            return fields;
        }
        #endregion Datagrid

        #region Modal
        /// <summary>
        /// Built in OnInitialized, since the localized title needs the injected localizer.
        /// </summary>
        private IModalOptions _modalOptions;
        private Modal _modal;

        /// <summary>
        /// Maps the string form of a ContactId to the user's full name; it is the data source of
        /// the modal select, so keys must match the select's string value.
        /// </summary>
        public Dictionary<string, string> ModalUsers { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Stores which course is being assigned and who requests it, then waits for the modal to
        /// close. Only a true ModalBoolResult, which comes from Save, refreshes the grid and shows
        /// a success message naming the email of the chosen contact, found among the loaded users.
        /// The chosen contact is cleared afterwards whatever the outcome.
        /// </summary>
        public async Task ModalShow(int trainingCourseId, string artFormParcoursId)
        {
            ElearningAssignementModel.TierServiceId = trainingCourseId;
            ElearningAssignementModel.ArtFormParcoursId = artFormParcoursId;
            ElearningAssignementModel.EmailAppCall = UserService.CurrentUser.Email;

            var result = await _modal.Show();
            if (result is ModalBoolResult modalResult && (bool)modalResult)
            {
                var email = Users?.FirstOrDefault(f => f.ContactId == ElearningAssignementModel.ContactId)?.Email;
                _grid.UpdateFilterAsync();
                await ModalService.ShowSuccessModal(Loc["AssignementValidatedTitle"], string.Format(Loc["AssignementValidatedText"], email));
            }
            ModalReset();
        }
        /// <summary>
        /// Resets only ContactId; the course identifiers are overwritten by the next ModalShow.
        /// </summary>
        public void ModalReset()
        {
            ElearningAssignementModel.ContactId = 0;
        }
        /// <summary>
        /// Asks the service to record the enrollment and opens the returned link in a new browser
        /// tab; a null link opens nothing.
        /// </summary>
        public async Task RedirectToDocebo(string trainingCourseId)
        {
            var openDeeplink = await ElearningService.SaveEnrollmentAsync(trainingCourseId);
            if (openDeeplink != null)
            {
                await JSRuntime.InvokeVoidAsync("open", openDeeplink, "_blank");
            }
        }

        /// <summary>
        /// Wired as the confirm button's callback; the service's boolean result is wrapped so
        /// ModalShow can test it.
        /// </summary>
        public async Task<IModalResult> Save(IModalOptions options, IModal modal)
        {
            var result = await ElearningService.SaveAssignementAsync(ElearningAssignementModel);
            return new ModalBoolResult(result);
        }

        /// <summary>
        /// Wired as the confirm button's CloseModalFunction. It runs the data-annotation validators
        /// of the modal form and re-renders so validation messages appear.
        /// </summary>
        public Task<bool> Validate(IModalOptions options)
        {
            var result = _modalEditForm.EditContext.Validate();
            StateHasChanged();
            return Task.FromResult(result);
        }
        #endregion Modal

        #region Layout
        /// <summary>
        /// On mobile the outer loading div is rendered empty, with no header and no grid. The modal
        /// is rendered outside that div in both layouts, so ModalShow can always reach it. Sequence
        /// numbers are constant per source position, which Blazor's diffing needs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-loading-area " + LoadedClass);
            if (!MediaQueries.IsMobile)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "sub-content");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "list-header");
                builder.OpenComponent<DataGridPageEntries>(6);
                builder.AddAttribute(7, "Label", Loc["ElementPerPage"].Value);
                builder.AddAttribute(8, "ItemsPerPage", _paginationIntValues);
                builder.AddAttribute(9, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
                builder.AddAttribute(10, "ShowAllPagesSwitch", (bool?)false);
                builder.AddAttribute(11, "ItemsCount", ItemCount);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(12, "div");
                builder.OpenComponent<DataGrid<TrainingCourseModel>>(13);
                builder.AddAttribute(14, "RemoteDataProvider", new DataGridRemoteDataProvider<TrainingCourseModel>(RemoteDataAsync));
                builder.AddAttribute(15, "Options", _options);
                builder.AddAttribute(16, "id", DataGridId);
                builder.AddAttribute(17, "class", "box-shadow");
                builder.AddAttribute(18, "IdDatagrid", DataGridId);
                // Every page change scrolls the page back to the pagination buttons.
                builder.AddAttribute(19, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
                builder.AddAttribute(20, "EmptyListTemplate", (RenderFragment)BuildEmptyList);
                builder.AddAttribute(21, "HeaderTemplate", (RenderFragment)BuildHeader);
                builder.AddAttribute(22, "ColumnsTemplate", (RenderFragment)BuildColumns);
                builder.AddComponentReferenceCapture(23, value => _grid = (DataGrid<TrainingCourseModel>)value);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Modal>(24);
            builder.AddAttribute(25, "Options", _modalOptions);
            // The options passed to the content fragment are ignored; the same form is rendered
            // each time.
            builder.AddAttribute(26, "Content", (RenderFragment<IModalOptions>)(options => BuildModalContent));
            builder.AddAttribute(27, "Buttons", (RenderFragment)BuildModalButtons);
            builder.AddComponentReferenceCapture(28, value => _modal = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Three outcomes: nothing while data is loading, a catalog call to action when no filter
        /// is set, and a short no-result text otherwise.
        /// </summary>
        private void BuildEmptyList(RenderTreeBuilder builder)
        {
            if (OnSearchingDatas)
                return;

            if (_filterContext.IsEmpty())
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "no-result");

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "title");
                builder.OpenElement(4, "span");
                builder.AddContent(5, IconsManager.GetSvg(Icons.SearchOff));
                builder.CloseElement();
                builder.OpenElement(6, "span");
                builder.AddContent(7, Loc["NoResultTitle"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "detail");
                builder.OpenComponent<CallToAction>(10);
                builder.AddAttribute(11, "CtaText", Loc["GetCourses"].Value);
                builder.AddAttribute(12, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
                builder.AddAttribute(13, "CtaSize", CtaSize.Medium);
                builder.AddAttribute(14, "href", GetCoursesUrl);
                builder.AddAttribute(15, "target", "_blank");
                builder.AddAttribute(16, "id", "ElearningManager_TrainingCatalog");
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "no-result");
                builder.AddContent(19, Loc["NoResult"].Value);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Supplies the shared sort icons for the unsorted, ascending and descending header states.
        /// </summary>
        private static void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridHeader<TrainingCourseModel>>(0);
            builder.AddAttribute(1, "SortNone", DatagridHelper.SortNone);
            builder.AddAttribute(2, "SortAscending", DatagridHelper.SortAscending);
            builder.AddAttribute(3, "SortDescending", DatagridHelper.SortDescending);
            builder.CloseComponent();
        }

        /// <summary>
        /// Four columns: course label, validity start, validity end and contact. None can be sorted
        /// or filtered by the user, so RemoteDataAsync's sort falls back to ArticleLabel.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridColumn<TrainingCourseModel>>(0);
            builder.AddAttribute(1, "Name", Loc["TrainingCourseHeader"].Value);
            builder.AddAttribute(2, "IsOrderable", false);
            builder.AddAttribute(3, "IsFilterable", false);
            builder.AddAttribute(4, "PropertyExpression", (Expression<Func<TrainingCourseModel, object>>)(model => model.ArticleLabel));
            builder.AddAttribute(5, "Template", (RenderFragment<TrainingCourseModel>)(context => SubCell(context.ArticleLabel)));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<TrainingCourseModel>>(6);
            builder.AddAttribute(7, "Name", Loc["ValidityStartDateHeader"].Value);
            builder.AddAttribute(8, "IsOrderable", false);
            builder.AddAttribute(9, "IsFilterable", false);
            builder.AddAttribute(10, "PropertyExpression", (Expression<Func<TrainingCourseModel, object>>)(model => model.ValidityStartDate));
            builder.AddAttribute(11, "Width", "10rem");
            // The "d" format gives the current culture's short date pattern.
            builder.AddAttribute(12, "Template", (RenderFragment<TrainingCourseModel>)(context => SubCell($"{context.ValidityStartDate:d}")));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<TrainingCourseModel>>(13);
            builder.AddAttribute(14, "Name", Loc["ValidityEndDateHeader"].Value);
            builder.AddAttribute(15, "IsOrderable", false);
            builder.AddAttribute(16, "IsFilterable", false);
            builder.AddAttribute(17, "PropertyExpression", (Expression<Func<TrainingCourseModel, object>>)(model => model.ValidityEndDate));
            builder.AddAttribute(18, "Width", "10rem");
            builder.AddAttribute(19, "Template", (RenderFragment<TrainingCourseModel>)(context => SubCell($"{context.ValidityEndDate:d}")));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<TrainingCourseModel>>(20);
            builder.AddAttribute(21, "Name", Loc["ContactHeader"].Value);
            builder.AddAttribute(22, "IsOrderable", false);
            builder.AddAttribute(23, "IsFilterable", false);
            builder.AddAttribute(24, "DisabledDefaultTooltip", true);
            builder.AddAttribute(25, "Width", "15rem");
            // The contact column renders interactive content through ContactCell, so the default
            // tooltip is turned off.
            builder.AddAttribute(26, "Template", (RenderFragment<TrainingCourseModel>)ContactCell);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps plain text in the same two-level sub-cell markup used by every text column.
        /// </summary>
        private static RenderFragment SubCell(string text) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sub-cell");
            builder.OpenElement(2, "div");
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// A course counts as valid when both dates are set and the end date is today or later; a
        /// course that ended yesterday shows an empty cell.
        /// </summary>
        private RenderFragment ContactCell(TrainingCourseModel context) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sub-cell");

            var isValid = context.ValidityStartDate != default
                && context.ValidityEndDate != default
                && context.ValidityEndDate.Date >= DateTime.Now.Date;

            if (isValid)
            {
                // A nonzero ContactId means the course is already assigned: the assigned user sees
                // an access button, others see the contact's full name.
                if (context.ContactId != 0)
                {
                    if (UserService.AuthentifiedUser.ContactId == context.ContactId)
                    {
                        // When this configuration check passes, the button calls RedirectToDocebo
                        // with the course's ArtFormParcoursId; otherwise it links to the
                        // configured course URL in a new tab.
                        var useDeeplink = DeliveryHelper.CanDisplayCode(BatchSets.Docebo, Configuration, null);

                        builder.OpenElement(2, "div");
                        builder.AddAttribute(3, "class", "a-btn-wrapper");
                        builder.OpenComponent<CallToAction>(4);
                        builder.AddAttribute(5, "CtaText", Loc["AccessCourse"].Value);
                        builder.AddAttribute(6, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
                        builder.AddAttribute(7, "CtaSize", CtaSize.Small);
                        builder.AddAttribute(8, "CtaIcon", (Icons?)Icons.OpenInNew);
                        builder.AddAttribute(9, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                        if (useDeeplink)
                        {
                            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create(this, () => RedirectToDocebo(context.ArtFormParcoursId)));
                        }
                        else
                        {
                            builder.AddAttribute(11, "href", Configuration["Api360LearningCourseUrl"]);
                            builder.AddAttribute(12, "target", "_blank");
                        }
                        builder.AddAttribute(13, "ButtonLink", false);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(14, "div");
                        builder.AddContent(15, context.ContactFullName);
                        builder.CloseElement();
                    }
                }
                else if (IsUserAllowed && Users?.Length > 0)
                {
                    builder.OpenComponent<CallToAction>(16);
                    builder.AddAttribute(17, "CtaText", Loc["AttachContactToCourse"].Value);
                    builder.AddAttribute(18, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
                    builder.AddAttribute(19, "CtaSize", CtaSize.Small);
                    builder.AddAttribute(20, "CtaIcon", (Icons?)Icons.PersonAdd);
                    builder.AddAttribute(21, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                    builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create(this, () => ModalShow(context.TierServiceId, context.ArtFormParcoursId)));
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        };

        /// <summary>
        /// Wraps the form in an EditForm over the shared assignment model and captures it so
        /// Validate can use its EditContext.
        /// </summary>
        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", ElearningAssignementModel);
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(formContext => BuildModalForm));
            builder.AddComponentReferenceCapture(3, value => _modalEditForm = (EditForm)value);
            builder.CloseComponent();
        }

        private void BuildModalForm(RenderTreeBuilder builder)
        {
            // Makes EditContext.Validate apply the model's data-annotation attributes.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "p");
            // The localized text is rendered as raw HTML, not escaped.
            builder.AddContent(2, new MarkupString(Loc["AssignementModalDescription"].Value));
            builder.CloseElement();

            builder.OpenComponent<Spacer4>(3);
            builder.AddAttribute(4, "Vertical", true);
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.OpenComponent<DiscoveryInputSelect>(6);
            builder.AddAttribute(7, "Data", ModalUsers);
            builder.AddAttribute(8, "placeHolder", Loc["SelectAssigedUser"].Value);
            builder.AddAttribute(9, "SkipCssOverflow", true);
            builder.AddAttribute(10, "class", "standard");
            // The select is bound two-way to StringContactId; ValueExpression ties it to the field
            // the ValidationMessage below reports on.
            builder.AddAttribute(11, "Value", ElearningAssignementModel.StringContactId);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ElearningAssignementModel.StringContactId = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => ElearningAssignementModel.StringContactId));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<Spacer1>(14);
            builder.AddAttribute(15, "Vertical", true);
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(16);
            builder.AddAttribute(17, "For", (Expression<Func<string>>)(() => ElearningAssignementModel.StringContactId));
            builder.CloseComponent();

            builder.OpenComponent<Spacer4>(18);
            builder.AddAttribute(19, "Vertical", true);
            builder.CloseComponent();

            builder.OpenElement(20, "p");
            builder.AddAttribute(21, "class", "p-with-link");
            builder.AddContent(22, new MarkupString(Loc["AssignementModalFooter"].Value));
            builder.CloseElement();
        }

        /// <summary>
        /// Cancel closes with a false result, so ModalShow skips refresh and success. Confirm is
        /// given Validate as its close function and Save as its callback.
        /// </summary>
        private void BuildModalButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalSecondaryButton>(0);
            builder.AddAttribute(1, "Text", Loc["Cancel"].Value);
            builder.AddAttribute(2, "Callback", ModalButton.BoolResult(false));
            builder.CloseComponent();

            builder.OpenComponent<ModalLoadingButton>(3);
            builder.AddAttribute(4, "Text", Loc["Confirm"].Value);
            builder.AddAttribute(5, "LoadingText", Loc["Saving"].Value);
            builder.AddAttribute(6, "Callback", new ModalButtonCallback(Save));
            builder.AddAttribute(7, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(Validate));
            builder.CloseComponent();
        }
        #endregion Layout
    }
}
