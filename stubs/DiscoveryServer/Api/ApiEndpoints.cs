// Stand-in for the web API: the routes under api/v1, each area in its own file.
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Api;

/// <summary>
/// Every API route takes the sign-in stand-in's access token as bearer. Each area's routes stand
/// in Api/AreaEndpoints.cs with a Map method, mapped here.
/// </summary>
public static class ApiEndpoints
{
    public static void MapApi(this IEndpointRouteBuilder app)
    {
        var api = app.MapGroup("/api/v1")
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser());

        api.MapLogin();
        api.MapUsers();
        api.MapTier();
        api.MapSaas();
        api.MapSaasCollab(app);
        api.MapCms();
        api.MapDemoLinks();
        api.MapAccount(app);
        api.MapZendesk();
        api.MapTrialVersions();
        api.MapOnlineBackup();
        api.MapBilling(app);
        api.MapCustomerManagement();
        api.MapCustomerDetail();
        api.MapActivation();
        api.MapSoftware();
        api.MapAppointments();
        api.MapActivity();
        api.MapElearning(app);
        api.MapDownloads(app);
        api.MapSaasLauncher(app);

        // An API route nobody wrote answers 404 (not the client's index.html) and is logged, so a
        // missing endpoint shows in the server's output.
        app.MapFallback("/api/{**path}", (HttpContext context, ILoggerFactory loggers) =>
        {
            loggers.CreateLogger("DiscoveryServer.Api").LogWarning("No stand-in for {Method} {Path}{Query}",
                context.Request.Method, context.Request.Path, context.Request.QueryString);
            return Results.NotFound();
        });
    }

    /// <summary>The page asked by the request's query (filter, sort, skip, take), as the client's PaginateQuery wrote it.</summary>
    public static PaginatedResponse<T> Paginate<T>(this HttpRequest request, IEnumerable<T> items)
        => PaginateQuery.FromQueryString(request.QueryString.Value ?? "").Apply(items);
}
