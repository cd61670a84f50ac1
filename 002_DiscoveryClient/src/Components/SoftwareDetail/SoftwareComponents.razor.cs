/*
 * Shows the downloadable components of one software license, as a paged DataGrid on desktop and as
 * a list of cards with a "show more" button on mobile. SetParametersAsync copies the license from
 * the MySoftwareAndServicesModel parameter into the view model, which then serves pages of
 * components both to RemoteDataAsync for the grid and to UpdateSoftwareComponentMobileList for the
 * cards. IsLoading chooses between a full-area loader and the real content. The markup is built by
 * hand in BuildRenderTree and its helper methods, each using its own range of sequence numbers.
 */
using System.Linq.Expressions;

using Discovery.BusinessLogic.Models;
using Discovery.ViewModels.ViewModel;

using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;

using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.SoftwareDetail
{
    /// <summary>
    /// ViewModel and MediaQueries are inherited members; the screen-size flags in MediaQueries
    /// decide both the loading rule and which layout is rendered.
    /// </summary>
    public class SoftwareComponents : ViewBase<ISoftwareComponentViewModel, SoftwareComponentModel>
    {
        #region private properties

        /// <summary>
        /// Starts from the helper's start values and is recomputed from the total item count after
        /// every grid fetch in RemoteDataAsync.
        /// </summary>
        private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
        /// <summary>
        /// The grid fetches remotely with its own pagination, search bar, inline filters and row
        /// selection turned off; the first entry of ItemsPerPage seeds the view model's page size
        /// in OnInitialized.
        /// </summary>
        private readonly DataGridOptions _options = new()
        {
            IsExtended = true,
            ExtendedRows = true,
            ShowSelectBoxes = false,
            DisableRowSelection = true,
            ShowSearchBar = false,
            HidePagination = true,
            ItemsPerPage = DatagridHelper.PaginationStartValues,
            PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
            NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
            ShowHeader = true,
            HidePageEntries = true,
            InlineFilters = false,
            ShowLoader = false,
            RemoteFiltering = true,
            MaxPaginationElement = 5,
            ShowLoaderOnRemoteLoading = true,
            RemoteFilteringMillisecondTimeout = 300,
        };
        /// <summary>
        /// Filled by the reference capture in BuildDesktopGrid, so it stays null until the desktop
        /// grid has rendered once.
        /// </summary>
        private DataGrid<SoftwareComponentModel> _componentGrid;
        /// <summary>
        /// Used both as the grid's element id and as the container id of the download tooltips, so
        /// the tooltips are placed inside the grid.
        /// </summary>
        private const string DataGridId = "software-components-data-grid";
        /// <summary>
        /// Added as an attribute to every rendered element so that the scoped stylesheet's
        /// selectors, which use this attribute, apply to them.
        /// </summary>
        private const string CssScope = "b-277iz2w11k";
        /// <summary>
        /// Used to handle the loader showing when searching datas
        /// </summary>
        private bool OnSearchingDatas { get; set; }
        /// <summary>
        /// Empty while more components remain and "hidden" once all are loaded; until the first
        /// mobile load it is null, and the class string then just ends in a space.
        /// </summary>
        private string _showMoreComponentHiddenClass;
        /// <summary>
        /// Page size of each mobile fetch, so "show more" loads five components at a time.
        /// </summary>
        private int _takeComponentNumber = 5;
        /// <summary>
        /// Null means the mobile list has not been loaded yet, which IsLoading treats as still
        /// loading on mobile.
        /// </summary>
        private List<SoftwareComponentModel> _componentMobileList;
        #endregion

        #region public properties

        /// <summary>
        /// Supplies the License copied into the view model on every parameter update.
        /// </summary>
        [Parameter]
        public SoftwaresAndServicesModel MySoftwareAndServicesModel { get; set; }
        [Inject]
        private IStringLocalizer<SoftwareInfo> Loc { get; set; }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is true when MediaQueries is null, when on
        /// mobile with no list loaded yet, or when on desktop while the view model is loading. For
        /// example, on mobile with a loaded list it is false even if ViewModel.IsLoading is true.
        /// </summary>
        private bool IsLoading =>
                MediaQueries is null
                || MediaQueries.IsMobile
                && _componentMobileList is null
                || MediaQueries is not null
                && MediaQueries.IsDesktop
                && ViewModel!.IsLoading;
        #endregion

        #region initialization

        /// <summary>
        /// At first initialization the grid has not been captured yet, so the page size normally
        /// falls back to the first pagination start value.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (ViewModel is not null)
            {
                ViewModel.ItemsPerPage = _componentGrid?.ItemsPerPage ?? _options.ItemsPerPage.First();
            }
        }

        /// <summary>
        /// Reads MySoftwareAndServicesModel and MediaQueries without null checks, so both must be
        /// set once ViewModel exists. The null check on _componentMobileList loads the first mobile
        /// page only once, not on every parameter update, and StateHasChanged re-renders with the
        /// loaded list.
        /// </summary>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            await base.SetParametersAsync(parameters);
            if(ViewModel is not null) 
            {
                ViewModel.License = MySoftwareAndServicesModel.License;
                if (MediaQueries.IsMobile && _componentMobileList == null)
                {
                    await UpdateSoftwareComponentMobileList();
                }
                StateHasChanged();
            }
        }
        #endregion

        #region high order functions

        /// <summary>
        /// Returns a task of <see cref="SoftwareComponentModel"/> list to the <see cref="DataGrid{TItem}"/> given a [skip] (how many elements we want to skip) and a [take] (how many datas we want to take)
        /// </summary>
        private async Task<DataGridRemotePageResult<SoftwareComponentModel>> RemoteDataAsync(
           int skip,
         int take,
         IReadOnlyDictionary<string, DataGridRemoteFilter> filter,
         string sortedColumn,
         SortDirection? sortDirection,
         CancellationToken cancellationToken)
        {
            // While this flag is set, BuildEmptyList renders nothing, so the "no components" text
            // does not flash during a fetch.
            OnSearchingDatas = true;
            // The column the grid passes is ignored: sorting is always by component name, and only
            // the direction comes from the grid. The filter argument is not forwarded either; an
            // empty value is passed instead.
            sortedColumn = nameof(SoftwareComponentModel.ComponentName);
            var result = await ViewModel?.GetComponentsAsync(skip, take, sortedColumn, sortDirection, new(), cancellationToken);
            // Pagination choices follow the real total, for example after a fetch reporting a
            // different TotalItems.
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(result.TotalItems);
            StateHasChanged();
            OnSearchingDatas = false;
            // The grid gets the overall total for its page count and only this page's items to
            // display.
            return new DataGridRemotePageResult<SoftwareComponentModel>(result.TotalItems, result.Datas);
        }

        /// <summary>
        /// The next page starts at the number of items the view model already holds, so with 5 held
        /// and 12 in total it asks for skip 5, take 5; the returned list replaces
        /// _componentMobileList. The button's class is then worked out again: with 10 held out of
        /// 12 it stays visible, with 12 out of 12 it gets "hidden".
        /// </summary>
        private async Task UpdateSoftwareComponentMobileList()
        {
            if (ViewModel.Count() == 0 || ViewModel.Count() < ViewModel.TotalItems)
            {
                _componentMobileList = await ViewModel.GetComponentsAsync(ViewModel.Count(), _takeComponentNumber);
            }
            _showMoreComponentHiddenClass = ViewModel.Count() < ViewModel.TotalItems ? string.Empty : "hidden";
        }

        /// <summary>
        /// Being async void, this handler counts as a plain Action for the EventCallback, which
        /// returns before the fetch finishes; the explicit StateHasChanged after the await is what
        /// shows the new cards.
        /// </summary>
        private async void MoreSoftwareComponent()
        {
            await UpdateSoftwareComponentMobileList();
            StateHasChanged();
        }
        #endregion

        #region rendering

        /// <summary>
        /// The loader branch returns early, so the component's own markup appears only once
        /// IsLoading is false; the layout is chosen again on every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsLoading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "page-loading-area");
                builder.AddAttribute(2, CssScope);
                builder.OpenComponent<Loader>(3);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "software-component");
            builder.AddAttribute(6, CssScope);
            if (MediaQueries.IsMobile)
            {
                BuildMobileList(builder);
            }
            else
            {
                BuildDesktopGrid(builder);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing until the first mobile page has arrived.
        /// </summary>
        private void BuildMobileList(RenderTreeBuilder builder)
        {
            if (_componentMobileList is null)
            {
                return;
            }

            // Every card reuses the same sequence numbers, so when the list changes, cards are
            // matched up by position.
            for (var index = 0; index < _componentMobileList.Count; index++)
            {
                var component = _componentMobileList[index];
                // Every card gets a bottom margin except the last one.
                var marginClass = index < _componentMobileList.Count - 1 ? "data-card-mb" : "";

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "data-card " + marginClass);
                builder.AddAttribute(12, CssScope);

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "label-caps");
                builder.AddAttribute(15, CssScope);
                builder.AddContent(16, Loc["GridColumnNameComponentName"].Value);
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "component-name");
                builder.AddAttribute(19, CssScope);
                builder.AddContent(20, component.ComponentName);
                builder.OpenComponent<CallToAction>(21);
                builder.AddAttribute(22, "CtaIcon", (Icons?)Icons.Download);
                builder.AddAttribute(23, "CtaIconSize", IconSize.Medium);
                builder.AddAttribute(24, "CtaSize", CtaSize.Medium);
                builder.AddAttribute(25, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                builder.AddAttribute(26, "CtaStyle", (CtaStyle?)CtaStyle.Tertiary);
                builder.AddAttribute(27, "CtaIconPosition", CtaIconPosition.Left);
                // The download button links straight to the component's installer URL.
                builder.AddAttribute(28, "href", component.InstallerUrl);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "component-size");
                builder.AddAttribute(31, CssScope);
                builder.AddContent(32, Loc["GridColumnNameComponentSize"].Value);
                builder.OpenElement(33, "span");
                builder.AddAttribute(34, CssScope);
                builder.AddContent(35, component.ComponentSizeString);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // The button is always rendered and is hidden only through the class from
            // UpdateSoftwareComponentMobileList.
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "show-more-component " + _showMoreComponentHiddenClass);
            builder.AddAttribute(38, CssScope);
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "btn-2 cta-2");
            // The callback is bound to this component, so the click takes part in the component's
            // event handling.
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MoreSoftwareComponent));
            builder.AddAttribute(42, CssScope);
            builder.AddContent(43, Loc["ShowMoreComponent"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The grid calls RemoteDataAsync whenever it needs a page; the templates are plain render
        /// methods of this class cast to RenderFragment.
        /// </summary>
        private void BuildDesktopGrid(RenderTreeBuilder builder)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "header");
            builder.AddAttribute(52, CssScope);
            builder.AddContent(53, Loc["SoftwareComponentHeader"].Value);
            builder.CloseElement();

            builder.OpenComponent<DataGrid<SoftwareComponentModel>>(54);
            builder.AddAttribute(55, "RemoteDataProvider", new DataGridRemoteDataProvider<SoftwareComponentModel>(RemoteDataAsync));
            builder.AddAttribute(56, "Options", _options);
            builder.AddAttribute(57, "id", DataGridId);
            builder.AddAttribute(58, "class", "box-shadow");
            builder.AddAttribute(59, "IdDatagrid", DataGridId);
            builder.AddAttribute(60, "EmptyListTemplate", (RenderFragment)BuildEmptyList);
            builder.AddAttribute(61, "OverlayTemplate", (RenderFragment)BuildOverlay);
            builder.AddAttribute(62, "HeaderTemplate", (RenderFragment)BuildHeader);
            builder.AddAttribute(63, "ColumnsTemplate", (RenderFragment)BuildColumns);
            // Keeps the grid instance so that OnInitialized can read its page size later.
            builder.AddComponentReferenceCapture(64, grid => _componentGrid = (DataGrid<SoftwareComponentModel>)grid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Suppressed while a fetch is in progress so an empty grid shows the text only once the
        /// result is known.
        /// </summary>
        private void BuildEmptyList(RenderTreeBuilder builder)
        {
            if (OnSearchingDatas)
            {
                return;
            }

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "no-result");
            builder.AddAttribute(72, CssScope);
            builder.AddContent(73, Loc["NoComponents"].Value);
            builder.CloseElement();
        }

        /// <summary>
        /// Clicks on the loading overlay do not bubble up to parent elements.
        /// </summary>
        private void BuildOverlay(RenderTreeBuilder builder)
        {
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "datagrid-loading-overlay");
            builder.AddEventStopPropagationAttribute(82, "onclick", true);
            builder.AddAttribute(83, CssScope);
            builder.OpenComponent<Loader>(84);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Supplies the helper's icons for the unsorted, ascending and descending states.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridHeader<SoftwareComponentModel>>(90);
            builder.AddAttribute(91, "SortNone", DatagridHelper.SortNone);
            builder.AddAttribute(92, "SortAscending", DatagridHelper.SortAscending);
            builder.AddAttribute(93, "SortDescending", DatagridHelper.SortDescending);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders three columns: name, size and download. The name column is the default sort,
        /// descending, although no column lets the user change the order.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridColumn<SoftwareComponentModel>>(100);
            builder.AddAttribute(101, "Width", "24rem");
            builder.AddAttribute(102, "Name", Loc["GridColumnNameComponentName"].Value);
            builder.AddAttribute(103, "IsOrderable", false);
            builder.AddAttribute(104, "IsFilterable", false);
            builder.AddAttribute(105, "PropertyExpression", (Expression<Func<SoftwareComponentModel, object>>)(model => model.ComponentName));
            builder.AddAttribute(106, "DefaultSortDirection", SortDirection.Descending);
            builder.AddAttribute(107, "IsDefaultSort", true);
            builder.AddAttribute(108, "Template", (RenderFragment<SoftwareComponentModel>)(context => cell => BuildTextCell(cell, context.ComponentName)));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareComponentModel>>(110);
            builder.AddAttribute(111, "Width", "10rem");
            builder.AddAttribute(112, "Name", Loc["GridColumnNameComponentSize"].Value);
            builder.AddAttribute(113, "IsOrderable", false);
            builder.AddAttribute(114, "IsFilterable", false);
            // Keeps the numeric ComponentSize as the column's property while the cell shows the
            // formatted ComponentSizeString.
            builder.AddAttribute(115, "PropertyExpression", (Expression<Func<SoftwareComponentModel, object>>)(model => model.ComponentSize));
            builder.AddAttribute(116, "Template", (RenderFragment<SoftwareComponentModel>)(context => cell => BuildTextCell(cell, context.ComponentSizeString)));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareComponentModel>>(120);
            builder.AddAttribute(121, "TextAlignment", Alignment.Center);
            builder.AddAttribute(122, "Name", string.Empty);
            builder.AddAttribute(123, "IsOrderable", false);
            builder.AddAttribute(124, "IsFilterable", false);
            // The download column supplies its own tooltip in BuildDownloadCell, so the grid's
            // default one is turned off.
            builder.AddAttribute(125, "DisabledDefaultTooltip", true);
            builder.AddAttribute(126, "Template", (RenderFragment<SoftwareComponentModel>)(context => cell => BuildDownloadCell(cell, context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared by the name and size columns; it wraps the text in a scoped inner div inside a
        /// sub-cell div.
        /// </summary>
        private void BuildTextCell(RenderTreeBuilder builder, string text)
        {
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "sub-cell");
            builder.AddAttribute(132, CssScope);
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, CssScope);
            builder.AddContent(135, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the download button in a tooltip placed inside the grid's container, with the
        /// localized "Download" text as its content; the button links to the component's installer
        /// URL.
        /// </summary>
        private void BuildDownloadCell(RenderTreeBuilder builder, SoftwareComponentModel component)
        {
            builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(140);
            builder.AddAttribute(141, "ContainerId", DataGridId);
            builder.AddAttribute(142, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => anchor =>
            {
                anchor.OpenComponent<CallToAction>(143);
                anchor.AddAttribute(144, "CtaIcon", (Icons?)Icons.Download);
                anchor.AddAttribute(145, "CtaIconSize", IconSize.Medium);
                anchor.AddAttribute(146, "CtaSize", CtaSize.Medium);
                anchor.AddAttribute(147, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                anchor.AddAttribute(148, "CtaStyle", (CtaStyle?)CtaStyle.Tertiary);
                anchor.AddAttribute(149, "CtaIconPosition", CtaIconPosition.Left);
                anchor.AddAttribute(150, "DisabledHoverStyle", true);
                anchor.AddAttribute(151, "href", component.InstallerUrl);
                anchor.CloseComponent();
            }));
            builder.AddAttribute(152, "TooltipContent", (RenderFragment)(content => content.AddContent(153, Loc["Download"].Value)));
            builder.CloseComponent();
        }
        #endregion
    }
}
