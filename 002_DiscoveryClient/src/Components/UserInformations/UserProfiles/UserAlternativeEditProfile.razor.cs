/*
 * Renders the desktop profile picker for a user: a header text, an optional mandatory-choice
 * notice and one radio per profile. Hovering a profile previews it by moving OveringProfile and
 * asking the shared AccessCollapsible to show that profile's checkmarks. Leaving restores the
 * selected profile, and clicking commits the choice. The radio group is bound to OveringProfile,
 * so the checked radio follows the pointer, while CSS classes tell the hovered, selected and
 * original profiles apart.
 */
using System.Linq.Expressions;
using System.Net;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.UserInformations.UserProfiles;

public class UserAlternativeEditProfile: ComponentBase
{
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
    public bool IsCreateUser { get; set; }

    [Parameter]
    public bool IsProfileMandatory { get; set; }

    [Parameter]
    public UserModel UserModel { get; set; }

    /// <summary>
    /// Profile currently shown in the radio group and the access checkmarks; it equals
    /// SelectedProfile except while the pointer is over another profile.
    /// </summary>
    public string OveringProfile { get; set; }
    
    private string OriginProfile { get; set; }

    /// <summary>
    /// Each parameter update resets both the preview and the original profile to the incoming
    /// SelectedProfile, so a parent re-render replaces any profile picked locally.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        OveringProfile = SelectedProfile;
        OriginProfile = SelectedProfile;
    }

    private MarkupString GetProfileEditSelector()
    {
        // Create
        if (IsCreateUser)
        {
            return new MarkupString(Loc["ProfileCreateSelector"]);
        }
        
        // MarkupString is inserted as raw HTML, so the user's name is HTML-encoded before it is
        // placed into the localized format string.
        return IsSelfUser ? new MarkupString(Loc["ProfileEditSelector"]) : new MarkupString(string.Format(Loc["ProfileEditCollabSelector"], WebUtility.HtmlEncode(UserModel.CompleteName)));
    }

    private string GetCurrentProfileClass(string profile)
    {
        var currentProfileClass = string.Empty;

        // Example: with SelectedProfile and OriginProfile both 'A' and the pointer on 'B', profile
        // 'A' gets 'current-profile origine-profile', 'B' gets 'selected-profile' and any other
        // profile gets an empty string.
        if (SelectedProfile == OveringProfile && OveringProfile == profile)
        {
            currentProfileClass = "selected-profile current-profile";
        }
        else if (profile == SelectedProfile)
        {
            currentProfileClass  = "current-profile";
        }
        else if (profile == OveringProfile)
        {
            currentProfileClass  = "selected-profile";
        }
        
        if (profile == OriginProfile)
        {
            currentProfileClass  += " origine-profile";
        }

        return currentProfileClass;
    }

    private void OnInputRadioOver(string overProfile)
    {
        OveringProfile = overProfile;
        // Keeps the access list in step with the preview; AccessCollapsible must be supplied as a
        // parameter for these handlers to work.
        AccessCollapsible.UpdateCheckmarks(overProfile);
    }
    
    private void OnInputRadioLeave()
    {
        OveringProfile = SelectedProfile;
        AccessCollapsible.UpdateCheckmarks(OveringProfile);
    }
    
    private void OnInputRadioClick(string overProfile)
    {
        // Choosing a profile hides the mandatory-choice notice on the next render.
        IsProfileMandatory = false; 
        SelectedProfile = overProfile;
        OveringProfile = overProfile;
        AccessCollapsible.UpdateCheckmarks(overProfile);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "profile-edit-header");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "profile-edit-header-typo");
        builder.AddContent(4, GetProfileEditSelector());

        // The line break and notice appear only while a choice is still required.
        if (IsProfileMandatory)
        {
            builder.AddMarkupContent(5, "<br>");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "create-user-profile-mandatory");
            builder.AddContent(8, Loc["MandatoryChoice"].Value);
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "profile-edit-radio-group");

        Expression<Func<string>> valueExpression = () => OveringProfile;
        // The child fragment reuses sequence numbers 20 to 29 on every loop pass, since Blazor
        // sequence numbers identify source positions rather than items.
        RenderFragment childContent = childBuilder =>
        {
            foreach (var profile in Profiles)
            {
                childBuilder.OpenElement(20, "div");
                childBuilder.AddAttribute(21, "class", "profile-edit-radio " + GetCurrentProfileClass(profile));
                childBuilder.AddAttribute(22, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInputRadioOver(profile)));
                childBuilder.AddAttribute(23, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInputRadioLeave()));
                childBuilder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInputRadioClick(profile)));

                childBuilder.OpenComponent<InputRadio<string>>(25);
                childBuilder.AddAttribute(26, "id", InputHelper.CreateId(profile, null));
                childBuilder.AddAttribute(27, "Value", profile);
                childBuilder.CloseComponent();

                childBuilder.OpenElement(28, "span");
                childBuilder.AddContent(29, Loc[profile].Value);
                childBuilder.CloseElement();

                childBuilder.CloseElement();
            }
        };

        builder.OpenComponent<InputRadioGroup<string>>(11);
        // Bound to OveringProfile rather than SelectedProfile, so hovering checks the radio under
        // the pointer.
        builder.AddAttribute(12, "Value", OveringProfile);
        builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => OveringProfile = value));
        builder.AddAttribute(14, "ValueExpression", valueExpression);
        builder.AddAttribute(15, "ChildContent", childContent);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
