/*
 * Renders one collapsible section for each entry of BenefitsForPages, with a localized title and
 * the list of that page's benefits, each marked with type icons. The dictionary key is the
 * header's resource key. The value supplies the benefits, an optional forced header icon and their
 * combined types. Every rendered Collapsible is captured into a list. Assigning UserProfile,
 * whether as a parameter or through Refresh, calls RefreshCollapsible on each captured instance,
 * and Refresh then asks for a re-render.
 */
using Discovery.Client.Components.Tutorials;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using static Privivan.Blazor.Components.Icon.IconsManager;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    public class UserProfileBenefits :ComponentBase
    {
        private string _userProfil;

        /// <summary>
        /// Holds each Collapsible captured during rendering; the _collapsible setter appends to it
        /// and nothing removes entries.
        /// </summary>
        private readonly List<Collapsible> _listCollapsible = new List<Collapsible>();

        /// <summary>
        /// Write-only property used as the reference-capture target, so each capture appends to the
        /// list instead of replacing a single reference.
        /// </summary>
        private Collapsible _collapsible
        {
            set => _listCollapsible.Add(value);
        }

        [Inject] 
        private IStringLocalizer<UserProfile> Loc { get; set; } 

        [Parameter]
        public string UserProfile
        {
            get => _userProfil;
            // Runs when the parent sets the parameter as well as from Refresh; before the first
            // render the list is empty and only the field changes.
            set
            {
                _userProfil = value;
                if (_listCollapsible.Any())
                {
                    foreach (var collapsible in _listCollapsible)
                    {
                        collapsible.RefreshCollapsible();
                    }
                }
            }
        }

        [Parameter]
        public bool MobileOverlay { get; set; }

        [Parameter]
        public IReadOnlyDictionary<string, UserProfilBenefitCollection> BenefitsForPages { get; set; }

        public void Refresh(string profile)
        {
            UserProfile = profile;
            
            StateHasChanged();
        }

        /// <summary>
        /// Convenience overload that reads the benefit's Type and defers to the flag-based
        /// overload.
        /// </summary>
        static IEnumerable<MarkupString> GetBenefitTypeIcons(UserProfileBenefit benefits)
        {
            return GetBenefitTypeIcons(benefits.Type);
        }

        /// <summary>
        /// Yields one icon per flag present, always in the order Available, New, Incoming; flags
        /// other than these three add nothing, so Available|Incoming yields the done icon then the
        /// taxi icon.
        /// </summary>
        static IEnumerable<MarkupString> GetBenefitTypeIcons(UserProfileBenefitTypes types)
        {
            if (types.HasFlag(UserProfileBenefitTypes.Available))
            {
                yield return GetSvg(Icons.done);
            }

            if (types.HasFlag(UserProfileBenefitTypes.New))
            {
                yield return GetSvg(Icons.NewReleases);
            }

            if (types.HasFlag(UserProfileBenefitTypes.Incoming))
            {
                yield return GetSvg(Icons.LocalTaxi);
            }
        }

        /// <summary>
        /// Prefixes the localized header with icons. A forced icon whose Value is non-null wins
        /// outright. Otherwise the combined types of the page's benefits, with Planned cleared,
        /// choose the icons: New|Planned gives only the NewReleases icon before the text.
        /// </summary>
        MarkupString GetHeaderString(string headerResourceKey, IEnumerable<UserProfileBenefit> associatedBenefits, MarkupString forcedIcon = default)
        {
            var headerStr = Loc[headerResourceKey].Value;
            
            if (forcedIcon.Value != null)
            {
                return new MarkupString(forcedIcon.Value+headerStr);
            }
            var required = associatedBenefits.GetBenefitsTypes() & ~UserProfileBenefitTypes.Planned;
            var benefitIcons = GetBenefitTypeIcons(required);
            return new MarkupString(string.Join("", benefitIcons.Select(s=> s.Value)) +headerStr);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user-profile-benefits");

            var index = 0;
            foreach (var kv in BenefitsForPages)
            {
                var benefits = kv.Value;

                // Same sequence numbers are reused on every loop pass; each Collapsible is a
                // separate component instance.
                builder.OpenComponent<Collapsible>(2);
                // Passes the raw string of the markup, so the SVG text of the icons is part of the
                // header value.
                builder.AddAttribute(3, "Header", GetHeaderString(kv.Key, benefits, benefits.ForcedIcon).Value);
                builder.AddAttribute(4, "MobileOverlay", MobileOverlay);
                // Only the first page (index 0) starts expanded; every later section starts
                // collapsed.
                builder.AddAttribute(5, "Collapsed", index > 0);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    foreach (var benefit in benefits)
                    {
                        childBuilder.OpenElement(7, "div");
                        childBuilder.AddAttribute(8, "class", "benefit");
                        foreach (var icon in GetBenefitTypeIcons(benefit))
                        {
                            childBuilder.OpenElement(9, "span");
                            childBuilder.AddAttribute(10, "class", "material-icons");
                            childBuilder.AddContent(11, icon);
                            childBuilder.CloseElement();
                        }
                        childBuilder.OpenElement(12, "span");
                        // Wrapping the text in MarkupString inserts it as HTML without encoding.
                        childBuilder.AddContent(13, new MarkupString(benefit.Text));
                        childBuilder.CloseElement();
                        childBuilder.CloseElement();
                    }
                }));
                // Goes through the _collapsible setter, adding this instance to the list that the
                // UserProfile setter refreshes.
                builder.AddComponentReferenceCapture(14, component => _collapsible = (Collapsible)component);
                builder.CloseComponent();

                index++;
            }

            builder.CloseElement();
        }
    }
}
