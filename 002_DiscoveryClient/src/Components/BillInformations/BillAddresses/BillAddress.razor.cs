/*
 * Page component for viewing or editing the billing address, driven by an IBillAddressViewModel
 * whose child view models hold the address forms. Saving goes through SaveViewAsync: every child
 * form is validated, field errors are counted and reported through the error service with focus
 * moved to a faulty input, and only a fully valid set of forms is handed to the view model's
 * SaveAsync, followed by a confirmation modal. The save button's spinner is driven by the
 * LoadingButtonStart and LoadingButtonEnd events, which are wired in OnInitialized and torn down
 * in DisposeManagedResources only when the view is editable. Desktop renders a heading, the
 * address and a footer with save and reset buttons, while mobile renders the address alone.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.DiscoveryAddress;
using Discovery.Client.Components.Errors;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Components.BillInformations.BillAddresses;

/// <summary>
/// Links the save button id to SaveViewAsync and to the two spinner events by member name; nameof
/// keeps these strings valid if the members are renamed.
/// </summary>
[LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(LoadingButtonStart), nameof(LoadingButtonEnd))]
public class BillAddress : ViewBase<IBillAddressViewModel, object>, IWithBreadcrumbPage
{
    /// <summary>
    /// The same id is given to the LoadingButton in the footer, so the attribute above and the
    /// rendered button must share this value to be linked.
    /// </summary>
    public const string SaveLoadingButtonId = "CAC56417-B486-4A13-AD50-BE9D04D462A0";

    [Inject]
    private IErrorsService ErrorsService { get; set; } = default!;

    [Inject]
    private IModalService ModalService { get; set; } = default!;

    [Inject]
    public INavigationService NavigationService { get; set; } = default!;

    [Inject]
    private IStringLocalizer<BillAddress> Loc { get; set; } = default!;

    [CascadingParameter]
    private ErrorScrollerHandle ErrorScrollerHandle { get; set; } = default!;

    [Parameter]
    public RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }
    public IModalOptions? UnsavedModalOptions { get; private set; }

    [Parameter]
    public RenderFragment<IModalOptions>? SavedModalContent { get; set; }
    public IModalOptions? SavedModalOptions { get; private set; }

    public event Action? LoadingButtonStart;
    public event Action? LoadingButtonEnd;

    /// <summary>
    /// LoadedClass and HiddenClass are opposites: while loading, the outer area lacks "loaded" and
    /// the content gets "hidden", so the forms stay in the render tree instead of being removed.
    /// </summary>
    private string LoadedClass => ViewModel.IsSelfOrChildrenLoading ? string.Empty : "loaded";
    private string ReadonlyClass => ViewModel.Readonly ? "readonly" : string.Empty;
    private string HiddenClass => ViewModel.IsSelfOrChildrenLoading ? "hidden" : string.Empty;

    protected override void OnInitialized()
    {
        // A read-only view renders no save button, so it skips button wiring and save
        // subscriptions; DisposeManagedResources checks the same flag, which keeps setup and
        // teardown paired only if Readonly does not change in between.
        if (!ViewModel.Readonly)
        {
            LoadingButtonManager.SetupComponent(this);

            // Relays the view model's own save progress to the button events, so the spinner also
            // reacts to saves the view model starts itself.
            ViewModel.SaveStart += ViewModel_SaveStart;
            ViewModel.SaveEnd += ViewModel_SaveEnd;
        }

        base.OnInitialized();

        // Confirmation shown after a successful save: a single Ok modal built with
        // ModalCloseButton(false).
        SavedModalOptions = new ModalOptions(Discovery.BusinessLogic.Enumerations.ModalType.Ok, Loc["SaveOkTitle"], new ModalCloseButton(false));

        // The leave-without-saving prompt is stored on the view model, not on this component: the
        // exit button yields true and the stay button yields false, and the content fragment comes
        // from the UnsavedModalContent parameter.
        ViewModel.UnsavedModalOptions = new ModalOptions(Discovery.BusinessLogic.Enumerations.ModalType.OkCancel, Loc["UnsaveTitle"], new ModalCloseButton(true), new ModalButton(Loc["UnsaveExitButtonText"],
             true, ModalButton.BoolResult(true), "btn-2 cta-2"), new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
        ViewModel.UnsavedModalContent = UnsavedModalContent;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The cast is needed because SetupBreadcrumb is reached through the IWithBreadcrumbPage
        // interface type.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    public async Task SaveViewAsync()
    {
        // lastMessage keeps the message from the last failing form; it is only shown when the
        // total is exactly one.
        var totalErrorCount = 0;
        string? lastMessage = null;

        // The spinner starts before validation because each ValidateForm call is awaited and may
        // take time.
        LoadingButtonStart?.Invoke();

        foreach (var childViewModel in ViewModel.ChildrenViewModels)
        {
            // Children that do not implement IWithFormViewModel are skipped, and the loop never
            // stops early, so every failing form gets its field errors handled.
            if (childViewModel is IWithFormViewModel withFormViewModel && !await withFormViewModel.ValidateForm())
            {
                FieldErrorHelper.HandleFieldErrors(withFormViewModel, Loc, "SingleFieldInError", out var innerErrorCount, out lastMessage);
                totalErrorCount += innerErrorCount;
            }
        }

        if (totalErrorCount > 0)
        {
            // Example: one failing form with 1 error gives a total of 1 and shows that field's own
            // message; forms with 1 and 2 errors give 3 and show the generic errors text.
            var errorMessage = totalErrorCount == 1
                ? lastMessage!
                : Loc["ErrorsDetectedErrorMessageText"].Value;

            await ErrorScrollerHandle.FocusInErrorInput();

            // This is the only place this method raises LoadingButtonEnd directly.
            LoadingButtonEnd?.Invoke();

            await ErrorsService.OnViewModelError(new ErrorReturn()
            {
                HasErrors = true,
                ErrorTitle = Loc["NotSaveWarningTitle"].Value,
                ErrorMessage = errorMessage
            });
        }
        else if (await ViewModel.SaveAsync())
        {
            await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
        }
    }

    /// <summary>
    /// Restores the view model first, then revalidates each form so the displayed errors match the
    /// restored values.
    /// </summary>
    public async Task DiscardChangeAsync()
    {
        await ViewModel.DiscardChangeAsync();
        foreach (var childViewModel in ViewModel.ChildrenViewModels)
        {
            if (childViewModel is IWithFormViewModel withFormViewModel)
            {
                await withFormViewModel.ValidateForm();
            }
        }
    }

    private void ViewModel_SaveStart() => LoadingButtonStart?.Invoke();

    private void ViewModel_SaveEnd() => LoadingButtonEnd?.Invoke();

    #region IWithBreadcrumbPage

    /// <summary>
    /// Breadcrumb data: this page is valid under the bill informations page or the home page, and
    /// its label uses the same Title resource as the desktop heading.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.BillAddress);
    public Task<string> Title => Task.FromResult(Loc["Title"].Value);
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.BillInformations;
            yield return PageUrls.Home;
        }
    }

    #endregion IWithBreadcrumbPage

    #region Dispose

    /// <summary>
    /// Mirrors the Readonly check in OnInitialized, so only a component that was set up with the
    /// manager is disposed from it.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        if (!ViewModel.Readonly)
        {
            LoadingButtonManager.DisposeComponent(this);
        }
    }

    #endregion Dispose

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HeadTitle>(0);
        builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", $"page-loading-area {LoadedClass} {ReadonlyClass}");

        // The Loader sits beside the hidden content instead of replacing it, so the child forms
        // keep their state during loading.
        if (ViewModel.IsSelfOrChildrenLoading)
        {
            builder.OpenComponent<Loader>(4);
            builder.CloseComponent();
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", $"sub-content bill-address {HiddenClass}");
        builder.OpenComponent<ParentViewModel>(7);
        // BuildPageContent is passed as ChildContent, and this view model is given to
        // ParentViewModel as its Value.
        builder.AddAttribute(8, "Value", (IViewModel<object>)ViewModel);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildPageContent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildPageContent(RenderTreeBuilder builder)
    {
        // Layout is chosen on each render from MediaQueries.IsDesktop.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenElement(10, "h3");
            builder.AddContent(11, Loc["Title"].Value);
            builder.CloseElement();

            builder.OpenComponent<Address>(12);
            builder.AddAttribute(13, "AddressType", AddressService.AddressTypeToString(AddressTypes.Billing));
            builder.AddAttribute(14, "ReadOnly", ViewModel.Readonly);
            builder.CloseComponent();

            if (!ViewModel.Readonly)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "footer");

                builder.OpenComponent<Spacer3>(17);
                builder.AddAttribute(18, "Vertical", true);
                builder.CloseComponent();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "mandatory-field");
                builder.AddContent(21, Loc["MandatoryField"].Value);
                builder.CloseElement();

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "centered-position");

                builder.OpenComponent<LoadingButton>(24);
                builder.AddAttribute(25, "Text", Loc["SaveButtonText"].Value);
                builder.AddAttribute(26, "LoadingText", Loc["SaveButtonLoadingText"].Value);
                builder.AddAttribute(27, "Id", SaveLoadingButtonId);
                // Save and reset are both disabled whenever CanSave returns false, so with nothing
                // to save there is also nothing to discard.
                builder.AddAttribute(28, "disabled", !ViewModel.CanSave());
                builder.CloseComponent();

                builder.OpenComponent<CallToAction>(29);
                builder.AddAttribute(30, "CtaStyle", (CtaStyle?)(CtaStyle)4);
                builder.AddAttribute(31, "CtaType", (CtaType)1);
                builder.AddAttribute(32, "CtaSize", (CtaSize)1);
                builder.AddAttribute(33, "CtaText", Loc["ResetButtonText"].Value);
                // Reset calls DiscardChangeAsync, which reverts the changes and then revalidates
                // the forms.
                builder.AddAttribute(34, "OnClick", EventCallback.Factory.Create(this, DiscardChangeAsync));
                builder.AddAttribute(35, "disabled", !ViewModel.CanSave());
                builder.CloseComponent();

                builder.CloseElement();

                builder.OpenComponent<Spacer2>(36);
                builder.AddAttribute(37, "Vertical", true);
                builder.CloseComponent();

                builder.CloseElement();
            }
        }
        else
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mobile-page");

            // Mobile renders the address alone, with no mandatory-field note and no save or reset
            // buttons.
            builder.OpenComponent<Address>(40);
            builder.AddAttribute(41, "AddressType", AddressService.AddressTypeToString(AddressTypes.Billing));
            builder.AddAttribute(42, "ReadOnly", ViewModel.Readonly);
            builder.CloseComponent();

            builder.CloseElement();
        }
    }

    #endregion Rendering
}
