/*
 * Opens the DownloadSoftware page for a given account and drives its datagrid: paging, a column
 * filter, the icon that clears filters, and a download icon. Effects are checked both in the
 * markup and in the server's DataStore. OpenAsync is shared by both tests. It registers the one
 * policy the page needs, signs in, waits for the tiers, and points the test NavigationManager at
 * the page's URL before rendering. Store reads run inside lock(Store.Sync) so they look at the
 * collections while holding the store's lock.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Pages;
using Discovery.Dto.Softwares;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Software downloads: the page as an expert uses it (pages, a filter that finds nothing, an
/// installer downloaded through its link); a client is refused the page.
/// </summary>
public class SoftwareDownloadsTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Client = "claire.martin@boulangerie-martin.test";

    /// <summary>
    /// Resolved from the factory's services on each access, so the test reads the same DataStore
    /// instance the server's endpoints changed.
    /// </summary>
    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// The caller owns the returned context and must dispose it. Rendering happens only after the
    /// navigation, so the page starts at PageUrls.DownloadSoftware.
    /// </summary>
    private static async Task<(PortalTestContext Ctx, IRenderedComponent<DownloadSoftware> Page)> OpenAsync(WebApplicationFactory<Program> factory, string email)
    {
        var ctx = new PortalTestContext(factory).AddPolicies("RvdOrExpertPolicy");
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(PageUrls.DownloadSoftware);
        return (ctx, ctx.Render<DownloadSoftware>());
    }

    [Fact]
    public async Task An_expert_pages_filters_and_downloads_an_installer_through_its_link()
    {
        var (ctx, page) = await OpenAsync(factory, Expert);
        // A deconstructed variable cannot be declared with using, so the context is bound to a
        // discard to dispose it at the end of the test.
        using var _ = ctx;
        // Reads the first cell of every data row anew on each call, since the grid re-renders
        // after every action.
        var rows = () => page.FindAll("tr.datagrid-row").Select(r => r.QuerySelector("td")!.TextContent.Trim()).ToList();
        // Ten rows on the first page and a single row on page 2, so the seed holds eleven programs
        // for this expert.
        page.WaitForAssertion(() => Assert.Equal(10, rows().Count), TimeSpan.FromSeconds(10));

        // Takes the last element in the pagination whose whole text is "2", which is the page-2
        // control.
        await page.InvokeAsync(() => page.FindAll(".datagrid-pagination *").Last(e => e.TextContent == "2").Click());
        page.WaitForAssertion(() => Assert.Equal(["Notes de frais"], rows()));

        // A version that no software has: nothing, and the page says so; the designation then finds one.
        var filters = () => page.FindAll("tr.datagrid-filter-row th");
        // Filter cells are picked by index: 3 is the version filter and 0 the designation filter.
        // Index 5 holds the icon that clears the filters, after which the full first page of ten
        // comes back.
        filters()[3].QuerySelector("input")!.Input("2099");
        page.WaitForAssertion(() => Assert.Contains("NoResult", page.Find(".no-result").TextContent), TimeSpan.FromSeconds(5));
        await page.InvokeAsync(() => filters()[5].QuerySelector(".icon")!.Click());
        page.WaitForAssertion(() => Assert.Equal(10, rows().Count), TimeSpan.FromSeconds(5));
        filters()[0].QuerySelector("input")!.Input("compta");
        page.WaitForAssertion(() => Assert.Equal(["Comptabilité"], rows()), TimeSpan.FromSeconds(5));

        // The row's latest installer: the page goes to the link the server hands out, which serves the file.
        await page.InvokeAsync(() => page.Find("tr.datagrid-row td:nth-child(4) .version-row-icons .icon").Click());
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // The page navigates to a link issued by the server that contains /files/. The test then
        // fetches that URI with a plain HttpClient from the factory, outside the bUnit context.
        page.WaitForAssertion(() => Assert.Contains("/files/", navigation.Uri), TimeSpan.FromSeconds(5));
        using var files = factory.CreateClient();
        Assert.Contains("Comptabilité 2026.2", await files.GetStringAsync(navigation.Uri));
        lock (Store.Sync)
        {
            // Finds the stored link whose key appears in the URI. It must record the file path,
            // the requesting expert and exactly one download, which is the fetch just made.
            var link = Store.Data.DownloadLinks.Single(l => navigation.Uri.Contains(l.Key));
            Assert.Equal(("compta/2026.2/setup.exe", Expert), (link.File, link.Email));
            Assert.Single(link.Downloads);
        }
    }

    [Fact]
    public async Task A_client_lands_on_the_unauthorized_page()
    {
        var (ctx, page) = await OpenAsync(factory, Client);
        using (ctx)
        {
            var navigation = ctx.Services.GetRequiredService<NavigationManager>();
            // The client gets through OpenAsync but ends at PageUrls.Unauthorized; EndsWith keeps
            // the check independent of the base address.
            page.WaitForAssertion(() => Assert.EndsWith(PageUrls.Unauthorized, navigation.Uri), TimeSpan.FromSeconds(10));
        }
    }
}
