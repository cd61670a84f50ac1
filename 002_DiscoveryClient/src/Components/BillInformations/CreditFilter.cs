/*
 * Renders a filter form for a credit list with four filters: number, typology, date range and
 * amount including all taxes. Edits are kept in this component's own properties, not in the
 * cascaded view model. Saving copies them onto the parent view model, closes the mobile menu,
 * refetches credits for ItemToShow items and asks the parent to re-render. Resetting clears only
 * the local values. Both cascading values must be supplied by ancestors, because saving and the
 * form model dereference them without checks.
 */
using System.Linq.Expressions;
using Discovery.Client.Components.DropDownList;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.Bill;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.BillInformations
{
    /// <summary>
    ///     Component containing the credit filter.
    /// </summary>
    public class CreditFilter : ComponentBase
    {
        /// <summary>
        ///     The string localizer.
        /// </summary>
        [Inject]
        private IStringLocalizer<CreditList> Loc { get; set; }

        /// <summary>
        ///     The navigation menu mobile handle.
        /// </summary>
        [CascadingParameter]
        private NavMenuMobileHandle NavMenuMobileHandle { get; set; }

        /// <summary>
        ///     The parent credit list view model.
        /// </summary>
        [CascadingParameter]
        private ICreditListViewModel Parent { get; set; }

        /// <summary>
        ///     The number of invoices to show.
        /// </summary>
        [Parameter]
        public int ItemToShow { get; set; }

        /// <summary>
        ///     Gets or sets the number filter.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        ///     Gets or sets the start date filter.
        /// </summary>
        public DateTime StartDateLocal { get; set; }

        /// <summary>
        ///     Gets or sets the end date filter.
        /// </summary>
        public DateTime EndDateLocal { get; set; }

        /// <summary>
        ///     Gets or sets the amount all taxes filter.
        /// </summary>
        public string AmountAllTaxes { get; set; }

        /// <summary>
        ///     Gets or sets the typology filter.
        /// </summary>
        public string Typology { get; set; }

        //*Used to filter only digits in the text field for number filter
        private readonly string filterNumberAcceptedChars = "1234567890";
        //*Used to filter only double 0.00 (does not support exponent) in the text field for amount with tax filter (TTC)
        private readonly string filterAmountAcceptedChars = "1234567890,.";
        /// <summary>
        /// Maps filter values to the labels shown in the typology drop-down. It is filled in
        /// OnInitialized, which Blazor runs before the first BuildRenderTree, so the drop-down
        /// never receives it unset.
        /// </summary>
        private Dictionary<string, string> TypologyDictionary;

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Built once per component instance from the TypologyDto enum and reused on every
            // render. Later renders do not rebuild it.
            TypologyDictionary = FilterHelper.EnumToFilterDictionary<TypologyDto>(this, true, "Components.BillInformations.BillsList", null);

        }
        /// <summary>
        ///     Applies the filters and closes the mobile navigation menu. 
        /// </summary>
        public async Task OnCloseWithPopupAccepted()
        {
            // The pending filter values are copied onto the parent first, so the parent already
            // holds them when the fetch below runs. Until Save is pressed, the parent's filters
            // keep their previous values.
            Parent.Number = Number;
            Parent.StartDateLocal = StartDateLocal;
            Parent.EndDateLocal = EndDateLocal;
            Parent.AmountAllTaxes = AmountAllTaxes;
            Parent.Typology = Typology;

            // The menu is closed before the credits are reloaded, so the panel goes away without
            // waiting for the fetch to finish.
            await NavMenuMobileHandle.CloseMenu();

            // Refetches with the page size received as a parameter, not a fixed count.
            await Parent.GetCreditsAsync(ItemToShow);
            // An EventCallback created with this component as receiver re-renders only this
            // component. The parent is told explicitly so that the list shows the newly fetched
            // credits.
            Parent.StateHasChanged();
        }

        /// <summary>
        ///     Cancels the changes made in the filters without applying them.
        /// </summary>
        public void DiscardChange()
        {
            // Only the local fields are cleared here. The parent keeps the last saved filters
            // until Save is pressed again. Because the reset callback targets this component, it
            // re-renders and the inputs show the cleared values.
            Number = string.Empty;
            // DateTime.MinValue is the "no date" value for both ends of the range.
            StartDateLocal = DateTime.MinValue;
            EndDateLocal = DateTime.MinValue;
            AmountAllTaxes = string.Empty;
            Typology = string.Empty;
        }

        private void OnDateRangeChange(DateTime[] newDateTimes)
        {
            // Expects at least two items, start at index 0 and end at index 1. A shorter array
            // throws IndexOutOfRangeException.
            StartDateLocal = newDateTimes[0];
            EndDateLocal = newDateTimes[1];
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so that Blazor's diffing can match frames
            // between renders. Changing the structure means keeping each number constant and
            // unique within its builder.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-content-margin");
            builder.OpenComponent<EditForm>(2);
            // The EditForm's model is the parent view model, while every input binds to this
            // component's own properties.
            builder.AddAttribute(3, "Model", (object)Parent);
            // The child content is a RenderFragment<EditContext> with its own builder. Its frames
            // continue the numbering from 5, but the EditContext argument is not used.
            builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenElement(5, "div");
                formBuilder.AddAttribute(6, "class", "modal-form");
                formBuilder.OpenElement(7, "div");
                formBuilder.AddAttribute(8, "class", "input-ctn");

                // Number filter
                formBuilder.OpenElement(9, "div");
                formBuilder.AddAttribute(10, "class", "v-align-top ");
                formBuilder.OpenComponent<DiscoveryInputText>(11);
                // Restricts typing in this field to the ten digits.
                formBuilder.AddAttribute(12, "AcceptedChars", filterNumberAcceptedChars);
                formBuilder.AddAttribute(13, "Id", InputHelper.CreateId("SelectFirstnameLastname", null));
                formBuilder.AddAttribute(14, "Label", $"{Loc["NumberPlaceholder"]}");
                formBuilder.AddAttribute(15, "Value", Number);
                // Each input pairs Value, ValueChanged and ValueExpression, the same triple that
                // @bind-Value produces. ValueExpression lets the input build a field identifier
                // for the bound property.
                formBuilder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Number = value));
                formBuilder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => Number));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                // Adds literal whitespace text between the filter blocks.
                formBuilder.AddMarkupContent(18, "\n                ");

                // Typology filter
                formBuilder.OpenElement(19, "div");
                formBuilder.AddAttribute(20, "class", "v-align-top ");
                formBuilder.OpenComponent<DiscoveryDropDownList>(21);
                // The choices come from the dictionary built in OnInitialized.
                formBuilder.AddAttribute(22, "Choices", TypologyDictionary);
                formBuilder.AddAttribute(23, "PlaceHolder", (string)Loc["TypologyPlaceHolder"]);
                formBuilder.AddAttribute(24, "Value", Typology);
                formBuilder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Typology = value));
                formBuilder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => Typology));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(27, "\n                ");

                // Date range filter
                formBuilder.OpenElement(28, "div");
                formBuilder.AddAttribute(29, "class", "v-align-top ");
                formBuilder.OpenComponent<DiscoveryInputCalendar>(30);
                formBuilder.AddAttribute(31, "Label", (string)Loc["DatePlaceholder"]);
                // Both this range callback and the From/To callbacks below write to the same two
                // date fields. Whichever fires last sets the stored values.
                formBuilder.AddAttribute(32, "RangeChanged", EventCallback.Factory.Create<DateTime[]>(this, OnDateRangeChange));
                formBuilder.AddAttribute(33, "UseEditForm", true);
                formBuilder.AddAttribute(34, "From", StartDateLocal);
                formBuilder.AddAttribute(35, "FromChanged", EventCallback.Factory.Create<DateTime>(this, value => StartDateLocal = value));
                formBuilder.AddAttribute(36, "FromExpression", (Expression<Func<DateTime>>)(() => StartDateLocal));
                formBuilder.AddAttribute(37, "To", EndDateLocal);
                formBuilder.AddAttribute(38, "ToChanged", EventCallback.Factory.Create<DateTime>(this, value => EndDateLocal = value));
                formBuilder.AddAttribute(39, "ToExpression", (Expression<Func<DateTime>>)(() => EndDateLocal));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(40, "\n                ");

                // Amount all taxes filter
                formBuilder.OpenElement(41, "div");
                formBuilder.AddAttribute(42, "class", "v-align-top ");
                formBuilder.OpenComponent<DiscoveryInputText>(43);
                // Allows digits plus comma and period, so either decimal separator can be typed.
                // An exponent cannot be entered.
                formBuilder.AddAttribute(44, "AcceptedChars", filterAmountAcceptedChars);
                formBuilder.AddAttribute(45, "Id", InputHelper.CreateId("SelectFirstnameLastname", null));
                formBuilder.AddAttribute(46, "Label", $"{Loc["AmountAllTaxesPlaceholder"]}");
                formBuilder.AddAttribute(47, "Value", AmountAllTaxes);
                formBuilder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => AmountAllTaxes = value));
                formBuilder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => AmountAllTaxes));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                // Closes the input container. The footer that follows sits beside it inside the
                // modal-form div.
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(50, "\n            ");

                // Footer with save and reset buttons
                formBuilder.OpenElement(51, "div");
                formBuilder.AddAttribute(52, "class", "mobile-footer");
                formBuilder.OpenElement(53, "button");
                formBuilder.AddAttribute(54, "class", "btn-2 cta");
                // Save runs OnCloseWithPopupAccepted. Because that method returns a Task, the
                // callback awaits it before re-rendering this component.
                formBuilder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseWithPopupAccepted));
                formBuilder.AddContent(56, (string)Loc["SaveButtonText"]);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(57, "\n                ");
                formBuilder.OpenComponent<CallToAction>(58);
                formBuilder.AddAttribute(59, "CtaStyle", (CtaStyle?)(CtaStyle)4);
                formBuilder.AddAttribute(60, "CtaType", (CtaType)1);
                formBuilder.AddAttribute(61, "CtaSize", (CtaSize)1);
                formBuilder.AddAttribute(62, "CtaText", (string)Loc["ResetButtonText"]);
                // The reset call-to-action runs DiscardChange. Its numeric style, type and size
                // casts are passed through to CallToAction unchanged.
                formBuilder.AddAttribute(63, "OnClick", EventCallback.Factory.Create(this, DiscardChange));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(64, "\n                ");
                // Adds a vertical Spacer6 after the reset control inside the footer.
                formBuilder.OpenComponent<Spacer6>(65);
                formBuilder.AddAttribute(66, "Vertical", true);
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                // Closes the modal-form div. The next closes in the outer builder end the EditForm
                // and then the page-content-margin div.
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
