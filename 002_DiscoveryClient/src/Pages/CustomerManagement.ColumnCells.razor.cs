/*
 * Builds the render fragments for a customer list data grid: filter inputs in the column headers,
 * cells for each row, a reset-filter button with a tooltip, a per-row action button and two modal
 * bodies. Every filter input reads its value from, and writes back through, the shared
 * `_filterContext` under a model property name, and routes its input and change events to
 * `OnDataGridValueChangedWithFilterContext` with the column. Each row cell loops over the model's
 * `Detail` list, so each detail entry lines up across the columns. Elements built by hand here get
 * the `CssScope` attribute so that scoped styles apply to them. Labels come from `Loc`.
 */
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.LocalStorage;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.Inputs;
using Fluxor;
using Privivan.Authentification.Dtos;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Instances;
using Discovery.Client.Components.Modals;
using System.Security.Claims;
using Privivan.Blazor.Components;
using Discovery.ViewModels;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Privivan.Blazor.Components.Popup;
using Privivan.WebApi.Si.Dto;
using Microsoft.AspNetCore.Components.Web;
using Discovery.Client.Components.Clients;
using Privivan.Common.Paginate;
using Discovery.Dto;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "CustomerManagementPolicy")]
[Route("/clients/liste")]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
    /// <summary>
    /// Added as a valueless attribute on each element built below. Markup emitted through
    /// `RenderTreeBuilder` by hand gets no scope attribute of its own, and without it the
    /// component's scoped CSS selectors would not match these elements.
    /// </summary>
    private const string CssScope = "b-g8pnntsycu";

    /// <summary>
    /// Header filter for company name. The value comes from `_filterContext` under the
    /// `CompanyName` key, and edits are written back under the same key. Both the input event and
    /// the change event then call `OnDataGridValueChangedWithFilterContext` with this column, so
    /// filtering runs while typing and again on commit.
    /// </summary>
    private RenderFragment ClientCompanyNameColumn(DataGridColumn<CustomerManagementModel> colFilterContext) => builder =>
    {
        builder.OpenComponent<DiscoveryInputText>(0);
        builder.AddAttribute(1, "UseEditForm", false);
        builder.AddAttribute(2, "Label", (string)Loc["CompanyNamePlaceholder"]);
        builder.AddAttribute(3, "Value", _filterContext.CreateValue<string>(nameof(CustomerManagementModel.CompanyName)));
        builder.AddAttribute(4, "ValueChanged",
            EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(CustomerManagementModel.CompanyName))));
        builder.AddAttribute(5, "OnInputCallBack",
            EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.CompanyName))));
        builder.AddAttribute(6, "OnChangeCallBack",
            EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.CompanyName))));
        builder.CloseComponent();
    };

    /// <summary>
    /// Same pattern as the company name filter, but keyed on `Software`, so the grid filters on
    /// that property instead.
    /// </summary>
    private RenderFragment ClientSoftwareColumn(DataGridColumn<CustomerManagementModel> colFilterContext)
        => builder =>
        {
            builder.OpenComponent<DiscoveryInputText>(0);
            builder.AddAttribute(1, "UseEditForm", false);
            builder.AddAttribute(2, "Label", (string)Loc["SoftwarePlaceholder"]);
            builder.AddAttribute(3, "Value", _filterContext.CreateValue<string>(nameof(CustomerManagementModel.Software)));
            builder.AddAttribute(4, "ValueChanged",
                EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(CustomerManagementModel.Software))));
            builder.AddAttribute(5, "OnInputCallBack",
                EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.Software))));
            builder.AddAttribute(6, "OnChangeCallBack",
                EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.Software))));
            builder.CloseComponent();
        };

    /// <summary>
    /// Each detail entry yields two stacked rows: the software name and a blank `second-row`. This
    /// matches the two rows per detail in the licence cell, so entries line up horizontally. An
    /// empty `Detail` list yields just the empty outer div.
    /// </summary>
    private RenderFragment ClientSoftwaresCell(CustomerManagementModel context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sub-cell ellipsis");
        builder.AddAttribute(2, CssScope);
        // Sequence numbers repeat on each loop pass, which Blazor's diffing expects for repeated
        // content.
        foreach (var detail in context.Detail)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, GetSoftwareName(detail.Software));
            builder.CloseElement();
            // A non-breaking space gives the filler row a line height. Without it, the row would
            // collapse and the following entries would drift out of line with the licence column.
            builder.AddMarkupContent(6, $"<div class=\"second-row\" {CssScope}>&nbsp;</div>");
        }
        builder.CloseElement();
    };

    /// <summary>
    /// The licence filter is keyed on `LicenceNumberAsString` rather than on a numeric property, so
    /// the shared string-based filter context can hold it. Input is limited to the digits passed in
    /// `AcceptedChars`.
    /// </summary>
    private RenderFragment ClientLicenceNumberColumn(DataGridColumn<CustomerManagementModel> colFilterContext) => builder =>
    {
        builder.OpenComponent<DiscoveryInputText>(0);
        builder.AddAttribute(1, "UseEditForm", false);
        builder.AddAttribute(2, "Label", (string)Loc["LicencePlaceholder"]);
        builder.AddAttribute(3, "AcceptedChars", "0123456789");
        builder.AddAttribute(4, "Value", _filterContext.CreateValue<string>(nameof(CustomerManagementModel.LicenceNumberAsString)));
        builder.AddAttribute(5, "ValueChanged",
            EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(CustomerManagementModel.LicenceNumberAsString))));
        builder.AddAttribute(6, "OnInputCallBack",
            EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.LicenceNumberAsString))));
        builder.AddAttribute(7, "OnChangeCallBack",
            EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.LicenceNumberAsString))));
        builder.CloseComponent();
    };

    /// <summary>
    /// Renders two rows per detail: the licence number on top and the value from
    /// `GetDeskOnlyVersion` in the `second-row`. Keeping two rows per detail keeps the row count
    /// per detail equal to the software cell's.
    /// </summary>
    private RenderFragment ClientLicenceAndDeskVersionNumberColumnCell(CustomerManagementModel context)
        => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sub-cell");
            builder.AddAttribute(2, CssScope);
            foreach (CustomerManagementDetailModel detail in context.Detail)
            {
                // Details without a software name get two blank rows instead of a licence. The two
                // branches use separate sequence numbers (3–4 and 5–11), so the diff can tell them
                // apart when a detail switches branch.
                if (String.IsNullOrEmpty(detail.Software))
                {
                    // The &nbsp; gives the empty div a line height, so the blank row keeps its
                    // place.
                    builder.AddMarkupContent(3, $"<div {CssScope}>&nbsp;</div>");
                    builder.AddMarkupContent(4, $"<div class=\"second-row\" {CssScope}>&nbsp;</div>");
                }
                else
                {
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, CssScope);
                    builder.AddContent(7, detail.LicenceNumber);
                    builder.CloseElement();
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "second-row");
                    builder.AddAttribute(10, CssScope);
                    builder.AddContent(11, GetDeskOnlyVersion(detail));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        };

    /// <summary>
    /// Drop-down filter whose options come from `_contractStateDictionary`. The selected value is
    /// stored under `ContractStateAsString`. Only `OnChange` triggers filtering here, since a
    /// select has no typing stage.
    /// </summary>
    private RenderFragment ClientContractStateColumn(DataGridColumn<CustomerManagementModel> colFilterContext) => builder =>
    {
        builder.OpenComponent<DiscoveryInputSelect>(0);
        builder.AddAttribute(1, "placeholder", (string)Loc["ContractStatePlaceholder"]);
        builder.AddAttribute(2, "Data", _contractStateDictionary);
        builder.AddAttribute(3, "Value", _filterContext.CreateValue<string>(nameof(CustomerManagementModel.ContractStateAsString)));
        builder.AddAttribute(4, "ValueChanged",
            EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(CustomerManagementModel.ContractStateAsString))));
        builder.AddAttribute(5, "OnChange",
            EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs value) => await OnDataGridValueChangedWithFilterContext(colFilterContext, value, nameof(CustomerManagementModel.ContractStateAsString))));
        builder.AddAttribute(6, "focusClass", "list-selected-focus");
        builder.CloseComponent();
    };

    /// <summary>
    /// One row per detail (`lonely-row`), coloured by contract state. Each detail takes a single
    /// row here rather than the two used in the other cells.
    /// </summary>
    private RenderFragment ClientContractStateCell(CustomerManagementModel context)
        => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sub-cell bill-list-payment-mode");
            builder.AddAttribute(2, CssScope);
            foreach (var detail in context.Detail)
            {
                builder.OpenElement(3, "div");
                // The class list joins a fixed class with the result of `GetContractStateColor`.
                // For example, a returned value of `c` gives `lonely-row c`.
                builder.AddAttribute(4, "class", "lonely-row " + GetContractStateColor(detail.ContractState));
                builder.AddAttribute(5, CssScope);
                builder.AddContent(6, GetContractStateLabel(detail.ContractState));
                builder.CloseElement();
            }
            builder.CloseElement();
        };

    /// <summary>
    /// A close-icon button that resets all filters through `ResetFilterAsync`, wrapped in a
    /// `Tooltip` placed inside the grid's container (`DataGridId`). `FilterDisabled` and
    /// `CancelFilterClass` are read each time the fragment renders, so the button's state follows
    /// the current filter state.
    /// </summary>
    private RenderFragment FilterActionIcon(DataGridColumn<CustomerManagementModel> filterContext) => builder =>
    {
        builder.OpenComponent<Tooltip>(0);
        builder.AddAttribute(1, "ContainerId", DataGridId);
        // The `bool` argument passed to the anchor fragment is not used. Sequence numbers restart
        // at 0 because this is a separate fragment with its own builder.
        builder.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(context => anchorBuilder =>
        {
            anchorBuilder.OpenElement(0, "button");
            anchorBuilder.AddAttribute(1, "disabled", FilterDisabled);
            anchorBuilder.AddAttribute(2, "class", CancelFilterClass);
            anchorBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ResetFilterAsync()));
            anchorBuilder.AddAttribute(4, CssScope);
            anchorBuilder.AddContent(5, IconsManager.GetSvg(Icons.Close));
            anchorBuilder.CloseElement();
        }));
        builder.AddAttribute(3, "TooltipContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(0, (string)Loc["ResetFilter"]);
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Per-row action button that opens the detail view for the row.
    /// </summary>
    private RenderFragment ActionColumn(CustomerManagementModel context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "action-container");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "button");
        // The lambda captures this row's model, so each button opens its own customer.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowClientDetail(context)));
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, (string)Loc["Show"]);
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Modal body that passes `_blockupdateClients` to `DownloadProhibitionModalContent`. The modal
    /// options argument is not used.
    /// </summary>
    private RenderFragment DownloadProhibitionModalContent(IModalOptions context) => builder =>
    {
        builder.OpenComponent<DownloadProhibitionModalContent>(0);
        builder.AddAttribute(1, "BlockupdateClients", _blockupdateClients);
        builder.CloseComponent();
    };

    /// <summary>
    /// Modal body that lists the companies and licences held in
    /// `_detachCustomerCompanyNamesAndLicenses`, rendered through `CustomerDetachmentModalContent`.
    /// </summary>
    private RenderFragment SoftwareDownloadProhibitionModalContent(IModalOptions _)
    => builder =>
    {
        builder.OpenComponent<CustomerDetachmentModalContent>(0);
        builder.AddAttribute(1, "CompanyNamesAndLicenses", _detachCustomerCompanyNamesAndLicenses);
        // Keeps a reference to the rendered instance in `_detachCustomerModalContent`, so page
        // code can call into that component. The field stays unset until this fragment has
        // rendered.
        builder.AddComponentReferenceCapture(2, value => _detachCustomerModalContent = (CustomerDetachmentModalContent)value);
        builder.CloseComponent();
    };
}
