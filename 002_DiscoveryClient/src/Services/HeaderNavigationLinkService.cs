/*
 * Builds a table of header link groups in the constructor and serves each page's group on request.
 * Groups are keyed by page name, and each maps link keys to template links with an href, icon,
 * localized title and optional policy name. GetNavigationLinks looks up a page's group and drops
 * links whose policy the current user fails. It then clones each remaining link, formats its href
 * with the arguments given for its key and attaches any extra attributes given for that key.
 * Titles and tier-dependent wording are fixed when the table is built, not when links are
 * requested.
 */
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Privivan.Blazor.Components.Icon;

namespace Discovery.Client.Services;

public class HeaderNavigationLinkService : IHeaderNavigationLinkService
{
    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private readonly IStringLocalizer<HeaderNavigationLinkService> _loc;
    private readonly ITierService _tierService;
    private readonly IAuthorizationService _authorizationService;
    
    /// <summary>
    /// The outer key is the page name passed to GetNavigationLinks. The inner key is the link key
    /// that argument and attribute dictionaries are matched against.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, HeaderNavigationLink>> _links = new();

    public HeaderNavigationLinkService(AuthenticationStateProvider authenticationStateProvider, IStringLocalizer<HeaderNavigationLinkService> loc, IAuthorizationService authorizationService, ITierService tierService)
    {
        _authenticationStateProvider = authenticationStateProvider;
        _loc = loc;
        _authorizationService = authorizationService;
        _tierService = tierService;
        // Setup runs last because it reads _loc and _tierService; the table is complete before any
        // lookup.
        Setup();
    }

    /// <summary>
    /// Titles are resolved here once, so later culture or tier changes do not reach them. The
    /// MyFolders title, for instance, uses the expert wording only if the tier at construction is
    /// expert SaaS or expired expert SaaS. Every Add throws on a repeated key, outer or inner.
    /// Hrefs containing {0}, as in the personal information groups, need an argument under their
    /// link key at lookup time, or string.Format throws.
    /// </summary>
    private void Setup()
    {
        //Bills
        _links.Add("Bills", new()
        {
            { "Bills", new()
                {
                    Href = PageUrls.Bills,
                    Icon = Icons.Price_tag_white,
                    Title = _loc["Bills"],
                    PolicyName = "BillInformationPolicy"
                }},
            { "Credits", new()
                {
                    Href = PageUrls.Credits,
                    Icon = Icons.Credit_note_white,
                    Title = _loc["CreditNotes"],
                    PolicyName = "CreditInformationPolicy"
                } },
            { "PaymentMode", new()
                {
                    Href = PageUrls.PaymentMode,
                    Icon = Icons.Coins_white,
                    Title = _loc["PaymentMode"],
                    PolicyName = "BillPaymentModePolicy"
                } },
            { "BillAddress", new()
                {
                    Href = PageUrls.BillAddress,
                    Icon = Icons.Envelope_white,
                    Title = _loc["BillingAddress"],
                    PolicyName = "BillingAddressPolicy"
                } },
        });

        //user personal informations / preferences
        _links.Add("PersonalInformations", new()
        {
            { "PersonalInformations", new()
                {
                    Index = 1,
                    Href = "/mon-compte/informations-personnelles/infos/{0}",
                    Icon = Icons.Settings_white,
                    Title = _loc["PersonalInformations"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
            { "PreferencesCenter", new()
                {
                    Index = 2,
                    Href = "/mon-compte/informations-personnelles/preferences/{0}",
                    Icon = Icons.Gear_white,
                    Title = _loc["PreferencesCenter"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
            { "Profile", new()
                {
                    Index = 3,
                    Href = "/mon-compte/informations-personnelles/profil/{0}",
                    Icon = Icons.User_white,
                    Title = _loc["Profile"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
        });

        //user From expert personal informations / preferences / etc .....
        _links.Add("UsersPersonalInformationsInfos", new()
        {
            { "PersonalInformations", new()
                {
                    Index = 1,
                    Href = "/mon-compte/collaborateurs/infos/{0}",
                    Icon = Icons.Settings_white,
                    Title = _loc["PersonalInformations"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
            { "PreferencesCenter", new()
                {
                    Index = 2,
                    Href = "/mon-compte/collaborateurs/preferences/{0}",
                    Icon = Icons.Gear_white,
                    Title = _loc["PreferencesCenter"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
            { "Profile", new()
                {
                    Index = 3,
                    Href = "/mon-compte/collaborateurs/profil/{0}",
                    Icon = Icons.User_white,
                    Title = _loc["Profile"],
                    PolicyName = "PersonalInformationsPolicy"
                } },
        });

        //saas console
        _links.Add("SaasConsole", new()
        {
            { "ExpertClientFolders", new()
                {
                    Index = 1,
                    Href = PageUrls.ExpertClientsList,
                    Icon = Icons.Peoples_white,
                    Title = _loc["ExpertClientFolders"],
                    PolicyName = "CheckTiersIsSaasExpertOrSaasRvd"
                } },
            { "MyFolders", new()
                {
                    Index = 2,
                    Href = PageUrls.Myfolders,
                    Icon = Icons.Folder_white,
                    Title = _tierService.SaasTierType.IsExpertSaas() ||
                            _tierService.SaasTierType.IsExpiredExpertSaas() ?
                        _loc["MyFoldersExpert"] : _loc["MyFolders"],
                    PolicyName = "MyfoldersPolicy"
                } },
            { "FolderExpertList", new()
                {
                    Index = 3,
                    Href = PageUrls.FolderExpertList,
                    Icon = Icons.People_teamwork_white,
                    Title = _loc["FolderExpertList"],
                    PolicyName = "FolderExpertListPolicy"
                } },
            { "MyCollabs", new()
                {
                    Index = 4,
                    Href = PageUrls.MyCollabs,
                    Icon = Icons.Female_person_white,
                    Title = _loc["MyCollabs"],
                    PolicyName = "SaasCollaboratorListPolicy"
                } },
        });

        //saas launcher
        _links.Add("SaasLauncher", new()
        {
            { "MySaasLauncherFolders", new()
                {
                    Href = PageUrls.SaasLauncher,
                    Icon = Icons.People_teamwork_white,
                    Title = _loc["MySaasLauncherFolders"]
                } },
        });

        //online backup
        _links.Add("OnlineBackup", new()
        {
            { "MySave", new()
                {
                    Href = PageUrls.OnlineBackup,
                    Icon = Icons.Nuage,
                    Title = _loc["MySave"]
                } },
            { "History", new()
                {
                    Href = PageUrls.OnlineBackupHistory,
                    Icon = Icons.Clock_white,
                    Title = _loc["History"]
                } },
        });

        // This group and the ones after it set no PolicyName, so AllowedHeaders keeps all their
        // links for every user.
        _links.Add("TrialVersionsBase", new()
        {
            {"OnLine", new()
                {
                    Href = PageUrls.TrialVersionsOnLine,
                    Icon = Icons.Computer_white,
                    Title = _loc["Saas"]
                } },
        });

        _links.Add("CustomerManagementDetailBase", new()
        {
            {"CustomerSoftwares", new()
                        {
                            Href = PageUrls.CustomerManagementDetailSoftwares,
                            Icon = Icons.Computer_white,
                            Title = _loc["CustomerSoftwares"]
                        } },
            {"CustomerInformations", new()
                        {
                            Href = PageUrls.CustomerManagementDetailInformations,
                            Icon = Icons.Settings_white,
                            Title = _loc["CustomerInformations"]
                        } },

			{"CustomerTrialVersions", new()
					{
						Href = PageUrls.CustomerManagementDetailTrialVersions,
						Icon = Icons.Hourglass_white,
						Title = _loc["CustomerTrialVersions"]
					} },
        });


        // Both support links share one icon and differ only in href and title.
        _links.Add("TechnicalSupport", new()
        {
			{"TechnicalSupportActivation", new()
					{
						Href = PageUrls.TechnicalSupportActivation,
						Icon = Icons.Puzzle_screen_white,
						Title = _loc["TechnicalSupportActivation"]
					} },

			{"TechnicalSupportCodeOfTheDay", new()
					{
						Href = PageUrls.TechnicalSupportCodeOfTheDay,
						Icon = Icons.Puzzle_screen_white,
						Title = _loc["TechnicalSupportCodeOfTheDay"]
					} },
        });

        // A single-link group that reuses the TechnicalSupportActivation title key.
        _links.Add("ComponentsActivationWizard", new()
        {
			{"ComponentsActivationWizard", new()
					{
						Href = PageUrls.ComponentsActivationWizard,
						Icon = Icons.Puzzle_screen_white,
						Title = _loc["TechnicalSupportActivation"]
					} },
        });
	}

    /// <summary>
    /// An unknown page name gives an empty list. Otherwise each link that survives the policy check
    /// comes back as a clone, with its href formatted and, where given, its attributes replaced.
    /// </summary>
    public async Task<List<HeaderNavigationLink>> GetNavigationLinks(string page, Dictionary<string, Dictionary<string, object>>? additionalAttributes = null, Dictionary<string, object[]>? args = null)
    {
        if (!_links.ContainsKey(page))
        {
            return new();
        }
        
        //foreach for policies
        return (await AllowedHeaders(_links[page], args)).Select(l =>
        {
            var item = l.Value.Clone();
            // Links without arguments are formatted with an empty array. That leaves plain hrefs
            // unchanged but throws FormatException for a template like ".../infos/{0}".
            if (args is null || !args.TryGetValue(l.Key, out var a))
            {
                a = Array.Empty<object>();
            }

            // Reads the template from the stored entry and writes the result only to the clone:
            // args {"MyFiles": ["C42"]} and "/x/{0}" give "/x/C42".
            item.Href = string.Format(l.Value.Href, a);

            // Keys absent from additionalAttributes leave the clone's attributes as Clone produced
            // them.
            if (additionalAttributes is not null && additionalAttributes.TryGetValue(l.Key, out var attr))
            {
                item.AdditionalAttributes = attr;
            }
            return item;
        }).ToList();
    }

    /// <summary>
    /// Filters a group by authorization while keeping its keys. A link with no PolicyName is kept
    /// as is; a link with a policy is kept only if AuthorizeAsync succeeds for the current user.
    /// </summary>
    private async Task<Dictionary<string, HeaderNavigationLink>> AllowedHeaders(Dictionary<string, HeaderNavigationLink> pageLinks, Dictionary<string, object[]>? args = null)
    {
        var result = new Dictionary<string, HeaderNavigationLink>();
        foreach (var kv in pageLinks)
        {
            if (!string.IsNullOrEmpty(kv.Value.PolicyName))
            {
                // The authentication state is fetched inside the loop, so a group with four policy
                // links awaits it four times.
                var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
                // A failed policy only omits the link; no error reaches the caller.
                if ((await _authorizationService.AuthorizeAsync(authState.User, kv.Value.PolicyName)).Succeeded)
                {
                    result.Add(kv.Key, kv.Value);
                }
            }
            else
            {
                result.Add(kv.Key,kv.Value);
            }
        }

        return result;
    }

}
