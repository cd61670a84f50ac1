/*
 * Renders the SaaS console and its client-folder list in bUnit for experts, resellers and
 * autonomous clients, against the fixture's in-process server, and checks the outcome on the page
 * and in the DataStore. RenderConsole sets the URL before rendering SaasConsole, because the
 * console chooses its tab from that URL and may redirect elsewhere. Tests that open dialogs render
 * a separate ModalList first and drive each dialog through that fragment, while the console itself
 * is driven through its own. Form tests validate once with missing fields to see the
 * required-field messages, then fill the inputs by position, validate again and check the ticket
 * the request produced.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Pages;
using Discovery.Client.Components.ConsoleSaas.ClientFoldersList;
using Discovery.Client.Components.Modals;
using Discovery.Dto.Saas;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// SaaS console, clients and folders: an expert's client folders as the page shows them (delete
/// one), an autonomous client asking from its folders for an expert (a ticket), the console root
/// sending each kind of user to its first tab or the unauthorized page.
/// </summary>
public class SaasConsoleFoldersTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// The expert user, also used for the tab and redirect checks.
    /// </summary>
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    /// <summary>
    /// Rvd is the reseller user, as it stands in the redirect cases.
    /// </summary>
    private const string Rvd = "julien.petit@informatique-petit.test";
    /// <summary>
    /// The autonomous client, which holds licences 500501 and 500502.
    /// </summary>
    private const string Autonomous = "emma.moreau@fleurs-moreau.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_expert_sees_a_clients_folders_and_deletes_one()
    {
        using var ctx = new PortalTestContext(factory);
        // The client-folder list is rendered here without the console, with only this policy
        // added.
        ctx.AddPolicies("CheckTiersIsSaasRvd");
        await ctx.SignInAsync(Expert);
        await ctx.WaitTiersLoadedAsync();

        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<ClientFoldersList>(1);
            b.AddAttribute(2, "PcfCodeClient", "SAD001");
            // The delete template is reduced to plain text; only the confirming dialog's Validate
            // button matters.
            b.AddAttribute(3, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)(_ => m => m.AddContent(0, "DeleteFolderTemplate")));
            b.CloseComponent();
        });
        // Client SAD001's name and both of its folders must show before a row is chosen.
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Garage Lambert", page.Markup);
            Assert.Contains("Garage compta", page.Find("table").TextContent);
            Assert.Contains("Garage paie", page.Find("table").TextContent);
        }, TimeSpan.FromSeconds(10));

        // The delete icon is found by its aria-label inside the chosen row and its parent element
        // clicked, so only that row's folder is targeted.
        await page.InvokeAsync(() => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains("Garage paie")).QuerySelector("[aria-label=Delete]")!.ParentElement!.Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible button"), b => b.TextContent == "Validate"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "Validate").Click());

        // The table drops the deleted row once the deletion is done.
        page.WaitForAssertion(() => Assert.DoesNotContain("Garage paie", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The store confirms that only the chosen folder went and that its sibling stays.
            Assert.DoesNotContain(Store.SaasFolders, f => f.Name == "Garage paie");
            Assert.Contains(Store.SaasFolders, f => f.Name == "Garage compta");
        }
    }

    /// <summary>
    /// Navigating before rendering puts the URL in place for the console's first render.
    /// </summary>
    private static IRenderedComponent<SaasConsole> RenderConsole(PortalTestContext ctx, string url)
    {
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        return ctx.Render<SaasConsole>();
    }

    [Fact]
    public async Task The_autonomous_client_lands_on_its_folders_and_asks_for_an_expert_which_sends_a_ticket()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Autonomous);
        await ctx.WaitTiersLoadedAsync();
        // The ModalList is rendered as its own root; dialogs the console opens appear in it, so
        // they are queried through modal and not through page.
        var modal = ctx.Render<ModalList>();
        var page = RenderConsole(ctx, "/administration-logiciels");

        page.WaitForAssertion(() => Assert.Contains("Fleurs gestion", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        // The console root redirected the autonomous client to its folders tab.
        Assert.EndsWith("/administration-logiciels/mes-dossiers", ctx.Services.GetRequiredService<NavigationManager>().Uri);
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("AssociatePrivivanExpert")).Click());
        // The dialog is ready once all four of its inputs are rendered.
        modal.WaitForAssertion(() => Assert.Equal(4, modal.FindAll(".create-user-modal input").Count), TimeSpan.FromSeconds(5));
        // Last picks the footer's final button whose text contains Validate, in case more than one
        // does.
        var validate = () => modal.FindAll(".create-user-footer button").Last(b => b.TextContent.Contains("Validate")).Click();
        await modal.InvokeAsync(validate);
        // Validating with every input empty reports the missing firm name.
        modal.WaitForAssertion(() => Assert.Contains("FieldFirmNameMandatory", modal.Markup));

        string[] values = ["Cabinet Leroy Expertise", "Marc", "Leroy", "marc.leroy@cabinet-leroy.test"];
        // The inputs are filled by position: firm name, first name, last name, then email.
        for (var i = 0; i < values.Length; i++)
        {
            // The lambda captures i, but each InvokeAsync is awaited within its pass, so it runs
            // with that pass's value.
            await modal.InvokeAsync(() => modal.FindAll(".create-user-modal input")[i].Change(values[i]));
        }
        await modal.InvokeAsync(validate);
        modal.WaitForAssertion(() => Assert.Contains("AssociationCreatedTitle", modal.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The latest AssociateExpert ticket carries the requester's email and a comment
            // holding both the firm name and the client code SAU001.
            var ticket = Store.Data.Tickets.Last(t => t.Field("From") == "AssociateExpert");
            Assert.Equal(Autonomous, ticket.Field("RequesterEmail"));
            Assert.Contains("Cabinet Leroy Expertise", ticket.Field("Comment"));
            Assert.Contains("SAU001", ticket.Field("Comment"));
        }
    }

    [Fact]
    public async Task The_expert_lists_its_clients_asks_to_associate_another_which_sends_a_ticket_and_opens_a_filtered_one()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Expert);
        await ctx.WaitTiersLoadedAsync();
        var modal = ctx.Render<ModalList>();
        var page = RenderConsole(ctx, "/administration-logiciels");

        page.WaitForAssertion(() => Assert.Contains("Pharmacie Roux", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("AssociatePrivivanClient")).Click());
        // The expert's dialog has six inputs, the first of them being the company name.
        modal.WaitForAssertion(() => Assert.Equal(6, modal.FindAll(".create-user-modal input").Count), TimeSpan.FromSeconds(5));
        var validate = () => modal.FindAll(".create-user-footer button").Last(b => b.TextContent.Contains("Validate")).Click();
        // Only the company name is filled before the first validation.
        await modal.InvokeAsync(() => modal.FindAll(".create-user-modal input")[0].Change("Menuiserie Blanc"));
        await modal.InvokeAsync(validate);
        modal.WaitForAssertion(() => Assert.Contains("FieldFirstNameMandatory", modal.Markup));
        // The company name counts as given, so only the first name is reported missing.
        Assert.DoesNotContain("FieldCompanyNameMandatory", modal.Markup);

        string[] values = ["Anne", "Blanc", "anne.blanc@menuiserie-blanc.test"];
        for (var i = 0; i < values.Length; i++)
        {
            // i + 1 skips the company name input that was filled earlier.
            await modal.InvokeAsync(() => modal.FindAll(".create-user-modal input")[i + 1].Change(values[i]));
        }
        await modal.InvokeAsync(validate);
        modal.WaitForAssertion(() => Assert.Contains("AssociationCreatedTitle", modal.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The latest AssociateClient ticket holds the fixed subject and the company name in
            // its comment.
            var ticket = Store.Data.Tickets.Last(t => t.Field("From") == "AssociateClient");
            Assert.Equal("Un expert souhaite associer un client à son compte PRIVIVAN", ticket.Field("Subject"));
            Assert.Contains("Raison Sociale : Menuiserie Blanc", ticket.Field("Comment"));
        }

        // Filtered, the list's one row leads to its own client, not to the one first shown there.
        await page.InvokeAsync(() => page.Find("tr.datagrid-filter-row input").Input("Pharmacie"));
        // Assert.Single checks that the filter leaves exactly one row, and that row holds the
        // client.
        page.WaitForAssertion(() => Assert.Contains("Pharmacie Roux", Assert.Single(page.FindAll("tr.datagrid-row")).TextContent), TimeSpan.FromSeconds(10));
        // The link in the filtered row must lead to that row's own client, SMI001.
        await page.InvokeAsync(() => page.Find("tr.datagrid-row .tracked-nav-link[href]").Click());
        page.WaitForAssertion(() => Assert.EndsWith("/detail-client/SMI001", ctx.Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public async Task The_reseller_filters_its_clients_on_the_licence_number_as_typed()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Rvd);
        await ctx.WaitTiersLoadedAsync();
        var page = RenderConsole(ctx, "/administration-logiciels");
        // Before filtering, the reseller's list shows two clients.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.datagrid-row").Count), TimeSpan.FromSeconds(10));

        // The filter matches licence numbers as typed, leaving only the client that holds 500501.
        await page.InvokeAsync(() => page.Find("tr.datagrid-filter-row input").Input("500501"));
        page.WaitForAssertion(() => Assert.Contains("500501", Assert.Single(page.FindAll("tr.datagrid-row")).TextContent), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_autonomous_client_creates_a_folder_on_a_licence_that_has_not_ended()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Autonomous);
        await ctx.WaitTiersLoadedAsync();
        var modal = ctx.Render<ModalList>();
        var page = RenderConsole(ctx, "/administration-logiciels/mes-dossiers");
        page.WaitForAssertion(() => Assert.Contains("Fleurs gestion", page.Find("table").TextContent), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("CreateFolder")).Click());
        // The licence select offers 500501 once the dialog has loaded its options.
        modal.WaitForAssertion(() => Assert.Contains("500501", modal.Find(".modal-bg.visible #LicenceNumber").OuterHtml), TimeSpan.FromSeconds(10));
        // 500502 ended on 2025-12-31: the web API would refuse a folder on it.
        Assert.DoesNotContain("500502", modal.Find(".modal-bg.visible #LicenceNumber").OuterHtml);

        await modal.InvokeAsync(() => modal.Find(".modal-bg.visible #LicenceNumber").Change("500501"));
        await modal.InvokeAsync(() => modal.Find(".modal-bg.visible input[id^=FolderName]").Change("Fleurs 2027"));
        await modal.InvokeAsync(() => modal.FindAll(".modal-bg.visible button").Last(b => b.TextContent.Contains("Validate")).Click());
        modal.WaitForAssertion(() =>
        {
            // The new folder is stored on the licence that was chosen.
            lock (Store.Sync) Assert.Contains(Store.SaasFolders, f => f.Name == "Fleurs 2027" && f.LicenceNumber == 500501);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_tab_asked_by_its_url_stays_that_tab()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Expert);
        await ctx.WaitTiersLoadedAsync();
        // The URL asks for the collaborators tab directly, and the console must keep that tab
        // instead of redirecting to its default.
        var page = RenderConsole(ctx, "/administration-logiciels/mes-collaborateurs");

        page.WaitForAssertion(() => Assert.Contains("sophie.bernard@cabinet-leroy.test", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        Assert.EndsWith("/administration-logiciels/mes-collaborateurs", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_console_sends_each_kind_to_its_first_tab_and_refuses_the_tabs_its_policies_refuse()
    {
        // The path every refused case must end on.
        const string Unauthorized = "/mon-compte/acces-non-autorise";
        (string Email, string Url, string Lands)[] cases =
        [
            (Expert, "/administration-logiciels", "/administration-logiciels/dossiers-clients"),
            (Rvd, "/administration-logiciels", "/administration-logiciels/dossiers-clients"),
            ("hugo.lambert@garage-lambert.test", "/administration-logiciels", "/administration-logiciels/dossiers-expert"),
            ("lea.roux@pharmacie-roux.test", "/administration-logiciels", "/administration-logiciels/mes-dossiers"),
            ("lucie.durand@atelier-durand.test", "/administration-logiciels", Unauthorized),
            ("claire.martin@boulangerie-martin.test", "/administration-logiciels/dossiers-clients", Unauthorized),
            ("claire.martin@boulangerie-martin.test", "/administration-logiciels/mes-dossiers", Unauthorized),
            ("claire.martin@boulangerie-martin.test", "/administration-logiciels/dossiers-expert", Unauthorized),
        ];
        // An expert and the reseller land on the client folders, the next two users on the expert
        // folders and on their own folders, one user is refused the console, and the last user is
        // refused each tab asked for directly; each pass has its own context and sign-in, disposed
        // at the end of the pass.
        foreach (var (email, url, lands) in cases)
        {
            using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
            await ctx.SignInAsync(email);
            await ctx.WaitTiersLoadedAsync();
            var page = RenderConsole(ctx, url);
            var navigation = ctx.Services.GetRequiredService<NavigationManager>();
            // Ordinal comparison checks the exact path the console navigated to.
            page.WaitForAssertion(() => Assert.EndsWith(lands, navigation.Uri, StringComparison.Ordinal), TimeSpan.FromSeconds(10));
        }
    }
}
