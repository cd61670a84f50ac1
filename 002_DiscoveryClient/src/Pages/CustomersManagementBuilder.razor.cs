/*
 * Renders parts of the customer management page by hand with a RenderTreeBuilder: quick-access
 * cards, one datalist button per available action, and a no-result message. Each card captures a
 * reference to itself into a field, and its click handler passes that field to
 * OnQuickAccessDatagrid, so the handler gets the card instance from the last render. Some cards
 * render only for retailers or when a delivery code may be shown.
 */
using System.Threading.Tasks;
using Ebp.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using static Discovery.BusinessLogic.Enumerations.CustomerManagementActionType;
using Discovery.BusinessLogic.Helper;
using Ebp.Blazor.Components.Icon;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.Client.Components.Buttons.DiscoveryDatalistButton;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.QuickAccessCard;

namespace Discovery.Client.Pages;


public partial class CustomerManagement
{
    /// <summary>
    /// Customer to update of QuickAccess
    /// </summary>
    private QuickAccessCard? _customerToUpdate;


    /// <summary>
    /// Passes null to ExportCustomersAsync, letting that method decide what a null argument
    /// exports.
    /// </summary>
    private async Task ExportPcfCodesClicked()
    {
        await ExportCustomersAsync(null);
    }

    /// <summary>
    /// Sequence numbers are fixed per call site and increase through the method, even across the
    /// conditional blocks. This lets Blazor diff the cards correctly when a conditional card
    /// appears or disappears.
    /// </summary>
    private void BuildQuicAccessCards(RenderTreeBuilder __builder)
    {
        if (IsRetailer)
        {
            __builder.OpenComponent<QuickAccessCard>(0);
            __builder.AddAttribute(1, "Name", "CustomerToUpdatePcfCodes");
            // The lambda reads _customerToUpdate when it is clicked, not when it is built. By then
            // the reference capture below has set it to this card.
            __builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerToUpdate)));
            __builder.AddAttribute(3, "Value", CustomerToUpdate);
            __builder.AddAttribute(4, "Icon", Icons.Edit);
            __builder.AddAttribute(5, "Text", new MarkupString(Loc["QuicAccessCustomerToUpdate"]));
            // Stores the rendered card in _customerToUpdate after each render, which is the
            // instance the click handler above passes on.
            __builder.AddComponentReferenceCapture(6, value => _customerToUpdate = (QuickAccessCard)value);
            __builder.CloseComponent();
        }
        __builder.OpenComponent<QuickAccessCard>(7);
        __builder.AddAttribute(8, "Name", "CustomerWithoutServices");
        __builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerWithoutServices)));
        __builder.AddAttribute(10, "Value", CustomerWithoutServices);
        __builder.AddAttribute(11, "Icon", Icons.Absent);
        __builder.AddAttribute(12, "Text", new MarkupString(Loc["QuicAccessCustomerWithoutServices"]));
        __builder.AddComponentReferenceCapture(13, value => _customerWithoutServices = (QuickAccessCard)value);
        __builder.CloseComponent();
        // Adds a newline text node between cards, the same whitespace a markup template would
        // leave between elements.
        __builder.AddMarkupContent(14, "\n");

        __builder.OpenComponent<QuickAccessCard>(15);
        __builder.AddAttribute(16, "Name", "EndOfServicePcfCodes");
        __builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_endOfService)));
        __builder.AddAttribute(18, "Value", EndOfServiceCount);
        __builder.AddAttribute(19, "Icon", Icons.Box);
        __builder.AddAttribute(20, "Text", new MarkupString(Loc["QuicAccessEndOfService"]));
        __builder.AddComponentReferenceCapture(21, value => _endOfService = (QuickAccessCard)value);
        __builder.CloseComponent();
        __builder.AddMarkupContent(22, "\n");

        __builder.OpenComponent<QuickAccessCard>(23);
        __builder.AddAttribute(24, "Name", "EndOfTaciteServicePcfCodes");
        __builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_endOfTaciteService)));
        __builder.AddAttribute(26, "Value", EndOfTaciteServiceCount);
        __builder.AddAttribute(27, "Icon", Icons.BiddingBox);
        __builder.AddAttribute(28, "Text", new MarkupString(Loc["QuicAccessRenewService"]));
        __builder.AddComponentReferenceCapture(29, value => _endOfTaciteService = (QuickAccessCard)value);
        __builder.CloseComponent();

        // Shows the customer alert card only when DeliveryHelper allows the base logo delivery
        // code for the current configuration.
        if (DeliveryHelper.CanDisplayCode(BatchSets.BaseLogoDelivery, Configuration, null))
        {
            __builder.OpenComponent<QuickAccessCard>(30);
            __builder.AddAttribute(31, "Name", "CustomerAlert");
            __builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, async () => await OnQuickAccessDatagrid(_customerAlert)));
            __builder.AddAttribute(33, "Value", CustomerAlert);
            __builder.AddAttribute(34, "Icon", Icons.Alert);
            __builder.AddAttribute(35, "Text", new MarkupString(Loc["QuicAccessCustomerAlert"]));
            __builder.AddComponentReferenceCapture(36, value => _customerAlert = (QuickAccessCard)value);
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each iteration reuses sequence numbers 0 to 4, which is correct inside a loop. A C# foreach
    /// variable is fresh per iteration, so each button's click sends its own action type.
    /// </summary>
    private void BuildActionButtons(RenderTreeBuilder __builder)
    {
        foreach (var actionType in GetActions())
        {
            __builder.OpenComponent<DatalistButtonData>(0);
            // Every button gets the same ActionDisabledState class, so all of them are styled
            // enabled or disabled together.
            __builder.AddAttribute(1, "class", ActionDisabledState);
            __builder.AddAttribute(2, "value", actionType);
            __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnActionTypeSelectedAsync(actionType)));
            __builder.AddAttribute(4, "Label", StringHelper.TranslateEnum(this, actionType, null));
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// The item count is not used. The call only scrolls to the pagination buttons once a product
    /// page has initialized.
    /// </summary>
    private void OnProductPageInitialized(int itemCount)
    {
        ScrollToPaginationButtons();
    }

    /// <summary>
    /// Renders one div holding the localized NoResult text, for when the grid has nothing to show.
    /// </summary>
    private void BuildNoResults(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "no-result");
        __builder.AddAttribute(2, "b-g8pnntsycu");
        __builder.AddContent(3, Loc["NoResult"]);
        __builder.CloseElement();
    }
}
