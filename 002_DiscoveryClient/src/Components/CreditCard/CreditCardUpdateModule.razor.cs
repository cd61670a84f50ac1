/*
 * Renders an optional call-to-action button and a modal that shows the stored bank card and lets
 * the user replace it. On initialization the card is loaded through the credit card service. Until
 * both its number and expiration date are filled, the modal shows a loader; after that it shows
 * the current card in a collapsible and a form with a consent checkbox and the payment field
 * containers. The button runs ShowModal, which clears the script-side form, resets consent and
 * validation, fetches a form token and passes it to the script with a .NET reference before
 * opening the modal. The script calls back the JSInvokable methods; on success the modal closes
 * with a true result, the service is reset and the card is reloaded.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.CreditCard;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.CreditCard;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.CreditCard;

/// <summary>
/// Module de mise à jour de la carte bleue
/// </summary>
public class CreditCardUpdateModule : ComponentBase
{
    /// <summary>
    /// Injection du service créé pour les textes traduits du module
    /// </summary>
    [Inject]
    private IStringLocalizer<CreditCardUpdateModule> Loc { get; set; } = default!;
    
    /// <summary>
    /// Injection du service des modals
    /// </summary>
    [Inject]
    private IModalService ModalService { get; set; } = default!;
    
    /// <summary>
    /// Injection du service
    /// </summary>
    [Inject]
    private ICreditCardService CreditCardService { get; set; } = default!;
    
    /// <summary>
    /// Injection du JS
    /// </summary>
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// Indique si le bouton d'affichage de la modale doit être affiché
    /// </summary>
    [Parameter]
    public bool ShowButton { get; set; } = true;
    /// <summary>
    /// Le texte du bouton
    /// </summary>
    [Parameter]
    public string ButtonText { get; set; } = null!;
    /// <summary>
    /// Le style du bouton
    /// </summary>
    [Parameter]
    public Privivan.Blazor.Components.CallToAction.CtaStyle? ButtonStyle { get; set; }
    /// <summary>
    /// La taille du bouton
    /// </summary>
    [Parameter]
    public Privivan.Blazor.Components.CallToAction.CtaSize ButtonSize { get; set; }
    /// <summary>
    /// Le type du bouton
    /// </summary>
    [Parameter]
    public Privivan.Blazor.Components.CallToAction.CtaType ButtonType { get; set; }
    /// <summary>
    /// L'icone du bouton
    /// </summary>
    [Parameter]
    public Privivan.Blazor.Components.Icon.Icons? ButtonIcon { get; set; }
    /// <summary>
    /// Le style de l'icone du bouton
    /// </summary>
    [Parameter]
    public Privivan.Blazor.Components.Icon.IconStyle? ButtonIconStyle { get; set; }
    
    /// <summary>
    /// Callback indiquant que la mise à jour de la carte bleue a fonctionné
    /// </summary>
    [Parameter]
    public EventCallback UpdateSuccess { get; set; }
    
    /// <summary>
    /// Added to every element this class builds by hand so that the component's scoped style rules
    /// match them; it must stay identical to the attribute written inside PaymentFormMarkup.
    /// </summary>
    private const string ScopeAttribute = "b-kaug9evlcx";

    /// <summary>
    /// Inserted verbatim as markup, so Blazor does not diff its children; the scope attribute is
    /// repeated by hand in each tag.
    /// </summary>
    private const string PaymentFormMarkup =
        "<div id=\"sogeCommerceUpdateForm\" b-kaug9evlcx>" +
        "<div class=\"kr-pan\" b-kaug9evlcx></div>" +
        "<div class=\"kr-expiry\" b-kaug9evlcx></div>" +
        "<div class=\"kr-security-code\" b-kaug9evlcx></div>" +
        "<div class=\"kr-form-error\" b-kaug9evlcx></div>" +
        "<button class=\"kr-payment-button\" b-kaug9evlcx></button>" +
        "</div>";

    /// <summary>
    /// Null until SetupAsync has completed, and replaced by each reload after a successful update.
    /// </summary>
    private CreditCardModel? _model;
    /// <summary>
    /// True when the model is null or either field is empty; in that case the loader replaces the
    /// form, so no EditForm is rendered or captured.
    /// </summary>
    private bool IsLoading => string.IsNullOrEmpty(_model?.Number) || string.IsNullOrEmpty(_model?.ExpirationDate);
    /// <summary>
    /// Groups the number by four, joined with two spaces, e.g. "1234567890" gives "1234  5678  90".
    /// </summary>
    private string CreditCardDisplay => string.IsNullOrEmpty(_model?.Number) ? string.Empty : string.Join("  ", SplitNumber(_model.Number));

    /// <summary>
    /// The modal and form references below are assigned by component reference capture during
    /// rendering, not in code.
    /// </summary>
    private IModalOptions _modalOptions = null!;
    private Modal _modal = null!;
    private EditForm _editForm = null!;
    private string? _formToken = null!;
    /// <summary>
    /// Created in OnInitialized and handed to the script so that it can call the JSInvokable
    /// methods of this instance.
    /// </summary>
    private DotNetObjectReference<CreditCardUpdateModule> _ref = null!;
    
    /// <summary>
    /// Splits into chunks of four, the last one possibly shorter. With length 10: limit = 10 / 4 =
    /// 2, remainder 2 raises it to 3; chunks start at 0, 4 and 8, and the third rightLimit of 12 is
    /// clipped to 10, giving "90". An empty string yields no chunk.
    /// </summary>
    private static IEnumerable<string> SplitNumber(string word)
    {
        int wordLength = word.Length;
        int limit = wordLength / 4;
        if (wordLength % 4 is not 0)
        {
            limit += 1;
        }

        for (int i = 0; i < limit; i++)
        {
            int rightLimit = i * 4 + 4;
            if (rightLimit > wordLength)
            {
                rightLimit = wordLength;
            }
            yield return word.Substring(i * 4, rightLimit - (i * 4));
        }
    }

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // Created before the first render so that it exists whenever SetupFormAsync runs.
        _ref = DotNetObjectReference.Create(this);
        // No buttons are given; the body comes from the Content fragment supplied in
        // BuildRenderTree.
        _modalOptions = new ModalOptions(
            ModalType.WithBottomButton,
            Loc["ModalTitle"],
            null,
            Array.Empty<IModalButton>()
        ) { CssClass = "modal-min-width" };
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync() => await SetupAsync();

    /// <summary>
    /// Affiche la modale
    /// </summary>
    public async Task ShowModal()
    {
        // Refresh
        RefreshForm();
        
        // Récupération du token de la CB
        if (!await SetupFormAsync())
        {
            // Without a token the modal is not opened and nothing is shown to the user.
            return;
        }
        
        // Affichage de la modale
        var result = await _modal.Show();
        // Only a true result, as produced by OnUpdateSuccess, leads to the success modal; any
        // other close does nothing more.
        if (result is ModalBoolResult { Value: true })
        {
            await ModalService.ShowSuccessModal(Loc["SuccessTitle"], Loc["SuccessMessage"]);
        }
    }

    /// <summary>
    /// Refresh tout ce qui est nécessaire à réinitialiser avant le traitement
    /// </summary>
    private void RefreshForm()
    {
        // Vide le formulaire de la banque et repasse au formulaire vierge
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("removeUpdateCreditCardForm");
        
        // Initialisation du model possible
        if (_model is null)
        {
            // With no model, no form has been rendered, so there is no validation state to reset.
            return;
        }
        // Consent is cleared so that each opening requires it to be checked again.
        _model.Consent = false;
        _editForm.EditContext.ResetValidation();
    }

    private async Task SetupAsync()
    {
        _model = await CreditCardService.GetCreditCardAsync();
    }

    private async Task<bool> SetupFormAsync()
    {
        // A new token is requested on every opening of the modal.
        _formToken = await CreditCardService.GetUpdateCreditCardFormTokenAsync();
        if (string.IsNullOrEmpty(_formToken))
        {
            return false;
        }
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("setupUpdateCreditCardForm", _formToken, _ref);
        return true;
    }

    /// <summary>
    /// Validation du formulaire
    /// </summary>
    /// <returns></returns>
    [JSInvokable]
    public bool ValidateForm()
    {
        // Runs the data-annotation rules on the model, consent included; StateHasChanged makes the
        // validation messages appear, and the returned bool goes back to the script that called
        // this method.
        bool result = _editForm.EditContext.Validate();
        StateHasChanged();
        return result;
    }

    /// <summary>
    /// Action effectuée lors du succès de la mise à jour de la carte bleue
    /// </summary>
    [JSInvokable]
    public async Task OnUpdateSuccess()
    {
        // Closing with a true result completes the Show call awaited in ShowModal, which then
        // shows the success modal.
        await _modal.Close(new ModalBoolResult(true));
        // The service is reset before SetupAsync fetches the card again.
        CreditCardService.Reset();
        if (UpdateSuccess.HasDelegate)
        {
            UpdateSuccess.InvokeAsync();
        }

        await SetupAsync();
    }

    /// <summary>
    /// Action effectuée lors de l'échec de la mise à jour de la carte bleue
    /// </summary>
    [JSInvokable]
    public void OnUpdateError()
    {
        Console.WriteLine("OnError");
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only the button is optional; the modal is always rendered, so ShowModal can still be
        // called through a component reference.
        if (ShowButton)
        {
            builder.OpenComponent<CallToAction>(0);
            builder.AddAttribute(1, "CtaText", ButtonText);
            builder.AddAttribute(2, "CtaStyle", ButtonStyle);
            builder.AddAttribute(3, "CtaType", ButtonType);
            builder.AddAttribute(4, "CtaIcon", ButtonIcon);
            builder.AddAttribute(5, "CtaIconColor", ButtonIconStyle);
            builder.AddAttribute(6, "CtaSize", ButtonSize);
            // The click runs ShowModal through an EventCallback bound to this component.
            builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, new Func<Task>(ShowModal)));
            builder.CloseComponent();
        }

        builder.OpenComponent<Modal>(8);
        builder.AddAttribute(9, "Options", _modalOptions);
        // The options argument is ignored; the same content method renders on each call.
        builder.AddAttribute(10, "Content", (RenderFragment<IModalOptions>)(_ => RenderModalContent));
        builder.AddComponentReferenceCapture(11, value => _modal = (Modal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Contenu de la modale
    /// </summary>
    private void RenderModalContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ctn");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "p");
        builder.AddAttribute(4, ScopeAttribute);
        builder.AddContent(5, Loc["Text1"].Value);
        builder.CloseElement();

        // Shows the loader until the card number and expiration date are both present.
        if (IsLoading)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "loader-wrapper");
            builder.AddAttribute(8, ScopeAttribute);
            builder.OpenComponent<Loader>(9);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "current-cc");
            builder.AddAttribute(12, ScopeAttribute);
            builder.OpenComponent<Collapsible>(13);
            builder.AddAttribute(14, "Underlined", false);
            builder.AddAttribute(15, "ArrowStyle", (IconStyle)10);
            builder.AddAttribute(16, "HeaderTemplate", (RenderFragment)RenderCurrentCreditCardHeader);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderCurrentCreditCard);
            builder.CloseComponent();
            builder.CloseElement();

            // The spacer takes sequence numbers 18 and 19, hence the next one starts at 20.
            RenderVerticalSpacer<Spacer3>(builder, 18);

            builder.OpenComponent<EditForm>(20);
            // Bound to the model; the consent field is validated through this form's EditContext.
            builder.AddAttribute(21, "Model", _model);
            builder.AddAttribute(22, "ChildContent", (RenderFragment<EditContext>)(_ => RenderUpdateForm));
            // This capture is what ValidateForm and RefreshForm use as the form reference.
            builder.AddComponentReferenceCapture(23, value => _editForm = (EditForm)value);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Titre de la section de la carte bleue actuelle
    /// </summary>
    private void RenderCurrentCreditCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "current-cc-title");
        builder.AddAttribute(2, ScopeAttribute);
        builder.AddContent(3, Loc["ShowCurrentCreditCard"].Value);
        builder.CloseElement();
    }

    /// <summary>
    /// Numéro et date d'expiration de la carte bleue actuelle
    /// </summary>
    private void RenderCurrentCreditCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "light-gray-bg");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "article");
        builder.AddAttribute(4, ScopeAttribute);
        builder.OpenElement(5, "header");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddContent(7, Loc["CreditCardNumber"].Value);
        builder.CloseElement();
        builder.OpenElement(8, "footer");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddContent(10, CreditCardDisplay);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "article");
        builder.AddAttribute(12, ScopeAttribute);
        builder.OpenElement(13, "header");
        builder.AddAttribute(14, ScopeAttribute);
        builder.AddContent(15, Loc["CreditCardExpirationDate"].Value);
        builder.CloseElement();
        builder.OpenElement(16, "footer");
        builder.AddAttribute(17, ScopeAttribute);
        // Falls back to an empty string when there is no model.
        builder.AddContent(18, _model?.ExpirationDate ?? string.Empty);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Formulaire de consentement et de saisie de la nouvelle carte bleue
    /// </summary>
    private void RenderUpdateForm(RenderTreeBuilder builder)
    {
        // Shared by the checkbox and the ValidationMessage so that both refer to the same model
        // field.
        Expression<Func<bool>> consentExpression = () => _model!.Consent;

        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "consent");
        builder.AddAttribute(3, ScopeAttribute);
        builder.OpenComponent<DiscoveryInputCheckbox>(4);
        builder.AddAttribute(5, "Value", _model!.Consent);
        // The new value is written straight into the model, which validation then reads.
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.Consent = value));
        builder.AddAttribute(7, "ValueExpression", consentExpression);
        builder.CloseComponent();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "checkbox-side");
        builder.AddAttribute(10, ScopeAttribute);
        // The localized consent text is rendered as raw markup, so any HTML in the resource is
        // output as such.
        builder.AddContent(11, new MarkupString(Loc["Consent"].ToString()));
        builder.CloseElement();
        builder.CloseElement();

        // Takes sequence numbers 12 and 13; the ValidationMessage continues at 14.
        RenderVerticalSpacer<Spacer1>(builder, 12);

        builder.OpenComponent<ValidationMessage<bool>>(14);
        builder.AddAttribute(15, "For", consentExpression);
        builder.CloseComponent();

        // Takes sequence numbers 16 and 17.
        RenderVerticalSpacer<Spacer4>(builder, 16);

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "inputs");
        builder.AddAttribute(20, ScopeAttribute);
        builder.OpenElement(21, "p");
        builder.AddAttribute(22, "class", "dark");
        builder.AddAttribute(23, ScopeAttribute);
        builder.AddContent(24, Loc["Text2"].Value);
        builder.CloseElement();
        // Containers that the script fills with the card number, expiry, security code, error
        // message and payment button.
        builder.AddMarkupContent(25, PaymentFormMarkup);
        builder.CloseElement();

        // Takes sequence numbers 26 and 27.
        RenderVerticalSpacer<Spacer2>(builder, 26);

        builder.OpenElement(28, "p");
        builder.AddAttribute(29, "class", "small");
        builder.AddAttribute(30, ScopeAttribute);
        builder.AddContent(31, Loc["Text3"].Value);
        builder.CloseElement();

        RenderVerticalSpacer<Spacer3>(builder, 32);
    }

    /// <summary>
    /// Ajoute un espaceur vertical (utilise deux numéros de séquence)
    /// </summary>
    private static void RenderVerticalSpacer<TSpacer>(RenderTreeBuilder builder, int sequence) where TSpacer : IComponent
    {
        builder.OpenComponent<TSpacer>(sequence);
        builder.AddAttribute(sequence + 1, "Vertical", true);
        builder.CloseComponent();
    }
}
