/*
 * Renders a required choice among the profiles in Profiles and binds it two-way through Value,
 * ValueChanged and ValueExpression, so it needs an enclosing form that supplies an EditContext. On
 * desktop the choice is a radio group, followed by a title or spacer, a mandatory-choice note and,
 * once a profile is chosen, its description and caption. On mobile a drop-down list replaces the
 * radios, and only the description follows it. Benefit data comes from UserProfileProvider. The
 * media-query subscription is made in OnInitialized and released in Dispose.
 */
using Discovery.Client.Components.DropDownList;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.UserInformations.UserProfiles;
using Discovery.Dto.Enumerations;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Users
{

    public class CreateUserProfile : ComponentBase, IDisposable
    {

        [Inject]
        private IStringLocalizer<CreateUser> Loc { get; set; }

        [Inject]
        private UserProfileProvider UserProfileProvider { get; set; }

        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }





        [Parameter]
        public bool IsNewProfile { get; set; }


        [Parameter]
        public Profile[] Profiles { get; set; }


        [Parameter]
        public string TitleResourceKey { get; set; }


        [Parameter]
        public string MobileDatalistPlaceholder { get; set; }


        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }


        [Parameter]
        public System.Linq.Expressions.Expression<System.Func<string>> ValueExpression { get; set; }


        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

        private MediaQueries MediaQueries { get; set; }

        /// <summary>
        /// Builds a new map on every read, from each profile's ToString name to its localized
        /// label, for the mobile drop-down. Dictionary.Add throws if two profiles give the same
        /// name.
        /// </summary>
        private Dictionary<string, string> MobileAvailableProfiles
        {
            get
            {
                var retour = new Dictionary<string, string>();

                foreach (var profile in Profiles)
                {
                    var myKey = profile.ToString();
                    retour.Add(myKey, Loc[myKey]);
                }

                return retour;
            }
        }


        protected override void OnInitialized()
        {
            base.OnInitialized();

            // BuildRenderTree reads IsMobile, so this initial state must exist before the first
            // render; later changes arrive through MediaQueriesChanged.
            MediaQueries = MediaQueriesService.GetMediaQueries()!;
            // This handler is removed in Dispose when the component leaves the page.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        }


        /// <summary>
        /// Queries the provider for the profile name held in Value; it is called only when Value is
        /// non-empty, and again on every render that shows the description.
        /// </summary>
        private IReadOnlyDictionary<string, UserProfilBenefitCollection> GetBenefitsForPages()
        {
            return this.UserProfileProvider.GetProfileBenefits(this.Value);
        }


        /// <summary>
        /// Stores the new state and requests a re-render so BuildRenderTree switches layout.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            this.MediaQueries = mediaQueries;
            this.StateHasChanged();
        }


        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }


        /// <summary>
        /// Sequence numbers are fixed because Blazor's diff matches nodes by them, so each must
        /// stay constant and unique, while gaps are harmless. The desktop branch returns early, so
        /// the mobile markup below runs only when IsMobile is true.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!MediaQueries.IsMobile)
            {
                builder.OpenElement(0, "div");
                // Attributes from the parent land on the outer div, but a parent-supplied class is
                // replaced by create-user-profile because the later attribute wins.
                builder.AddMultipleAttributes(1, AdditionalAttributes);
                builder.AddAttribute(2, "class", "create-user-profile");
                builder.OpenElement(3, "div");

                // With a title key, the localized title and a Spacer4 are shown; without one, a
                // Spacer3 keeps the vertical gap.
                if (!string.IsNullOrEmpty(TitleResourceKey))
                {
                    builder.OpenElement(4, "h3");
                    builder.AddContent(5, Loc[TitleResourceKey].Value);
                    builder.CloseElement();
                    builder.OpenComponent<Spacer4>(7);
                    builder.AddAttribute(8, "Vertical", true);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<Spacer3>(9);
                    builder.AddAttribute(10, "Vertical", true);
                    builder.CloseComponent();
                }

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "profile-group");
                builder.OpenComponent<InputRadioGroup<string>>(13);
                builder.AddAttribute(14, "Value", Value);
                builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                builder.AddAttribute(16, "ValueExpression", ValueExpression);
                // IsNewProfile goes into the group name and each radio Id ("profile_True" or
                // "profile_False"), so two instances on one page keep separate groups; for profile
                // name P and IsNewProfile false, the Id is "P_False".
                builder.AddAttribute(17, "Name", $"profile_{IsNewProfile}");
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    foreach (var profile in Profiles)
                    {
                        childBuilder.OpenComponent<DiscoveryInputRadio<string>>(19);
                        childBuilder.AddAttribute(20, "Label", Loc[profile.ToString()].Value);
                        childBuilder.AddAttribute(21, "Id", $"{profile}_{IsNewProfile}");
                        // The radio value is the profile's ToString name, the same string stored
                        // in Value and passed to the provider and the description.
                        childBuilder.AddAttribute(22, "Value", profile.ToString());
                        childBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
                // Shows the EditContext's messages for the field that ValueExpression identifies.
                builder.OpenComponent<ValidationMessage<string>>(24);
                builder.AddAttribute(25, "For", ValueExpression);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "mandatory-field");
                builder.AddContent(29, Loc["MandatoryChoice"].Value);
                builder.CloseElement();
                builder.OpenComponent<Spacer3>(31);
                builder.AddAttribute(32, "Vertical", true);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(34, "div");

                // An empty or null Value renders only the trailing spacer.
                if (!string.IsNullOrEmpty(Value))
                {
                    builder.OpenComponent<CreateUserProfileDescription>(35);
                    builder.AddAttribute(36, "UserProfile", Value);
                    builder.AddAttribute(37, "BenefitsForPages", GetBenefitsForPages());
                    // HasTitle adds the with-title class to the description's arrow.
                    builder.AddAttribute(38, "HasTitle", !string.IsNullOrEmpty(TitleResourceKey));
                    builder.AddAttribute(39, "Profiles", Profiles);
                    builder.CloseComponent();
                    builder.OpenComponent<Spacer2>(41);
                    builder.AddAttribute(42, "Vertical", true);
                    builder.CloseComponent();
                    builder.OpenComponent<UserProfileCaption>(44);
                    builder.AddAttribute(45, "BenefitsForPages", GetBenefitsForPages());
                    builder.CloseComponent();
                }

                builder.OpenComponent<Spacer3>(46);
                builder.AddAttribute(47, "Vertical", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            // The same binding drives a drop-down whose choices come from MobileAvailableProfiles.
            builder.OpenComponent<DiscoveryDropDownList>(48);
            builder.AddAttribute(49, "Value", Value);
            builder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            builder.AddAttribute(51, "ValueExpression", ValueExpression);
            builder.AddAttribute(52, "Choices", MobileAvailableProfiles);
            builder.AddAttribute(53, "PlaceHolder", MobileDatalistPlaceholder);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(55);
            builder.AddAttribute(56, "For", ValueExpression);
            builder.CloseComponent();

            // On mobile the description gets no HasTitle and no caption follows it.
            if (!string.IsNullOrEmpty(Value))
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "create-user-profile");
                builder.OpenComponent<CreateUserProfileDescription>(59);
                builder.AddAttribute(60, "UserProfile", Value);
                builder.AddAttribute(61, "BenefitsForPages", GetBenefitsForPages());
                builder.AddAttribute(62, "Profiles", Profiles);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }
}
