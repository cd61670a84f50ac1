/*
 * Renders the mobile variant of the profile picker as a panel with a title, a header, one radio
 * per profile, and cancel and save buttons. There is no hover preview, so tapping a profile sets
 * SelectedProfile at once and refreshes the shared AccessCollapsible checkmarks. Cancel and save
 * are delegated to the parent UserAlternativeProfile: save passes the chosen profile to its
 * UpdateProfile while the LoadingButton shows its loading state.
 */
using System.Linq.Expressions;
using System.Net;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.UserInformations.UserProfiles;

public class UserAlternativeEditProfileMobile : ComponentBase
{
    /// <summary>
    /// Filled by the component reference capture during rendering, so it is null until the first
    /// render completes.
    /// </summary>
    private LoadingButton _saveButton;
    
    [Inject]
    private IStringLocalizer<UserProfile> Loc { get; set; }
    
    [Inject]
    private IUserService _userService { get; set; }

    [Parameter]
    public List<string> Profiles { get; set; }

    [Parameter]
    public string SelectedProfile { get; set; }

    [Parameter]
    public AccessCollapsible AccessCollapsible { get; set; }

    [Parameter]
    public bool IsSelfUser { get; set; }

    [Parameter]
    public UserAlternativeProfile UserAlternativeProfile { get; set; }
    
    [Parameter]
    public UserModel UserModel { get; set; }

    /// <summary>
    /// Profile passed in by the parent, kept so the original choice can still be marked after
    /// SelectedProfile changes locally.
    /// </summary>
    private string _currentProfile;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        _currentProfile = SelectedProfile;
    }

    /// <summary>
    /// The save button's Clicked handler can only be attached once the reference exists, which is
    /// after the first render. Attaching it only on firstRender avoids adding the handler again on
    /// later renders.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            _saveButton.Clicked += UpdateProfile;
        }
    }
    
    private string GetProfileEditTitle()
    {
        // The title carries no user name, whereas the selector text below names the other user
        // when editing someone else.
        return IsSelfUser ? Loc["ProfileEditModalTitle"] : Loc["ProfileEditCollabModalTitle"];
    }

    private MarkupString GetProfileEditSelector()
    {
        // The name is HTML-encoded because MarkupString renders its content as raw HTML.
        return IsSelfUser ? new MarkupString(Loc["ProfileEditSelector"]) : new MarkupString(string.Format(Loc["ProfileEditCollabSelector"], WebUtility.HtmlEncode(UserModel.CompleteName)));
    }

    private string GetCurrentProfileClass(string profile)
    {
        var currentProfileClass = string.Empty;

        // Class names differ from the desktop picker: here 'selected-profile' marks the tapped
        // profile and 'current-profile' the one passed in. Example: passed in 'A' and tapped 'B',
        // 'A' gets 'current-profile' and 'B' gets 'selected-profile'; with no tap, 'A' gets both.
        if (SelectedProfile == _currentProfile && _currentProfile == profile)
        {
            currentProfileClass = "selected-profile current-profile";
        }
        else if (profile == SelectedProfile)
        {
            currentProfileClass  = "selected-profile";
        }
        else if (profile == _currentProfile)
        {
            currentProfileClass  = "current-profile";
        }

        return currentProfileClass;
    }
    
    private void OnInputRadioClick(string profile)
    {
        SelectedProfile = profile;
        AccessCollapsible.UpdateCheckmarks(profile);
    }

    private async Task OnCancel()
    {
        await UserAlternativeProfile.OnMobileCancel();
    }
    
    private async Task UpdateProfile(LoadingButton button)
    {
        // Loading state is switched on the captured _saveButton around the awaited parent update,
        // so the loading text stays until UpdateProfile finishes.
        _saveButton.OnStartLoading();
        await UserAlternativeProfile.UpdateProfile(SelectedProfile);
        _saveButton.OnEndLoading();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "profile-selector-mobile");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "profile-selector-title");
        builder.AddContent(4, GetProfileEditTitle());
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "profile-selector-header");
        builder.AddContent(7, GetProfileEditSelector());
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "profile-selector-radio-group");

        Expression<Func<string>> valueExpression = () => SelectedProfile;
        RenderFragment childContent = childBuilder =>
        {
            foreach (var profile in Profiles)
            {
                childBuilder.OpenElement(20, "div");
                childBuilder.AddAttribute(21, "class", "profile-selector-radio " + GetCurrentProfileClass(profile));
                // The click handler sits on the whole row, so tapping the label also selects the
                // profile.
                childBuilder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInputRadioClick(profile)));

                childBuilder.OpenElement(23, "div");
                childBuilder.OpenComponent<InputRadio<string>>(24);
                childBuilder.AddAttribute(25, "id", InputHelper.CreateId(profile, null));
                childBuilder.AddAttribute(26, "Value", profile);
                childBuilder.CloseComponent();
                childBuilder.CloseElement();

                childBuilder.OpenElement(27, "div");
                childBuilder.AddAttribute(28, "class", "profile-selector-radio-label");
                childBuilder.AddContent(29, Loc[profile].Value);
                childBuilder.CloseElement();

                childBuilder.CloseElement();
            }
        };

        builder.OpenComponent<InputRadioGroup<string>>(10);
        builder.AddAttribute(11, "Value", SelectedProfile);
        // Changes from the radio inputs write straight to SelectedProfile, the same value
        // OnInputRadioClick sets.
        builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedProfile = value));
        builder.AddAttribute(13, "ValueExpression", valueExpression);
        builder.AddAttribute(14, "ChildContent", childContent);
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "profile-selector-mobile-buttons");

        builder.OpenElement(32, "button");
        builder.AddAttribute(33, "class", "btn-2 cta-2");
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddContent(35, Loc["ResetButtonText"].Value);
        builder.CloseElement();

        builder.OpenComponent<LoadingButton>(36);
        builder.AddAttribute(37, "Text", Loc["SaveButtonTextMobile"].Value);
        builder.AddAttribute(38, "LoadingText", Loc["SaveButtonLoadingText"].Value);
        // Stores the rendered LoadingButton instance for OnAfterRender and UpdateProfile.
        builder.AddComponentReferenceCapture(39, value => _saveButton = (LoadingButton)value);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        // The arrow element is rendered after the panel's root div, as its sibling.
        builder.AddMarkupContent(40, "<div class=\"profile-selector-mobile-arrow\"></div>");
    }
}
