/*
 * Builds the CustomerManagement page's UI pieces in code with RenderTreeBuilder instead of markup.
 * These are the cancel and confirm buttons for the detach-customer and terminate-contract modals,
 * the terminate-contract modal body, the quick-access cards and the mobile filter panel. Reference
 * captures store the rendered component instances in page fields, which the click handlers and
 * other page methods then read. Each fragment runs when it is rendered, so localized texts and
 * counts are read at that moment.
 */
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.QuickAccessCard;
using Ebp.Blazor.Components.Icon;
using Ebp.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "CustomerManagementPolicy")]
[Route("/clients/liste")]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
    #region Render Fragments

    /// <summary>
    /// The cancel button gets its callback from ModalButton.BoolResult(false). The confirm button
    /// is a loading button that runs DetachCustomerAsync and shows the saving text while it works.
    /// </summary>
    private RenderFragment DetachCustomerModalButtons => builder =>
    {
        builder.OpenComponent<ModalSecondaryButton>(0);
        builder.AddAttribute(1, "Text", Loc["ModalCancel"].Value);
        builder.AddAttribute(2, "Callback", ModalButton.BoolResult(false));
        builder.CloseComponent();
        builder.OpenComponent<ModalLoadingButton>(3);
        builder.AddAttribute(4, "Text", Loc["ModalConfirm"].Value);
        builder.AddAttribute(5, "LoadingText", Loc["DetachCustomerModalSaving"].Value);
        builder.AddAttribute(6, "Callback", new ModalButtonCallback(async (options, modal) => await DetachCustomerAsync()));
        // Passed as CloseModalFunction, so ValidateDetachCustomerAsync returns the bool the
        // loading button uses when the modal asks whether it may close.
        builder.AddAttribute(7, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(ValidateDetachCustomerAsync));
        builder.CloseComponent();
    };

    /// <summary>
    /// The IModalOptions context is not used. The body only receives the page's
    /// _terminateContractPreSelection data.
    /// </summary>
    private RenderFragment<IModalOptions> TerminateContractModalContent => context => builder =>
    {
        builder.OpenComponent<CustomerManagementTerminateContractModalContent>(0);
        builder.AddAttribute(1, "CompanyNamesAndLicenses", _terminateContractPreSelection);
        // The field stays unset until this component has rendered, so code reading
        // _customerManagementTerminateContractModalContent must run after the modal has opened.
        builder.AddComponentReferenceCapture(2, value => _customerManagementTerminateContractModalContent = (CustomerManagementTerminateContractModalContent)value);
        builder.CloseComponent();
    };

    private RenderFragment TerminateContractModalButtons => builder =>
    {
        builder.OpenComponent<ModalSecondaryButton>(0);
        builder.AddAttribute(1, "Text", Loc["Cancel"].Value);
        builder.AddAttribute(2, "Callback", ModalButton.BoolResult(false));
        builder.CloseComponent();
        builder.OpenComponent<ModalLoadingButton>(3);
        builder.AddAttribute(4, "Text", Loc["Confirm"].Value);
        builder.AddAttribute(5, "LoadingText", Loc["Saving"].Value);
        // The close check here is OnValidateManageSoftwareModalAsync, while the save itself goes
        // through SaveTerminateContractAsync. Sequence numbers still rise in source order even
        // though CloseModalFunction comes before Callback.
        builder.AddAttribute(6, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateManageSoftwareModalAsync));
        builder.AddAttribute(7, "Callback", new ModalButtonCallback(async (options, modal) => await SaveTerminateContractAsync()));
        builder.CloseComponent();
    };

    /// <summary>
    /// Sequence numbers are fixed per card and never reused across the conditional branches, which
    /// keeps Blazor's diffing stable when a card appears or disappears. For example, if IsRetailer
    /// is false, the first card emitted starts at 7.
    /// </summary>
    private RenderFragment QuickAccessCards => builder =>
    {
        if (IsRetailer)
        {
            builder.OpenComponent<QuickAccessCard>(0);
            builder.AddAttribute(1, "Name", "CustomerToUpdatePcfCodes");
            // The lambda reads _customerToUpdate when clicked, not when built, so it sees the
            // reference captured on the same component below.
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerToUpdate)));
            builder.AddAttribute(3, "Value", CustomerToUpdate);
            builder.AddAttribute(4, "Icon", Icons.UserEdit);
            // MarkupString makes the localized text render as raw HTML instead of encoded text.
            builder.AddAttribute(5, "Text", new MarkupString(Loc["QuicAccessCustomerToUpdate"].Value));
            builder.AddComponentReferenceCapture(6, value => _customerToUpdate = (QuickAccessCard)value);
            builder.CloseComponent();
        }

        builder.OpenComponent<QuickAccessCard>(7);
        builder.AddAttribute(8, "Name", "CustomerWithoutServices");
        builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerWithoutServices)));
        builder.AddAttribute(10, "Value", CustomerWithoutServices);
        builder.AddAttribute(11, "Icon", Icons.UserOff);
        builder.AddAttribute(12, "Text", new MarkupString(Loc["QuicAccessCustomerWithoutServices"].Value));
        builder.AddComponentReferenceCapture(13, value => _customerWithoutServices = (QuickAccessCard)value);
        builder.CloseComponent();

        builder.OpenComponent<QuickAccessCard>(14);
        builder.AddAttribute(15, "Name", "EndOfServicePcfCodes");
        builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_endOfService)));
        builder.AddAttribute(17, "Value", EndOfServiceCount);
        builder.AddAttribute(18, "Icon", Icons.CalendarEnd);
        builder.AddAttribute(19, "Text", new MarkupString(Loc["QuicAccessEndOfService"].Value));
        builder.AddComponentReferenceCapture(20, value => _endOfService = (QuickAccessCard)value);
        builder.CloseComponent();

        builder.OpenComponent<QuickAccessCard>(21);
        builder.AddAttribute(22, "Name", "EndOfTaciteServicePcfCodes");
        builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_endOfTaciteService)));
        builder.AddAttribute(24, "Value", EndOfTaciteServiceCount);
        builder.AddAttribute(25, "Icon", Icons.CalendarRenew);
        builder.AddAttribute(26, "Text", new MarkupString(Loc["QuicAccessRenewService"].Value));
        builder.AddComponentReferenceCapture(27, value => _endOfTaciteService = (QuickAccessCard)value);
        builder.CloseComponent();

        // The alert card appears only when DeliveryHelper.CanDisplayCode allows
        // BatchSets.CustomerAlert for the current Configuration, with null passed as the third
        // argument.
        if (DeliveryHelper.CanDisplayCode(BatchSets.CustomerAlert, Configuration, null))
        {
            builder.OpenComponent<QuickAccessCard>(28);
            builder.AddAttribute(29, "Name", "CustomerAlert");
            builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerAlert)));
            builder.AddAttribute(31, "Value", CustomerAlert);
            builder.AddAttribute(32, "Icon", Icons.Alert);
            builder.AddAttribute(33, "Text", new MarkupString(Loc["QuicAccessCustomerAlert"].Value));
            builder.AddComponentReferenceCapture(34, value => _customerAlert = (QuickAccessCard)value);
            builder.CloseComponent();
        }
    };

    private RenderFragment MobileFilterTitle => builder =>
    {
        // Plain text content, with no wrapping element around the localized title.
        builder.AddContent(0, Loc["Filter"].Value);
    };

    private RenderFragment MobileFilterContent => builder =>
    {
        builder.OpenComponent<CustomerManagementFilters>(0);
        // The typed factory calls match the filter component's callback types. Applying passes a
        // Field-to-bool map to MobileApplyFilterBlock, and resetting passes a list of Fields to
        // MobileResetFilterBlock.
        builder.AddAttribute(1, "OnFilteredButtonClick", EventCallback.Factory.Create<Dictionary<Field, bool>>(this, MobileApplyFilterBlock));
        builder.AddAttribute(2, "OnResetButtonClick", EventCallback.Factory.Create<List<Field>>(this, MobileResetFilterBlock));
        // Keeps the mobile filter instance in _customFilters so other page code can reach the
        // filters rendered inside this panel.
        builder.AddComponentReferenceCapture(3, value => _customFilters = (CustomerManagementFilters)value);
        builder.CloseComponent();
    };

    #endregion Render Fragments

    #region Methods

    /// <summary>
    /// Calls ExportCustomersAsync with a null argument so the export can be bound as a
    /// parameterless click handler.
    /// </summary>
    private async Task OnExportCustomersClickAsync()
    {
        await ExportCustomersAsync(null);
    }

    #endregion Methods
}
