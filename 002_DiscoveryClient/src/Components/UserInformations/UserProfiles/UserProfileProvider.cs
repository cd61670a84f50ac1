/*
 * Supplies, for each user profile name, a dictionary from page key to that page's benefit
 * collection. The whole table is built once by SeedBenefits on the first accepted lookup and then
 * kept in _benefitsForPages. Later calls reuse the same dictionaries. The enum overload forwards
 * to the string overload, which returns a fresh empty dictionary for an empty or unaccepted name
 * before the table is ever built.
 */
using Discovery.Dto.Enumerations;
using Discovery.Dto.Helpers;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.UserInformations.UserProfiles;

public class UserProfileProvider
{
    /// <summary>
    /// These three values are the inner dictionary keys, so callers must look pages up by these
    /// exact strings.
    /// </summary>
    private const string Pages_PersonalInformations = "Pages_PersonalInformations";
    private const string Pages_UserList = "Pages_UserList";
    private const string Pages_BillInformations = "Pages_BillInformations";

    private readonly IConfiguration _configuration;
    private readonly IStringLocalizer<UserProfile> _loc;
    /// <summary>
    /// Outer key is a profile name such as "Discovery_Sales"; it stays null until the first
    /// accepted GetProfileBenefits call fills it.
    /// </summary>
    private Dictionary<string, Dictionary<string, UserProfilBenefitCollection>> _benefitsForPages;

    public UserProfileProvider(IConfiguration configuration, IStringLocalizer<UserProfile> localizer)
    {
        _configuration = configuration;
        _loc = localizer;
    }

    /// <summary>
    /// Uses the profile's ToString form, so the lookup only succeeds when that text equals one of
    /// the seeded profile keys.
    /// </summary>
    public Dictionary<string, UserProfilBenefitCollection> GetProfileBenefits(Profile profile)
    {
        return GetProfileBenefits(profile.ToString());
    }

    /// <summary>
    /// For "Discovery_Accounting" this returns three pages: personal informations with 3 benefits,
    /// user list with 1, bill informations with 2.
    /// </summary>
    public Dictionary<string, UserProfilBenefitCollection> GetProfileBenefits(string profile)
    {
        // Rejected or empty names get a new empty dictionary on every call, and the seed table is
        // not built for them.
        if (string.IsNullOrEmpty(profile) ||
            !ProfileHelper.IsRightProfile(profile))
            return new Dictionary<string, UserProfilBenefitCollection>();

        // Seeding happens once, so localized texts are resolved under the UI culture current at
        // the first accepted call and are not refreshed afterwards.
        if (_benefitsForPages == null) _benefitsForPages = SeedBenefits();

        // The stored inner dictionary itself is returned, so changes a caller makes to it are seen
        // by every later call for that profile.
        return _benefitsForPages[profile];
    }

    /// <summary>
    /// Builds every profile's page table in one pass; each entry pairs a benefit list with a
    /// MarkupString that is default for personal informations and user list pages and the basket
    /// SVG for bill pages.
    /// </summary>
    private Dictionary<string, Dictionary<string, UserProfilBenefitCollection>> SeedBenefits()
    {
        // All five profile keys are created up front, so each one has an inner dictionary even
        // where some pages are never assigned.
        var benefits = new Dictionary<string, Dictionary<string, UserProfilBenefitCollection>>
        {
            ["Discovery_Administrator"] = new(),
            ["Discovery_Accounting"] = new(),
            ["Discovery_Sales"] = new(),
            ["Discovery_Technical"] = new(),
            ["Discovery_TechnicalSales"] = new()
        };


        //BENEFITS_FOR_USER_ADMIN

        //BENEFITS_FOR_USER_PAGE_PERSONALINFORMATION
        benefits["Discovery_Administrator"][Pages_PersonalInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // The administrator's personal informations page is the only one listing texts
                    // 1 to 4; every other profile uses 1, 2 and 5.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_2"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_3"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_4"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_USERLIST
        benefits["Discovery_Administrator"][Pages_UserList] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // The administrator alone gets user list text 1; the other four profiles share
                    // text 2.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_UserList_1"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_BILINFORMATION
        benefits["Discovery_Administrator"][Pages_BillInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Bill pages mix types: one New benefit followed by one Incoming benefit, in
                    // that order for every profile that has the page.
                    Type = UserProfileBenefitTypes.New,
                    Text = _loc["Benefit_BillInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Incoming,
                    Text = _loc["Benefit_BillInformations_3"]
                }
            },
            IconsManager.GetSvg(Icons.IconBasket));


        //BENEFITS_FOR_USER_COMPTABLE
        //BENEFITS_FOR_USER_PAGE_PERSONALINFORMATION
        benefits["Discovery_Accounting"][Pages_PersonalInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Accounting shares texts 1, 2 and 5 with the sales, technical and
                    // technical-sales profiles.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_2"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_5"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_USERLIST
        benefits["Discovery_Accounting"][Pages_UserList] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Same single user list benefit, text 2, as the sales, technical and
                    // technical-sales profiles.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_UserList_2"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_BILINFORMATION
        benefits["Discovery_Accounting"][Pages_BillInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Accounting pairs New text 5 with Incoming text 3, while the administrator
                    // pairs text 1 with text 3.
                    Type = UserProfileBenefitTypes.New,
                    Text = _loc["Benefit_BillInformations_5"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Incoming,
                    Text = _loc["Benefit_BillInformations_3"]
                }
            },
            IconsManager.GetSvg(Icons.IconBasket));


        //BENEFITS_FOR_USER_COMERCIAL
        //BENEFITS_FOR_USER_PAGE_PERSONALINFORMATION
        benefits["Discovery_Sales"][Pages_PersonalInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Sales personal informations benefits are identical to accounting's.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_2"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_5"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_USERLIST
        benefits["Discovery_Sales"][Pages_UserList] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Sales gets the shared user list text 2.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_UserList_2"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_BILINFORMATION
        benefits["Discovery_Sales"][Pages_BillInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Sales pairs New text 5 with Incoming text 4, the same pair technical-sales
                    // uses.
                    Type = UserProfileBenefitTypes.New,
                    Text = _loc["Benefit_BillInformations_5"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Incoming,
                    Text = _loc["Benefit_BillInformations_4"]
                }
            },
            IconsManager.GetSvg(Icons.IconBasket));


        //BENEFITS_FOR_USER_TECHNICAL
        //BENEFITS_FOR_USER_PAGE_PERSONALINFORMATION
        benefits["Discovery_Technical"][Pages_PersonalInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // The technical profile's entries start here; it receives only personal
                    // informations and user list pages.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_2"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_5"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_USERLIST
        benefits["Discovery_Technical"][Pages_UserList] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // This is the technical profile's last entry, so its inner dictionary holds
                    // two keys and indexing it with Pages_BillInformations finds no key.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_UserList_2"]
                }
            },
            default(MarkupString));


        //BENEFITS_FOR_USER_TECHNICALCOMMERCIAL
        //BENEFITS_FOR_USER_PAGE_PERSONALINFORMATION
        benefits["Discovery_TechnicalSales"][Pages_PersonalInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Technical-sales personal informations benefits repeat texts 1, 2 and 5.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_1"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_2"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_PersonalInformations_5"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_USERLIST
        benefits["Discovery_TechnicalSales"][Pages_UserList] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Technical-sales gets the shared user list text 2.
                    Type = UserProfileBenefitTypes.Available,
                    Text = _loc["Benefit_UserList_2"]
                }
            },
            default(MarkupString));

        //BENEFITS_FOR_USER_PAGE_BILINFORMATION
        benefits["Discovery_TechnicalSales"][Pages_BillInformations] = new UserProfilBenefitCollection(
            new List<UserProfileBenefit>
            {
                new()
                {
                    // Technical-sales bill benefits copy the sales pair, New text 5 and Incoming
                    // text 4, with the basket icon.
                    Type = UserProfileBenefitTypes.New,
                    Text = _loc["Benefit_BillInformations_5"]
                },
                new()
                {
                    Type = UserProfileBenefitTypes.Incoming,
                    Text = _loc["Benefit_BillInformations_4"]
                }
            },
            IconsManager.GetSvg(Icons.IconBasket));

        // The returned table holds fourteen page entries in all: three for each of four profiles
        // and two for the technical profile.
        return benefits;
    }
}
