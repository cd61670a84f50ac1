/*
 * Builds, with hand-written RenderTreeBuilder calls, the form bodies for two steps of the
 * activation wizard: a product reference step with a licence autocomplete and a web key input, and
 * a customer information step with an email input. Each method returns a RenderFragment that reads
 * and writes the component's Model through two-way bindings, labels everything through the Loc
 * localizer and shows validation messages next to each input. Both fragments start with a
 * DataAnnotationsValidator, so they must render inside an EditForm that supplies a cascading
 * EditContext.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Privivan.Blazor.Components.Icon;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Privivan.Authentification.Dtos;
namespace Discovery.Client.Components.Activation;

public partial class ActivationWizardModal : ComponentBase, IWithBreadcrumbPage
{
    /// <summary>
    /// Nullable reference to the product reference EditForm; it stays null until something assigns
    /// it.
    /// </summary>
    private EditForm? _productReferenceEditForm;

    /// <summary>
    /// Add validation Context
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    private RenderFragment AddValidationContext(EditContext context)
    {
        // Sequence numbers are literal constants that rise in source order, which lets Blazor's
        // diffing match frames between renders. Keep them unique and increasing if markup is
        // inserted here.
        return builder =>
        {
            // Hooks data annotation rules on the Model properties into the cascading EditContext,
            // so the ValidationMessage components below have errors to show.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            // IsProductReferencesActiveClass is appended to this row and to both input rows, so
            // one value switches the CSS state of the whole section.
            builder.AddAttribute(2, "class", $"row product-reference {IsProductReferencesActiveClass}");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "part-title row");
            builder.OpenElement(5, "h2");
            builder.AddContent(6, Loc["ProductsReferencesTitle"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "text");
            // MarkupString renders the localized text as raw HTML, unlike the plain AddContent
            // calls, whose text is escaped.
            builder.AddContent(10, new MarkupString(Loc["TextInfoProductReferences"]));
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "text");
            builder.AddContent(13, Loc["TextDetailProductReferences"]);
            builder.OpenElement(14, "ul");
            builder.AddAttribute(15, "class", "pb-1");
            builder.OpenElement(16, "li");
            builder.AddContent(17, Loc["TextDetailProductReferencesLi1"]);
            builder.CloseElement();
            builder.OpenElement(18, "li");
            builder.AddContent(19, Loc["TextDetailProductReferencesLi2"]);
            builder.CloseElement();
            builder.OpenElement(20, "li");
            builder.AddContent(21, Loc["TextDetailProductReferencesLi3"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // These three closes end the ul, the detail text div and the wrapper div opened with
            // sequence 7.
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "text icon-align");
            builder.OpenComponent<IconComponent>(24);
            builder.AddAttribute(25, "class", "m-0 p-0");
            builder.AddAttribute(26, "Icon", Icons.Tip);
            builder.AddAttribute(27, "IconStyle", IconStyle.Regular);
            builder.AddAttribute(28, "DisabledAtiveStyle", true);
            builder.CloseComponent();
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "ml-1");
            builder.AddContent(31, new MarkupString(Loc["ProductsReferencesPayInfo"]));
            builder.CloseElement();
            builder.CloseElement();

            // Closes the product-reference row opened with sequence 1.
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", $"row license-input {IsProductReferencesActiveClass}");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "v-align-top col p-1");

            builder.OpenComponent<DiscoveryInputAutocomplete<int>>(36);
            // The autocomplete gets its options by calling LicencesAsDataSourceAsync with the
            // typed text, an int and a cancellation token, and it receives a dictionary from
            // licence number to display label.
            builder.AddAttribute(37, "DataProvider",
                new Func<string, int, CancellationToken, Task<IReadOnlyDictionary<int, string>>>(LicencesAsDataSourceAsync));
            builder.AddAttribute(38, nameof(DiscoveryInputAutocomplete<int>.OnChange),
                EventCallback.Factory.Create<string>(this, value => { return LicenceChangeAsync(value); }));
            builder.AddAttribute(39, "Label", $"{Loc["Licence"]} *");
            builder.AddAttribute(40, "MinChar", 0);
            builder.AddAttribute(41, "SkipCssOverflow", true);
            builder.AddAttribute(42, "FilterValue", false);
            // Asks the autocomplete for one more result than _take; for example, a _take of 10
            // gives a ResultCount of 11.
            builder.AddAttribute(43, "ResultCount", _take + 1);
            builder.AddAttribute(44, "id", InputHelper.CreateId(nameof(Model.ProductReference.SelectedLicenceNumber)));
            builder.AddAttribute(45, "Key", Model.ProductReference.SelectedLicenceNumber);
            // Key, KeyChanged and KeyExpression together form the expanded form of a two-way
            // binding on SelectedLicenceNumber. CreateInferred takes the type of the callback from
            // the current value that is passed as its last argument.
            builder.AddAttribute(46, "KeyChanged", EventCallback.Factory.CreateInferred(this,
                __value => Model.ProductReference.SelectedLicenceNumber = __value,
                Model.ProductReference.SelectedLicenceNumber));
            // The expression tells the input which Model field it edits, so validation state and
            // CSS classes attach to SelectedLicenceNumber.
            builder.AddAttribute(47, "KeyExpression",
                (Expression<Func<int>>)(() => Model.ProductReference.SelectedLicenceNumber));
            // A second binding keeps the displayed licence label in SelectedLicenceValue, separate
            // from the numeric key.
            builder.AddAttribute(48, "Value", Model.ProductReference.SelectedLicenceValue);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.CreateInferred(this,
                __value => Model.ProductReference.SelectedLicenceValue = __value,
                Model.ProductReference.SelectedLicenceValue));
            builder.AddAttribute(50, "ValueExpression",
                (Expression<Func<string>>)(() => Model.ProductReference.SelectedLicenceValue));
            // Stores the rendered autocomplete instance in _licenceAutocomplete after rendering;
            // the field is null until the first render completes.
            builder.AddComponentReferenceCapture(51,
                __value => _licenceAutocomplete = (DiscoveryInputAutocomplete<int>)__value);
            builder.CloseComponent();

            // Shows annotation errors tied to the licence number. The div that follows always
            // carries the InvalidLicenceMessage text, and IsValidLicenceClass alone decides how it
            // appears.
            builder.OpenComponent<ValidationMessage<int>>(52);
            builder.AddAttribute(53, "For",
                (Expression<Func<int>>)(() => Model.ProductReference.SelectedLicenceNumber));
            builder.CloseComponent();

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", $"validation-message {Model.ProductReference.IsValidLicenceClass}");
            builder.AddContent(56, Loc["InvalidLicenceMessage"]);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", $"row webkey-input {IsProductReferencesActiveClass} ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "v-align-top col p-1");

            builder.OpenComponent<DiscoveryInputText>(61);
            builder.AddAttribute(62, "Id", InputHelper.CreateId(nameof(Model.ProductReference.WebKey)));
            builder.AddAttribute(63, "Label", $"{Loc["WebKey"]} *");
            // Limits the web key input to 6 characters.
            builder.AddAttribute(64, "MaxLengthInput", (int?)6);
            builder.AddAttribute(65, "Value", Model.ProductReference.WebKey);
            builder.AddAttribute(66, "ValueChanged", EventCallback.Factory.CreateInferred(this,
                __value => Model.ProductReference.WebKey = __value,
                Model.ProductReference.WebKey));
            builder.AddAttribute(67, "ValueExpression",
                (Expression<Func<string>>)(() => Model.ProductReference.WebKey));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(68);
            builder.AddAttribute(69, "For", (Expression<Func<string>>)(() => Model.ProductReference.WebKey));
            builder.CloseComponent();
            // A separate message for IsValidWebKey, so a rule on that bool property reports its
            // failure apart from the rules on WebKey itself.
            builder.OpenComponent<ValidationMessage<bool>>(70);
            builder.AddAttribute(71, "For", (Expression<Func<bool>>)(() => Model.ProductReference.IsValidWebKey));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "text mandatory-fields");
            // Rendered as raw HTML, like the other MarkupString texts.
            builder.AddContent(74, new MarkupString(Loc["MandatoryFields"]));
            builder.CloseElement();
        };
    }

    /// <summary>
    /// Nullable reference to the email EditForm; it stays null until something assigns it.
    /// </summary>
    private EditForm? _mailEditForm;

    /// <summary>
    /// Add validation Email Context
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    private RenderFragment AddValidationOrganizationContext(EditContext context)
    {
        // Its sequence numbers start again at 0 because each RenderFragment builds its own frame
        // sequence.
        return builder =>
        {
            // Registers the data annotation rules on Model.Email with the cascading EditContext.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "part-title row");
            builder.OpenElement(3, "h2");
            builder.AddContent(4, Loc["CustomerInformationsTitle"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "email-input row");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text");
            builder.AddContent(9, Loc["CustomerInformationsEmailRequired"]);
            builder.CloseElement();

            builder.OpenComponent<DiscoveryInputText>(10);
            builder.AddAttribute(11, "Id", InputHelper.CreateId(nameof(Model.Email)));
            builder.AddAttribute(12, "Label", $"{Loc["Email"]} *");
            // Runs OnEmailInputAsync on each change event, alongside the ValueChanged binding that
            // writes Model.Email.
            builder.AddAttribute(13, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this,
                async (ChangeEventArgs args) => await OnEmailInputAsync(args)));
            // When _emailValidated is true, the email input renders disabled, so the address
            // cannot be edited after validation.
            builder.AddAttribute(14, "disabled", _emailValidated);
            builder.AddAttribute(15, "Value", Model.Email);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.CreateInferred(this,
                __value => Model.Email = __value, Model.Email));
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
            builder.CloseComponent();

            // Shows annotation errors for Model.Email directly under the input.
            builder.OpenComponent<ValidationMessage<string>>(18);
            builder.AddAttribute(19, "For", (Expression<Func<string>>)(() => Model.Email));
            builder.CloseComponent();

            // Closes the email-input row, which holds the hint text, the input and its validation
            // message.
            builder.CloseElement();
        };
    }
}
