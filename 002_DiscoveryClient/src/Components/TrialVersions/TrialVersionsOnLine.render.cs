/*
 * Builds the page's markup by hand with RenderTreeBuilder. BuildRenderTree shows a loader while
 * the view model loads, the page body only when MediaQueries.IsMobile is false, and always the
 * creation modal, so _editModal is captured even when the body is skipped. The body holds the
 * page-size picker, the delete and create buttons, and the data grid. The grid gets its columns,
 * filter inputs, empty state and per-row action buttons from the builders below, which read and
 * write _filterContext and call the handlers in the code-behind. Sequence numbers are fixed for
 * each call site, and regions let nested builders start their own numbering at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.TrialVersions;

public partial class TrialVersionsOnLine
{
    /// <summary>
    /// Converts the localized entry to a string through the implicit conversion. For a key with no
    /// resource, IStringLocalizer returns the key itself.
    /// </summary>
    private string Localized(string key) => Loc[key];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders a head Title component whose value is the localized page title.
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", Localized("TitlePage"));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        // The area's class gains "loaded" once the view model has finished loading.
        builder.AddAttribute(3, "class", "page-loading-area " + LoadedClass);

        if (((IViewModel<TrialVersionsOnLineModel>)ViewModel).IsLoading)
        {
            builder.OpenComponent<Loader>(4);
            builder.CloseComponent();
        }
        else if (!MediaQueries.IsMobile)
        {
            // On a mobile layout neither the loader nor the body is rendered, so no grid is
            // created and _grid is never captured.
            builder.OpenRegion(5);
            BuildPageContent(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();

        // The creation modal is placed outside the loading area, so it exists whether or not the
        // body is shown.
        builder.OpenRegion(6);
        BuildCreateFolderModal(builder);
        builder.CloseRegion();
    }

    private void BuildPageContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sub-content");

        builder.OpenElement(2, "h3");
        builder.AddContent(3, Localized("DemoFolder"));
        builder.CloseElement();

        builder.OpenComponent<Spacer5>(4);
        builder.AddAttribute(5, "Vertical", true);
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "list-header");

        builder.OpenComponent<DataGridPageEntries>(8);
        builder.AddAttribute(9, "Label", Localized("ElementPerPage"));
        // The picker receives the choices recalculated in RemoteDataAsync and the view model's
        // total. Picking a size calls ItemsPerPageChanged, which updates both the view model and
        // the grid.
        builder.AddAttribute(10, "ItemsPerPage", _paginationIntValues);
        builder.AddAttribute(11, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
        builder.AddAttribute(12, "ShowAllPagesSwitch", (bool?)false);
        builder.AddAttribute(13, "ItemsCount", ViewModel.TotalItems);
        builder.CloseComponent();

        builder.OpenComponent<Spacer2>(14);
        builder.AddAttribute(15, "Horizontal", true);
        builder.CloseComponent();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "sub-header");

        builder.OpenElement(18, "div");
        builder.OpenComponent<CallToAction>(19);
        builder.AddAttribute(20, "CtaIcon", (Icons?)Icons.Delete);
        builder.AddAttribute(21, "CtaText", Localized("DeleteVersions"));
        // The lambda selects the parameterless overload, which deletes the deletable selected rows
        // in bulk.
        builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create(this, () => TrialVersionsOnLineDeleteAsync()));
        // Stays disabled until OnSelectionChange sees at least one selected row.
        builder.AddAttribute(23, "disabled", _trialVersionsOnLineDeleteDisabled);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(24, "<div class=\"vertical-separator\"></div>");

        builder.OpenElement(25, "div");
        builder.OpenComponent<CallToAction>(26);
        builder.AddAttribute(27, "CtaIcon", (Icons?)Icons.Add);
        builder.AddAttribute(28, "CtaText", Localized("CreateFolder"));
        builder.AddAttribute(29, "CtaSize", CtaSize.Large);
        // The same handler is used by the empty-state button. It is also run automatically from
        // OnAfterRenderAsync while QueryFrom is set.
        builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create(this, OnTrialVersionsOnLineFolderCreation));
        // Disabled while the view model has no demo articles to offer.
        builder.AddAttribute(31, "disabled", IsCreateFolderDisabled);
        builder.CloseComponent();
        builder.CloseElement();

        // sub-header
        builder.CloseElement();
        // list-header
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.OpenRegion(33);
        BuildDataGrid(builder);
        builder.CloseRegion();
        builder.CloseElement();

        // sub-content
        builder.CloseElement();
    }

    private void BuildDataGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGrid<TrialVersionsOnLineModel>>(0);
        // Every page, sort and filter request the grid makes is served by RemoteDataAsync.
        builder.AddAttribute(1, "RemoteDataProvider", new DataGridRemoteDataProvider<TrialVersionsOnLineModel>(RemoteDataAsync));
        // The options are a static object shared by every instance of this page. They enable
        // selection boxes, remote filtering with a 300 ms timeout, and automatic refresh every 10
        // seconds.
        builder.AddAttribute(2, "Options", _options);
        builder.AddAttribute(3, "id", DataGridId);
        builder.AddAttribute(4, "class", "box-shadow");
        builder.AddAttribute(5, "IdDatagrid", DataGridId);
        // The new page number is ignored; only the scroll to the pagination buttons happens.
        builder.AddAttribute(6, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
        builder.AddAttribute(7, "SelectionChanged", EventCallback.Factory.Create<IEnumerable<TrialVersionsOnLineModel>>(this, OnSelectionChange));
        // Rows that fail CanDeleteFolder cannot be selected, so a bulk selection holds only rows
        // the user may delete.
        builder.AddAttribute(8, "DisableRowPredicate", new Func<TrialVersionsOnLineModel, bool>(CannotSelectFolder));
        builder.AddAttribute(9, "EmptyListTemplate", (RenderFragment)BuildEmptyList);
        builder.AddAttribute(10, "HeaderTemplate", (RenderFragment)BuildGridHeader);
        builder.AddAttribute(11, "ColumnsTemplate", (RenderFragment)BuildColumns);
        // _grid is assigned once the grid has rendered. The delete, reset and refresh handlers all
        // reach the grid through this field.
        builder.AddComponentReferenceCapture(12, value => _grid = (DataGrid<TrialVersionsOnLineModel>)value);
        builder.CloseComponent();
    }

    private void BuildEmptyList(RenderTreeBuilder builder)
    {
        // Nothing is shown while a search is in progress, so the empty message does not flash
        // between a filter change and its results.
        if (OnSearchingDatas)
        {
            return;
        }

        // With an active filter, only a short no-result line is shown. The full empty state with a
        // create button appears only when no filter is set.
        if (!_filterContext.IsEmpty())
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "no-result");
            builder.AddContent(2, Localized("NoResult"));
            builder.CloseElement();
            return;
        }

        // This branch uses sequence numbers 3 onward so they do not overlap with the filtered
        // branch above.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "no-result");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "title");
        builder.OpenElement(7, "span");
        builder.AddContent(8, IconsManager.GetSvg(Icons.SearchOff));
        builder.CloseElement();
        builder.OpenElement(9, "span");
        builder.AddContent(10, Localized("NoResultTitle"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "detail");
        builder.AddContent(13, Localized("NoResultDetail"));
        builder.CloseElement();

        builder.OpenComponent<CallToAction>(14);
        builder.AddAttribute(15, "CtaText", Localized("NoResultButton"));
        builder.AddAttribute(16, "CtaSize", CtaSize.Large);
        builder.AddAttribute(17, "CtaIcon", (Icons?)Icons.Add);
        builder.AddAttribute(18, "CtaIconSize", IconSize.Medium);
        // Starts folder creation through the same handler as the toolbar button.
        builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create(this, OnTrialVersionsOnLineFolderCreation));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildGridHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGridHeader<TrialVersionsOnLineModel>>(0);
        // The header takes its three sort indicators from DatagridHelper.
        builder.AddAttribute(1, "SortNone", DatagridHelper.SortNone);
        builder.AddAttribute(2, "SortAscending", DatagridHelper.SortAscending);
        builder.AddAttribute(3, "SortDescending", DatagridHelper.SortDescending);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        // Software
        builder.OpenComponent<DataGridColumn<TrialVersionsOnLineModel>>(0);
        // Each column uses its own block of sequence numbers (0, 10, 20, 40, 60), so the numbers
        // stay distinct within this builder.
        builder.AddAttribute(1, "Name", Localized("SoftwareHeader"));
        builder.AddAttribute(2, "IsOrderable", true);
        builder.AddAttribute(3, "IsFilterable", true);
        builder.AddAttribute(4, "FilterCondition", (Condition?)Condition.Contains);
        builder.AddAttribute(5, "PropertyExpression", (Expression<Func<TrialVersionsOnLineModel, object>>)(model => model.ApplicationName));
        builder.AddAttribute(6, "DefaultSortDirection", SortDirection.Descending);
        // The text filter binds to the ApplicationName entry in _filterContext and uses the
        // "Contains" condition set above.
        builder.AddAttribute(7, "Filter", TextFilter(nameof(TrialVersionsOnLineModel.ApplicationName), "SoftwarePlaceholder"));
        builder.AddAttribute(8, "Template", (RenderFragment<TrialVersionsOnLineModel>)(folder => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "sub-cell");
            cell.OpenElement(2, "div");
            cell.AddContent(3, folder.ApplicationName);
            cell.CloseElement();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Folder name
        builder.OpenComponent<DataGridColumn<TrialVersionsOnLineModel>>(10);
        builder.AddAttribute(11, "Name", Localized("FolderNameHeader"));
        builder.AddAttribute(12, "IsOrderable", true);
        builder.AddAttribute(13, "IsFilterable", true);
        builder.AddAttribute(14, "FilterCondition", (Condition?)Condition.Contains);
        builder.AddAttribute(15, "PropertyExpression", (Expression<Func<TrialVersionsOnLineModel, object>>)(model => model.FolderName));
        builder.AddAttribute(16, "DefaultSortDirection", SortDirection.Descending);
        builder.AddAttribute(17, "Filter", TextFilter(nameof(TrialVersionsOnLineModel.FolderName), "FolderNamePlaceholder"));
        builder.AddAttribute(18, "Template", (RenderFragment<TrialVersionsOnLineModel>)(folder => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "sub-cell");
            cell.OpenElement(2, "div");
            cell.AddContent(3, folder.FolderName);
            cell.CloseElement();
            // Pending folders get a tag under their name with the text from GetPendingStateString.
            if (FolderHasPendingTask(folder))
            {
                cell.OpenElement(4, "div");
                cell.AddAttribute(5, "class", "datagrid-line-tag");
                cell.AddContent(6, GetPendingStateString(folder));
                cell.CloseElement();
            }
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Start date
        builder.OpenComponent<DataGridColumn<TrialVersionsOnLineModel>>(20);
        builder.AddAttribute(21, "Name", Localized("StartDateHeader"));
        builder.AddAttribute(22, "IsOrderable", true);
        builder.AddAttribute(23, "IsFilterable", true);
        builder.AddAttribute(24, "FilterCondition", (Condition?)Condition.Between);
        // GetFields recognises the date columns by filter keys equal to nameof(StartDateUtc) and
        // nameof(EndDateUtc), the properties these two columns point at.
        builder.AddAttribute(25, "PropertyExpression", (Expression<Func<TrialVersionsOnLineModel, object>>)(model => model.StartDateUtc));
        builder.AddAttribute(26, "Width", "14rem");
        builder.AddAttribute(27, "DefaultSortDirection", SortDirection.Descending);
        // This is the default sort column, matching the StartDateUtc fallback in RemoteDataAsync.
        builder.AddAttribute(28, "IsDefaultSort", true);
        // The From/To property names must equal those GetFields reads. No end-date limit is
        // passed, so the calendar gets no EndDate attribute.
        builder.AddAttribute(29, "Filter", DateFilter("StartDatePlaceholder", "StartStartDateLocal", "StartEndDateLocal", null));
        builder.AddAttribute(30, "Template", (RenderFragment<TrialVersionsOnLineModel>)(folder => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "sub-cell");
            cell.OpenElement(2, "div");
            // Stored in UTC, shown as a short date ("d") in local time using the current culture.
            cell.AddContent(3, folder.StartDateUtc.ToLocalTime().ToString("d"));
            cell.CloseElement();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // End date
        builder.OpenComponent<DataGridColumn<TrialVersionsOnLineModel>>(40);
        builder.AddAttribute(41, "Name", Localized("EndDateHeader"));
        builder.AddAttribute(42, "IsOrderable", true);
        builder.AddAttribute(43, "IsFilterable", true);
        builder.AddAttribute(44, "FilterCondition", (Condition?)Condition.Between);
        builder.AddAttribute(45, "PropertyExpression", (Expression<Func<TrialVersionsOnLineModel, object>>)(model => model.EndDateUtc));
        builder.AddAttribute(46, "Width", "14rem");
        builder.AddAttribute(47, "DefaultSortDirection", SortDirection.Descending);
        // The calendar's EndDate is set to 30 days after the local time at which the columns are
        // built.
        builder.AddAttribute(48, "Filter", DateFilter("EndDatePlaceholder", "EndStartDateLocal", "EndEndDateLocal", DateTime.Now.AddDays(30)));
        builder.AddAttribute(49, "Template", (RenderFragment<TrialVersionsOnLineModel>)(folder => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "sub-cell");
            cell.OpenElement(2, "div");
            // The validity badge from GetTrialVersionValidityDate comes first, followed by the
            // local end date.
            cell.AddContent(3, GetTrialVersionValidityDate(folder));
            cell.OpenElement(4, "span");
            cell.AddContent(5, folder.EndDateUtc.ToLocalTime().ToString("d"));
            cell.CloseElement();
            cell.CloseElement();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Actions
        builder.OpenComponent<DataGridColumn<TrialVersionsOnLineModel>>(60);
        // This column cannot be sorted. It is marked filterable so its filter slot can hold the
        // reset-filter button instead of an input.
        builder.AddAttribute(61, "DisabledDefaultTooltip", true);
        builder.AddAttribute(62, "Name", Localized("ActionHeader"));
        builder.AddAttribute(63, "IsOrderable", false);
        builder.AddAttribute(64, "IsFilterable", true);
        // The width is sized for the two action buttons each row shows.
        builder.AddAttribute(65, "Width", DatagridHelper.ActionColumnWidth(2));
        builder.AddAttribute(66, "Filter", (RenderFragment<DataGridColumn<TrialVersionsOnLineModel>>)(_ => BuildResetFilterButton));
        builder.AddAttribute(67, "Template", (RenderFragment<TrialVersionsOnLineModel>)(folder => cell => BuildFolderActions(cell, folder)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns one filter fragment per column. The EditForm is bound to the view model only to host
    /// the input, and UseEditForm is false.
    /// </summary>
    private RenderFragment<DataGridColumn<TrialVersionsOnLineModel>> TextFilter(string propertyName, string labelKey) =>
        filterContext => form =>
        {
            form.OpenComponent<EditForm>(0);
            form.AddAttribute(1, "Model", ViewModel);
            form.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(_ => input =>
            {
                input.OpenComponent<DiscoveryInputText>(3);
                input.AddAttribute(4, "UseEditForm", false);
                input.AddAttribute(5, "Label", Localized(labelKey));
                // Value and ValueChanged bind the input to the named _filterContext entry. Both
                // input and change events also go through OnDataGridValueChangedWithFilterContext,
                // which stores the value and asks the grid to filter again.
                input.AddAttribute(6, "Value", _filterContext.CreateValue<string>(propertyName, null));
                input.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(propertyName, null)));
                input.AddAttribute(8, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, propertyName)));
                input.AddAttribute(9, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, propertyName)));
                input.CloseComponent();
            }));
            form.CloseComponent();
        };

    /// <summary>
    /// Builds the date-range filter. From and To are bound to their _filterContext entries through
    /// FromChanged and ToChanged. A RangeChanged event then forwards the DateTime[] range to the
    /// grid without going through UpdateFilterContext.
    /// </summary>
    private RenderFragment<DataGridColumn<TrialVersionsOnLineModel>> DateFilter(string labelKey, string fromProperty, string toProperty, DateTime? endDate) =>
        filterContext => form =>
        {
            form.OpenComponent<EditForm>(0);
            form.AddAttribute(1, "Model", ViewModel);
            form.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(_ => input =>
            {
                input.OpenComponent<DiscoveryInputCalendar>(3);
                input.AddAttribute(4, "Label", Localized(labelKey));
                input.AddAttribute(5, "UseEditForm", true);
                // The EndDate attribute is added only when a limit is given, which here is only
                // for the end-date column.
                if (endDate.HasValue)
                {
                    input.AddAttribute(6, "EndDate", endDate.Value);
                }
                input.AddAttribute(7, "RangeChanged", EventCallback.Factory.Create<DateTime[]>(this, range => OnDataGridValueChanged(filterContext, new ChangeEventArgs { Value = range })));
                input.AddAttribute(8, "From", _filterContext.CreateValue<DateTime>(fromProperty, null));
                input.AddAttribute(9, "FromChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>(fromProperty, null)));
                input.AddAttribute(10, "To", _filterContext.CreateValue<DateTime>(toProperty, null));
                input.AddAttribute(11, "ToChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>(toProperty, null)));
                input.CloseComponent();
            }));
            form.CloseComponent();
        };

    /// <summary>
    /// The reset button is disabled when FilterDisabled is true. Its click runs ResetFilter, which
    /// clears _filterContext and reloads the grid.
    /// </summary>
    private void BuildResetFilterButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(0);
        builder.AddAttribute(1, "ContainerId", DataGridId);
        builder.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(_ => anchor =>
        {
            anchor.OpenElement(3, "button");
            anchor.AddAttribute(4, "disabled", FilterDisabled);
            anchor.AddAttribute(5, "class", CancelFilterClass);
            anchor.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            anchor.AddContent(7, IconsManager.GetSvg(Icons.FilterOff));
            anchor.CloseElement();
        }));
        builder.AddAttribute(8, "TooltipContent", (RenderFragment)(content => content.AddContent(9, Localized("ResetFilter"))));
        builder.CloseComponent();
    }

    private void BuildFolderActions(RenderTreeBuilder builder, TrialVersionsOnLineModel folder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-btns");
        // The action block is keyed by the folder's hash code so Blazor matches it to the same row
        // model across re-renders.
        builder.SetKey(folder.GetHashCode());

        if (FolderHasPendingTask(folder))
        {
            // A pending folder shows a refresh button instead of the open button. The two buttons
            // use different sequences (2 and 3), so a change of state swaps them rather than
            // reusing the same one.
            BuildActionButton(builder, 2, Icons.Refresh, null,
                EventCallback.Factory.Create(this, RefreshDataGrid), "Refresh");
        }
        else
        {
            // The open button is disabled unless the user owns the folder and it has not expired.
            BuildActionButton(builder, 3, Icons.OpenInNew, !CanOpenFolder(folder),
                EventCallback.Factory.Create(this, RunTrialVersionApplication), "OpenApplication");
        }

        // The delete button is always present and is disabled when CanDeleteFolder fails.
        BuildActionButton(builder, 4, Icons.Delete, !CanDeleteFolder(folder),
            EventCallback.Factory.Create(this, () => TrialVersionsOnLineDeleteAsync(folder)), "DeleteVersions");

        builder.CloseElement();
    }

    private void BuildActionButton(RenderTreeBuilder builder, int sequence, Icons icon, bool? disabled,
        EventCallback onClick, string tooltipKey)
    {
        // Wrapping each button in a region keyed by the caller's sequence lets the inner numbers
        // restart at 0 for every button.
        builder.OpenRegion(sequence);
        builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(0);
        builder.AddAttribute(1, "ContainerId", DataGridId);
        builder.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(_ => anchor =>
        {
            anchor.OpenComponent<IconComponent>(3);
            anchor.AddAttribute(4, "Icon", icon);
            anchor.AddAttribute(5, "Size", IconSize.Medium);
            // A null disabled value leaves the attribute out, as for the refresh button, so the
            // IconComponent uses its own default.
            if (disabled.HasValue)
            {
                anchor.AddAttribute(6, "Disabled", disabled.Value);
            }
            anchor.AddAttribute(7, "OnClick", onClick);
            anchor.CloseComponent();
        }));
        builder.AddAttribute(8, "TooltipContent", (RenderFragment)(content => content.AddContent(9, Localized(tooltipKey))));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildCreateFolderModal(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddAttribute(1, "Options", _editModalOptions);
        builder.AddAttribute(2, "Content", (RenderFragment<IModalOptions>)(_ => content =>
        {
            content.OpenComponent<TrialVersionsOnLineCreateModalContent>(0);
            // The form receives the offered demo articles, the user's PcfCode and email, and the
            // prospect/customer flag computed once at initialisation.
            content.AddAttribute(1, "AvailableDemoArticles", ViewModel.AvailableDemoArticles);
            content.AddAttribute(2, "PcfCode", UserService.PcfCode);
            content.AddAttribute(3, "UserEmail", UserService.AuthentifiedUser.Email);
            content.AddAttribute(4, "IsProspectOrClient", _isProspectOrClient);
            // The captured form is used by the code-behind for Reset, Refresh, ValidateFormAsync,
            // Model and Country.
            content.AddComponentReferenceCapture(5, value => _trialVersionsOnLineCreateModalContent = (TrialVersionsOnLineCreateModalContent)value);
            content.CloseComponent();
        }));
        builder.AddAttribute(3, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(0);
            buttons.AddAttribute(1, "Text", Localized("Cancel"));
            // Cancel answers the modal with false, so the creation handler only clears the
            // preselection.
            buttons.AddAttribute(2, "Callback", ModalButton.BoolResult(false));
            buttons.CloseComponent();

            buttons.OpenComponent<ModalLoadingButton>(3);
            buttons.AddAttribute(4, "Text", Localized("Confirm"));
            buttons.AddAttribute(5, "LoadingText", Localized("ConfirmLoading"));
            // Confirm is a loading button that calls OnCreateTrialVersionsOnLineAsync. Its
            // CloseModalFunction is the form validation, and it shows the loading text while it
            // waits.
            buttons.AddAttribute(6, "Callback", new ModalButtonCallback(OnCreateTrialVersionsOnLineAsync));
            buttons.AddAttribute(7, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateTrialVersionOnLineFolderCreation));
            buttons.CloseComponent();
        }));
        // The captured modal is what OnTrialVersionsOnLineFolderCreation shows and closes.
        builder.AddComponentReferenceCapture(4, value => _editModal = (Modal)value);
        builder.CloseComponent();
    }
}
