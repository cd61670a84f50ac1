using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Services;
using Discovery.Client.JsInterop;
using Discovery.Client.Components.Modals;
using Ebp.Blazor.Components.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Ebp.Blazor.Components.Icon;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Discovery.Client.Components.UserInformations.PersonalInformations;

namespace Discovery.Client.Shared;

public partial class NavMenuMobile : ComponentBase, IDisposable
{
    /// <summary>
    /// Random per instance and rendered as the body element's id. Scroll events carry that id, so
    /// each menu can pick out its own body.
    /// </summary>
    private readonly string _bodyId = Guid.NewGuid().ToString();

    private NavMenuMobileHandle _handle = null!;
    private int _headerHeight;
    private bool _isFoldUp;
    private bool _disposedValue;

    [Inject] IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = null!;

    /// <summary>
    /// Service for handling routing.
    /// </summary>
    [Inject]
    private INavigationService NavigationService { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// Additional attributes that should be applied to the container element.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Content of the menu header.
    /// </summary>
    [Parameter]
    public RenderFragment? HeaderTemplate { get; set; }

    /// <summary>
    /// Content of the menu body.
    /// </summary>
    [Parameter]
    public RenderFragment? BodyTemplate { get; set; }

    /// <summary>
    /// CSS class for <see cref="HeaderTemplate"/> to use.
    /// </summary>
    [Parameter]
    public string HeaderCssClass { get; set; } = string.Empty;

    /// <summary>
    /// CSS class for the menu close button.
    /// </summary>
    [Parameter]
    public string MenuCloseCssClass { get; set; } = string.Empty;

    /// <summary>
    /// CSS class for <see cref="BodyTemplate"/> to use.
    /// </summary>
    [Parameter]
    public string BodyCssClass { get; set; } = string.Empty;

    /// <summary>
    /// The data-access to apply on <see cref="BodyTemplate"/>.
    /// </summary>
    [Parameter]
    public string BodyDataAttribute { get; set; } = string.Empty;

    /// <summary>
    /// Flag to determin if the menu is collapsed or not.
    /// </summary>
    public bool IsCollapsed { get; set; } = true;

    /// <summary>
    /// Flag to determin how to display the menu.
    /// </summary>
    [Parameter]
    public NavMenuDisplay Display { get; set; }

    /// <summary>
    /// Reference to the body element of the navMenu. It allows to listen his scroll.
    /// </summary>
    public ElementReference BodyElementReference { get; private set; }

    /// <summary>
    /// Return the string class attribute
    /// </summary>
    public string CollapsedClass => IsCollapsed ? "menu-collapsed" : string.Empty;

    public string DisplayBtnCloseClass
    {
        get
        {
            string result = string.Empty;

            // Only displays other than Default, such as Fullscreen, get the round button styling.
            // Default leaves the close button unstyled here.
            if (Display != NavMenuDisplay.Default) 
            {
                result = "cta-3 btn-round l";
            }

            return result;
        }
    }

    /// <summary>
    /// Return the string class attribute
    /// </summary>
    public string DisplayClass => Display.ToString().ToLower();

    private string CssClass => AdditionalAttributes.GetAttribute("class", string.Empty);

    private IReadOnlyDictionary<string, object>? InternalAdditionalAttributes => 
        AdditionalAttributes?.Where(w => w.Key != "class").ToDictionary(k => k.Key, v => v.Value);

    /// <summary>
    /// Applied to the header, and in Fullscreen also to the close button container, so both fold
    /// away together.
    /// </summary>
    private string FoldUpClass => _isFoldUp ? "fold-up" : string.Empty;

    private RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }
    private IModalOptions? UnsavedModalOptions { get; set; }

    /// <summary>
    /// Opens the menu.
    /// </summary>
    public void OpenMenu()
    {
        IsCollapsed = false;
        // OpenMenu is a public method that outside code calls, so it requests a render itself.
        StateHasChanged();
    }

    /// <summary>
    /// Closes the menu, asking for confirmation first when required.
    /// </summary>
    public async Task CloseMenu()
    {
        bool closeMenu = true;

        // OnCloseHandler takes precedence. When it is set, the popup check never runs, and the
        // menu always closes once the handler completes.
        if (_handle.OnCloseHandler is not null)
        {
            await _handle.OnCloseHandler.Invoke();
        }
        else if (_handle.OnCloseWithPopupHandler?.Invoke() == true)
        {
            // Reached only when OnCloseWithPopupHandler returns true. A null handler or a false
            // result closes the menu without asking.
            IModalResult result = await ModalService.ShowModal(UnsavedModalContent!, UnsavedModalOptions);

            // Any result that is not a ModalResult<bool> counts as consent to close. A bool result
            // closes only when it is true, and the stay button supplies false.
            closeMenu = result is not ModalResult<bool> boolResult || boolResult.TypedState;

            if (closeMenu)
            {
                if (_handle.OnCloseWithPopupAcceptedHandler is not null)
                {
                    await _handle.OnCloseWithPopupAcceptedHandler.Invoke();
                }
            }
        }

        // A refusal in the popup sets IsCollapsed to false, whatever its value was before the
        // call.
        IsCollapsed = closeMenu;
        StateHasChanged();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Both subscriptions are removed in Dispose(bool) and must stay paired with it.
        ScrollHandler.ElementScroll += ScrollHandler_ElementScroll;
        NavigationService.LocationChanged += NavigationService_LocationChanged;

        UnsavedModalContent = options => builder =>
        {
            builder.AddContent(0, (string)UserInformationsLoc["PreferencesCenterUnsavedPopupText"]);
        };

        UnsavedModalOptions = new ModalOptions(
            ModalType.YesNo,
            PersonalInformationLoc["UnsaveTitle"],
            new ModalCloseButton(true),
            new ModalButton(
                PersonalInformationLoc["UnsaveExitButtonText"],
                true,
                ModalButton.BoolResult(true),
                "btn-2 cta-2"
            ),
            new ModalButton(
                PersonalInformationLoc["UnsaveStayButtonText"],
                true,
                ModalButton.BoolResult(false),
                "btn-2 cta"
            )
        );

        // The handle is cascaded with IsFixed, so children receive this one instance. Replacing it
        // later would not reach them.
        _handle = new(this);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // The height is measured once, on first render. It is the threshold that folds the
            // header.
            _headerHeight = JSRuntime.InvokeIJSInProcess<int>("getHeaderHeight");
            // The element reference is filled in only after rendering, so binding happens here and
            // not in OnInitialized.
            JSRuntime.InvokeVoidIJSInProcess("bindElementScroll", BodyElementReference);
        }
    }

    private async void NavigationService_LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        // Runs on every page change, so the unsaved-changes popup can appear during navigation.
        await CloseMenu();
    }

    private void ScrollHandler_ElementScroll(string elementId, double scrollY, bool isScrollDown)
    {
        // The scroll event reports scrolls from every bound element. Scrolls from other bodies are
        // ignored.
        if (elementId != _bodyId)
        {
            return;
        }

        //If is already scroll  down and currently scroll down, do nothing
        if (isScrollDown && _isFoldUp)
        {
            return;
        }
        //Scroll down and _scrollY is upper to header height
        else if (isScrollDown && !_isFoldUp && scrollY > _headerHeight)
        {
            // The header folds only when scrolling down past the header height. With a height of
            // 80, a scrollY of 50 leaves it shown and a scrollY of 120 folds it.
            _isFoldUp = true;
            StateHasChanged();
        }
        else if (!isScrollDown && _isFoldUp)
        {
            // Any upward scroll unfolds the header, whatever the position.
            _isFoldUp = false;
            StateHasChanged();
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                ScrollHandler.ElementScroll -= ScrollHandler_ElementScroll;
                NavigationService.LocationChanged -= NavigationService_LocationChanged;
                // Unbinds the same reference that was bound on first render.
                JSRuntime.InvokeVoidIJSInProcess("unbindElementScroll", BodyElementReference);
            }

            // The flag makes a repeated Dispose call skip unsubscribing and unbinding.
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
