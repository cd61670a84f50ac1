/*
 * Renders the Blazor users page as a filtered, capped user grid with selection, creation, deletion
 * and primary-contact handling, on top of an IUsersListViewModel that holds the UserModel rows.
 * GetUserList turns the view model's rows into the visible list from three filter values and a
 * "show more" cap. OnAfterRender and OnSelectionChange rebuild the dictionaries of candidate
 * replacement contacts that the primary-contact modal offers. The delete paths share one order:
 * deselect or collect, refuse when the signed-in user is selected, ask for a new primary contact
 * when one is involved, confirm, then delete through the view model. On first desktop render a
 * guided tutorial starts, with admin and non-admin step chains.
 */
using ZalnoMex.Blazor.MVVM;
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Helpers;
using Discovery.ViewModels.ViewModel;
using Privivan.Authentification.Dtos;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Globalization;
using BatchSets = Discovery.BusinessLogic.Helper.BatchSets;
using Condition = Privivan.Blazor.Components.Condition;
using Icons = Privivan.Blazor.Components.Icon.Icons;

namespace Discovery.Client.Components.Users;

[LoadingButtonEvents(DeleteLoadingButtonId, nameof(OnDeleteMultipleUsers), nameof(DeleteStart), nameof(DeleteEnd))]
public partial class UsersList : ViewBase<IUsersListViewModel, UserModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// Button id passed to the LoadingButtonEvents attribute on the class, together with the
    /// multi-delete handler and the DeleteStart/DeleteEnd event names.
    /// </summary>
    public const string DeleteLoadingButtonId = "CACEE39D-07EF-4ABE-84BC-4F9D443BDBDB";
    private const string DataGridId = "user-data-grid";
    /// <summary>
    /// Step size for the "show more" control; the visible cap starts at this value and grows by it.
    /// </summary>
    private const int _numberOfUsersToShow = 5;
    /// <summary>
    /// Grid settings; ShowSelectBoxes is overwritten in OnInitialized with the signed-in user's
    /// admin flag, so only admins get row checkboxes.
    /// </summary>
    private readonly DataGridOptions _options = new()
    {
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = true,
        ShowSearchBar = false,
        HidePagination = false,
        PreviousPageLabel = @"<div class=""material-icons"">keyboard_arrow_left</div>",
        NextPageLabel = @"<div class=""material-icons"">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = false,
        HeaderAdditionalAttibutes = new()
        {
            {"data-tutorial", TutorialManager.GetElementDataAttributes(9)},
        }
    };

    /// <summary>
    /// Current cap on visible rows, raised by ShowMoreUsers and applied by Take in GetUserList.
    /// </summary>
    private int _showedUsersNumber = _numberOfUsersToShow;
    /// <summary>
    /// Recomputed on every GetUserList call from the number of visible rows.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Drives both FilterFieldsHiddenClass and FilterIcon, so the filter panel and its arrow icon
    /// always flip together.
    /// </summary>
    private bool _filterFieldsHidden = true;

    /// <summary>
    /// Created in OnInitialized and passed to script on first render so the JavaScript side can
    /// call OnInputEvent.
    /// </summary>
    private DotNetObjectReference<UsersList> _dotNetObjectReference = null!;
    private DataGrid<UserModel> _grid = null!;
    private ErrorScrollerHandle _errorScrollerHandle = null!;
    private AuthenticationState? _authenticationState;
    private Modal _editPrimaryUserModal = null!;
    private ModalOptions _editPrimaryUserModalOptions = null!;
    private EditPrimaryUserModalContent _editPrimaryUserModalContent = null!;
    private NavMenuMobile _navMenuMobile = null!;
    /// <summary>
    /// Status filter options rebuilt by UpdateFilters from the view model's available statuses.
    /// </summary>
    private Dictionary<string, string> UserStatusDictionary = new();

    public event Action? DeleteStart;
    public event Action? DeleteEnd;

    public string Dummy { get; set; } = null!;
    private string FirstnameLastNameFilterValue { get; set; } = null!;
    private string ProfileFilterValue { get; set; } = null!;
    private string StatusFilterValue { get; set; } = null!;

    /// <summary>
    /// Maps each profile's Value to its localized Text, built fresh from Profiles on each read; the
    /// "all" entry has an empty Value key.
    /// </summary>
    private Dictionary<string, string> ProfilesFilter
    {
        get
        {
            var filter = new Dictionary<string, string>();
            foreach (var profile in Profiles)
            {
                filter.Add(profile.Value, profile.Text);
            }
            return filter;
        }
    }

    /// <summary>
    /// Required on mobile: OnInitialized throws when this cascading page is missing there.
    /// </summary>
    [CascadingParameter] private Pages.Users? UsersPage { get; set; } = null!;
    [CascadingParameter] private Task<AuthenticationState>? AuthenticationStateTask { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private IStringLocalizer<UsersList> Loc { get; set; } = null!;
    [Inject] private IStringLocalizer<CreateUser> CreateUserLocalizer { get; set; } = null!;
    [Inject] private IStringLocalizer<PersonalInformation> PersonalInfoLoc { get; set; } = null!;
    [Inject] private IUserService UserService { get; set; } = null!;
    [Inject] private IContactService ContactService { get; set; } = null!;
    [Inject] private ILoginService LoginService { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;
    [Inject] private IStringLocalizer<TutorialText> TutorialLoc { get; set; } = null!;
    [Inject] private TutorialManager Tutorials { get; set; } = null!;
    [Inject] private ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Parameter] public RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }
    public IModalOptions? UnsavedModalOptions { get; private set; }
    [Parameter] public RenderFragment<IModalOptions>? AddUserTemplate { get; set; }
    [Parameter] public RenderFragment<IModalOptions>? RemoveUserTemplate { get; set; }

    /// <summary>
    /// Url, Title and AllowedAncestorUrls are the breadcrumb data read by SetupBreadcrumb in
    /// OnInitializedAsync; no ancestor URLs are allowed.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.Users);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);
    public IEnumerable<string> AllowedAncestorUrls => Enumerable.Empty<string>();

    private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;
    private List<Select> Profiles { get; set; } = new();
    /// <summary>
    /// True when no row is selected; multi-delete relies on at least one selected row because
    /// OnDelete calls First on the selection.
    /// </summary>
    private bool DeleteButtonDisabled => !this.ViewModel.Any(a => a.Selected);
    private bool IsCurrentUserAdmin => UserService.AuthentifiedUser.IsAdmin;

    private string FilterFieldsHiddenClass
    {
        get
        {
            if(!_filterFieldsHidden)
            {
                return string.Empty;
            }
            return "hidden";
        }
    }

    /// <summary>
    /// Set as a side effect of GetUserList, so it is only current after the list has been computed
    /// during render.
    /// </summary>
    private string ShowMoreUSersHiddenClass { get; set; }

    private Icons FilterIcon
    {
        get
        {
            if(!_filterFieldsHidden)
            {
                return Icons.KeyboardArrowUp;
            }
            return Icons.KeyboardArrowDown;
        }
    }

    /// <summary>
    /// Builds the visible rows: sorts by first name, applies each non-blank filter in turn, then
    /// caps the result at _showedUsersNumber. The query is lazy, so each Count below re-runs the
    /// filters.
    /// </summary>
    private IEnumerable<UserModel> GetUserList()
    {
        IEnumerable<UserModel> filteredList = ViewModel.OrderBy(u => u.FirstName);

        if (!string.IsNullOrWhiteSpace(FirstnameLastNameFilterValue))
        {
            // Matches the text against both "Last First" and "First Last", lowercased, so "doe jo"
            // finds a user named John Doe as well as "jo" or "john d".
            filteredList = filteredList.Where(u => (u.LastName + " " + u.FirstName).ToLower().Contains(FirstnameLastNameFilterValue.ToLower())
                                                   || (u.FirstName + " " + u.LastName).ToLower().Contains(FirstnameLastNameFilterValue.ToLower()));
        }

        if (!string.IsNullOrWhiteSpace(ProfileFilterValue))
        {
            // Exact, case-sensitive match; the "all" entry's empty Value is whitespace-blank and
            // so skips this filter.
            filteredList = filteredList.Where(u => u.Profile.Equals(ProfileFilterValue));
        }

        if (!string.IsNullOrWhiteSpace(StatusFilterValue))
        {
            // Compares against the enum member's name, so filter values must be UserStatus names
            // as produced for UserStatusDictionary.
            filteredList = filteredList.Where(u => u.Status.ToString().Equals(StatusFilterValue));
        }

        filteredList = filteredList.Take(_showedUsersNumber);

        // Hides "show more" when the cap already equals the full count or the filtered rows fall
        // short of the cap. With 12 users and cap 5 and no filter, 5 rows show and the button
        // stays; after filtering to 3 rows it hides.
        ShowMoreUSersHiddenClass = ViewModel.Count() == _showedUsersNumber || filteredList.Count() < _showedUsersNumber ? "hidden" : string.Empty;

        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(filteredList.Count());

        return filteredList;
    }

    private void ToggleFilterFieldsHiddenValue(MouseEventArgs a)
    {

        _filterFieldsHidden = !_filterFieldsHidden;   
    }

    /// <summary>
    /// Wires the view model's delete events and the loading button before base initialization, then
    /// prepares the JS reference, error scroller and primary-contact modal options.
    /// </summary>
    protected override void OnInitialized()
    {
        ViewModel.DeleteStart += ViewModel_DeleteStart;
        ViewModel.DeleteEnd += ViewModel_DeleteEnd;
        LoadingButtonManager.SetupComponent(this);
        _options.ShowSelectBoxes = IsCurrentUserAdmin;

        base.OnInitialized();
        _dotNetObjectReference = DotNetObjectReference.Create(this);
        // Mobile layout needs the parent Users page, so a missing cascade is a hard error here
        // rather than a later null dereference.
        if (MediaQueries.IsMobile && UsersPage == null)
        {
            throw new InvalidOperationException("Impossible de récupérer la page parente via le CascadingParameterAttribute 'UsersPage'");
        }
        _errorScrollerHandle = new ErrorScrollerHandle(JSRuntime);
        _editPrimaryUserModalOptions = new ModalOptions(ModalType.Default, Loc["EditPrimaryUserModalTitle"])
        {
            CssClass = "modal-min-width",
        };
    }

    /// <summary>
    /// Waits for the authentication state before building filters and registering the breadcrumb.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _authenticationState = await AuthenticationStateTask;

        UpdateFilters();

        await (this as IWithBreadcrumbPage).SetupBreadcrumb();

    }

    /// <summary>
    /// Runs after every render, so the primary-contact candidate dictionaries always reflect the
    /// latest rows and selection.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("inputTextRegister", _dotNetObjectReference, "SelectFirstnameLastname");
        }

        // Keyed by ContactId as text; DistinctBy prevents the duplicate-key exception ToDictionary
        // would throw when several rows share a contact.
        _modalAllUsers = ViewModel.DistinctBy(x => x.ContactId)
            .OrderBy(x => x.CompleteName)
            .ToDictionary(x => $"{x.ContactId}", x => x.CompleteName);

        _currentPrimaryComplateName = ViewModel.Where(x => x.IsPrimaryContact).FirstOrDefault()?.CompleteName;
        // Falls back to 0 when no row is flagged as primary contact.
        _currentPrimaryContactId = ViewModel.Where(x => x.IsPrimaryContact).FirstOrDefault()?.ContactId ?? 0;

        _modalAllowedUsers = _modalAllUsers;
        // The current primary contact is never offered as its own replacement.
        _modalAllowedUsers.Remove($"{_currentPrimaryContactId}");
        // Users currently selected stay excluded from the replacement candidates.
        foreach (var user in ViewModel.Where(x => x.Selected))
        {
            _modalAllowedUsers.Remove($"{user.ContactId}");
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if(firstRender)
        {
            await RunTutorial();
        }
    }

    /// <summary>
    /// Called after a successful user creation: closes the desktop create modal, adds the row,
    /// refreshes filters, then either jumps the grid to the new row's page or closes the mobile
    /// menu, and finally shows a success message.
    /// </summary>
    public async Task AddUser(UserModel userModel)
    {
        if (!MediaQueries.IsMobile)
        {
            await ModalService.CloseModal(new ModalResult<bool> { TypedState = true });
        }

        ((this.ViewModel as UsersListViewModel)!).Add(userModel);
        // A new user may bring a profile or status not yet in the filter lists.
        UpdateFilters();
        StateHasChanged();

        if (!MediaQueries.IsMobile)
        {
            var itemIndex = _grid.FindItemPageNumber(userModel);
            // FindItemPageNumber returns -1 when the row is not found, and the grid then stays on
            // its current page.
            if (itemIndex != -1)
            {
                await _grid.GoToPage(itemIndex);
            }
        }
        else
        {
            await _navMenuMobile.CloseMenu();
        }

        await ModalService.ShowSuccessModal(Loc["UserCreatedTitle"], string.Format(Loc["UserCreatedMessage"], userModel.FirstName.Capitalize(), userModel.LastName.Capitalize()));
    }

    /// <summary>
    /// Closes the create modal unconditionally, unlike AddUser, then warns with the capitalized
    /// names and the address.
    /// </summary>
    public async Task EmailAlreadyInUse(string firstName, string lastName, string email)
    {
        await ModalService.CloseModal(new ModalResult<bool> { TypedState = true });
        await ModalService.ShowWarningModal(Loc["EmailAlreadyInUsePopupTitle"], string.Format(Loc["EmailAlreadyInUsePopupMessage"], firstName.Capitalize(), lastName.Capitalize(), email));
    }

    private void ItemsPerPageChanged(int itemCount)
    {
        // Null-conditional because the grid reference is only assigned once it has rendered.
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Syncs each row's Selected flag with the grid's selection, using UserModel equality through
    /// Contains, then removes the selected contacts and the current primary from the candidate
    /// list.
    /// </summary>
    private void OnSelectionChange(IEnumerable<UserModel> selectedItems)
    {
        _modalAllowedUsers = _modalAllUsers;

        foreach (var user in this.ViewModel)
        {
            user.Selected = selectedItems.Contains(user);
        }

        foreach (var user in selectedItems)
        {
            _modalAllowedUsers.Remove($"{user.ContactId}");
        }

        _modalAllowedUsers.Remove($"{_currentPrimaryContactId}");

        StateHasChanged();
    }

    /// <summary>
    /// Rebuilds both filter option lists; called on init and after any add or delete that can
    /// change the available profiles or statuses.
    /// </summary>
    private void UpdateFilters()
    {
        var all = Loc["AllFiltering"];
        this.UpdateProfileFilters(all);
        this.UserStatusDictionary = FilterHelper.EnumToFilterDictionary<UserStatus>(this, this.ViewModel.AvailableStatus, true);
    }
    private void UpdateProfileFilters(string allFiltering)
    {
        // Each profile keeps its position as Index, and the "all" entry gets -1. For profiles A
        // and B the indexes are 0 and 1, so after sorting the list reads all, A, B.
        IEnumerable<Select> enumerable = this.ViewModel.AvailableProfiles.Select((s, index) =>
            new Select
            {
                Index = index,
                Text = this.Loc[s],
                Value = s
            }).Append(new Select
        {
            Index = -1,
            Text = allFiltering,
            Value = string.Empty
        });
        this.Profiles = enumerable.OrderBy(o => o.Index).ToList();
    }

    /// <summary>
    /// On mobile the create form lives in the navigation menu, so the menu opens and no modal is
    /// shown.
    /// </summary>
    private void OnAddUser(MouseEventArgs a)
    {
        if (MediaQueries.IsMobile)
        {
            _navMenuMobile.OpenMenu();
            return;
        }

        // The close button asks before discarding work: only when the modal carries a
        // CreateUserViewModel whose CanSave is true is a stay-or-leave dialog shown; otherwise the
        // close goes ahead.
        var leftButton = new ModalButton("close",
                    async options =>
                    {
                        if (options.Properties.TryGetValue("ViewModel", out var viewModelObj)
                            && viewModelObj is CreateUserViewModel viewModel
                            && viewModel.CanSave())
                        {
                            var modalOptions = new ModalOptions(
                                ModalType.Emphasis,
                                PersonalInfoLoc["UnsaveTitle"],
                                new ModalCloseButton(),
                                new ModalButton(
                                    PersonalInfoLoc["UnsaveExitButtonText"],
                                    true,
                                    ModalButton.BoolResult(true),
                                    "btn-2 cta-2"),
                                new ModalButton(
                                    PersonalInfoLoc["UnsaveStayButtonText"],
                                    true,
                                    ModalButton.BoolResult(false),
                                    "btn-2 cta"));

                            var finalResult = await ModalService.ShowModal(options =>
                            {
                                return builder => builder.AddContent(0, PersonalInfoLoc["PreferencesCenterUnsavedPopupText"]);
                            }, modalOptions) as ModalResult<bool>;


                            // True means the user chose to leave, which lets the close proceed;
                            // false keeps the form open.
                            return finalResult!.TypedState;
                        }
                        return true;
                    }, OnCreateUserModalClosed, "btn-round s cta-3 material-icons close");

        ModalService.ShowModal(AddUserTemplate!, new ModalOptions(
       ModalType.Default,
       Loc["CreateUser"],
       leftButton)
        {
            CssClass = MediaQueries.IsMobile ? "" : "reset-overflow create-user-alternative-modal-width" 
        });
    }

    /// <summary>
    /// Second close callback: reports true when there is nothing saveable, or when no create view
    /// model is found.
    /// </summary>
    private static Task<IModalResult> OnCreateUserModalClosed(IModalOptions options, IModal modal)
    {
        if (options.Properties.TryGetValue("ViewModel", out var viewModelObj)
            && viewModelObj is CreateUserViewModel viewModel)
        {
            return Task.FromResult<IModalResult>(new ModalResult<bool> { TypedState = !viewModel.CanSave() });
        }
        return Task.FromResult<IModalResult>(new ModalResult<bool> { TypedState = true });
    }

    /// <summary>
    /// Sends a password email to users still in Created status and a welcome email otherwise, with
    /// the grid overlay shown during the call.
    /// </summary>
    private async Task OnMailClick(UserModel userModel)
    {
        var emailType = userModel.Status == UserStatus.Created ? EmailType.Password : EmailType.Welcome;
        var sendUserEmail = new SendPasswordEmailDto
        {
            Culture = CultureInfo.CurrentCulture.Name,
            EmailAddress = userModel.Email,
            EmailType = emailType,
            ReturnUrl = "https://discovery-recette.example"
        };
        _grid?.ShowOverlay();
        var user = await LoginService.SendPasswordEmail(sendUserEmail);
        _grid?.HideOverlay();
        // On failure nothing is shown; on success the message wording and suffix depend on the
        // same Created check used for the email type.
        if (user.IsSuccess())
        {
            await ModalService.ShowSuccessModal(Loc["Confirmation"],
                string.Format(Loc["SendPasswordEmailConfirmation"],
                    userModel.FirstName, userModel.LastName, userModel.Status == UserStatus.Created ? Loc["Update"] : Loc["Create"],
                    userModel.Status == UserStatus.Created ? string.Empty : Loc["SendPasswordEmailConfirmationSuffix"]));
        }
    }

    /// <summary>
    /// Both page-change handlers only act on mobile, scrolling the menu body back to the top of the
    /// new step.
    /// </summary>
    private void OnCreateUserPreviousPage()
    {
        if (!MediaQueries.IsMobile)
            return;

        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("scrollToTop", _navMenuMobile.BodyElementReference);
    }

    private void OnCreateUserNextPage()
    {
        if (!MediaQueries.IsMobile)
            return;

        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("scrollToTop", _navMenuMobile.BodyElementReference);
    }

    /// <summary>
    /// Called from script with the current name-filter text; the explicit StateHasChanged is needed
    /// because calls from JS interop do not trigger a render on their own.
    /// </summary>
    [JSInvokable]
    public void OnInputEvent(string changeEventArgs)
    {
        FirstnameLastNameFilterValue = changeEventArgs;
        StateHasChanged();
    }

    /// <summary>
    /// Raises the cap by one step without passing the total: with 12 users, 5 becomes 10, then 10 +
    /// 5 &gt; 12 sets it to 12.
    /// </summary>
    void ShowMoreUsers()
    {
        if (_showedUsersNumber + _numberOfUsersToShow > ViewModel.Count())
        {
            _showedUsersNumber = ViewModel.Count();
        }
        else
        {
            _showedUsersNumber += _numberOfUsersToShow;
        }
    }

    /// <summary>
    /// Only scrolls when the collapsible has just been expanded.
    /// </summary>
    private void ScrollToMobileUser(Collapsible self)
    {
        if (self.Collapsed)
        {
            return;
        }
        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("scrollToY", self.Id, null, 50);
    }

    /// <summary>
    /// Candidate replacement primary contacts (ContactId text to name), rebuilt after each render
    /// and on selection change.
    /// </summary>
    private Dictionary<string, string> _modalAllowedUsers { get; set; }
    private Dictionary<string, string> _modalAllUsers { get; set; }
    /// <summary>
    /// Track the current primary contact; SetPrimaryContact updates both after a successful change.
    /// </summary>
    private string _currentPrimaryComplateName { get; set; }
    private int _currentPrimaryContactId { get; set; }
    /// <summary>
    /// Relays the view model's delete start to this component's event for the loading button.
    /// </summary>
    private void ViewModel_DeleteStart()
    {
        DeleteStart?.Invoke();
    }

    /// <summary>
    /// Relays the delete end and re-renders so the removed rows disappear.
    /// </summary>
    private void ViewModel_DeleteEnd()
    {
        DeleteEnd?.Invoke();
        StateHasChanged();
    }

    /// <summary>
    /// Chooses the singular or plural title key and returns true only when the Validate button
    /// closes the dialog.
    /// </summary>
    private async Task<bool> DeleteUsersConfirmationModal(bool onlyOne)
    {
        string title = onlyOne ? "RemoveUser" : "RemoveUsers";

        var result = await ModalService.ShowModal(this.RemoveUserTemplate!,
               new DeleteUserModalOptions(!onlyOne, ModalType.Emphasis, this.Loc[title]!,
                           new ModalCloseButton(),
                           new ModalButton(this.Loc["Cancel"], true, ModalButton.BoolResult(false), "btn-2 cta-2"),
                           new ModalButton(this.Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta")));

        return ((ModalResult<bool>)result).TypedState;
    }

    /// <summary>
    /// Returns true when deletion may proceed; the signed-in user in the selection blocks it with a
    /// warning.
    /// </summary>
    private async Task<bool> CheckSelfUserSelected()
    {
        if (!ViewModel.IsCurrentUserSelected())
        {
            return true;
        }

        await ModalService.ShowWarningModal(Loc["CantDeleteCurrentUserTitle"], Loc["CantDeleteCurrentUserMessage"]);
        return false;
    }


    /// <summary>
    /// Shared delete sequence: self-check, confirmation, overlay during DeleteManyAsync, then
    /// filter refresh and a success message.
    /// </summary>
    private async Task OnDelete(bool onlyOne)
    {
        if (!await CheckSelfUserSelected())
            return;

        // Captured before deletion so the singular message can still name the user once the row is
        // gone; First throws if nothing is selected.
        UserModel user = ViewModel.First(x => x.Selected);
        if (!await DeleteUsersConfirmationModal(onlyOne))
            return;

        _grid?.ShowOverlay();
        bool success = await ViewModel.DeleteManyAsync(d => d.Selected);
        _grid?.HideOverlay();

        if (success)
        {
            UpdateFilters();
            await ModalService.ShowSuccessModal(Loc["Confirmation"],
                onlyOne ? string.Format(Loc["DeleteConfirmationSingular"], user.FirstName, user.LastName) : Loc["DeleteConfirmationPlural"]);
        }
    }

    /// <summary>
    /// Makes the given user the only selection, reuses the shared delete sequence, then clears
    /// every selection and refreshes both view model and grid.
    /// </summary>
    private async Task OnDeleteOneSingleUser(string userId)
    {
        ViewModel.ToList()
            .ForEach(x => x.Selected = false)
        ;

        ViewModel.Where(x => x.Id == userId)
            .ToList()
            .ForEach(x => x.Selected = true)
        ;

        // Deleting the primary contact first requires choosing a replacement; the delete runs only
        // if that modal reports success.
        if (ViewModel.First(x => x.Selected).IsPrimaryContact)
        {
            _editPrimaryUserModalContent.IsCurrentPrimaryDeletion = true;
            var result = await ShowEditPrimaryUserModal(true);

            if (((ModalResult<bool>)result).TypedState)
            {
                await OnDelete(true);
            }
        }
        else
        {
            _editPrimaryUserModalContent.IsCurrentPrimaryDeletion = false;
            await OnDelete(true);
        }

        ViewModel.ToList()
            .ForEach(x => x.Selected = false)
        ;

        ViewModel.StateHasChanged();
        _grid.Refresh();
        StateHasChanged();
    }

    /// <summary>
    /// Same primary-contact guard as single deletion, applied when any selected row is the primary
    /// contact; the self-check runs first so a blocked deletion never opens the replacement modal.
    /// </summary>
    private async Task OnDeleteMultipleUsers()
    {
        if (!await CheckSelfUserSelected())
            return;

        if (ViewModel
                .Where(x => x.Selected)
                .Any(x => x.IsPrimaryContact)
            )
        {
            _editPrimaryUserModalContent.IsCurrentPrimaryDeletion = true;
            var result = await ShowEditPrimaryUserModal(true);

            if (((ModalResult<bool>)result).TypedState)
            {
                await OnDelete(false);
            }
        }
        else
        {
            _editPrimaryUserModalContent.IsCurrentPrimaryDeletion = false;
            await OnDelete(false);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Clears any earlier choice before showing the modal; the success message is shown only
    /// outside deletion flows, since those show their own confirmation.
    /// </summary>
    private async Task<IModalResult> ShowEditPrimaryUserModal(bool isDeletion = false)
    {
        _editPrimaryUserModalContent.SelectedPrimaryContactId = string.Empty;
        var result = await _editPrimaryUserModal.Show(null);

        // The result is cast to ModalBoolResult and converted to bool.
        if ((bool)(result as ModalBoolResult) && !isDeletion)
        {
            await ModalService.ShowSuccessModal(Loc["EditPrimaryUserModalConfirmTitle"], Loc["EditPrimaryUserModalConfirmText"]);
        }

        return result;
    }

    /// <summary>
    /// Saves the chosen contact; on success the primary flag moves from every row of the old
    /// contact to every row of the new one.
    /// </summary>
    private async Task<IModalResult> SetPrimaryContact(IModalOptions options, IModal modal)
    {
        bool success = await _editPrimaryUserModalContent.SetPrimaryContact();

        if (success)
        {
            ViewModel.Where(x => x.ContactId == _currentPrimaryContactId)
                .ToList()
                .ForEach(x => x.IsPrimaryContact = false);

            // int.Parse throws if the selected id is empty or not a number, so this runs only
            // after a successful save.
            _currentPrimaryContactId = int.Parse(_editPrimaryUserModalContent.SelectedPrimaryContactId);
            _currentPrimaryComplateName = _modalAllowedUsers.GetValueOrDefault($"{_currentPrimaryContactId}");

            ViewModel.Where(x => x.ContactId == _currentPrimaryContactId)
                .ToList()
                .ForEach(x => x.IsPrimaryContact = true);
        }

        // Cleared in both outcomes so the next opening starts with no choice.
        _editPrimaryUserModalContent.SelectedPrimaryContactId = string.Empty;
        return new ModalBoolResult(success);
    }

    private Task<bool> OnPrimaryContactValidate(IModalOptions options)
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// The tutorial only runs on desktop, from the first render.
    /// </summary>
    private async Task RunTutorial()
    {
        if (MediaQueries.IsMobile)
        {
            return;
        }

        await Tutorials.StartTutorial(GetTutorialOptions(Tutorials, UserService, TutorialLoc), GetTutorialNavigationInfos(UserService), 0, LocalStorageService, Configuration, false);
    }

    /// <summary>
    /// Builds the tutorial for the signed-in user's profile from a fixed list of section keys.
    /// </summary>
    public static TutorialOptions GetTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc)
    {
        return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, new[]
        {
            "Welcome",
            "LeftMenu",
            "Header",
            "UserList",
            "UserList_Admin",
            "PersonalInformations_Admin",
            "PreferencesCenter_Admin",
            "Profiles_Admin",
            "PersonalInformations",
            "PreferencesCenter",
            "Profiles"
        });
    }

    /// <summary>
    /// Describes how the tutorial moves between steps: each entry names a step's element attribute
    /// and the clicks replayed when going forward or back, optionally waiting for a selector before
    /// continuing.
    /// </summary>
    public static NavigationInfos GetTutorialNavigationInfos(IUserService userService)
    {
        var navigationInfos = new NavigationInfos { StartUrl = PageUrls.Users };

        if (userService.AuthentifiedUser.IsAdmin)
        {
            // Admin chain, in order of the step attributes: 10, 12, 11, 4, 6, 8, 3, 5, 7. The
            // first step's forward click waits for ".modal-bg", and the next step uses ".close" in
            // both directions.
            navigationInfos.Infos.AddRange(new[]
            {
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(10),
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10), WaitForElementQuerySelector = ".modal-bg", Restart = true }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(12),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = ".close" }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = ".close" }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(11),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10), WaitForElementQuerySelector = ".modal-bg", Restart = true }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4), Restart = true }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(4),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(11), Restart = true }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6) }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(6),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4) }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8), Restart = true }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(8),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6) }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3) },
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3), Restart = true }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(3),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = "[data-tutorialnav='show-other-user']" },
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6) },
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8), Restart = true }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5) }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(5),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3) }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7) }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(7),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5) }
                    }
                }
            });
        }
        else
        {
            // Non-admin chain: starts on the grid header attribute (9), then 3, 5 and 7.
            navigationInfos.Infos.AddRange(new[]
            {
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(9),
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3) },
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3), Restart = true }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(3),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(9), Restart = true }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5) }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(5),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3) }
                    },
                    NextClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7) }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(7),
                    PreviousClicks = new()
                    {
                        new NavigationClick { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5) }
                    }
                }
            });
        }

        return navigationInfos;
    }


    /// <summary>
    /// Profile filter option: Index orders the list, Text is shown, Value is matched against
    /// UserModel.Profile.
    /// </summary>
    private class Select
    {
        public int Index { get; set; }

        public string Text { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Unregisters the loading button set up in OnInitialized and disposes the view model.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        LoadingButtonManager.DisposeComponent(this);
        ViewModel.Dispose();
    }
}
