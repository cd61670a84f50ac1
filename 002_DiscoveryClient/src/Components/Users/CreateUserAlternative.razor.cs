/*
 * Runs a two-step user-creation form. Step 0 collects identity fields and moves on only when the
 * view model validates them; step 1 needs an access profile from the collapsible before it saves.
 * The _page field drives the CSS classes, and after each render it decides which form's
 * EditContext the view model validates against. Events from the view model and the email validator
 * are passed on to the parent as component events or callbacks. The LoadingButtonEvents attribute
 * ties the step-0 Next button to OnPage1NextClicked and to the two email-validation events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;
using Discovery.Dto.Enumerations;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;


using Discovery.Client.Shared;


namespace Discovery.Client.Components.Users;

/// <summary>
/// View code-behind for the CreateUser page.
/// </summary>
[LoadingButtonEvents(Page1NextLoadingButtonId, 
    nameof(OnPage1NextClicked), 
    nameof(EmailValidationStart),
    nameof(EmailValidationEnd))]
public partial class CreateUserAlternative : ViewBase<ICreateUserViewModel, UserModel>
{
    /// <summary>
    /// The id of the Page1 'Next'-LoadingButton
    /// </summary>
    public const string Page1NextLoadingButtonId = "DB3E097F-4692-4993-87B7-32682F0BA979";


    #region properties

    /// <summary>
    /// Current step: 0 is the identity page and 1 is the profile page; no other value is assigned
    /// here.
    /// </summary>
    private int _page;
    /// <summary>
    /// Starts at -1 so the first render always differs from _page, which makes it assign the view
    /// model's EditContext.
    /// </summary>
    private int _previousPage = -1;

    [Inject] private IStringLocalizer<CreateUser> Loc { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }

    private EditForm _page1EditForm;
    private EditForm _page2EditForm;
    private EmailInUseValidator _emailInUseValidator;

    /// The ElementReference to bind to the scrollable element
    ElementReference _scrollableElementRef;

    DiscoveryInputText _emailInput;
    /// <summary>
    /// Maps a view-model field name to its input; the Email entry is added only on the first
    /// render, so Add never sees a duplicate key.
    /// </summary>
    private Dictionary<string, DiscoveryInputText> _pairedFieldsName = new();

    private LoadingButton _altSaveButton;
    private AccessCollapsible _editAccessCollapsible;

    /// <summary>
    /// Set when a save is tried with no profile chosen, and cleared on the next attempt that has
    /// one.
    /// </summary>
    private bool _isProfileMandatory;

    [Parameter]
    public EventCallback<UserModel> UserCreated { get; set; }


    [Parameter]
    public EventCallback<(string fieldName, string email, string foundName)> EmailAlreadyInUse { get; set; }

    [Parameter]
    public EventCallback OnPreviousPage { get; set; }

    [Parameter]
    public EventCallback OnNextPage { get; set; }

    public event Action EmailValidationStart;
    public event Action EmailValidationEnd;

    public event Action SaveStart;
    public event Action SaveEnd;

    [CascadingParameter] public IModalOptions ModalOptions { get; set; }

    [CascadingParameter]
    private ErrorScrollerHandle ErrorScrollerHandle { get; set; }

    [CascadingParameter]
    private NavMenuMobileHandle NavMenuMobileHandle { get; set; }


    /// <summary>
    /// For example, gives "create-user-alt-page-1" on step 1.
    /// </summary>
    private string PageClass => $"create-user-alt-page-{_page}";

    private string Page1ActiveClass => (_page == 0) 
        ? "active" 
        : string.Empty;

    private string Page2ActiveClass => (_page == 1) 
        ? "active" 
        : string.Empty;

    private Profile[] Profiles { get; set; }

    private List<string> _profiles = new() { nameof(Profile.Discovery_Administrator), nameof(Profile.Discovery_Accounting), nameof(Profile.Discovery_Technical), nameof(Profile.Discovery_Sales), nameof(Profile.Discovery_TechnicalSales) };


    private string Page1VisibilityClass => (_page == 0) 
        ? string.Empty 
        : "collapsed";

    private string Page2VisibilityClass => (_page == 1) 
        ? string.Empty 
        : "collapsed";

    #endregion


    /// <summary>
    /// Reset the component.
    /// </summary>
    public void Reset()
    {
        // Clears the view model, then its model, and goes back to step 0; it does not request a
        // re-render itself.
        ViewModel.Reset();
        ViewModel.Model.Reset();
        _page = 0;
    }

    /// <summary>
    /// Reset all
    /// </summary>
    public Task DiscardChangeAsync()
    {
        Reset();
        // Clears validation messages on both forms so neither step shows errors after a discard.
        _page1EditForm.EditContext.ResetValidation();
        _page2EditForm.EditContext.ResetValidation();

        return Task.CompletedTask;
    }


    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Paired with DisposeComponent in DisposeManagedResources.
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
        if (this._page == 1)
        {
            // Removing before adding keeps exactly one handler, however often step 1 re-renders.
            _altSaveButton.Clicked -= OnPage2AltClicked;
            _altSaveButton.Clicked += OnPage2AltClicked;
        }
        if (firstRender)
        {
            // Component references are assigned only after rendering, so these subscriptions wait
            // for the first render.
            _emailInUseValidator.ValidationStart += EmailInUseValidator_ValidationStart;
            _emailInUseValidator.ValidationEnd += EmailInUseValidator_ValidationEnd;

            // On desktop, errors scroll within _scrollableElementRef; otherwise the mobile
            // nav-menu body is found by selector. Only the step-0 EditContext is registered.
            if (MediaQueries.IsDesktop)
            {
                ErrorScrollerHandle.Register(_page1EditForm?.EditContext, null, _scrollableElementRef, null, null, 0);
            }
            else
            {
                ErrorScrollerHandle.Register(_page1EditForm?.EditContext, querySelector: "[data-navmenumobilebody='navmenumobile_Createuser']");
            }

            _pairedFieldsName.Add(nameof(ICreateUserViewModel.Email), _emailInput);
        }

        // Swaps the context only when the step changes. For example, after Next sets _page to 1,
        // the next render sees 0 != 1 and points the view model at the step-1 form.
        if (_previousPage != _page)
        {
            _previousPage = _page;
            ViewModel.EditContext = (_page == 0) ? _page1EditForm?.EditContext : _page2EditForm?.EditContext;
        }

        base.OnAfterRender(firstRender);
    }
    

    private async Task OnPage1NextClicked()
    {
        // Ignores clicks unless on step 0.
        if (_page != 0)
            return;

        // When validation fails, focus goes to the first invalid input and the user stays on step
        // 0.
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
            // The parent callback is started but not awaited.
            OnNextPage.InvokeAsync();
        }
    }


    /// <summary>
    /// Unlike the Next path, this calls no StateHasChanged.
    /// </summary>
    private void OnPage2PreviousClicked(MouseEventArgs args)
    {
        if (_page != 1)
            return;

        _page = 0;

        if (OnPreviousPage.HasDelegate)
        {
            OnPreviousPage.InvokeAsync();
        }
    }

    private async Task OnPage2AltClicked(LoadingButton button)
    {
        // With no profile chosen, it only shows the mandatory-profile state and does not save.
        if (string.IsNullOrEmpty(this._editAccessCollapsible.OveringProfile))
        {
            _isProfileMandatory = true;
            this.StateHasChanged();
            return;
        }
        else
        {
            _isProfileMandatory = false;
            // The button shows loading for the whole awaited save; if SaveAsync throws,
            // OnEndLoading is not reached.
            _altSaveButton.OnStartLoading();
            ViewModel.Profile = this._editAccessCollapsible.OveringProfile;
            await ViewModel.SaveAsync();
            _altSaveButton.OnEndLoading();
        }
    }

    private async Task OnUserCreated(UserModel userModel)
    {
        // The form resets only when a parent handles UserCreated; otherwise the entered values
        // stay.
        if (UserCreated.HasDelegate)
        {
            await UserCreated.InvokeAsync(userModel);
            Reset();
        }
    }


    private async Task OnEmailAlreadyInUse((string fieldName, string email, string foundName) userInfos)
    {
        if (EmailAlreadyInUse.HasDelegate)
        {
            await EmailAlreadyInUse.InvokeAsync(userInfos);
        }
    }


    /// <summary>
    /// Keys are profile names and values their localized labels. For example, Discovery_Sales maps
    /// to "Discovery_Sales" and Loc["Discovery_Sales"].
    /// </summary>
    private Dictionary<string, string> AvailableProfiles
    {
        get
        {
            var listItems = new Dictionary<string, string>();

            foreach (var profile in Profiles)
            {
                listItems.Add(profile.ToString(), Loc[$"{profile}"]);
            }

            return listItems;
        }
    }

    /// <summary>
    /// Reads the CSS class from the step-0 context only; a match anywhere, as in "modified
    /// invalid", counts as an error.
    /// </summary>
    private bool IsFieldInError(FieldIdentifier fieldIdentifier) =>
        _page1EditForm.EditContext.FieldCssClass(fieldIdentifier).Contains("invalid");


    /// <summary>
    /// The step-0 fields in a fixed order: last name, first name, email, legal terms.
    /// </summary>
    private static IEnumerable<string> GetPage1ValidatedFieldNames()
    {
        yield return nameof(ICreateUserViewModel.LastName);
        yield return nameof(ICreateUserViewModel.FirstName);
        yield return nameof(ICreateUserViewModel.Email);
        yield return nameof(ICreateUserViewModel.AcceptLegalTerms);
    }


    /// <summary>
    /// Passed to the events named in the LoadingButtonEvents attribute, so the Next button's
    /// loading state follows the email check.
    /// </summary>
    private void EmailInUseValidator_ValidationStart()
    {
        this.EmailValidationStart?.Invoke();
    }

    private void EmailInUseValidator_ValidationEnd()
    {
        this.EmailValidationEnd?.Invoke();
    }

    /// <summary>
    /// Passes the view model's save lifecycle on to this component's subscribers.
    /// </summary>
    private void ViewModel_SaveStart()
    {
        this.SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        this.SaveEnd?.Invoke();
    }

    /// <summary>
    /// Undoes the loading-button setup from OnInitialized and disposes the view model.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();
        LoadingButtonManager.DisposeComponent(this);
        ViewModel.Dispose();
    }
}
