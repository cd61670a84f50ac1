/*
 * Builds the customer grid's five columns in code: company name, software, licence, contract state
 * and actions. Each column is a DataGridColumn<CustomerManagementModel> that gets its header text
 * from Loc, a filter fragment and a per-row cell template. Every filter reads and writes its value
 * through the shared _filterContext under a field key that matches the column's
 * PropertyExpression. Every filter change is passed to OnDataGridValueChangedWithFilterContext. In
 * the software, licence and contract state columns, each cell loops over the row's Detail list and
 * emits one block per detail, so those columns stay aligned line by line.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Extensions;

namespace Discovery.Client.Pages
{
    [Authorize]
    [Authorize("CustomerManagementPolicy")]
    public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
    {
        /// <summary>
        /// Added as a bare, valueless attribute to every element these fragments create, and
        /// embedded in the raw markup rows below, so hand-built elements carry the same marker as
        /// the page's own markup.
        /// </summary>
        private const string CssScope = "b-g8pnntsycu";
        /// <summary>
        /// Raw markup for a blank line. The non-breaking space gives the div a line of height even
        /// though it shows no text.
        /// </summary>
        private const string EmptyRow = "<div " + CssScope + ">&nbsp;</div>";
        /// <summary>
        /// Blank second line with the "second-row" class. It pads cells so that each detail fills
        /// the same two lines as a filled licence cell.
        /// </summary>
        private const string EmptySecondRow = "<div class=\"second-row\" " + CssScope + ">&nbsp;</div>";

        /// <summary>
        /// Columns are opened with sequence numbers 0, 10, 20, 30 and 40, and each one's attributes
        /// count up from there. Every source position therefore has its own fixed number, which
        /// Blazor's diffing relies on. Inside the nested fragments, numbering restarts at 0 because
        /// each one renders into its own builder.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            // Company name
            builder.OpenComponent<DataGridColumn<CustomerManagementModel>>(0);
            // Header text is taken from the localizer at build time.
            builder.AddAttribute(1, "Name", Loc["CompanyNameHeader"].Value);
            builder.AddAttribute(2, "IsOrderable", true);
            builder.AddAttribute(3, "IsFilterable", true);
            // Substring match: typing part of a company name keeps every row whose name contains
            // it.
            builder.AddAttribute(4, "FilterCondition", (Condition?)Condition.Contains);
            builder.AddAttribute(5, "PropertyExpression", (Expression<Func<CustomerManagementModel, object>>)(model => model.CompanyName));
            builder.AddAttribute(6, "Width", "25rem");
            // The grid starts out sorted by this column.
            builder.AddAttribute(7, "IsDefaultSort", true);
            // No accepted-character set is passed, so any text can be typed in this filter.
            builder.AddAttribute(8, "Filter", TextFilter("CompanyNamePlaceholder", "CompanyName", null));
            // Renders one div per row, unlike the per-detail columns, so the name sits on the
            // first line of the row.
            builder.AddAttribute(9, "Template", (RenderFragment<CustomerManagementModel>)(context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "sub-cell");
                cell.AddAttribute(2, CssScope);
                cell.OpenElement(3, "div");
                cell.AddAttribute(4, CssScope);
                cell.AddContent(5, context.CompanyName);
                cell.CloseElement();
                // The inner and outer divs are closed in reverse order of opening.
                cell.CloseElement();
            }));
            builder.CloseComponent();

            // Software
            builder.OpenComponent<DataGridColumn<CustomerManagementModel>>(10);
            builder.AddAttribute(11, "Name", Loc["SoftwareHeader"].Value);
            builder.AddAttribute(12, "IsFilterable", true);
            builder.AddAttribute(13, "FilterCondition", (Condition?)Condition.Contains);
            builder.AddAttribute(14, "PropertyExpression", (Expression<Func<CustomerManagementModel, object>>)(model => model.Software));
            // The grid's default tooltip is turned off for this column; the same is done for the
            // licence, contract state and action columns.
            builder.AddAttribute(15, "DisabledDefaultTooltip", true);
            builder.AddAttribute(16, "Filter", TextFilter("SoftwarePlaceholder", "Software", null));
            builder.AddAttribute(17, "Template", (RenderFragment<CustomerManagementModel>)(context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "sub-cell ellipsis");
                cell.AddAttribute(2, CssScope);
                // One name line plus one blank second line per detail. A row with two details
                // therefore takes four lines, matching the licence column. An empty Detail list
                // leaves only the empty outer div.
                foreach (CustomerManagementDetailModel detail in context.Detail)
                {
                    cell.OpenElement(3, "div");
                    cell.AddAttribute(4, CssScope);
                    cell.AddContent(5, GetSoftwareName(detail.Software));
                    cell.CloseElement();
                    // The same sequence numbers repeat on each loop pass. That is expected,
                    // because numbers identify source positions, not individual elements.
                    cell.AddMarkupContent(6, EmptySecondRow);
                }
                cell.CloseElement();
            }));
            builder.CloseComponent();

            // Licence
            builder.OpenComponent<DataGridColumn<CustomerManagementModel>>(20);
            builder.AddAttribute(21, "Name", Loc["LicenceHeader"].Value);
            builder.AddAttribute(22, "IsFilterable", true);
            // Prefix match: typing "12" matches licence numbers whose text starts with "12", not
            // ones that only contain it.
            builder.AddAttribute(23, "FilterCondition", (Condition?)Condition.StartsWith);
            builder.AddAttribute(24, "PropertyExpression", (Expression<Func<CustomerManagementModel, object>>)(model => model.LicenceNumberAsString));
            builder.AddAttribute(25, "Width", "11rem");
            builder.AddAttribute(26, "DisabledDefaultTooltip", true);
            // Limits typing in the licence filter to digits.
            builder.AddAttribute(27, "Filter", TextFilter("LicencePlaceholder", "LicenceNumberAsString", "0123456789"));
            builder.AddAttribute(28, "Template", (RenderFragment<CustomerManagementModel>)(context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "sub-cell");
                cell.AddAttribute(2, CssScope);
                foreach (CustomerManagementDetailModel detail in context.Detail)
                {
                    // A detail with no software still gets two blank lines, so later details stay
                    // level with their software names.
                    if (string.IsNullOrEmpty(detail.Software))
                    {
                        cell.AddMarkupContent(3, EmptyRow);
                        cell.AddMarkupContent(4, EmptySecondRow);
                    }
                    else
                    {
                        cell.OpenElement(5, "div");
                        cell.AddAttribute(6, CssScope);
                        cell.AddContent(7, detail.LicenceNumber);
                        cell.CloseElement();
                        cell.OpenElement(8, "div");
                        cell.AddAttribute(9, "class", "second-row");
                        cell.AddAttribute(10, CssScope);
                        // The second line shows the result of GetDeskOnlyVersion for the whole
                        // detail, not a single field.
                        cell.AddContent(11, GetDeskOnlyVersion(detail));
                        cell.CloseElement();
                    }
                }
                cell.CloseElement();
            }));
            builder.CloseComponent();

            // Contract state
            builder.OpenComponent<DataGridColumn<CustomerManagementModel>>(30);
            builder.AddAttribute(31, "Name", Loc["ContractStateHeader"].Value);
            builder.AddAttribute(32, "IsFilterable", true);
            // Exact match, since the value comes from a fixed selection list and not free text.
            builder.AddAttribute(33, "FilterCondition", (Condition?)Condition.Equal);
            builder.AddAttribute(34, "PropertyExpression", (Expression<Func<CustomerManagementModel, object>>)(model => model.ContractStateAsString));
            builder.AddAttribute(35, "Width", "13.5rem");
            builder.AddAttribute(36, "DisabledDefaultTooltip", true);
            // A select list replaces the text filter here; its options come from
            // _contractStateDictionary.
            builder.AddAttribute(37, "Filter", (RenderFragment<DataGridColumn<CustomerManagementModel>>)(column => filter =>
            {
                filter.OpenComponent<DiscoveryInputSelect>(0);
                filter.AddAttribute(1, "placeholder", Loc["ContractStatePlaceholder"].Value);
                filter.AddAttribute(2, "Data", _contractStateDictionary);
                // Value and ValueChanged both go through _filterContext under
                // "ContractStateAsString", so the selection survives re-renders and matches the
                // column's PropertyExpression.
                filter.AddAttribute(3, "Value", _filterContext.CreateValue<string>("ContractStateAsString", null));
                filter.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("ContractStateAsString", null)));
                filter.AddAttribute(5, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    value => OnDataGridValueChangedWithFilterContext(column, value, "ContractStateAsString")));
                filter.AddAttribute(6, "focusClass", "list-selected-focus");
                filter.CloseComponent();
            }));
            builder.AddAttribute(38, "Template", (RenderFragment<CustomerManagementModel>)(context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "sub-cell bill-list-payment-mode");
                cell.AddAttribute(2, CssScope);
                foreach (CustomerManagementDetailModel detail in context.Detail)
                {
                    cell.OpenElement(3, "div");
                    // The state's colour class is added after "lonely-row", and the state label
                    // goes inside the div. Each detail gets a single line here instead of the two
                    // used by the other detail columns.
                    cell.AddAttribute(4, "class", "lonely-row " + GetContractStateColor(detail.ContractState));
                    cell.AddAttribute(5, CssScope);
                    cell.AddContent(6, GetContractStateLabel(detail.ContractState));
                    cell.CloseElement();
                }
                cell.CloseElement();
            }));
            builder.CloseComponent();

            // Actions
            builder.OpenComponent<DataGridColumn<CustomerManagementModel>>(40);
            // The action column is not sortable, yet it is marked filterable so that its filter
            // slot can hold the reset button instead of an input.
            builder.AddAttribute(41, "DisabledDefaultTooltip", true);
            builder.AddAttribute(42, "Name", Loc["ActionHeader"].Value);
            builder.AddAttribute(43, "IsOrderable", false);
            builder.AddAttribute(44, "IsFilterable", true);
            builder.AddAttribute(45, "Width", DatagridHelper.ActionColumnWidth(1));
            builder.AddAttribute(46, "Filter", (RenderFragment<DataGridColumn<CustomerManagementModel>>)(column => filter =>
            {
                filter.OpenComponent<Tooltip>(0);
                filter.AddAttribute(1, "ContainerId", DataGridId);
                filter.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(visible => anchor =>
                {
                    anchor.OpenElement(0, "button");
                    // The reset button follows FilterDisabled and CancelFilterClass each time the
                    // filter row renders.
                    anchor.AddAttribute(1, "disabled", FilterDisabled);
                    anchor.AddAttribute(2, "class", CancelFilterClass);
                    // Clicking runs ResetFilterAsync. Creating the callback with this as receiver
                    // lets the component handle the event the way Blazor does for its own
                    // handlers.
                    anchor.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetFilterAsync()));
                    anchor.AddAttribute(4, CssScope);
                    anchor.AddContent(5, IconsManager.GetSvg(Icons.CancelFilter));
                    anchor.CloseElement();
                }));
                filter.AddAttribute(3, "TooltipContent", (RenderFragment)(content =>
                {
                    content.AddContent(0, Loc["ResetFilter"].Value);
                }));
                filter.CloseComponent();
            }));
            // Each row's cell is built by ActionCellContent for that row's model.
            builder.AddAttribute(47, "Template", (RenderFragment<CustomerManagementModel>)(context => ActionCellContent(context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment whose click handler captures this row's model. The eye icon therefore
        /// opens the detail for the row it sits on, not whichever row rendered last.
        /// </summary>
        private RenderFragment ActionCellContent(CustomerManagementModel context) => cell =>
        {
            cell.OpenComponent<Tooltip>(0);
            cell.AddAttribute(1, "ContainerId", DataGridId);
            cell.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(visible => anchor =>
            {
                anchor.OpenComponent<IconComponent>(0);
                anchor.AddAttribute(1, "Icon", Icons.Eye);
                anchor.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => OnShowDetail(context)));
                anchor.CloseComponent();
            }));
            // Tooltip text is read from the localizer when the cell renders.
            cell.AddAttribute(3, "TooltipContent", (RenderFragment)(content => content.AddContent(0, Loc["Show"].Value)));
            cell.CloseComponent();
        };

        /// <summary>
        /// Builds the shared text-filter fragment. labelKey chooses the localized label, and field
        /// is the _filterContext key, which must match the column's PropertyExpression property
        /// name. acceptedChars restricts typing unless it is null.
        /// </summary>
        private RenderFragment<DataGridColumn<CustomerManagementModel>> TextFilter(string labelKey, string field, string acceptedChars) =>
            column => filter =>
            {
                filter.OpenComponent<DiscoveryInputText>(0);
                filter.AddAttribute(1, "UseEditForm", false);
                filter.AddAttribute(2, "Label", Loc[labelKey].Value);
                // When acceptedChars is null, the AcceptedChars attribute is left out entirely, so
                // the input uses its own default.
                if (acceptedChars != null)
                {
                    filter.AddAttribute(3, "AcceptedChars", acceptedChars);
                }
                // Value and ValueChanged are bound to the same field key, so the typed text is
                // stored in _filterContext and read back on the next render.
                filter.AddAttribute(4, "Value", _filterContext.CreateValue<string>(field, null));
                filter.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(field, null)));
                // Both the per-keystroke callback and the committed-change callback call the same
                // handler, so the grid refilters while typing and again when the value is
                // committed.
                filter.AddAttribute(6, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    value => OnDataGridValueChangedWithFilterContext(column, value, field)));
                filter.AddAttribute(7, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    value => OnDataGridValueChangedWithFilterContext(column, value, field)));
                filter.CloseComponent();
            };
    }
}
