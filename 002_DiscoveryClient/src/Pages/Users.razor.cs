/*
 * Users page built with a hand-written render tree. It sets the page title, cascades itself, and
 * renders a UsersList with three modal templates: adding a user, confirming removal and warning
 * about unsaved changes. The add template wraps the creation form in cascaded modal options and an
 * ErrorScroller. A delivery flag that needs the authentication state chooses between two forms.
 * Both forms report through callbacks that forward to the captured UsersList reference.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Users;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Discovery.Client.Components.Inputs.Validations;

namespace Discovery.Client.Pages;

/// <summary>
/// Both routes require an authenticated user and render the same page.
/// </summary>
[Authorize]
[Route("/mon-compte/collaborateurs")]
[Route("/mon-compte/utilisateurs")]
public class Users : ComponentBase
{
	[Inject]
	private IStringLocalizer<Users> Loc { get; set; }
	[Inject]
	private IJSRuntime JSRuntime { get; set; }  
	[Inject]
	private IConfiguration Configuration { get; set; }


	/// <summary>
	/// Set by the reference capture in BuildUsersList; the two form callbacks call into it.
	/// </summary>
	private UsersList _usersList;
	/// <summary>
	/// Created in OnInitialized and given to the ErrorScroller inside the add-user modal.
	/// </summary>
	private ErrorScrollerHandle _errorScrollerHandle;
	/// <summary>
	/// Stays null until OnInitializedAsync awaits the cascaded task; BuildCreateUser passes it to
	/// the flag check.
	/// </summary>
	private AuthenticationState _authenticationState;

    [CascadingParameter]
	private Task<AuthenticationState> AuthenticationStateTask { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders; keep
    /// each one constant when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Title>(0);
        builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");
        // IsFixed is true because the cascaded page instance never changes, so descendants are not
        // re-notified.
        builder.OpenComponent<CascadingValue<Users>>(3);
        builder.AddAttribute(4, "IsFixed", true);
        builder.AddAttribute(5, "Value", this);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildUsersList);
        builder.CloseComponent();
    }

    private void BuildUsersList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<UsersList>(7);
        // Each template takes the IModalOptions supplied by UsersList and returns the builder for
        // that modal's body.
        builder.AddAttribute(8, "AddUserTemplate", (RenderFragment<IModalOptions>)(context => modalBuilder => BuildAddUserTemplate(modalBuilder, context)));
        builder.AddAttribute(22, "RemoveUserTemplate", (RenderFragment<IModalOptions>)(context => modalBuilder =>
        {
            // Expects DeleteUserModalOptions, which carries MultipleSelection.
            var options = context as DeleteUserModalOptions;
            modalBuilder.OpenElement(23, "span");
            modalBuilder.AddAttribute(24, "class", "modal-min-width");
            // The localized text goes in as raw markup, so the resource may contain HTML.
            modalBuilder.AddContent(25, new MarkupString(options.MultipleSelection
                ? Loc["RemoveUserMessagePlural"]
                : Loc["RemoveUserMessageSingular"]));
            modalBuilder.CloseElement();
        }));
        builder.AddAttribute(26, "UnsavedModalContent", (RenderFragment<IModalOptions>)(context => modalBuilder =>
        {
            modalBuilder.AddContent(27, Loc["PreferencesCenterUnsavedPopupText"].Value);
        }));
        builder.AddComponentReferenceCapture(28, value => _usersList = (UsersList)value);
        builder.CloseComponent();
    }

    private void BuildAddUserTemplate(RenderTreeBuilder builder, IModalOptions context)
    {
        // Cascades the modal options so the form inside can reach the modal that hosts it.
        builder.OpenComponent<CascadingValue<IModalOptions>>(9);
        builder.AddAttribute(10, "IsFixed", true);
        builder.AddAttribute(11, "Value", context);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(scrollerBuilder =>
        {
            scrollerBuilder.OpenComponent<ErrorScroller>(13);
            scrollerBuilder.AddAttribute(14, "Value", _errorScrollerHandle);
            scrollerBuilder.AddAttribute(15, "ChildContent", (RenderFragment)BuildCreateUser);
            scrollerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCreateUser(RenderTreeBuilder builder)
    {
        // Both forms get the same two callbacks; the return keeps the default form from also
        // rendering.
        if (DeliveryHelper.CanDisplayCode(BatchSets.CreateUserAlternative, Configuration, _authenticationState))
        {
            builder.OpenComponent<CreateUserAlternative>(16);
            // Passing this as receiver makes the page re-render after the callback runs.
            builder.AddAttribute(17, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserCreated));
            builder.AddAttribute(18, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUse));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<CreateUser>(19);
        builder.AddAttribute(20, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserCreated));
        builder.AddAttribute(21, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUse));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        var title = Loc["Title"].Value;
        // Clears the shared ViewBag before setting this page's title and classes, then refreshes
        // it.
        ViewBag.Clear();
        ViewBag.Set("Title", title);
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "user-list");
        ViewBag.Remove("ImageUrl");
        ViewBag.Refresh();

        // Built here because injected services are set before OnInitialized runs.
        _errorScrollerHandle = new ErrorScrollerHandle(JSRuntime);
	}

    protected override async Task OnInitializedAsync()
	{
		base.OnInitializedAsync();
		_authenticationState = await this.AuthenticationStateTask;
	}

    public async Task OnUserCreated(UserModel user)
    {
        await this._usersList.AddUser(userModel: user);
    }

    private async Task OnEmailAlreadyInUse((string, string, string) userInfos)
    {
        // Tuple order is email, first name, last name.
        var (email, firstName, lastName) = userInfos;
        await this._usersList.EmailAlreadyInUse(email: email, firstName: firstName, lastName: lastName);
    }
}
