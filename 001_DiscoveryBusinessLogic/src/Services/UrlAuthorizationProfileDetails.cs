/*
 * Pairs a URL-building delegate with the profiles allowed to use that URL, and exposes those
 * profiles as their names.
 */
using Discovery.Dto.Enumerations;

namespace Discovery.BusinessLogic.Services
{
    public class UrlAuthorizationProfileDetails : IUrlAuthorizationDetails
    {   
        public List<Profile> AuthorizedProfiles { get; }

        public Func<object[], string> UrlDelegate { get; }

        public UrlAuthorizationProfileDetails(Func<object[], string> urlDelegate, List<Profile>? authorizedProfiles = null)
        {
            // A null list and an empty list both mean that every Profile value is allowed, so no
            // URL ends up with zero authorized profiles.
            if(authorizedProfiles==null || !authorizedProfiles.Any())
            {
                authorizedProfiles = Enum.GetValues<Profile>().ToList();
            }
            UrlDelegate = urlDelegate;
            AuthorizedProfiles = authorizedProfiles!;
        }

        public List<string> GetAuthorizations()
        {
            return AuthorizedProfiles.Select(p => p.ToString()).ToList();
        }
    }
}
