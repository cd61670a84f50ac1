/*
 * Exercises the SaaS console's collaborator and folder-assignment components in bUnit against the
 * fixture's in-process server, and checks every save by reading the server's DataStore under
 * Store.Sync. Each test signs one user in, waits for the tiers, and renders a component with the
 * parameters, the cascading Email value or the URL it would get inside the console. The assignment
 * screens are driven through their .DnDropList columns: clicking an item moves it into the
 * neighbouring list, and SaveButton or Validate then persists the lists. OpenClientFolderAsync
 * sets up the URL and breadcrumb that folder details expect when a client page leads to them. One
 * test builds its own WebApplicationFactory so it can empty seats without touching the shared
 * store.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ConsoleSaas.CollabFolderAssign;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.SaasCollaborator;
using Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign;
using Discovery.Client.Components.ConsoleSaas.SaasCollaboratorDetails;
using Discovery.Client.Components.Modals;
using Discovery.Dto.Saas;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// SaaS console, folder details, collaborators and assignments: a collaborator given a folder by
/// moving it, a reseller ending a client collaborator's session from the folder details.
/// </summary>
public class SaasConsoleCollaboratorsTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// The administrator who moves folders onto the collaborator.
    /// </summary>
    private const string Administrator = "thomas.girard@cabinet-leroy.test";
    /// <summary>
    /// The collaborator whose folders and seat the tests move around.
    /// </summary>
    private const string Collaborator = "sophie.bernard@cabinet-leroy.test";
    /// <summary>
    /// Rvd is the reseller user, as the last test's name shows.
    /// </summary>
    private const string Rvd = "julien.petit@informatique-petit.test";

    /// <summary>
    /// Resolved on every access from the fixture's services, so tests that use the shared server
    /// all read the same store.
    /// </summary>
    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// Signs the user in with the folder details' policies and stands on a client's folder as the console's client
    /// page leads there (its URL, the client page as the breadcrumb's last entry).
    /// </summary>
    private static async Task<NavigationManager> OpenClientFolderAsync(PortalTestContext ctx, string email, string client, int folderId)
    {
        // The policies are added before SignInAsync, the same order every test here follows; one
        // set serves both the expert and the reseller callers of this helper.
        ctx.AddPolicies("CheckTiersCanAccesSaasMyCollabTab", "CheckRdvCollabClientManagement", "CheckRdvCollabExpertManagement",
            "CheckTiersIsSaasExpert", "CheckTiersIsSaasAdministratedOrMixteClient", "CheckTiersIsSaasExpertOrSaasRvd");
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // The URL ends in the client code and the folder id, so the folder details' relative
        // navigation, such as to its attribution page, builds on this path.
        nav.NavigateTo($"/administration-logiciels/dossiers-clients/detail-client/{client}/dossier/{folderId}");
        // The breadcrumb's last entry becomes the client page, as if the console had led here from
        // it.
        ctx.Services.GetRequiredService<INavigationService>().Breadcrumb.Add(new BreadcrumbNode("Console", $"/administration-logiciels/dossiers-clients/detail-client/{client}"));
        // The NavigationManager is returned so callers can check where the folder details
        // navigate.
        return nav;
    }

    [Fact]
    public async Task The_administrator_gives_a_collaborator_a_folder_by_moving_it_and_the_folder_lists_show_it()
    {
        using var ctx = new PortalTestContext(factory);
        await ctx.SignInAsync(Administrator);
        await ctx.WaitTiersLoadedAsync();

        // CollabFolderAssign receives the collaborator's email as the cascading value named Email,
        // with IsOwnCollabs set to true.
        var page = ctx.Render(b =>
        {
            b.OpenComponent<CascadingValue<string>>(0);
            b.AddAttribute(1, "Name", "Email");
            b.AddAttribute(2, "Value", Collaborator);
            b.AddAttribute(3, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenComponent<CollabFolderAssign>(0);
                c.AddAttribute(1, "IsOwnCollabs", true);
                c.CloseComponent();
            }));
            b.CloseComponent();
        });
        // The licence select fills asynchronously, so licence 500301 has to be offered before it
        // can be chosen.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("#CompanyLicenses option"), o => o.GetAttribute("value") == "500301"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("#CompanyLicenses").Change("500301"));
        // Once the licence is chosen, its folder named Paie cabinet shows in the first list.
        page.WaitForAssertion(() => Assert.Contains("Paie cabinet", page.FindAll(".DnDropList")[0].TextContent), TimeSpan.FromSeconds(10));

        // Clicking the item moves it to the second list; nothing is saved until SaveButton is
        // clicked.
        await page.InvokeAsync(() => page.FindAll(".DnDropList")[0].QuerySelectorAll("li").First(li => li.TextContent.Contains("Paie cabinet")).Click());
        page.WaitForAssertion(() => Assert.Contains("Paie cabinet", page.FindAll(".DnDropList")[1].TextContent));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "SaveButton").Click());

        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                // Folder 7002 is the folder that was moved, and its ContactEmails gains the
                // collaborator once the save reaches the server.
                Assert.Contains(Collaborator, Store.SaasFolders.Single(f => f.Id == 7002).ContactEmails);
            }
        }, TimeSpan.FromSeconds(10));
        // Reads the collaborator's folders back through the folder service, first page of 10 with
        // no sort and no filter, so both the folder held before and the one just moved are listed.
        var folders = await ctx.Services.GetRequiredService<Discovery.BusinessLogic.Services.Saas.ISaasFolderService>()
            .GetFoldersByContact(Collaborator, true, new PaginateQuery(0, 10, new List<SortParameter>(), new List<Field>()));
        // Order sorts the names so the result does not depend on the service's order.
        Assert.Equal(["Compta 2025", "Paie cabinet"], folders.Datas!.Select(f => f.FolderName).Order());
    }

    [Fact]
    public async Task The_expert_gives_a_collaborator_his_own_folder_from_its_attribution_page()
    {
        using var ctx = new PortalTestContext(factory);
        ctx.AddPolicies("CheckTiersIsSaasExpertOrSaasRvd");
        await ctx.SignInAsync("marc.leroy@cabinet-leroy.test");
        await ctx.WaitTiersLoadedAsync();

        // FolderCollabAssign works from the folder's side: FolderId is passed as a string,
        // IsClientFolder is false and IsOwnCollabs is true.
        var page = ctx.Render<FolderCollabAssign>(p => p.Add(c => c.FolderId, "7002").Add(c => c.IsClientFolder, false).Add(c => c.IsOwnCollabs, true));
        // The administrator starts in the second list (index 1) and moves to the third (index 2)
        // when clicked.
        page.WaitForAssertion(() => Assert.Contains("thomas.girard@cabinet-leroy.test", page.FindAll(".DnDropList")[1].TextContent), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.FindAll(".DnDropList")[1].QuerySelectorAll("li").First(li => li.TextContent.Contains("thomas.girard")).Click());
        page.WaitForAssertion(() => Assert.Contains("thomas.girard@cabinet-leroy.test", page.FindAll(".DnDropList")[2].TextContent));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "SaveButton").Click());

        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                // Folder 7002's ContactEmails gains the administrator's email after the save.
                Assert.Contains("thomas.girard@cabinet-leroy.test", Store.SaasFolders.Single(f => f.Id == 7002).ContactEmails);
            }
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_expert_opens_a_client_folders_access_page_and_takes_a_collaborator_whose_seat_comes_from_the_folder_alone_back_to_the_no_licence_list()
    {
        using var ctx = new PortalTestContext(factory);
        // The collaborator is put on folder 7006 first, so that folder becomes the only source of
        // its seat; this change stays in the shared store for later tests in the class.
        lock (Store.Sync)
        {
            Store.SaasFolders.Single(f => f.Id == 7006).ContactEmails = [Collaborator];
        }
        var nav = await OpenClientFolderAsync(ctx, "marc.leroy@cabinet-leroy.test", "SAD001", 7006);

        // The expert-managed folder opens on the expert's own collaborators, with the access page's button.
        var details = ctx.Render<FolderDetails>(p => p.Add(c => c.FolderId, "7006").Add(c => c.PcfCodeClient, "SAD001").Add(c => c.IsClientFolder, true).Add(c => c.SetParam, (Action<bool>)(_ => { })));
        // The folder's table lists the collaborator once its data loads.
        details.WaitForAssertion(() => Assert.Contains(Collaborator, details.Find("table").TextContent), TimeSpan.FromSeconds(20));
        // FolderAccess navigates relative to the URL set by OpenClientFolderAsync, appending
        // /attribution.
        await details.InvokeAsync(() => details.FindAll("button").First(b => b.TextContent.Contains("FolderAccess")).Click());
        Assert.EndsWith("/detail-client/SAD001/dossier/7006/attribution", nav.Uri);

        // The attribution page is rendered directly with the folder id and the client's code.
        var page = ctx.Render<FolderCollabAssign>(p => p.Add(c => c.FolderId, "7006").Add(c => c.IsClientFolder, true).Add(c => c.ClientPcfCode, "SAD001"));
        // The collaborator starts in the third list, the folder's holders.
        page.WaitForAssertion(() => Assert.Contains(Collaborator, page.FindAll(".DnDropList")[2].TextContent), TimeSpan.FromSeconds(10));

        // Moving the collaborator to the second list, the no-licence list, takes away the seat,
        // because this folder was its only source.
        await page.InvokeAsync(() => page.FindAll(".DnDropList")[2].QuerySelectorAll("li").First(li => li.TextContent.Contains(Collaborator)).Click());
        page.WaitForAssertion(() => Assert.Contains(Collaborator, page.FindAll(".DnDropList")[1].TextContent));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "SaveButton").Click());

        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                // After the save, folder 7006 has no contacts left.
                Assert.Empty(Store.SaasFolders.Single(f => f.Id == 7006).ContactEmails);
            }
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task An_expert_with_no_seat_holder_gives_a_seat_from_an_empty_client_folder_and_the_folder_offers_its_access_page()
    {
        // Its own server: every seat of the expert is taken back first.
        using var server = new WebApplicationFactory<Program>();
        // This store belongs to the private server, not to the class fixture, so emptying it
        // affects no other test.
        var store = server.Services.GetRequiredService<DataStore>();
        lock (store.Sync)
        {
            // Clearing EXP001's seats and folder 7006's contacts leaves the expert with no seat
            // holder and an empty client folder.
            store.SeatsOf("EXP001").Emails.Clear();
            store.SaasFolders.Single(f => f.Id == 7006).ContactEmails.Clear();
        }
        // The context is built on the private server, so every call it makes reaches the cleared
        // store.
        using var ctx = new PortalTestContext(server);
        await OpenClientFolderAsync(ctx, "marc.leroy@cabinet-leroy.test", "SAD001", 7006);

        // Assigned by the reference capture below, so the dialog's callback can close the manage
        // dialog on the rendered FolderDetails.
        FolderDetails? details = null;
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<FolderDetails>(1);
            b.AddAttribute(2, "FolderId", "7006");
            b.AddAttribute(3, "PcfCodeClient", "SAD001");
            b.AddAttribute(4, "IsClientFolder", true);
            b.AddAttribute(5, "SetParam", (Action<bool>)(_ => { }));
            // ManagedUserTemplate is the dialog body FolderDetails opens for managing
            // collaborators; here it holds a SaasCollaboratorAssign whose UserManaged callback
            // closes that dialog.
            b.AddAttribute(6, "ManagedUserTemplate", (RenderFragment<IModalOptions>)(_ => m =>
            {
                m.OpenComponent<SaasCollaboratorAssign>(0);
                m.AddAttribute(1, "UserManaged", EventCallback.Factory.Create(this, () => details!.CloseManageCollaborators()));
                m.CloseComponent();
            }));
            // The capture runs at render, before any click can fire UserManaged, so details is set
            // by the time the callback reads it.
            b.AddComponentReferenceCapture(7, c => details = (FolderDetails)c);
            b.CloseComponent();
        });
        // With no seat holder the grid keeps asking again (and redraws its empty state) until one is given.
        for (var tries = 0; !page.FindAll(".modal-bg.visible").Any(); tries++)
        {
            // Each pass waits for the button and clicks it only if it is still there:
            // FirstOrDefault with ?. skips the click when the grid has redrawn and removed the
            // button in between.
            page.WaitForAssertion(() => Assert.Contains(page.FindAll("button"), b => b.TextContent.Contains("NoSaasCollabButton")), TimeSpan.FromSeconds(20));
            await page.InvokeAsync(() => page.FindAll("button").FirstOrDefault(b => b.TextContent.Contains("NoSaasCollabButton"))?.Click());
            // Caps the loop: passes with tries 0 to 4 may retry, and a sixth pass fails the test
            // instead of spinning.
            Assert.True(tries < 5);
        }
        // The dialog's first list offers the expert as a seat holder.
        page.WaitForAssertion(() => Assert.Contains("marc.leroy@cabinet-leroy.test", page.FindAll(".modal-bg.visible .DnDropList")[0].TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible .DnDropList")[0].QuerySelectorAll("li").First(li => li.TextContent.Contains("marc.leroy")).Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible button"), b => b.TextContent == "Validate"));
        // Validate sends the seat assignment.
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "Validate").Click());

        page.WaitForAssertion(() =>
        {
            lock (store.Sync)
            {
                // The expert's seats now hold exactly the expert's email, and in the same wait the
                // folder details must offer FolderAccess.
                Assert.Equal(["marc.leroy@cabinet-leroy.test"], store.SeatsOf("EXP001").Emails);
            }
            Assert.Contains(page.FindAll("button"), b => b.TextContent.Contains("FolderAccess"));
        }, TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task The_collaborator_list_finds_a_collaborator_by_the_start_of_his_last_name()
    {
        using var ctx = new PortalTestContext(factory);
        ctx.AddPolicies("CheckTiersIsSaasExpert", "CheckTiersIsSaasExpertOrSaasRvd");
        await ctx.SignInAsync("marc.leroy@cabinet-leroy.test");
        await ctx.WaitTiersLoadedAsync();

        // The list renders unfiltered first, so the collaborator has to show before the search is
        // typed.
        var page = ctx.Render<SaasCollaboratorList>();
        page.WaitForAssertion(() => Assert.Contains(Collaborator, page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        // Input raises oninput, so the search runs as the text is typed; "ler" is the start of the
        // expert's last name and not of the collaborator's.
        await page.InvokeAsync(() => page.Find("input[placeholder=LastName_Search]").Input("ler"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("marc.leroy@cabinet-leroy.test", page.Find("table").TextContent);
            // Both checks sit in one wait, so they must pass together on the same filtered render.
            Assert.DoesNotContain(Collaborator, page.Find("table").TextContent);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_collaborators_details_list_his_own_then_his_client_folders_and_lead_to_their_assignment()
    {
        using var ctx = new PortalTestContext(factory);
        ctx.AddPolicies("CheckTiersIsSaasExpert", "CheckTiersIsAutonomousOrRvdSaasClient", "CheckTiersIsSaasAdministratedOrMixteClient", "CheckTiersIsSaasExpertOrSaasRvd",
            "CheckUserIsNotAdministratedSaasClient");
        await ctx.SignInAsync(Administrator);
        await ctx.WaitTiersLoadedAsync();
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // The breadcrumb's last entry is the collaborators tab, the page this details view is
        // reached from.
        ctx.Services.GetRequiredService<INavigationService>().Breadcrumb.Add(new BreadcrumbNode("Console", "/administration-logiciels/mes-collaborateurs"));

        // The details view receives the collaborator's email as the cascading value named Email.
        var page = ctx.Render(b =>
        {
            b.OpenComponent<CascadingValue<string>>(0);
            b.AddAttribute(1, "Name", "Email");
            b.AddAttribute(2, "Value", Collaborator);
            b.AddAttribute(3, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenComponent<SaasCollaboratorDetails>(0);
                c.AddAttribute(1, "SetParam", (Action<bool>)(_ => { }));
                c.CloseComponent();
            }));
            b.CloseComponent();
        });
        // The first tab lists the collaborator's own folders, so a client folder must not appear
        // there.
        page.WaitForAssertion(() => Assert.Contains("Compta 2025", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Pharmacie stocks", page.Find("table").TextContent);

        // The clientFolders tab replaces the table with the client folders alone.
        await page.InvokeAsync(() => page.FindAll(".tabs button").First(b => b.TextContent.Contains("clientFolders")).Click());
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Pharmacie stocks", page.Find("table").TextContent);
            Assert.DoesNotContain("Compta 2025", page.Find("table").TextContent);
        }, TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("FolderAccess")).Click());
        // FolderAccess leads to the collaborator's attribution page, addressed by the email in the
        // URL.
        Assert.EndsWith($"/detail-collaborateur/{Collaborator}/attribution", nav.Uri);
    }

    [Fact]
    public async Task The_reseller_ends_a_client_collaborators_session_from_the_folder_details()
    {
        using var ctx = new PortalTestContext(factory);
        // The reseller opens client SAU001's folder 7004 through the shared helper.
        await OpenClientFolderAsync(ctx, Rvd, "SAU001", 7004);

        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<FolderDetails>(1);
            b.AddAttribute(2, "FolderId", "7004");
            b.AddAttribute(3, "PcfCodeClient", "SAU001");
            b.AddAttribute(4, "IsClientFolder", true);
            b.AddAttribute(5, "SetParam", (Action<bool>)(_ => { }));
            // The session template is reduced to plain text; the test only needs the confirming
            // dialog's Validate button.
            b.AddAttribute(6, "KillCitrixSessionTemplate", (RenderFragment<IModalOptions>)(_ => m => m.AddContent(0, "KillCitrixSession")));
            b.CloseComponent();
        });
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Fleurs gestion", page.Markup);
            Assert.Contains("emma.moreau@fleurs-moreau.test", page.Find("table").TextContent);
        }, TimeSpan.FromSeconds(20));

        // The logout icon's parent element is the element that takes the click; the first one in
        // the table body is used.
        await page.InvokeAsync(() => page.Find("tbody [aria-label=Logout]").ParentElement!.Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible button"), b => b.TextContent == "Validate"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "Validate").Click());

        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                // The ended session is recorded with both the session's user and the reseller who
                // asked for it.
                Assert.Contains(Store.Data.CitrixKills, k => k.Email == "emma.moreau@fleurs-moreau.test" && k.By == Rvd);
            }
        }, TimeSpan.FromSeconds(10));
    }
}
