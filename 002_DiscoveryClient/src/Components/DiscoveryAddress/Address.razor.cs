/*
 * An address editing view driven by IAddressViewModel. On first render it registers its
 * EditContext with the cascading error scroller. Inside a Collapsible on desktop, the registration
 * includes an action that toggles the Collapsible; otherwise it uses a selector for the mobile
 * nav-menu body. SaveViewAsync validates through the view model. On failure it focuses the
 * erroneous input and reports either the single error or a general message through IErrorsService;
 * on success it shows the saved modal. The EditContext setter keeps the view model's context in
 * step with the view's.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Errors;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.Text.Json;

namespace Discovery.Client.Components.DiscoveryAddress;

public partial class Address : ViewBase<IAddressViewModel, AddressModel>
{
    private readonly string _buttonId = Guid.NewGuid().ToString();
    public event Action? SaveStart;
    public event Action? SaveEnd;

    [Inject] private IStringLocalizer<Address> Loc { get; set; } = default!;
    [Inject] private IErrorsService ErrorsService { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;

    [CascadingParameter] private NavMenuMobileHandle? NavMenuMobileHandle { get; set; }
    [CascadingParameter] private ErrorScrollerHandle? ErrorScrollerHandle { get; set; }

    [Parameter] public string AddressType { get; set; } = null!;

    [Parameter] public bool ReadOnly { get; set; }

    [Parameter] public PersonalInformation PersonalInformationView { get; set; } = null!;

    /// <summary>
    /// Returns "disabled" only when ReadOnly is true, and an empty string otherwise.
    /// </summary>
    public string ReadOnlyClass
    {
        get
        {
            if (ReadOnly == false)
            {
                return string.Empty;
            }

            return "disabled";
        }
    }

    [CascadingParameter] private Collapsible? Collapsible { get; set; }

    private RenderFragment<IModalOptions> SavedModalContent { get; set; } = default!;
    private IModalOptions SavedModalOptions { get; set; } = default!;

    /// <summary>
    /// Desktop gets "inline-block", while mobile gets no extra class.
    /// </summary>
    private string InputBlockClass => MediaQueries.IsMobile == false ? "inline-block" : string.Empty;

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // Only desktop inside a Collapsible registers an action, which calls
            // Collapsible.Toggle(false), plus a caller id built from the address type.
            if (MediaQueries.IsMobile == false && Collapsible != null)
            {
                List<ErrorScrollerAction> scrollerActions = new()
                {
                    new()
                    {
                        Action = async () =>
                        {
                          await Collapsible.Toggle(false);
                        }
                    }
                };
                string callerId = InputHelper.CreateId(nameof(Address), ViewModel.AdrType);

                ErrorScrollerHandle.Register(EditContext, scrollerActions, default(ElementReference?), ViewModel.AdrType, callerId);
                // Returning here prevents the selector-based registration below from also running.
                return;
            }

            // Also reached on desktop when no Collapsible cascades. The selector matches the
            // data-navmenumobilebody attribute built with the same id scheme as callerId.
            string triggeringSelector = $"[data-navmenumobilebody='navmenumobile_{InputHelper.CreateId(nameof(Address), ViewModel.AdrType)}']";

            ErrorScrollerHandle.Register(EditContext, null, triggeringSelector, ViewModel.AdrType);
        }
    }

    public async Task SaveViewAsync()
    {
        bool isValidform = await ViewModel.ValidateForm();
        if (isValidform == false)
        {
            await ErrorScrollerHandle!.FocusInErrorInput();

            // Fills errorCount and the message for a single error. With errorCount 1 that specific
            // message is shown; with 3, for example, the general ErrorsDetectedErrorMessageText is
            // used.
            FieldErrorHelper.HandleFieldErrors<Address>(ViewModel, Loc, "SingleFieldInError", out int errorCount, out string singleErrorMessage);
            
            string warningMessage = errorCount == 1 ?
                singleErrorMessage :
                Loc["ErrorsDetectedErrorMessageText"];
            // Picks the localized title key by device type.
            string modalTitle = MediaQueries.IsMobile ? "NotSaveWarningTitleMobile" : "NotSaveWarningTitle";

            await ErrorsService.OnViewModelError(new ErrorReturn()
            {
                ErrorTitle = Loc[modalTitle],
                HasErrors = true,
                ErrorMessage = warningMessage,
            });
            return;
        }

        // The saved modal appears only when SaveAsync returns true. A false result shows nothing
        // from this method.
        bool isSaved = await ViewModel!.SaveAsync();

        if (isSaved)
        {
            await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
        }
    }

    private EditContext _editContext;
    private EditContext EditContext
    {
        get { return _editContext; }
        set 
        {
            // Assigns only when the instance differs, so ViewModel.EditContext is not rewritten
            // with the same value.
            if (EqualityComparer<EditContext>.Default.Equals(value, _editContext) == false)
            {
                _editContext = value;
                ViewModel.EditContext = value;
            }
        }
    }

    public async Task DiscardChangeAndCloseAsync()
    {
        await DiscardChangeAsync();
        // Changes are discarded first, then the menu closes. A missing NavMenuMobileHandle throws
        // here.
        await NavMenuMobileHandle!.CloseMenu();
    }

    public async Task DiscardChangeAsync()
    {
        await ViewModel.Reset();
    }

    private void ViewModel_SaveStart()
    {
        // Re-raises the event to this view's subscribers, and does nothing when there are none.
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }

    private bool SkipEmptyFormValidation => AddressType == AddressService.AddressTypeToString(AddressTypes.PrivateAddress);

    protected override void DisposeManagedResources()
    {
        // LoadingButtonManager cleanup runs only on mobile.
        if (MediaQueries.IsMobile)
        {
            LoadingButtonManager.DisposeComponent(this);
        }
    }
}
