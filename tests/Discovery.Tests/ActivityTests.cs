/*
 * Renders the portal's activity pages with bUnit against the app hosted by the shared
 * WebApplicationFactory, and checks what a signed-in reseller or client sees on each one. Every
 * test gets its own PortalTestContext from SignedInAsync, which signs in and waits for the tier
 * before any page renders. The DataStore is resolved from the factory's services so that the tests
 * can check what the server stored after an action in the page. Reads of the store are taken under
 * its Sync lock.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Store.Elearning;
using Discovery.BusinessLogic.Store.Elearning.Actions;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto;
using Discovery.Dto.Elearning;
using DiscoveryServer.Store;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Statistics, events, CMS articles and e-learning: each page as its user uses it.
/// </summary>
public class ActivityTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Sign-in account used for the reseller view. The charts, events and article expected below
    /// are those this account is shown.
    /// </summary>
    private const string Reseller = "julien.petit@informatique-petit.test";
    /// <summary>
    /// Client account. The forbidden-article check and the course assignment depend on this account
    /// not having the reseller's rights.
    /// </summary>
    private const string Client = "claire.martin@boulangerie-martin.test";

    /// <summary>
    /// Resolved from the factory's root services on each use, so it is the server-side store that
    /// the pages' API calls write to.
    /// </summary>
    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// Adds the shell policies, signs in, then waits for the tier to load, in that order, so that
    /// pages guarded by tier-based policies render their real content. The caller owns and disposes
    /// the returned context.
    /// </summary>
    private static async Task<PortalTestContext> SignedInAsync(WebApplicationFactory<Program> factory, string email)
    {
        var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        return ctx;
    }

    [Fact]
    public async Task The_reseller_sees_six_charts_computed_from_its_customers()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        var page = ctx.Render<MyStatistics>();

        // A column chart and five circular ones (the functional-level pair is a reseller's), none loading nor empty.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".center-wrapper")), TimeSpan.FromSeconds(10));
        // Both counts are compared as one tuple, so a failure shows the column count and the
        // circular count together.
        Assert.Equal((1, 5), (page.FindAll(".disco-chart:not(.circular)").Count, page.FindAll(".disco-chart.circular").Count));
    }

    [Fact]
    public async Task The_events_toggle_between_upcoming_and_past()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        var page = ctx.Render<Evenement>();
        // Re-queries the headings on every call, so inside WaitForAssertion it always reads the
        // latest render.
        string Titles() => string.Join(" | ", page.FindAll(".event h3").Select(h => h.TextContent));

        page.WaitForAssertion(() => Assert.Equal("What's new webinar | Partner fair 2030 | Partner tour 2030", Titles()), TimeSpan.FromSeconds(10));
        // Clicks whichever toggle button lacks the "active" class, which switches to the view that
        // is not currently shown; here that is from upcoming to past events.
        await page.InvokeAsync(() => page.FindAll(".toggle-switch-text button").First(b => !b.ClassList.Contains("active")).Click());
        page.WaitForAssertion(() => Assert.Equal("Partner fair 2025 | Year-end closing webinar", Titles()), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task An_article_link_downloads_the_operation_csv_and_missing_or_forbidden_articles_redirect()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        // Categorie and Article pick the article to render; the operation code awaited below is in
        // this article's markup.
        var article = ctx.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "outils-marketing"));
        article.WaitForAssertion(() => Assert.Contains("OP-GP-2026", article.Markup), TimeSpan.FromSeconds(10));

        // Calls the component's download method directly, not through the link. The file then
        // reaches the browser through the JS call "downloadFileFast", which bUnit's JS interop
        // records.
        await article.InvokeAsync(() => article.Instance.CmsMarketingOperationDownloadFile("OP-GP-2026", "gp.csv"));
        // Single also asserts that exactly one download was started. Arguments[0] is the file name
        // and Arguments[2] holds the file bytes.
        var download = ctx.JSInterop.Invocations["downloadFileFast"].Single();
        Assert.Equal("gp.csv", download.Arguments[0]);
        // A semicolon-separated header line followed by one data line, each ending in "\n",
        // decoded as UTF-8.
        Assert.Equal("Code;Client;Gamme;Niveau;Licences actives\nSAU001;Fleurs Moreau;Grand public;AUTONOME;1\n", System.Text.Encoding.UTF8.GetString((byte[])download.Arguments[2]!));

        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var missing = ctx.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "nothing-here"));
        // PageUrls values start with '/', while NavigationManager.Uri is absolute, so the leading
        // slash is trimmed before the EndsWith match.
        missing.WaitForAssertion(() => Assert.EndsWith(PageUrls.NotFound.TrimStart('/'), navigation.Uri), TimeSpan.FromSeconds(10));

        // A second context with its own NavigationManager, so the redirect checked for the client
        // is not mixed up with the reseller's.
        using var client = await SignedInAsync(factory, Client);
        var clientNavigation = client.Services.GetRequiredService<NavigationManager>();
        var forbidden = client.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "outils-marketing"));
        forbidden.WaitForAssertion(() => Assert.EndsWith(PageUrls.Unauthorized.TrimStart('/'), clientNavigation.Uri), TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Each row gives a Delivery setting with the variant that must be recorded for it, the course
    /// to assign, the user to pick, and the contact id that user must be stored with.
    /// </summary>
    [Theory]
    [InlineData("Development_78363B3F-E30C-491A-9DC4-1CBD114F801B", "v2", 9102, "Nina Garnier", 111)]
    [InlineData("Prod_1099511627776", "v1", 9103, "Paul Martin", 102)]
    public async Task The_administrator_assigns_a_course_through_the_api_its_batch_picks(string delivery, string variant, int course, string user, int contactId)
    {
        using var ctx = await SignedInAsync(factory, Client);
        // Set after sign-in but before rendering, so the page's load already sees it. The stored
        // AssignedThrough must then equal the variant for this row.
        ctx.Configuration["Delivery"] = delivery;
        // ModalList is rendered next to the page, so the modals the page opens appear in the same
        // markup where the test looks for them.
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<Elearning>(1);
            b.CloseComponent();
        });
        var label = course == 9102 ? "Invoicing in practice" : "Payroll essentials";
        // A function rather than a value, because each render can replace the row element; each
        // call finds the current one.
        var row = () => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains(label));
        page.WaitForAssertion(() => Assert.Contains("AttachContactToCourse", row().TextContent), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => row().QuerySelector("button, a")!.Click());
        var modal = () => page.FindAll(".modal-bg").First(m => m.TextContent.Contains("AssignementModalTitle"));
        page.WaitForAssertion(() => modal());
        // The first Confirm is sent with no contact chosen, which must show the mandatory-contact
        // message before any assignment.
        await page.InvokeAsync(() => modal().QuerySelectorAll("button").First(b => b.TextContent == "Confirm").Click());
        page.WaitForAssertion(() => Assert.Contains("FieldContactMandatory", modal().TextContent));
        // The option is selected with a mousedown event, not a click; this test drives the option
        // list through mousedown.
        await page.InvokeAsync(() => modal().QuerySelectorAll(".datalist .option").First(o => o.TextContent == user).MouseDown());
        await page.InvokeAsync(() => modal().QuerySelectorAll("button").First(b => b.TextContent == "Confirm").Click());

        page.WaitForAssertion(() => Assert.Contains(user, row().TextContent), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains("AssignementValidatedTitle", page.Markup));
        // Server requests can change the store concurrently, so it is read under the same lock.
        lock (Store.Sync)
        {
            var stored = Store.Data.TrainingCourses.Single(c => c.Course.TierServiceId == course);
            // Checks in one tuple the contact id, the variant it went through and the signed-in
            // client email recorded as assigner.
            Assert.Equal((contactId, variant, Client), (stored.Course.ContactId, stored.AssignedThrough, stored.AssignedBy));
        }
    }
}
