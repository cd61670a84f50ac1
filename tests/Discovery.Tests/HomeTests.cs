using System.Net;
using Bunit;
using Discovery.BusinessLogic.Services.Authorization.SaasPolicy;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Pages;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The client's ViewBag is static: a page that refreshes it reaches every layout still rendered, so
// tests that render components must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Discovery.Tests;

/// <summary>
/// Home dashboard: the CMS article, the quick-access cards that the policies allow, and the
/// demo-download link of a mailed trial.
/// </summary>
public class HomeTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Prospect = "lucie.durand@atelier-durand.test";
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string ValidHash = "5f2c9a71d04e4b8e";
    private const string ExpiredHash = "0a9e33c6b17d42f1";
    private const string Link = "https://downloads.example.com/demo/setup.exe";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    private async Task<(PortalTestContext Ctx, IRenderedComponent<Home> Page)> RenderHomeAsync(string email, string query = "")
    {
        var ctx = new PortalTestContext(factory).AddPolicies("CheckTiersCanAccessSaasConsole", "HorizonPolicy", "BillInformationPolicy");
        ctx.Services.Configure<AuthorizationOptions>(o =>
        {
            o.AddPolicy("CheckTiersIsSaasExpert", p => p.Requirements.Add(new SaasExpertCheckAuthorizationRequirement()));
            o.AddPolicy("CheckTiersIsSaasRvd", p => p.Requirements.Add(new SaasRvdCheckAuthorizationRequirement()));
        });
        // A desktop window: the download and the tutorial run only there.
        ctx.JSInterop.Setup<double>("registerMediaQueriesListener", _ => true).SetResult(1366);
        // The sticky header measures itself and its blocks.
        ctx.JSInterop.Setup<Discovery.Client.JsInterop.DomRect>(i => i.Identifier.StartsWith("getElementBoundingRect")).SetResult(new());
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/" + query);
        var page = ctx.Render<Home>();
        page.WaitForAssertion(() => Assert.Contains("Welcome to your customer area", page.Markup), TimeSpan.FromSeconds(10));
        return (ctx, page);
    }

    [Fact]
    public async Task A_mailed_demo_link_shows_the_home_article_records_the_click_and_starts_the_download()
    {
        int clicks;
        lock (Store.Sync) clicks = Store.FindDemoLink(Prospect, ValidHash)!.Clicks.Count;

        var (ctx, page) = await RenderHomeAsync(Prospect, $"?cmd=dl&hash={ValidHash}&link={Uri.EscapeDataString(Link)}");
        using var _ = ctx;

        page.WaitForAssertion(() => Assert.Equal(Link, ctx.JSInterop.VerifyInvoke("basicBrowserDownload").Arguments[0]), TimeSpan.FromSeconds(10));
        Assert.Contains("The new release of your software is available", page.Markup);
        // A prospect: the help centre only.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("QuickAccess", page.Find(".bottom-part h2").TextContent);
            Assert.Single(page.FindAll(".quick-access a"));
            lock (Store.Sync) Assert.Equal(clicks + 1, Store.FindDemoLink(Prospect, ValidHash)!.Clicks.Count);
        });
        ctx.JSInterop.VerifyInvoke("startTutorial");
    }

    [Fact]
    public async Task An_expert_gets_the_console_and_Horizon_cards_and_a_bad_link_starts_no_download()
    {
        var (ctx, page) = await RenderHomeAsync(Expert);
        using (ctx)
        {
            page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".quick-access a").Count), TimeSpan.FromSeconds(10));
            Assert.Contains("column-3", page.Find(".btn-ctn").ClassName);
            Assert.Equal("https://horizon.example.com/", page.FindAll(".quick-access a")[2].GetAttribute("href"));
        }

        // Expired, or a link that is not absolute: no download, and the expired click is not recorded.
        foreach (var query in new[] { $"?cmd=dl&hash={ExpiredHash}&link={Uri.EscapeDataString(Link)}", $"?cmd=dl&hash={ValidHash}&link=setup.exe" })
        {
            var (other, _) = await RenderHomeAsync(Prospect, query);
            using (other)
            {
                other.JSInterop.VerifyNotInvoke("basicBrowserDownload");
            }
        }
        lock (Store.Sync) Assert.Empty(Store.FindDemoLink(Prospect, ExpiredHash)!.Clicks);
    }

    [Fact]
    public async Task The_sticky_header_scrolls_to_a_block_shows_the_video_and_replays_the_bills_tutorial()
    {
        var (ctx, page) = await RenderHomeAsync("julien.petit@informatique-petit.test");
        using var _ = ctx;
        var modals = ctx.Render<Discovery.Client.Components.Modals.ModalList>();
        // The console tour ran by itself (Julien's Discovery_Administrator profile gives it its step); the browser ends it.
        var tour = ctx.JSInterop.VerifyInvoke("startTutorial");
        Assert.Single(((TutorialOptions)tour.Arguments[1]!).Steps);
        ctx.Services.GetRequiredService<TutorialManager>().OnIntroJsExit(1, "");

        await page.InvokeAsync(() => page.FindAll(".sticky-header a")[1].Click());
        Assert.Equal(".opening-times", ctx.JSInterop.VerifyInvoke("scrollToYByQuerySelector").Arguments[0]);
        await page.InvokeAsync(() => page.Find(".youtube-btn").Click());
        modals.WaitForAssertion(() => Assert.NotNull(modals.Find("#modal-youtube-player-dEmOvIdEo01")));
        // Asked from its button, the bills tour runs even after another tour: an administrator's steps.
        await page.InvokeAsync(() => page.Find(".bills-tutorial-btn").Click());
        page.WaitForAssertion(() => Assert.Equal(2, ctx.JSInterop.Invocations["startTutorial"].Count));
        var bills = (TutorialOptions)ctx.JSInterop.Invocations["startTutorial"][1].Arguments[1]!;
        Assert.Contains(bills.Steps, s => s.Key == "Bills_RightMenu");
        Assert.Contains(bills.Steps, s => s.Key == "Bills_BillsAddress_Admin");
    }
}
