/*
 * Signs a seeded account into a PortalTestContext built over the shared WebApplicationFactory and
 * registers only the authorization policies a test needs. It then either asks the policy checks
 * directly or renders MainLayout with bUnit. Each test builds and disposes its own context, while
 * the factory and its server are shared across the class through IClassFixture, so every test
 * works on the same seeded data. The usual order is: add policies, sign in, render, wait for the
 * tiers to load, then poll the markup with WaitForAssertion, because the layout fills in only
 * after those asynchronous loads finish.
 */
using Bunit;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZalnoMex.Blazor.MVVM;
using ZalnoMex.Blazor.MVVM.Services;

namespace Discovery.Tests;

/// <summary>
/// The shell for a user signed in through the stand-in: the policies decided by the program's
/// handlers from the user's claims and loaded tier, and the layout and menu the user then sees.
/// </summary>
public class ShellTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Seeded accounts of three kinds (client, prospect, expert); the kind decides which policies
    /// pass and which menu links are rendered.
    /// </summary>
    private const string Client = "claire.martin@boulangerie-martin.test";
    private const string Prospect = "lucie.durand@atelier-durand.test";
    private const string Expert = "marc.leroy@cabinet-leroy.test";

    [Fact]
    public async Task A_direct_visit_is_decided_once_the_user_and_the_tier_are_loaded()
    {
        // Unlike the other tests, no WaitTiersLoadedAsync follows the sign-in, so every check
        // below has to reach its decision without the tier having been loaded beforehand.
        using var ctx = new PortalTestContext(factory).AddPolicies("TrialVersionsPolicy", "BillingAddressPolicy", "OnlineBackupPolicy", "ContactCheck");
        await ctx.SignInAsync(Client);

        // Nothing has loaded the user or the tier yet, as when the address is typed or the page reloaded.
        Assert.True(await ctx.IsAllowedAsync("TrialVersionsPolicy"));
        Assert.True(await ctx.IsAllowedAsync("BillingAddressPolicy"));
        Assert.True(await ctx.IsAllowedAsync("OnlineBackupPolicy"));
        Assert.True(await ctx.IsAllowedAsync("ContactCheck"));
    }

    [Theory]
    [InlineData(Client, "Claire Martin", "Boulangerie Martin", true)]
    [InlineData(Prospect, "Lucie Durand", "Atelier Durand", false)]
    public async Task The_layout_shows_the_user_their_company_and_the_links_of_their_kind_the_bills_link_only_to_a_client(string email, string name, string company, bool isClient)
    {
        // ShellPolicies registers the whole set the shell checks, rather than the hand-picked list
        // of the test above.
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(email);

        // The body fragment holds a marked paragraph so the test can prove the layout renders its
        // child content, found later as #page-body.
        var layout = ctx.Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddMarkupContent(0, "<p id=\"page-body\">page</p>"))));
        // The company name and the kind-dependent links need the tier; WaitForAssertion still
        // retries for up to ten seconds because the re-render follows asynchronously.
        await ctx.WaitTiersLoadedAsync();

        layout.WaitForAssertion(() =>
        {
            Assert.Equal(name, layout.Find(".nav-user-info .user-name").TextContent.Trim());
            Assert.Equal(company, layout.Find(".nav-user-info .company-name").TextContent.Trim());
            Assert.NotNull(layout.Find("#page-body"));
            Assert.NotNull(layout.Find("#Shared_NavMenu_PersonalInformations"));
            // Once the menu's policies are decided: the client's links for a client, the prospect's for a prospect.
            Assert.Single(layout.FindAll(isClient ? "#Shared_NavMenu_Assistance_HelpCenter" : "#Shared_NavMenu_Ressources_HelpCenter"));
            Assert.Empty(layout.FindAll(isClient ? "#Shared_NavMenu_Ressources_HelpCenter" : "#Shared_NavMenu_Assistance_HelpCenter"));
            // The seed gives exactly one bills link to the client and none to the prospect, so
            // comparing the bool with Count == 1 covers both rows of data.
            Assert.Equal(isClient, layout.FindAll("#Shared_NavMenu_Bills").Count == 1);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_menu_created_again_after_a_mobile_width_keeps_its_open_group_and_its_collapse()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Expert);
        // An empty body is enough here, since only the menu is examined.
        var layout = ctx.Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { })));
        await ctx.WaitTiersLoadedAsync();
        // Finds the customers group by its material icon text and takes the parent; it is a lambda
        // so each call queries again, since re-rendering replaces the DOM nodes.
        var customers = () => layout.FindAll("span.material-icons").Single(s => s.TextContent == "assignment_ind").ParentElement!;
        // The group starts closed, and waiting for that also ensures the expert's menu is in place
        // before anything is clicked.
        layout.WaitForAssertion(() => Assert.Equal("closed", customers().QuerySelector(".btn-round > div")!.ClassName), TimeSpan.FromSeconds(10));
        // The first NavMenu instance is kept so the test can later prove the menu was created
        // again rather than reused.
        var menu = layout.FindComponent<NavMenu>().Instance;

        // Opens the customers group, then clicks the top toggle that collapses the left menu; both
        // states must survive the rebuild.
        customers().Click();
        layout.Find(".open-btn-ctn .nav-item-top").Click();
        // The registered IMediaQueriesService is cast to MediaQueriesService so OnWidthChanged can
        // be called on it directly; the cast throws if another implementation is registered.
        var media = (MediaQueriesService)ctx.Services.GetRequiredService<IMediaQueriesService>();
        // Going to a width of 400 and back to 1366 on the renderer's dispatcher makes the layout
        // drop and recreate NavMenu, as the NotSame assertion below confirms.
        await layout.InvokeAsync(() => media.OnWidthChanged(400));
        await layout.InvokeAsync(() => media.OnWidthChanged(1366));

        layout.WaitForAssertion(() =>
        {
            Assert.NotSame(menu, layout.FindComponent<NavMenu>().Instance);
            Assert.Equal("opened", customers().QuerySelector(".btn-round > div")!.ClassName);
            Assert.Contains(NavMenu.ConstMenuCollapsedClass, layout.Find(".left-menu-ctn").ClassList);
        }, TimeSpan.FromSeconds(10));
    }
}
