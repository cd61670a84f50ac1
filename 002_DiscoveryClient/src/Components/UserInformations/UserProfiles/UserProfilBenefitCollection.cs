/*
 * Copies a sequence of user profile benefits into a private list at construction, keeps an
 * optional markup icon beside them, and enumerates the benefits in their original order.
 */
using System.Collections.Generic;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    public class UserProfilBenefitCollection : IEnumerable<UserProfileBenefit>
    {
        /// <summary>
        /// Holds the struct's default value when no icon is passed.
        /// </summary>
        public Microsoft.AspNetCore.Components.MarkupString ForcedIcon { get; }
        private readonly List<UserProfileBenefit> _userProfileBenefits = new List<UserProfileBenefit>();

        public UserProfilBenefitCollection(IEnumerable<UserProfileBenefit> userProfileBenefits, Microsoft.AspNetCore.Components.MarkupString forcedIcon = default)
        {
            // Snapshots the items, so later changes to the source don't appear here; a null source
            // throws.
            _userProfileBenefits.AddRange(userProfileBenefits);
            ForcedIcon = forcedIcon;
        }

        public IEnumerator<UserProfileBenefit> GetEnumerator()
        {
            return _userProfileBenefits.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
