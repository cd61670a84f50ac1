namespace Discovery.BusinessLogic.Helper;

public static class NavigationHelper
{
    /// <summary>
    /// Lower-case roots of the software administration console (see PageUrls), compared with the
    /// lower-cased path of the current address.
    /// </summary>
    public static class AdminRoot
    {
        public const string Console = "/administration-logiciels";
        public const string MyFolders = Console + "/mes-dossiers";
        public const string My = MyFolders;
        public const string ClientFolders = Console + "/dossiers-clients";
        public const string MyCollaborators = Console + "/mes-collaborateurs";
        public const string ExpertFolders = Console + "/dossiers-expert";

        /// <summary>
        /// Fills a route format such as ".../detail-client/{0}/dossier/{1}".
        /// </summary>
        public static string Make(string format, params object?[] args) => string.Format(format, args);
    }
}
