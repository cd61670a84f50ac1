/*
 * Merges benefit entries into one flag value and splits a flag value back into its single-bit
 * members.
 */
using System.Collections.Generic;

namespace Discovery.Client.Components.UserInformations.UserProfiles;

public class UserProfileBenefit
{
    public UserProfileBenefitTypes Type { get; set; }

    public string Text { get; set; }
}

public static class UserProfileBenefitExtensions
{
    public static UserProfileBenefitTypes GetBenefitsTypes(
        this IEnumerable<UserProfileBenefit> collection
    )
    {
        // Starting from no bits makes an empty collection return 0, and duplicate types OR into
        // the same bit.
        UserProfileBenefitTypes result = 0;

        foreach (UserProfileBenefit item in collection)
        {
            result |= item.Type;
        }

        return result;
    }

    public static IEnumerable<UserProfileBenefitTypes> Explode(
        this UserProfileBenefitTypes flag
    )
    {
        // The count of declared enum values sets how many single bits, starting at 1, are tested.
        int enumCount = System.Enum.GetValues<UserProfileBenefitTypes>().Length;

        int cursor = 1;

        for (int i = 0; i < enumCount; i++)
        {
            UserProfileBenefitTypes temp = (UserProfileBenefitTypes)(cursor);
            // For example, flag 5 yields 1 and then 4.
            if ((flag & temp) == temp)
            {
                yield return temp;
            }
            cursor <<= 1;
        }
    }
}
