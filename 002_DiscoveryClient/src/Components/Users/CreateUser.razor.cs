/*
 * A two-step Blazor form for creating a user. On step 0, OnPage1NextClicked moves on only after
 * ViewModel.ValidateIdentity passes. On step 1, OnPage2ValidateClicked saves through the view
 * model only after ValidateForm passes. The attributes pair each loading button id with a click
 * method and a start/end event pair. The component raises those events by relaying the email
 * validator's and the view model's own start/end notifications. _page drives the CSS classes and
 * chooses which form's EditContext the view model gets, swapped after each render where the step
 * changed. Results reach the parent through the UserCreated and EmailAlreadyInUse callbacks.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Shared;
using Discovery.Dto.Enumerations;
using Discovery.ViewModels;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;

namespace Discovery.Client.Components.Users;

[LoadingButtonEvents(Page1NextLoadingButtonId, nameof(OnPage1NextClicked), 
                     nameof(EmailValidationStart), nameof(EmailValidationEnd))]
[LoadingButtonEvents(Page2SaveLoadingButtonId, nameof(OnPage2ValidateClicked), 
                     nameof(SaveStart), nameof(SaveEnd))]
public partial class CreateUser : ViewBase<ICreateUserViewModel, UserModel>
{
    /// <summary>
    /// Constants so they can serve as attribute arguments for the class.
    /// </summary>
    public const string Page1NextLoadingButtonId = "DB3E097F-4692-4993-87B7-32682F0BA979";
    public const string Page2SaveLoadingButtonId = "4A7B59AF-22DB-49A4-8D2C-62C0175ECB4A";

    private int _page;
    /// <summary>
    /// Starting at -1 makes the first OnAfterRender see a change (0 != -1), so the view model gets
    /// page 1's EditContext right away.
    /// </summary>
    private int _previousPage = -1;
    private EditForm _page1EditForm;
    private EditForm _page2EditForm;
    private EmailInUseValidator _emailInUseValidator;

    /// <summary>
    /// Field name to input map; only Email is added, on the first render.
    /// </summary>
    private Dictionary<string, DiscoveryInputText> _pairedFieldsName = new();
    private ElementReference _scrollableElementRef;
    private DiscoveryInputText _emailInput;

    [Inject] private IStringLocalizer<CreateUser> Loc { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    
    [Parameter] public EventCallback<UserModel> UserCreated { get; set; }
    [Parameter] public EventCallback<(string Email, string LastName, string FirstName)> EmailAlreadyInUse { get; set; }
    [Parameter] public EventCallback OnPreviousPage { get; set; }
    [Parameter] public EventCallback OnNextPage { get; set; }
    
    [CascadingParameter] public IModalOptions ModalOptions { get; set; }

    [CascadingParameter] private ErrorScrollerHandle ErrorScrollerHandle { get; set; }

    public event Action EmailValidationStart;
    public event Action EmailValidationEnd;
    
    public event Action SaveStart;
    public event Action SaveEnd;

    private string PageClass => $"create-user-page-{_page}";
    private string Page1ActiveClass => _page == 0 ? "active" : string.Empty;
    private string Page2ActiveClass => _page == 1 ? "active" : string.Empty;

    /// <summary>
    /// Array order sets the order of entries in AvailableProfiles.
    /// </summary>
    private Profile[] Profiles { get; set; } = { Profile.Discovery_Administrator, Profile.Discovery_Accounting, Profile.Discovery_Sales, Profile.Discovery_Technical, Profile.Discovery_TechnicalSales };

    private string Page1VisibilityClass => _page == 0 ? string.Empty : "collapsed";
    private string Page2VisibilityClass => _page == 1 ? string.Empty : "collapsed";

    [CascadingParameter] private NavMenuMobileHandle NavMenuMobileHandle { get; set; }
    
    /// <summary>
    /// Clears view model and model state and returns to step 0, but leaves validation messages;
    /// DiscardChangeAsync also clears those.
    /// </summary>
    public void Reset()
    {
        ViewModel.Reset();
        ViewModel.Model.Reset();
        _page = 0;
    }

    public Task DiscardChangeAsync()
    {
        Reset();

        // Both form references are set by rendering, so this assumes the component has rendered at
        // least once.
        _page1EditForm.EditContext.ResetValidation();
        _page2EditForm.EditContext.ResetValidation();
        
        return Task.CompletedTask;
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Runs before the view model events are subscribed, with this component handed over so its
        // attributed events can be hooked.
        LoadingButtonManager.SetupComponent(this);
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;
        ViewModel.UserCreated += OnUserCreated;
        ViewModel.EmailAlreadyInUse += OnEmailAlreadyInUse;

        // Puts the view model where the add-user modal's close button reads it.
        if (ModalOptions is not null)
        {
            ModalOptions.Properties["ViewModel"] = ViewModel;
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // The validator reference exists only after the first render, so subscribing cannot
            // happen in OnInitialized.
            _emailInUseValidator.ValidationStart += EmailInUseValidator_ValidationStart;
            _emailInUseValidator.ValidationEnd += EmailInUseValidator_ValidationEnd;
            
            // Desktop scrolls the local scrollable element to errors; otherwise the mobile nav
            // menu body is found by selector. Only page 1's EditContext is registered.
            if (MediaQueries.IsDesktop)
            {
                ErrorScrollerHandle.Register(editContext: _page1EditForm?.EditContext, elementReference: _scrollableElementRef);
            }
            else
            {
                ErrorScrollerHandle.Register(editContext: _page1EditForm?.EditContext, querySelector: "[data-navmenumobilebody='navmenumobile_Createuser']");
            }

            _pairedFieldsName.Add(nameof(UserModel.Email), _emailInput);
        }
        
        // Example: after Next sets _page to 1 while _previousPage is 0, the view model switches to
        // page 2's EditContext and _previousPage becomes 1.
        if (_previousPage != _page)
        {
            _previousPage = _page;
            
            ViewModel.EditContext = _page == 0 ? _page1EditForm?.EditContext : _page2EditForm?.EditContext;
        }

        base.OnAfterRender(firstRender);
    }

    private async Task OnPage1NextClicked()
    {
        if (_page != 0)
            return;

        // On failure the user stays on step 0, focus goes to the first invalid input and a
        // re-render shows the messages.
        if (!await ViewModel.ValidateIdentity())
        {
            await ErrorScrollerHandle.FocusInErrorInput();
            StateHasChanged();
            
            return;
        }

        _page = 1;
        StateHasChanged();
        
        if (OnNextPage.HasDelegate)
        {
            OnNextPage.InvokeAsync();
        }
    }

    private void OnPage2PreviousClicked(MouseEventArgs args)
    {
        // Ignores clicks unless step 1 is showing.
        if (_page != 1) 
            return;

        _page = 0;
    
        if (OnPreviousPage.HasDelegate)
        {
            OnPreviousPage.InvokeAsync();
        }
    }

    private async Task OnPage2ValidateClicked()
    {
        if (_page != 1)
            return;
        
        // A failed check only re-renders to show messages. A passing one saves, and the outcome
        // comes back through the view model's SaveStart, SaveEnd and UserCreated events.
        if (!await ViewModel.ValidateForm())
        {
            StateHasChanged();
            return;
        }

        await ViewModel.SaveAsync();
    }

    private async Task OnUserCreated(UserModel userModel)
    {
        // The form resets only when a parent listens; otherwise the entered values stay.
        if (UserCreated.HasDelegate)
        {
            await UserCreated.InvokeAsync(userModel);
            Reset();
        }
    }

    private async Task OnEmailAlreadyInUse(( string email, string lastname, string firstname) userInfos)
    {
        if (EmailAlreadyInUse.HasDelegate)
        {
            await EmailAlreadyInUse.InvokeAsync(userInfos);
        }
    }

    /// <summary>
    /// Rebuilt on each read: keys are enum names, values their localized text. A repeated profile
    /// in Profiles would make Add throw.
    /// </summary>
    private Dictionary<string, string> AvailableProfiles
    {
        get
        {
            Dictionary<string, string> profileDictionary = new();

            foreach (var profile in Profiles)
            {
                profileDictionary.Add(profile.ToString(), Loc[profile.ToString()]);
            }

            return profileDictionary;
        }
    }
    
    private bool IsFieldInError(FieldIdentifier fieldIdentifier)
    {
        // Reads only page 1's EditContext, treating any field CSS class containing "invalid" as an
        // error.
        return _page1EditForm.EditContext.FieldCssClass(fieldIdentifier).Contains("invalid");
    }

    /// <summary>
    /// Page 1 field names, in form order.
    /// </summary>
    private static IEnumerable<string> GetPage1ValidatedFieldNames()
    {
        yield return nameof(UserModel.LastName);
        yield return nameof(UserModel.FirstName);
        yield return nameof(UserModel.Email);
        yield return nameof(UserModel.AcceptLegalTerms);
    }
    /// <summary>
    /// Relays the validator's notification as the event bound to the Next loading button.
    /// </summary>
    private void EmailInUseValidator_ValidationStart()
    {
        EmailValidationStart?.Invoke();
    }

    private void EmailInUseValidator_ValidationEnd()
    {
        EmailValidationEnd?.Invoke();
    }

    /// <summary>
    /// Relays the view model's save start as the event bound to the Save loading button.
    /// </summary>
    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }

    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();

        // Undoes SetupComponent, then disposes the view model this component subscribed to.
        LoadingButtonManager.DisposeComponent(this);
        ViewModel.Dispose();
    }
}
