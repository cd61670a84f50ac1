/*
 * Contract for building a page's header navigation links, with optional extra attributes and
 * arguments.
 */
namespace Discovery.Client.Services;

public interface IHeaderNavigationLinkService
{
    Task<List<HeaderNavigationLink>> GetNavigationLinks(string page, Dictionary<string, Dictionary<string, object>>? additionalAttributes = null, Dictionary<string, object[]>? args = null);
}
