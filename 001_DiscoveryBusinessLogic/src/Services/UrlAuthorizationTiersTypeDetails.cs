/*
 * Pairs a URL-building delegate with the tier types allowed to use it, and returns those types'
 * names for authorization checks.
 */
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Services
{
    public class UrlAuthorizationTiersTypeDetails : IUrlAuthorizationDetails
    {
        public List<TierType> AuthorizedProfiles { get; }

        public Func<object[], string> UrlDelegate { get; }

        public UrlAuthorizationTiersTypeDetails(Func<object[], string> urlDelegate, List<TierType>? authorizedProfiles = null)
        {
            // Only null triggers the default of all TierType values except default(TierType). An
            // empty list is kept as it is, so it authorizes no tier type.
            if (authorizedProfiles == null)
            {
                authorizedProfiles = Enum.GetValues<TierType>().Except(new[] { default(TierType) }).ToList();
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
