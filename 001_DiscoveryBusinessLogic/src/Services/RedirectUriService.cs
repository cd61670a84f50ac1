/*
 * Keeps an in-memory map from a page URI plus a key to a redirection URI. Both URIs are normalised
 * to a leading-slash relative path, and the stored key is a combined hash of the page path and the
 * key.
 */
namespace Discovery.BusinessLogic.Services;

public class RedirectUriService : IRedirectUriService
{
    private readonly Dictionary<int, string> _redirections = new();
    
    public void AddRedirection(string pageUri, string key, string redirectionUri)
    {
        // Adding again for the same page and key overwrites the earlier redirection.
        _redirections[CreateKey(pageUri, key)] = GetRelativeUri(redirectionUri);
    }
    
    public bool TryGetRedirection(string pageUri, string key, out string redirectionUri)
    {
        return _redirections.TryGetValue(CreateKey(pageUri, key), out redirectionUri);
    }
    
    private static int CreateKey(string pageUri, string key)
    {
        // string.GetHashCode varies between process runs in .NET, so these keys are valid only
        // within the running process.
        return HashCode.Combine(GetRelativeUri(pageUri).GetHashCode(), key.GetHashCode());
    }
    
    private static string GetRelativeUri(string uri)
    {
        // Both absolute and relative strings are accepted; relative URIs take the branch below.
        // Null pageUri or key throws.
        var parsedUri = new Uri(uri, UriKind.RelativeOrAbsolute);
        if (parsedUri.IsAbsoluteUri)
        {
            return "/" + parsedUri.PathAndQuery.TrimStart('/');
        }
        
        // Example: "a/b" and "//a/b" both become "/a/b".
        return "/" + parsedUri.ToString().TrimStart('/');
    }
}
