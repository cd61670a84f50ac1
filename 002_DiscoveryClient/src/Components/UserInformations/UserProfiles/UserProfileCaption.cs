/*
 * Renders a legend for the benefit-type icons used across all pages, or nothing when no type
 * applies. GetCaptionFlag merges the types of every collection in BenefitsForPages and clears
 * Planned. For each value that Explode yields from that flag, GetCaptionString emits the type's
 * icon followed by its localized name.
 */
using System.Text;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using static Privivan.Blazor.Components.Icon.IconsManager;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    public class UserProfileCaption : ComponentBase
    {
        [Inject] 
        private IStringLocalizer<UserProfile> Loc { get; set; } = null!;

        [Parameter]
        public IReadOnlyDictionary<string, UserProfilBenefitCollection> BenefitsForPages { get; set; } = null!;

        private bool HasCaption()
        {
            return GetCaptionFlag() != 0;
        }

        private MarkupString GetCaptionString()
        {
            StringBuilder sb = new StringBuilder();
            var captionFlag = GetCaptionFlag();

            foreach (var types in captionFlag.Explode())
            {
                sb.Append(GetBenefitTypeIcon(types).Value);
                // The enum value's name is used directly as the resource key for its label.
                sb.Append(Loc[types.ToString()]);
            }
            
            return new MarkupString(sb.ToString());
        }

        private UserProfileBenefitTypes GetCaptionFlag()
        {
            var flag = (UserProfileBenefitTypes)0;
            
            foreach (var kv in BenefitsForPages)
            {
                kv.Value.GetBenefitsTypes();
                
                flag |= kv.Value.GetBenefitsTypes();
            }

            // Planned has no icon, so it is cleared; a set of pages that is only Planned therefore
            // yields 0 and no caption.
            flag &= ~UserProfileBenefitTypes.Planned;

            return flag;
        }

        /// <summary>
        /// Maps exactly one type to its icon. A combined or unlisted value gets a default
        /// MarkupString whose null Value appends nothing to the StringBuilder.
        /// </summary>
        private static MarkupString GetBenefitTypeIcon(UserProfileBenefitTypes types)
        {
            return types switch
            {
                UserProfileBenefitTypes.Available => GetSvg(Icons.done),
                UserProfileBenefitTypes.New => GetSvg(Icons.NewReleases),
                UserProfileBenefitTypes.Incoming => GetSvg(Icons.LocalTaxi),
                _ => new MarkupString()
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning before opening any element leaves the component rendering nothing.
            if (!HasCaption())
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user-profile-legend");
            builder.OpenElement(2, "b");
            builder.AddContent(3, Loc["Caption"].Value);
            builder.AddContent(4, " :");
            builder.CloseElement();
            builder.AddMarkupContent(5, " ");
            builder.OpenElement(6, "span");
            builder.AddContent(7, GetCaptionString());
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
