/*
 * Builds and maintains the navigation menu state. On initialization it reads the stored theme
 * flag, dispatches an initial shared counter state carrying the language taken from the current
 * culture, and for authenticated users initializes the view model, loads stored top company codes
 * and reconciles the theme. Each Toggle method selects or clears one sub-menu in _displaySubMenus
 * and sets IsSubMenuOpen through SetSharedCounterState. It then calls SetNavLinkStyle, which
 * recomputes IsSubMenuOpen on GlobalContext.SharedCounterState.Value from the selection and the
 * hover, card and header flags, and dispatches ToggleSubMenuAction with it.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Store.SharedCounterStore;
using Discovery.Dto.ViewModel;
using Discovery.ViewModels.ShareCounter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Configuration;
using System.Globalization;

namespace Discovery.Client.Shared;

public partial class NavMenu
{
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IConfiguration Configuration { get; set; }

    [Inject]
    public ServicesManager ServicesManager { get; set; }

    [CascadingParameter]
    protected Task<AuthenticationState> AuthenticationStateClaims { get; set; }

    /// <summary>
    /// Opened and closed by ToggleDropDownBill, and forced back to false whenever the user card is
    /// toggled.
    /// </summary>
    private bool _dropDownBillCollapsed;

    /// <summary>
    /// Holds either "dark" or "light". Comparing it against the stored flag in LoadNavMenuInfo
    /// decides whether the JS theme switch runs.
    /// </summary>
    private string _themeValue;
    private bool _hasOnlineSoftwareAccess;
    /// <summary>
    /// Comma-separated codes for the current registry. The field's name also serves as the local
    /// storage key read in LoadNavMenuInfo, so renaming the field changes that key.
    /// </summary>
    private string _topCompanyCodes = string.Empty;
    private string _activeTopClass = string.Empty;

    private string _registryCode = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        var isDarkTheme = await LocalStorageService.GetItemAsync<bool>("IsDarkTheme");
        // Only the part before the first hyphen is kept as the language, e.g. "fr-FR" gives "fr"
        // and "fr" stays "fr".
        var cultures = CultureInfo.DefaultThreadCurrentCulture.Name.Split("-");
        _darkMode = isDarkTheme;
        _themeValue = _darkMode ? "dark" : "light";
        // Seeds the shared state before any await on authentication, using the current collapse
        // and hover fields and an empty trailing string.
        Dispatcher.Dispatch(new ChangeSharedCounterStateActionTemp(new SharedCounterState(_menuCollapsed, _menuLeftHovered, new UserDto(cultures[0]), _darkMode, string.Empty)));

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = true;
            return s;
        });

        // The cascading authentication task is awaited here, so user-specific loading below waits
        // until authentication is resolved.
        _authenticationState = await AuthenticationStateClaims;
        if (_authenticationState.User.Identity.IsAuthenticated)
        {
            await ViewModel.Initialize();
            // Copied only after Initialize has completed, because the view model's values are read
            // from it.
            _registryCode = ViewModel.RegistryCode;
            await LoadNavMenuInfo();

            SetNavLinkStyle(true);
        }

        // Set on both the authenticated and the anonymous path, but only after every await above
        // has finished.
        IsInitialized = true;
    }

    /// <summary>
    /// Must stay paired with UnregisterToEvents using the same handler, or the shared state keeps a
    /// reference to this component.
    /// </summary>
    protected override void RegisterToEvents()
    {
        GlobalContext.SharedCounterState.StateChanged += OnSharedStateChanged;
    }

    protected override void UnregisterToEvents()
    {
        GlobalContext.SharedCounterState.StateChanged -= OnSharedStateChanged;
    }

    public void Dispose() => Dispatcher.Dispatch(new StopTutorialAction());

    private async Task LoadNavMenuInfo()
    {
        DisplaySubMenu();

        // The stored value maps registry Guids to their code lists, and only the entry for
        // ViewModel.RegistryUid is used. A missing dictionary or key leaves _topCompanyCodes as it
        // was.
        var companyCodesDic = await LocalStorageService.GetItemAsyncSh<Dictionary<Guid, ICollection<string>>>(nameof(_topCompanyCodes));

        if (companyCodesDic is not null && companyCodesDic.TryGetValue(ViewModel.RegistryUid, out var companyCodes))
        {
            // A null list yields an empty string; ["A1","B2"] yields "A1, B2".
            _topCompanyCodes = string.Join(", ", companyCodes ?? new List<string>());
        }

        // Dark is chosen only when the key exists and its value is true; a missing key gives
        // "light".
        var themeValue = (await LocalStorageService.ContainKeyAsyncSh("IsDarkTheme")
                            && await LocalStorageService.GetItemAsyncSh<bool>("IsDarkTheme"))
                            ? "dark" : "light";

        // Both values are always "dark" or "light", so a mismatch means the theme is inverted, and
        // flipping _darkMode keeps it in step with _themeValue.
        if (!_themeValue.Equals(themeValue))
        {
            await JsRunner.SwitchBetweenLightAndDark(themeValue, nameof(NavMenu));
            _darkMode = !_darkMode;
            _themeValue = themeValue;
        }
    }


    private void OnSharedStateChanged(object sender, SharedCounterState state)
    {

    }

    /// <summary>
    /// The user card is closed first so that SetNavLinkStyle does not count it after the collapse
    /// change.
    /// </summary>
    protected void ChangeMenuCollapse()
    {
        if (_userCardActif)
        {
            _userCardActif = false;
        }

        ChangeMenuState();

        SetNavLinkStyle();
    }

    /// <summary>
    /// Opening or closing the user card always closes the bill dropdown.
    /// </summary>
    protected void ToggleUserCard()
    {
        if (_dropDownBillCollapsed)
        {
            _dropDownBillCollapsed = false;
        }

        _userCardActif = !_userCardActif;

        SetNavLinkStyle();
    }

    protected void ToggleDropDownBill()
    {
        _dropDownBillCollapsed = !_dropDownBillCollapsed;
    }

    protected void OpenBill()
    {
    }

    protected void ToggleCustomers()
    {
        // While the menu is collapsed, a click always selects this sub-menu; only when expanded
        // does a second click clear it. Example: expanded with Customers selected gives None.
        if ((_displaySubMenus != DisplaySubMenus.Customers) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.Customers;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            // False only when collapsed with Customers selected. Collapsed gives
            // !(true&&true)=false; expanded gives true. The value SetNavLinkStyle dispatches
            // afterwards is recomputed from the fields alone.
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.Customers);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleProspect()
    {
        // Same select-or-clear rule as ToggleCustomers, applied to Prospect. The methods below
        // repeat it for their own sub-menu.
        if ((_displaySubMenus != DisplaySubMenus.Prospect) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.Prospect;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.Prospect);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleMyActivity()
    {
        if ((_displaySubMenus != DisplaySubMenus.MyActivity) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.MyActivity;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.MyActivity);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleSoftwareOnline()
    {
        if ((_displaySubMenus != DisplaySubMenus.OnlineSoftware) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.OnlineSoftware;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.OnlineSoftware);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleAccessOnlineSoftware()
    {
        if ((_displaySubMenus != DisplaySubMenus.AccessOnlineSoftware) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.AccessOnlineSoftware;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.AccessOnlineSoftware);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleCustomerTrainings()
    {
        if ((_displaySubMenus != DisplaySubMenus.CustomersTrainings) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.CustomersTrainings;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.CustomersTrainings);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleRessources()
    {
        if ((_displaySubMenus != DisplaySubMenus.Ressources) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.Ressources;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.Ressources);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleAssistance()
    {
        if ((_displaySubMenus != DisplaySubMenus.Assistance) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.Assistance;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.Assistance);
            return s;
        });

        SetNavLinkStyle();
    }

    /// <summary>
    /// Any new DisplaySubMenus value that should count as an open sub-menu must be added to this
    /// expression.
    /// </summary>
    private void SetNavLinkStyle()
    {
        // True when any of the eleven listed sub-menus is selected. It is also true when the card,
        // hover or either header flag is set, but only if the menu is not collapsed. The && binds
        // only to that parenthesised group, so a selected sub-menu counts even when collapsed.
        GlobalContext.SharedCounterState.Value.IsSubMenuOpen =
                _displaySubMenus == DisplaySubMenus.Customers || _displaySubMenus == DisplaySubMenus.Prospect ||
                _displaySubMenus == DisplaySubMenus.Assistance || _displaySubMenus == DisplaySubMenus.MyActivity ||
                _displaySubMenus == DisplaySubMenus.OnlineSoftware || _displaySubMenus == DisplaySubMenus.AccessOnlineSoftware ||
                _displaySubMenus == DisplaySubMenus.CustomersTrainings || _displaySubMenus == DisplaySubMenus.Ressources ||
                _displaySubMenus == DisplaySubMenus.TechnicalSupport || _displaySubMenus == DisplaySubMenus.PrescriberRessources || _displaySubMenus == DisplaySubMenus.Formations ||
                ((_userCardActif || _hoveredCollapsedMenu || _isHeaderSearchActive || _isHeaderMenuActive) && !_menuCollapsed);

        // The action is dispatched with the value just written, so the stored flag and the
        // action's payload match.
        GlobalContext.SharedCounterState.Value.Dispatch(new ToggleSubMenuAction(GlobalContext.SharedCounterState.Value.IsSubMenuOpen));
    }

    private void OnMouseEnter()
    {
        // Hover is recorded only while collapsed, and _menuLeftHovered mirrors it.
        if (_menuCollapsed)
        {
            _hoveredCollapsedMenu = true;
            _menuLeftHovered = _hoveredCollapsedMenu;
        }
        SetNavLinkStyle();
    }

    private void OnMouseLeave()
    {
        // Leaving always clears the hover, whether or not the menu is collapsed.
        _hoveredCollapsedMenu = false;
        _menuLeftHovered = _hoveredCollapsedMenu;
        SetNavLinkStyle();
    }

    protected void Hide()
    {
        // Does nothing while collapsed, so the selected sub-menu stays open.
        if (_menuCollapsed)
        {
            return;
        }

        _displaySubMenus = DisplaySubMenus.None;
        GlobalContext.SharedCounterState.Value.IsSubMenuOpen = false;
        // A false value is dispatched first, then SetNavLinkStyle dispatches again. The second
        // value can be true if the card, hover or a header flag is still set.
        GlobalContext.SharedCounterState.Value.Dispatch(new ToggleSubMenuAction(GlobalContext.SharedCounterState.Value.IsSubMenuOpen));
        SetNavLinkStyle();
    }

    protected void TogglePrescriberRessources()
    {
        if ((_displaySubMenus != DisplaySubMenus.PrescriberRessources) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.PrescriberRessources;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.PrescriberRessources);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleFormations()
    {
        if ((_displaySubMenus != DisplaySubMenus.Formations) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.Formations;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.Formations);
            return s;
        });

        SetNavLinkStyle();
    }

    protected void ToggleTechnicalSupport()
    {
        if ((_displaySubMenus != DisplaySubMenus.TechnicalSupport) || _menuCollapsed)
        {
            _displaySubMenus = DisplaySubMenus.TechnicalSupport;
        }
        else
        {
            _displaySubMenus = DisplaySubMenus.None;
        }

        SetSharedCounterState(s =>
        {
            s.IsSubMenuOpen = !(_menuCollapsed && _displaySubMenus == DisplaySubMenus.TechnicalSupport);
            return s;
        });

        SetNavLinkStyle();
    }

    private void ChangeMenuState()
    {
        SetSharedCounterState(s =>
        {
            // The negation of _menuCollapsed is written to both State.MenuCollapsed and
            // s.IsNavMenuCollapsed in one assignment. _menuCollapsed itself is not assigned in
            // this method.
            State.MenuCollapsed = s.IsNavMenuCollapsed = !_menuCollapsed;
            return s;
        });

        // Copied before the reset below, so State receives the hover value held before it is
        // cleared.
        State.MenuLeftHovered = _menuLeftHovered;

        // Reads whatever _menuCollapsed holds after SetSharedCounterState returns; when it is
        // true, the hover flags are cleared.
        if (_menuCollapsed)
        {
            _hoveredCollapsedMenu = false;
            _menuLeftHovered = _hoveredCollapsedMenu;
        }

        // Every collapse change clears the selected sub-menu.
        _displaySubMenus = DisplaySubMenus.None;
    }
}
