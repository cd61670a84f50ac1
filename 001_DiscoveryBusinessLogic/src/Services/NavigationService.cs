/*
 * Wraps Blazor's NavigationManager with three additions: per-page guards that can cancel a
 * navigation, a breadcrumb trail of title and URL nodes, and a refresh of registered nav-link
 * components after every location change. A page registers a handler for its own URL. NavigateTo
 * and CheckNavigation look up the handler for the current URI and let it set StopPropagation
 * before anything else happens. NavigateTo also records the URL the navigation came from.
 * PushBreadcrumbPage later reads that URL to decide which earlier nodes stay before it appends the
 * new page's node. BreadcrumbNode compares by URL alone, ignoring case, and can be compared
 * directly with a string.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Discovery.BusinessLogic.Services;
/// <summary>
/// Equality, hashing and string comparison all use only Url, ignoring case, so two nodes with
/// different titles but the same URL count as equal.
/// </summary>
public struct BreadcrumbNode : IEquatable<BreadcrumbNode>, IEquatable<string>, IComparable<string>
{
    private const string DefaultPageTitle = "Sans titre";
    private const string DefaultPageUrl = "/";
    public BreadcrumbNode(string title, string url) {
        if (string.IsNullOrWhiteSpace(title)) {
            title = DefaultPageTitle;
        }

        if (string.IsNullOrWhiteSpace(url)) {
            url = DefaultPageUrl;
        }

        Title = title;
        Url = url;

        if (!Uri.IsWellFormedUriString(url, UriKind.Relative)) {
            throw new UriFormatException();
        }
    }

    public string Title { get; }
    public string Url { get; }

    public int CompareTo(string other) => string.Compare(Url, other, ignoreCase: true);

    public bool Equals(BreadcrumbNode other) => Equals(other.Url);

    public bool Equals(string other) => CompareTo(other) == 0;

    public override bool Equals(object obj) {
        return obj is string s && Equals(s) || obj is BreadcrumbNode b && Equals(b);
    }

    /// <summary>
    /// Lowercasing gives URLs that differ only in case, which Equals treats as equal, the same
    /// hash.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Url.ToLower());

    public static bool operator ==(BreadcrumbNode a, BreadcrumbNode b) => a.Equals(b);
    public static bool operator !=(BreadcrumbNode a, BreadcrumbNode b) => !(a == b);
    public static bool operator ==(BreadcrumbNode node, string other) => node.Equals(other);
    public static bool operator !=(BreadcrumbNode node, string other) => !(node == other);
}

public class NavigationService : INavigationService, IDisposable
{
    public string NameOfLastPageUrl { get; set; }
    /// <summary>
    /// Starts with the home node, which the trimming in PushBreadcrumbPage never removes.
    /// </summary>
    public List<BreadcrumbNode> Breadcrumb { get; set; } = new List<BreadcrumbNode>() { new BreadcrumbNode("Accueil",PageUrls.Home) };

    /// <summary>
    /// Keyed by absolute page URI plus match mode; the custom comparer lets a Prefix key match
    /// longer URIs.
    /// </summary>
    readonly Dictionary<LocationChangingKey, Func<LocationChangingEventArgs, Task>> _locationChangingHandlers = new Dictionary<LocationChangingKey, Func<LocationChangingEventArgs, Task>>(new LocationChangingKeyComparer());
    readonly List<ITrackedNavLink> _linkComponents = new List<ITrackedNavLink>();
    readonly object _syncRoot = new object();
    readonly NavigationManager _navigationManager;

    /// <summary>
    /// Set by NavigateTo, then read and cleared by PushBreadcrumbPage for a non-base page; this
    /// links one navigation to the next breadcrumb push.
    /// </summary>
    string _fromUrl;
    bool _pushingNode;
    TaskCompletionSource _pushingNodeTcs;
    bool _disposedValue;

    public event EventHandler<LocationChangedEventArgs> LocationChanged;
    public event Action BreadcrumbChanged;

    public string Uri => _navigationManager.Uri;
    public string BaseUri => _navigationManager.BaseUri;

    public NavigationService(NavigationManager navigationManager) {
        _navigationManager = navigationManager;
        _navigationManager.LocationChanged += NavigationManager_LocationChanged;
    }

    public Uri ToAbsoluteUri(string relativeUri) => _navigationManager.ToAbsoluteUri(relativeUri);

    public string ToBaseRelativePath(string uri) => _navigationManager.ToBaseRelativePath(uri);

    public async Task NavigateTo(string url, string fromUrl = null,
                                 List<Func<Task>> beforeNavigates = null,
                                 bool runValidationHandlers = true, bool forceLoad = false) {
        // The guard is looked up for the current URI, the page being left, and receives the
        // destination; StopPropagation returns before the callbacks run and before _fromUrl is
        // overwritten.
        if (runValidationHandlers &&
            TryGetLocationChangingHandler(Uri, out var onLocationChanging)) {

            var args = new LocationChangingEventArgs(url);

            await onLocationChanging.Invoke(args);

            if (args.StopPropagation) {
                return;
            }
        }

        // Callbacks are awaited one at a time in list order; if one throws, the navigation never
        // happens.
        if (beforeNavigates is not null && beforeNavigates.Any()) {
            foreach (var beforeNavigate in beforeNavigates) {
                await beforeNavigate.Invoke();
            }

        }

        _fromUrl = fromUrl;
        _navigationManager.NavigateTo(url, forceLoad);
    }

    /// <summary>
    /// Runs the same guard with no destination (null); returns true when there is no handler or the
    /// handler did not stop propagation.
    /// </summary>
    public async Task<bool> CheckNavigation() {
        if (TryGetLocationChangingHandler(Uri, out var onLocationChanging)) {

            var args = new LocationChangingEventArgs(null);
            await onLocationChanging.Invoke(args);

            return args.StopPropagation == false;
        }

        return true;
    }

    public void RegisterToLocationChanging(
        string thisPageUrl,
        Func<LocationChangingEventArgs, Task> handler,
        NavLinkMatch match = NavLinkMatch.All) {
        // Stored as an absolute URI so it can match NavigationManager.Uri at lookup time;
        // registering an equal key again replaces the earlier handler.
        var absoluteThisPageUrl = ToAbsoluteUri(thisPageUrl).AbsoluteUri;
        var key = new LocationChangingKey() { Uri = absoluteThisPageUrl, Match = match };
        _locationChangingHandlers[key] = handler;
    }

    public bool UnregisterToLocationChanging(string thisPageUrl) {
        // The string converts implicitly to a key with Match All.
        return _locationChangingHandlers.Remove(ToAbsoluteUri(thisPageUrl).AbsoluteUri);
    }

    public void RegisterLinkComponent(ITrackedNavLink link) {
        // Skips duplicates so each link is refreshed only once per location change.
        if (_linkComponents.Contains(link)) {
            return;
        }

        _linkComponents.Add(link);
    }

    public void UnregisterLinkComponent(ITrackedNavLink link) {
        _linkComponents.Remove(link);
    }

    public async Task PushBreadcrumbPage(IWithBreadcrumbPage page, bool isFullPageBase = false) {
        string url = await page.Url;

        // Push the breadcrumb node only for non-base pages (excluding the home page).
        // Base pages on the other hand indicate that their hierarchy is root so
        // we reset the breadcrumb to have only 'Home' page.
        if (isFullPageBase == false) {
            var node = Breadcrumb.FirstOrDefault(b => b.Url == url);

            // When nothing matches, FirstOrDefault returns a default node whose Url is null, and
            // only that node compares equal to a null string, since string.Compare(null, null) is
            // 0; reaching the branch means the URL is already in the trail, so [Home, /a, /b]
            // pushing /a becomes [Home, /a] and nothing is appended.
            if (node != (string)null) {
                int index = Breadcrumb.IndexOf(node);
                Breadcrumb = Breadcrumb.GetRange(0, index + 1);
                BreadcrumbChanged?.Invoke();
                return;
            }

            var lastNode = Breadcrumb.LastOrDefault();

            // set all allowed URLs that come from the new page (page).
            var allowedAncestorUrls = GetAllowedAncestorsUrls(_fromUrl, page.AllowedAncestorUrls).ToArray();

            // check the wildcard '*'.
            // The wildcard in route is good in a way we reduce code to write.
            // but the problem is some parts of the breadcrumb that are not supposed to be in fact in.
            if (allowedAncestorUrls.Contains("*") == false) {
                // Pops nodes from the end until the last one is Home or an allowed ancestor:
                // [Home, /a, /b] with allowed [/a] becomes [Home, /a]; an empty list trims back to
                // Home alone.
                while (lastNode.Url != PageUrls.Home &&
                       allowedAncestorUrls.Contains(lastNode.Url) == false) {
                    Breadcrumb.RemoveAt(Breadcrumb.Count - 1);
                    lastNode = Breadcrumb.LastOrDefault();
                }
            }
            _fromUrl = null;
        }
        else {
            // A base page resets the trail to the home node, so the new page becomes its direct
            // child.
            Breadcrumb = new List<BreadcrumbNode>() { new("Accueil", PageUrls.Home) };
        }

        // The title is awaited only after trimming, and the node is appended at the end.
        Breadcrumb.Add(new BreadcrumbNode(await page.Title, url));
        BreadcrumbChanged?.Invoke();
    }

    static IEnumerable<string> GetAllowedAncestorsUrls(string fromUrl, IEnumerable<string> pageAllowedAncestorUrls) {
        if (fromUrl is null) {
            return pageAllowedAncestorUrls;
        }

        return pageAllowedAncestorUrls.Intersect(Enumerable.Repeat(fromUrl, 1));
    }

    /// <summary>
    /// Tries an exact match first, with the string converted to a Match All key, then scans the
    /// Prefix entries with an ordinal StartsWith; the first match in enumeration order wins.
    /// </summary>
    private bool TryGetLocationChangingHandler(string uri, out Func<LocationChangingEventArgs, Task> handler) {
        if (_locationChangingHandlers.TryGetValue(uri, out handler)) {
            return true;
        }

        foreach (var entry in _locationChangingHandlers) {
            if (entry.Key.Match == NavLinkMatch.Prefix &&
                uri.StartsWith(entry.Key.Uri, StringComparison.Ordinal)) {
                handler = entry.Value;
                return true;
            }
        }

        return false;
    }

    void NavigationManager_LocationChanged(object sender, LocationChangedEventArgs e) {
        // Iterates over a snapshot so that Refresh can register or unregister links without
        // breaking the loop.
        foreach (var navLink in _linkComponents.ToList()) {
            navLink.Refresh();
        }

        LocationChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Unsubscribing drops the manager's reference to this service; the flag turns repeat calls
    /// into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (!_disposedValue) {
            if (disposing) {
                _navigationManager.LocationChanged -= NavigationManager_LocationChanged;
            }

            _disposedValue = true;
        }
    }

    public void Dispose() {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    struct LocationChangingKey {
        public string Uri { get; set; }
        public NavLinkMatch Match { get; set; }

        /// <summary>
        /// These conversions let plain strings serve as dictionary keys and be compared as strings.
        /// </summary>
        public static implicit operator string(LocationChangingKey locationChangingKey)
            => locationChangingKey.Uri;

        public static implicit operator LocationChangingKey(string uri)
            => new LocationChangingKey() { Uri = uri, Match = NavLinkMatch.All };
    }

    class LocationChangingKeyComparer : IEqualityComparer<LocationChangingKey>
    {
        /// <summary>
        /// When y is a Prefix key, x matches if y's Uri starts with x's Uri; otherwise the two Uris
        /// must be equal as ordinal strings. The hash uses only Uri.
        /// </summary>
        public bool Equals(LocationChangingKey x, LocationChangingKey y) {
            if (y.Match == NavLinkMatch.Prefix)
                return y.Uri.StartsWith(x.Uri);

            return (string)x == (string)y;
        }

        public int GetHashCode([DisallowNull] LocationChangingKey obj) => obj.Uri.GetHashCode();
    }
}
