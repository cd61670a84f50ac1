/*
 * A mobile filter form for the bill list. It keeps draft filter values in its own properties,
 * bound two-way to a text input, dropdowns and a date-range calendar. Saving copies every draft to
 * the cascaded Parent view model, closes the mobile menu, reloads bills through Parent and asks
 * Parent to re-render. Reset clears only the drafts, so Parent keeps its filters until the next
 * save. The dropdown choices are built once from enums in OnInitialized, and the markup is built
 * by hand with fixed sequence numbers.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;
using Discovery.Dto.Bill;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Discovery.Client.Components.DropDownList;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;

namespace Discovery.Client.Components.BillInformations;

public class BillListFilterMobile : ComponentBase
{
    /// <summary>
    /// Passed as AcceptedChars to the bill-number input, so only digits can be typed there.
    /// </summary>
    private readonly string filterNumberAcceptedChars = "1234567890";
    /// <summary>
    /// Comma and period are both allowed, so either decimal separator can be typed; the amount
    /// stays a string and is not parsed here.
    /// </summary>
    private readonly string filterAmountAcceptedChars = "1234567890,.";

    /// <summary>
    /// Choice maps for the three dropdowns. They are null until OnInitialized fills them, so
    /// rendering depends on initialization running first.
    /// </summary>
    private Dictionary<string, string> PaymentStatusDictionary;
    private Dictionary<string, string> PaymentModeDictionary;
    private Dictionary<string, string> TypologyDictionary;

    /// <summary>
    /// Supplies every label, placeholder and button text used in the render tree.
    /// </summary>
    [Inject]
    private IStringLocalizer<BillsList> Loc { get; set; } = null!;

    /// <summary>
    /// Its CloseMenu is awaited on save before the bill reload starts.
    /// </summary>
    [CascadingParameter]
    private NavMenuMobileHandle NavMenuMobileHandle { get; set; } = null!;

    /// <summary>
    /// Receives the saved filters, performs the reload and is also the EditForm model, although the
    /// inputs bind to this component's own properties.
    /// </summary>
    [CascadingParameter]
    private IBillsListViewModel Parent { get; set; } = null!;

    /// <summary>
    /// Passed unchanged to Parent.GetBillsAsync on save.
    /// </summary>
    [Parameter]
    public int ItemToShow { get; set; }

    /// <summary>
    /// Draft filter values are not read from Parent, so a new instance starts with null strings and
    /// default dates.
    /// </summary>
    public string Number { get; set; }
    public DateTime StartDateLocal { get; set; }
    public DateTime EndDateLocal { get; set; }
    public string AmountAllTaxes { get; set; }
    public string StatusBill { get; set; }

    public string Typology { get; set; }
    public string PaymentMode { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // All three dictionaries use the same resource path string. For payment modes, the
        // PaymentModeDto values Other and None are passed as exclusions from the choices.
        PaymentStatusDictionary = FilterHelper.EnumToFilterDictionary<PaymentStatusDto>(this, true, "Components.BillInformations.BillsList");
        string[] paymentStatustoExclude = { PaymentModeDto.Other.ToString(), PaymentModeDto.None.ToString() };
        PaymentModeDictionary = FilterHelper.EnumToFilterDictionary<PaymentModeDto>(this, true, "Components.BillInformations.BillsList", paymentStatustoExclude);
        TypologyDictionary = FilterHelper.EnumToFilterDictionary<TypologyDto>(this, true, "Components.BillInformations.BillsList");
    }

    /// <summary>
    /// The order matters: all seven drafts are copied before GetBillsAsync runs, so Parent holds
    /// the new filters when it fetches. The menu is closed first, and Parent.StateHasChanged comes
    /// last so the refreshed list is drawn after the fetch completes.
    /// </summary>
    public async Task OnCloseWithPopupAccepted()
    {
        Parent.Number = Number;
        Parent.StartDateLocal = StartDateLocal;
        Parent.EndDateLocal = EndDateLocal;
        Parent.AmountAllTaxes = AmountAllTaxes;
        Parent.StatusBill = StatusBill;
        Parent.PaymentMode = PaymentMode;
        Parent.Typology = Typology;
        await NavMenuMobileHandle.CloseMenu().ConfigureAwait(false);
        await Parent.GetBillsAsync(ItemToShow);
        Parent.StateHasChanged();
    }

    /// <summary>
    /// Resets the drafts to empty strings and default(DateTime), which is 0001-01-01, not to null.
    /// Parent's filters and the loaded list stay as they are.
    /// </summary>
    public void DiscardChange()
    {
        this.Number = string.Empty;
        this.StartDateLocal = new DateTime();
        this.EndDateLocal = new DateTime();
        this.AmountAllTaxes = string.Empty;
        this.StatusBill = string.Empty;
        this.Typology = string.Empty;
        this.PaymentMode = string.Empty;
    }

    /// <summary>
    /// Sequence numbers are hard-coded constants so that Blazor's diffing can match each element
    /// across renders. The outer div wraps an EditForm whose Model is Parent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-content-margin");
        builder.OpenComponent<EditForm>(2);
        builder.AddAttribute(3, "Model", Parent);
        builder.AddAttribute(4, "autocomplete", "off");
        // The EditContext argument is ignored; the fragment only delegates to BuildFormContent,
        // whose sequence numbers continue from 6.
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds a modal-form div containing an input-ctn block with six filters, followed by a
    /// mobile-footer holding the save button, the reset call-to-action and a spacer.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "modal-form");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "input-ctn");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "v-align-top ");
        builder.OpenComponent<DiscoveryInputText>(12);
        builder.AddAttribute(13, "AcceptedChars", filterNumberAcceptedChars);
        builder.AddAttribute(14, "Id", InputHelper.CreateId("SelectFirstnameLastname"));
        builder.AddAttribute(15, "Label", $"{Loc["BillPlaceholder"]}");
        builder.AddAttribute(16, "Value", Number);
        // ValueChanged writes the typed value back to the draft property, and ValueExpression
        // tells the form which field it is. Together they form the same two-way binding pattern
        // that every input below repeats.
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Number = value));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => Number));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n                ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "v-align-top ");
        builder.OpenComponent<DiscoveryDropDownList>(22);
        builder.AddAttribute(23, "Choices", TypologyDictionary);
        builder.AddAttribute(24, "PlaceHolder", Loc["TypologyPlaceHolder"].Value);
        builder.AddAttribute(25, "Value", Typology);
        builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Typology = value));
        builder.AddAttribute(27, "ValueExpression", (Expression<Func<string>>)(() => Typology));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n                ");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "v-align-top ");
        // The date range binds as two pairs, From/FromChanged to StartDateLocal and To/ToChanged
        // to EndDateLocal, each with its own expression.
        builder.OpenComponent<DiscoveryInputCalendar>(31);
        builder.AddAttribute(32, "Label", Loc["DatePlaceholder"].Value);
        builder.AddAttribute(33, "UseEditForm", true);
        builder.AddAttribute(34, "From", StartDateLocal);
        builder.AddAttribute(35, "FromChanged", EventCallback.Factory.Create<DateTime>(this, value => StartDateLocal = value));
        builder.AddAttribute(36, "FromExpression", (Expression<Func<DateTime>>)(() => StartDateLocal));
        builder.AddAttribute(37, "To", EndDateLocal);
        builder.AddAttribute(38, "ToChanged", EventCallback.Factory.Create<DateTime>(this, value => EndDateLocal = value));
        builder.AddAttribute(39, "ToExpression", (Expression<Func<DateTime>>)(() => EndDateLocal));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(40, "\n                ");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "v-align-top ");
        builder.OpenComponent<DiscoveryInputText>(43);
        builder.AddAttribute(44, "AcceptedChars", filterAmountAcceptedChars);
        builder.AddAttribute(45, "Id", InputHelper.CreateId("SelectFirstnameLastname"));
        builder.AddAttribute(46, "Label", $"{Loc["AmountAllTaxesPlaceholder"]}");
        builder.AddAttribute(47, "Value", AmountAllTaxes);
        builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => AmountAllTaxes = value));
        builder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => AmountAllTaxes));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\n                ");

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "v-align-top ");
        builder.OpenComponent<DiscoveryDropDownList>(53);
        builder.AddAttribute(54, "Choices", PaymentModeDictionary);
        builder.AddAttribute(55, "PlaceHolder", Loc["PaymentModePlaceHolder"].Value);
        builder.AddAttribute(56, "Value", PaymentMode);
        builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PaymentMode = value));
        builder.AddAttribute(58, "ValueExpression", (Expression<Func<string>>)(() => PaymentMode));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n                ");

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "v-align-top ");
        builder.OpenComponent<DiscoveryDropDownList>(62);
        // The status dropdown edits StatusBill, which is copied to Parent.StatusBill on save.
        builder.AddAttribute(63, "Choices", PaymentStatusDictionary);
        builder.AddAttribute(64, "PlaceHolder", Loc["StatusPlaceHolder"].Value);
        builder.AddAttribute(65, "Value", StatusBill);
        builder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StatusBill = value));
        builder.AddAttribute(67, "ValueExpression", (Expression<Func<string>>)(() => StatusBill));
        builder.CloseComponent();
        builder.CloseElement();

        // Closes input-ctn only; the modal-form div opened at the start stays open until the end
        // of the method.
        builder.CloseElement();
        builder.AddMarkupContent(68, "\n            ");

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "mobile-footer");
        builder.OpenElement(71, "button");
        builder.AddAttribute(72, "class", "btn-2 cta");
        // The save button runs OnCloseWithPopupAccepted. Because the callback's receiver is this
        // component, the component re-renders after the handler completes.
        builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseWithPopupAccepted));
        builder.AddContent(74, Loc["SaveButtonText"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(75, "\n\n                ");

        builder.OpenComponent<CallToAction>(76);
        builder.AddAttribute(77, "CtaStyle", (CtaStyle?)CtaStyle.cta);
        builder.AddAttribute(78, "CtaType", CtaType.Button);
        builder.AddAttribute(79, "CtaIcon", (Icons?)Icons.ArrowCircleHighLight);
        builder.AddAttribute(80, "CtaIconColor", (IconStyle?)IconStyle.cta_text);
        builder.AddAttribute(81, "CtaText", Loc["ResetButtonText"].Value);
        builder.AddAttribute(82, "CtaSize", CtaSize.Small);
        // Reset runs DiscardChange through an EventCallback with this component as receiver, so
        // the component re-renders and the inputs show the cleared values.
        builder.AddAttribute(83, "OnClick", EventCallback.Factory.Create(this, DiscardChange));
        builder.CloseComponent();
        builder.AddMarkupContent(84, "\n                ");

        builder.OpenComponent<Spacer6>(85);
        builder.AddAttribute(86, "Vertical", true);
        builder.CloseComponent();
        // Closes the mobile-footer div.
        builder.CloseElement();

        // Closes the modal-form div, ending the EditForm's content.
        builder.CloseElement();
    }
}
