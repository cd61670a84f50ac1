// Stand-in for the web API: CMS articles (api/v1/cms…), read by CmsService and EventService.
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

public static class CmsEndpoints
{
    public static void MapCms(this RouteGroupBuilder api)
    {
        // 404 for an unknown article, 403 when the article is kept for other kinds of tier.
        api.MapGet("/cms/GetArticleByUrl/{catUrl}/{artUrl}", (string catUrl, string artUrl, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var article = store.Articles.FirstOrDefault(a =>
                    string.Equals(a.CatUrl, catUrl, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.ArtUrl, artUrl, StringComparison.OrdinalIgnoreCase));
                if (article is null)
                {
                    return Results.NotFound();
                }

                if (article.TierTypes.Count > 0)
                {
                    var tier = store.FindTier(store.CurrentUser(context)?.User.PcfCode);
                    if (tier is null || !article.TierTypes.Contains(tier.TierType))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                }

                return Results.Ok(DataStore.Copy(article.Article));
            }
        });

        // The articles of a category that the tier's kind may read (events: filtered on their dates), as a page.
        api.MapGet("/cms/GetArticlesByUrlCategorie/{catUrl}", (string catUrl, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var tier = store.FindTier(store.CurrentUser(context)?.User.PcfCode);
                return Results.Ok(context.Request.Paginate(store.Articles
                    .Where(a => string.Equals(a.CatUrl, catUrl, StringComparison.OrdinalIgnoreCase))
                    .Where(a => a.TierTypes.Count == 0 || (tier is not null && a.TierTypes.Contains(tier.TierType)))
                    .Select(a => DataStore.Copy(a.Article))));
            }
        });
    }
}
