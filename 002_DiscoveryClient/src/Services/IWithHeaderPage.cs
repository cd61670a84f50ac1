/*
 * Lets a page obtain filtered, formatted header links by supplying its group name, URL arguments
 * and attributes, with SetupNavigationLinks doing the fetch.
 */
namespace Discovery.Client.Services
{
    public interface IWithHeaderPage
    {
        public string PageName { get; }

        public List<HeaderNavigationLink> NavigationLinks { get; set; }

        public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; }

        public Dictionary<string, object[]>? GetHeaderUrlArguments();
        
        public Dictionary<string, Dictionary<string,object>>? GetHeaderAttributes();

        /// <summary>
        /// Overwrites NavigationLinks; as a default method it is reachable only through an
        /// IWithHeaderPage reference.
        /// </summary>
        public async Task SetupNavigationLinks()
        {
            NavigationLinks = await HeaderNavigationLinkService.GetNavigationLinks(PageName, GetHeaderAttributes(), GetHeaderUrlArguments());
        }
    }
}
