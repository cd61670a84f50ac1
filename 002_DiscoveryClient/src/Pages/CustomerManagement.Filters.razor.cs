/*
 * Part of a Blazor customer-list page. It builds grid cell templates and filter inputs as render
 * fragments, and it works out which actions the current user's roles allow. It also handles
 * detaching, CSV export and loading the quick-access card. Filter inputs read and write named
 * values in _filterContext, and their input events toggle _detectContratsFilter through
 * OnChangeValue. Applying a filter block replaces any active quick-filter card by rewriting the
 * shared _quickFilterFields list before ApplyFilterAsync runs, and mobile flows close the filter
 * menu before applying or resetting.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.BusinessLogic.Dto.CustomerManagement;
using Ebp.Blazor.Components.Icon;
using Discovery.Dto.Components;
using System.Runtime.CompilerServices;
using Discovery.Client.Components.Modals;
using Discovery.BusinessLogic.Enumerations;
using Microsoft.AspNetCore.Components.Web;
using Ebp.Common;
using Discovery.Client.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Enums;
using Ebp.Blazor.Components.Inputs;
using System.Linq.Expressions;
using Ebp.Common.Paginate;
using Discovery.Client.Components.Inputs;
using System.IO;
using Ebp.Blazor.Components.DataGrid;
using Discovery.Dto;
using Discovery.BusinessLogic.Paginate;
using System.Text.Json;
using Discovery.BusinessLogic.Enumerations.CustomerManagement;
using Microsoft.JSInterop;
using Ebp.Blazor.Components;
using InputsControlResult = Ebp.Blazor.Components.Inputs.InputsControlResult;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Components.Inputs;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Dto;
using PhoneNumbers;
using JsonException = System.Text.Json.JsonException;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Routing;
using Ebp.Blazor.Components.Drawer;


namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "CustomerManagementPolicy")]
[Route(RoutePath)]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
    /// <summary>
    /// Used by the Route attribute on the class, so this constant is the page's URL.
    /// </summary>
    const string RoutePath = "/clients/liste";

    /// <summary>
    /// Renders one two-line entry per detail: the licence number, then the desk-only version.
    /// Details with no Software get non-breaking-space placeholders, so every detail still takes
    /// the same two rows.
    /// </summary>
    RenderFragment<CustomerManagementListModel> dataGridColumCellCustomer => (context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sub-cell");
        foreach (var item in context.Detail)
        {
            if (string.IsNullOrEmpty(item.Software))
            {
                builder.AddMarkupContent(2, "<div>&nbsp;</div>");
                builder.AddMarkupContent(3, "<div class=\"second-row\">&nbsp;</div>");
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddContent(5, item.LicenceNumber);
                builder.CloseElement();
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "second-row");
                builder.AddContent(8, GetDeskOnlyVersion(item));
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    };

    /// <summary>
    /// Looks only at the text after the last space. For example, "12 34" yields "34", which enables
    /// the filter, while "123 " yields an empty string, which disables it. A value with no space is
    /// used whole.
    /// </summary>
    private async Task OnChangeValue(ChangeEventArgs value)
    {
        var spaceIndex = value.Value.ToString().LastIndexOf(" ");
        var searchString = spaceIndex == -1 ? value.Value.ToString() : value.Value.ToString()[(spaceIndex + 1)..];
        var spaceEqualsZero = string.IsNullOrWhiteSpace(searchString);

        _detectContratsFilter.Enabled = !spaceEqualsZero;
        // Goes through InvokeAsync so the re-render is dispatched on the component's
        // synchronization context, whichever event raised it.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Text input restricted to digits and bound to the "LicenceNumberAsString" filter value. Both
    /// the input event and the change event go to OnChangeValue, so the filter flag follows each
    /// keystroke as well as the committed value.
    /// </summary>
    RenderFragment<FilterContext> filterNumber => (fieldContext) => builder =>
    {
        builder.OpenComponent<DiscoveryInputText>(0);
        builder.AddAttribute(1, "UseEditForm", false);
        builder.AddAttribute(2, "Label", (string)Loc["LicencePlaceholder"]);
        builder.AddAttribute(3, "AcceptedChars", "0123456789");
        builder.AddAttribute(4, "Value", _filterContext.CreateValue<string>("LicenceNumberAsString"));
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("LicenceNumberAsString")));
        builder.AddAttribute(6, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnChangeValue(value)));
        builder.AddAttribute(7, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnChangeValue(value)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Select input whose options come from _contractStateDictionary and whose value is bound to
    /// "ContractStateAsString". Its change event also runs OnChangeValue.
    /// </summary>
    RenderFragment<FilterContext> filterContractState => (fieldContext) => builder =>
    {
        builder.OpenComponent<DiscoveryInputSelect>(0);
        builder.AddAttribute(1, "placeholder", (string)Loc["ContractStatePlaceholder"]);
        builder.AddAttribute(2, "Data", _contractStateDictionary);
        builder.AddAttribute(3, "Value", _filterContext.CreateValue<string>("ContractStateAsString"));
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("ContractStateAsString")));
        builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnChangeValue(value)));
        builder.AddAttribute(6, "focusClass", "list-selected-focus");
        builder.CloseComponent();
    };


    /// <summary>
    /// Emits one div per detail, in the same order as dataGridColumCellCustomer, with a CSS colour
    /// class chosen by GetContractStateColor.
    /// </summary>
    RenderFragment<CustomerManagementListModel> dataGridColumCellState => (context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sub-cell bill-list-payment-mode");
        foreach (var item in context.Detail)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", $"lonely-row {GetContractStateColor(item.ContractState)}");
            builder.AddContent(4, GetContractStateLabel(item.ContractState));
            builder.CloseElement();
        }
        builder.CloseElement();
    };


    /// <summary>
    /// Action cell: an eye icon wrapped in a Tooltip; clicking the icon opens the row's detail
    /// through OnShowDetail.
    /// </summary>
    RenderFragment<CustomerManagementListModel> actionCellTemplate => (context) => builder =>
    {
        RenderFragment<bool> tooltipAnchor = anchorContext => anchorBuilder =>
        {
            anchorBuilder.OpenComponent<IconComponent>(0);
            anchorBuilder.AddAttribute(1, "Icon", Icons.Eye);
            anchorBuilder.AddAttribute(2, "Size", IconSize.Small);
            anchorBuilder.AddAttribute(3, "OnClick", EventCallback.Factory.Create(this, () => OnShowDetail(context)));
            anchorBuilder.CloseComponent();
        };

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-btns");
        // Keying the wrapper by the row model's hash code lets the diff match each tooltip to its
        // row rather than to its position.
        builder.SetKey(context.GetHashCode());
        builder.OpenComponent<Tooltip>(2);
        builder.AddAttribute(3, "ContainerId", DataGridId);
        builder.AddAttribute(4, "TooltipAnchor", tooltipAnchor);
        builder.AddAttribute(5, "TooltipContent", detailTooltipContent);
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// On desktop, a reset is attempted first, and the grid filter is refreshed only when
    /// ResetFilterAsync reports that no reset happened. Other layouts reload items from the first
    /// page instead.
    /// </summary>
    async Task MobileManageFiltersAsync()
    {
        if (MediaQueries.IsDesktop)
        {
            var isFilterResetted = await ResetFilterAsync();

            if (!isFilterResetted)
            {
                await _grid.UpdateFilterAsync();
            }
        }
        else
        {
            //Back to first page to desktop and mobile views doesn't messed up
            _mobilePaginationSkip = 0;
            await MobileUpdateItem(true);
        }
    }

    /// <summary>
    /// Yields action types in a fixed order, each gated by role flags. Settings additionally
    /// requires IsRetailer.
    /// </summary>
    IEnumerable<CustomerManagementActionType> ActionListBuilder()
    {
        var isTechnicalAdmin = IsAdmin;
        var hasTechnicalSalesAccess = IsAdmin || IsTechnicalSales || IsSales;
        var hasSettingAccess = (IsAdmin || IsTechnicalSales || IsTechnical) && IsRetailer;
        var hasExportAccess = false;

        if (isTechnicalAdmin)
            yield return CustomerManagementActionType.TechnicalAdministration;

        if (hasTechnicalSalesAccess)
            yield return CustomerManagementActionType.TechnicalSales;

        if (hasExportAccess)
            yield return CustomerManagementActionType.Export;

        if (hasSettingAccess)
            yield return CustomerManagementActionType.Settings;
    }

    /// <summary>
    /// The detach call runs inside the confirm callback, so the service is only called when the
    /// user confirms, and its result becomes the modal's bool result.
    /// </summary>
    async Task OnDetachSelectedCustomers()
    {
        await InteractiveModalService.ShowBoolConfirmModalAsync(Loc["DetachCustomerTitle"], Loc["DetachCustomerMessage"], async () =>
        {
            var modalResult = await CustomerManagementService.DetachCustomersAsync(_detachCustomerModalContent.Model);
            return new ModalBoolResult(modalResult);
        });

        // close the master on mobile
        if (MediaQueries.IsMobile)
            await _filtersMaster.CloseMasterAsync();
    }

    /// <summary>
    /// Fetches CSV bytes for the given codes. On success it triggers a synchronous in-process JS
    /// download; null bytes show an error modal instead.
    /// </summary>
    async Task OnExportAction(List<string> pcfCodes)
    {
        var customersCSVBytes = await CustomerManagementService.ExportCustomersAsync(pcfCodes);

        // The localized ExportFileName is a format string filled with the current date in short
        // ("d") format for the current culture.
        string fileName = System.String.Format(Loc["ExportFileName"], DateTime.Now.ToString("d"));

        if (customersCSVBytes is not null)
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("downloadFileFast", fileName, "text/csv", customersCSVBytes);
        else
            await ModalService.ShowErrorModal(Loc["ExportErrorTitle"], Loc["ExportErrorMessage"]);
    }

    async Task GetQuickAccessCard()
    {
        var cardResponse = await CustomerManagementService.GetQuickAccessCardAsync();

        // Replaces the stored card model with whatever the service returned, including null.
        _quickAccessCardModel = cardResponse;
    }

    /// <summary>
    /// Sets the applied flag and closes the menu before the filters are applied.
    /// </summary>
    async Task OnApplyFiltersMobile(Dictionary<Field, bool> addedFields)
    {
        _mobileFilterBlockApplied = true;

        await _mobileFilterBlock.CloseMenu();
        await ApplyFiltersBlock(addedFields);
    }

    /// <summary>
    /// Merges a filter block into the quick-filter fields. For example, with {A:true, B:false} and
    /// an active card, the card is reset and the list cleared, both keys go to
    /// RemoveFilterDuplicate, and only A is added before ApplyFilterAsync.
    /// </summary>
    async Task ApplyFiltersBlock(Dictionary<Field, bool> addedFields)
    {
        // An active quick-filter card is dropped first, so its fields do not mix with the block's
        // fields.
        if (_quickFilters.ActiveCard != null)
        {
            _quickFilters.Reset();

            _quickFilterFields.Clear();
        }

        // Receives every key, including those mapped to false, so unticked fields are removed as
        // well.
        RemoveFilterDuplicate(addedFields.Keys);

        // Creates the list when it has never been set, so AddRange has a target.
        _quickFilterFields ??= new List<Field>();

        _quickFilterFields.AddRange(addedFields.Where(w => w.Value).Select(s => s.Key));

        await ApplyFilterAsync();
    }

    /// <summary>
    /// Closes the menu before resetting, in the same order as OnApplyFiltersMobile.
    /// </summary>
    async Task OnResetFiltersMobile(Dictionary<Field, bool> resetedFields)
    {
        await _mobileFilterBlock.CloseMenu();
        await ResetFiltersBLock(resetedFields);
    }
}
