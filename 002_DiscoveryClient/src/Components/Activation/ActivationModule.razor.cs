/*
 * Shows an activation trigger, rendered as a link or a call-to-action button, together with an
 * activation modal and a confirmation modal that guards closing it. A click fetches the license's
 * activation code once and caches it. The click then uses the delivery check, the model's retailer
 * and Mac flags and the component parameters to pick the modal title, its CSS width and its body:
 * a wizard, an iframe, retailer contact details, Mac content or local content. The modal
 * references are captured during rendering, and the click handler needs them to show the modals.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.Activation;

/// <summary>
/// Represents a module component for handling activation functionality.
/// </summary>
public partial class ActivationModule : ComponentBase
{
    /// <summary>
    /// The two classes are swapped by SetTinyActivationModal and SetIFrameActivationModal, so the
    /// iframe body gets the wider, taller modal.
    /// </summary>
    private const string StandardModalCssClass = "modal-min-width";
    private const string ExtendedModalCssClass = "modal-max-width modal-height-47 activation-module";

    /// <summary>
    /// Stays null until the first click fetches it, which keeps the fetch to once per component
    /// instance. It is fetched again only if the service returned null.
    /// </summary>
    private string? _activationCode;
    /// <summary>
    /// Picks the iframe branch in BuildActivationModalContent and, after the modal closes, decides
    /// whether OnActivation is raised.
    /// </summary>
    private bool _showActivationIFrame;

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree, so it is null until the first render
    /// has run.
    /// </summary>
    private Modals.Modal _activationModal;
    private Modals.ModalOptions _activationModalOptions;

    private AuthenticationState? _authenticationState;
    private Modals.Modal _closeActivationWizardModal;

    private Modals.ModalOptions _closeActivationModalOptions;

    private ActivationWizardModal? _activationWizardModal;

    [CascadingParameter]
    private Task<AuthenticationState>? AuthenticationStateTask { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private IActivationService ActivationService { get; set; }

    [Inject]
    private IStringLocalizer<ActivationModule> Loc { get; set; }

    [Inject]
    private IModalService ModalService { get; set; }

    [Parameter]
    public bool DisplayAsLink { get; set; }

    [Parameter]
    public bool ShowActivationWebsiteOnly { get; set; }

    [Parameter]
    public CtaStyle ButtonStyle { get; set; }

    [Parameter]
    public CtaSize ButtonSize { get; set; }

    [Parameter]
    public Icons? ButtonIcon { get; set; }

    [Parameter]
    public IconStyle ButtonIconStyle { get; set; }

    [Parameter]
    public string? ButtonText { get; set; }

    [Parameter]
    public EventCallback<int> OnActivation { get; set; }

    [Parameter]
    [EditorRequired]
    public SoftwaresAndServicesModel Model { get; set; }

    [Parameter]
    [EditorRequired]
    public bool IsRetailer { get; set; }

    [Parameter]
    public bool FromTechnicalSupport { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    /// <summary>
    /// The activation code is inserted as-is. For example, UrlGo "X", UrlGoActivationRedirectCode
    /// "Y" and code "ABC" give "X?Type=Y&amp;Param=ABC".
    /// </summary>
    private string ActivationIFrameUrl =>
        $"{Configuration["UrlGo"]}?Type={Configuration["UrlGoActivationRedirectCode"]}&Param={_activationCode}";

    private string InternalButtonText => ButtonText ?? Loc["Activation"];

    private bool ActivationCodeLoaded => _activationCode != null;

    /// <summary>
    /// Initializes the component and sets up the necessary properties.
    /// </summary>
    protected override void OnInitialized()
    {
        // Both option objects must exist before the first render, because BuildRenderTree passes
        // them to the modals. OnInitialized runs before that render and after injection, so Loc is
        // available here.
        _closeActivationModalOptions = new ModalOptions(ModalType.Default, Loc["CloseModalTitle"], null);
        ModalCloseButton closeButton = new ModalCloseButton(false)
        {
            CloseModalFunction = CloseActivationWizardModal
        };
        // Starts at the standard width. OnActivationAsync later changes the Title and CssClass on
        // this same instance instead of replacing it.
        _activationModalOptions = new ModalOptions(ModalType.Default, Loc["ActivationModalTitle"], closeButton)
        {
            CssClass = StandardModalCssClass
        };
    }

    /// <summary>
    /// Close activation wizard modal.
    /// </summary>
    /// <param name="options">The modal options.</param>
    protected async Task<bool> CloseActivationWizardModal(IModalOptions options)
    {
        // The result comes from the confirmation modal's buttons: "exit" yields a true bool result
        // and "stay" yields false.
        var result = await _closeActivationWizardModal.Show();

        // Any result that is not a ModalBoolResult counts as false. The value is handed back to
        // the close button of the activation modal.
        return result is Modals.ModalBoolResult result2 && result2.TypedState;
    }

    /// <summary>
    /// Async operation to initialize the component.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Cached so the delivery checks in OnActivationAsync and BuildActivationModalContent reuse
        // one state instead of awaiting the cascading task on every click.
        _authenticationState = await AuthenticationStateTask;
    }

    private async Task LinkCallback(MouseEventArgs dummy)
    {
        // Adapts the anchor's mouse-event callback to the argument-less activation handler.
        await OnActivationAsync();
    }

    private async Task OnActivationAsync()
    {
        if (!ActivationCodeLoaded)
            _activationCode = await ActivationService.GetActivationCode(Model.License);

        // This same condition is checked again in BuildActivationModalContent, so the wizard body
        // is rendered exactly when this branch runs.
        if (DeliveryHelper.CanDisplayCode(BatchSets.WithDBAndTest, Configuration, _authenticationState) && FromTechnicalSupport)
        {
            SetIFrameActivationModal();
            if (_activationWizardModal != null)
            {
                // The wizard is reset before showing so that a reopened modal does not keep the
                // previous run's state.
                _activationWizardModal.ResetModal();
            }

            if (_activationModal != null)
            {
                await _activationModal.Show();
            }
        }
        else
        {
            // In this mode no title is set, so the title stays as OnInitialized or an earlier
            // click left it. Only silver models with a retailer get the small modal.
            if (ShowActivationWebsiteOnly)
            {
                if (HasRetailer(Model) && Model.IsSilver)
                {
                    SetTinyActivationModal();
                }
                else
                {
                    SetIFrameActivationModal();
                }
            }
            else
            {
                // Example: with a non-empty RvdPcfCode and IsRetailer false, the title becomes the
                // retailer title, the small layout is used and the body shows the retailer's
                // contact details.
                if (HasRetailer(Model))
                {
                    if (IsRetailer)
                    {
                        _activationModalOptions.Title = Model.IsMac
                            ? Loc["MacActivationModalTitle"]
                            : Loc["ActivationModalTitle"];
                        SetIFrameActivationModal();
                    }
                    else
                    {
                        _activationModalOptions.Title = Loc["WithRetailerActivationModalTitle"];
                        SetTinyActivationModal();
                    }
                }
                else if (Model.IsMac)
                {
                    _activationModalOptions.Title = Loc["MacActivationModalTitle"];
                    SetTinyActivationModal();
                }
                else
                {
                    _activationModalOptions.Title = Loc["LocalActivationModalTitle"];
                    SetTinyActivationModal();
                }
            }

            // The title and CSS chosen above are read by the render that Show triggers.
            await _activationModal.Show();

            // The flag may have been set above or by OnActivationButtonClick while the modal was
            // open. In either case the flag is true here and the license is reported through
            // OnActivation.
            if (_showActivationIFrame)
            {
                if (OnActivation.HasDelegate)
                {
                    OnActivation.InvokeAsync(Model.License);
                }
            }

            // Restores the small layout so the next render and the next click start from the
            // standard width.
            SetTinyActivationModal();
        }
    }

    /// <summary>
    /// Used by the Mac content's button. It switches the open modal to the iframe layout and forces
    /// a re-render so the iframe appears.
    /// </summary>
    private Task OnActivationButtonClick()
    {
        SetIFrameActivationModal();
        StateHasChanged();
        return Task.CompletedTask;
    }

    private void SetTinyActivationModal()
    {
        _showActivationIFrame = false;
        _activationModalOptions.CssClass = StandardModalCssClass;
    }

    private void SetIFrameActivationModal()
    {
        _showActivationIFrame = true;
        _activationModalOptions.CssClass = ExtendedModalCssClass;
    }

    private static bool HasRetailer(SoftwaresAndServicesModel model)
    {
        // A model counts as having a retailer only when RvdPcfCode is non-empty. Null and "" both
        // mean no retailer.
        return !string.IsNullOrEmpty(model.RvdPcfCode);
    }

    /// <summary>
    /// Renders the activation trigger, the activation modal and the close confirmation modal.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are constant literals per branch so Blazor's diffing can match
        // elements between renders. The link and button branches use disjoint ranges.
        if (DisplayAsLink)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LinkCallback));
            builder.AddMultipleAttributes(2, AdditionalAttributes);
            builder.AddContent(3, InternalButtonText);
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<CallToAction>(4);
            builder.AddAttribute(5, "CtaText", InternalButtonText);
            builder.AddAttribute(6, "CtaStyle", (CtaStyle?)ButtonStyle);
            builder.AddAttribute(7, "CtaSize", ButtonSize);
            builder.AddAttribute(8, "CtaIcon", ButtonIcon);
            builder.AddAttribute(9, "CtaIconColor", (IconStyle?)ButtonIconStyle);
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create(this, OnActivationAsync));
            builder.AddMultipleAttributes(11, AdditionalAttributes);
            builder.CloseComponent();
        }

        // Both modals are always part of the tree, whatever the trigger style, so their references
        // get captured after the first render.
        builder.OpenComponent<Modals.Modal>(12);
        builder.AddAttribute(13, "Options", (IModalOptions)_activationModalOptions);
        // The options argument is ignored. The body method is evaluated on each render, so it
        // reflects the current flags.
        builder.AddAttribute(14, "Content", (RenderFragment<IModalOptions>)(_ => BuildActivationModalContent));
        builder.AddComponentReferenceCapture(15, component => _activationModal = (Modals.Modal)component);
        builder.CloseComponent();

        builder.OpenComponent<Modals.Modal>(16);
        builder.AddAttribute(17, "Options", (IModalOptions)_closeActivationModalOptions);
        builder.AddAttribute(18, "Content", (RenderFragment<IModalOptions>)(_ => BuildCloseModalContent));
        // These buttons produce the bool results that CloseActivationWizardModal reads.
        builder.AddAttribute(19, "Buttons", (RenderFragment)BuildCloseModalButtons);
        builder.AddComponentReferenceCapture(20, component => _closeActivationWizardModal = (Modals.Modal)component);
        builder.CloseComponent();
    }

    private void BuildActivationModalContent(RenderTreeBuilder builder)
    {
        if (DeliveryHelper.CanDisplayCode(BatchSets.WithDBAndTest, Configuration, _authenticationState) && FromTechnicalSupport)
        {
            builder.OpenComponent<ActivationWizardModal>(0);
            // Captured so OnActivationAsync can call ResetModal before showing the modal again.
            builder.AddComponentReferenceCapture(1, component => _activationWizardModal = (ActivationWizardModal)component);
            builder.CloseComponent();
        }
        else if (_showActivationIFrame)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "activation-modal");
            // Until the activation code has loaded, the iframe branch renders an empty wrapper
            // div, which avoids an iframe whose URL has an empty Param.
            if (ActivationCodeLoaded)
            {
                builder.OpenElement(4, "iframe");
                builder.AddAttribute(5, "class", "activation-iframe");
                builder.AddAttribute(6, "src", ActivationIFrameUrl);
                builder.AddAttribute(7, "allowfullscreen");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else if (HasRetailer(Model))
        {
            // Silver models also pass the retailer's company name, while other models pass only
            // the email and phone.
            if (Model.IsSilver)
            {
                builder.OpenComponent<WithRetailerActivationModalContent>(8);
                builder.AddAttribute(9, "RetailerEmail", Model.RvdEmail);
                builder.AddAttribute(10, "RetailerPhone", Model.RvdPhone);
                builder.AddAttribute(11, "RetailerCompanyName", Model.RvdCompanyName);
                builder.AddAttribute(12, "IsSilver", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<WithRetailerActivationModalContent>(13);
                builder.AddAttribute(14, "RetailerEmail", Model.RvdEmail);
                builder.AddAttribute(15, "RetailerPhone", Model.RvdPhone);
                builder.AddAttribute(16, "IsSilver", false);
                builder.CloseComponent();
            }
        }
        else if (Model.IsMac)
        {
            builder.OpenComponent<MacActivationModalContent>(17);
            // Clicking inside the Mac content goes to OnActivationButtonClick, which turns this
            // modal into the iframe layout in place.
            builder.AddAttribute(18, "OnActivationClick", EventCallback.Factory.Create(this, OnActivationButtonClick));
            builder.CloseComponent();
        }
        else
        {
            // This is the fallback body when there is no wizard, no iframe, no retailer and no Mac
            // model.
            builder.OpenComponent<LocalActivationModalContent>(19);
            builder.CloseComponent();
        }
    }

    private void BuildCloseModalContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddContent(1, Loc["CloseModalText"].Value);
        builder.CloseElement();
    }

    private void BuildCloseModalButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalSecondaryButton>(0);
        builder.AddAttribute(1, "Text", Loc["CloseModalExit"].Value);
        // The secondary "exit" button resolves the confirmation with true, which lets the
        // activation modal close. The primary "stay" button below resolves it with false.
        builder.AddAttribute(2, "Callback", ModalButton.BoolResult(true));
        builder.CloseComponent();

        builder.OpenComponent<ModalPrimaryButton>(3);
        builder.AddAttribute(4, "Text", Loc["CloseModalStay"].Value);
        builder.AddAttribute(5, "Callback", ModalButton.BoolResult(false));
        builder.CloseComponent();
    }
}
