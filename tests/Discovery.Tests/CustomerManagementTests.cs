/*
 * Tests the partner customer list. A reseller ticks rows, blocks new-version downloads for them
 * and asks to detach one customer, and the list's policy is checked for each kind of account. The
 * page is rendered with bUnit beside a ModalList and the test waits on the server-backed grid. The
 * server's DataStore is then read under Store.Sync to see the locks and tickets the actions
 * produced.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto.CustomerManagement;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Customer list: the reseller blocks software updates of selected customers and asks to detach
/// one (after a forgotten reason); only partners may open the list.
/// </summary>
public class CustomerManagementTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Sign-in emails of the two partner accounts allowed to open the list.
    /// </summary>
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Reseller = "julien.petit@informatique-petit.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_reseller_blocks_updates_of_selected_customers_and_asks_to_detach_one()
    {
        // Unlike the detail tests, no shell policies are added; the list renders without them.
        using var ctx = new PortalTestContext(factory);
        await ctx.SignInAsync(Reseller);
        await ctx.WaitTiersLoadedAsync();
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<CustomerManagement>(1);
            b.CloseComponent();
        });
        // The reseller's list shows four customers once loaded.
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll("tr.datagrid-row").Count), TimeSpan.FromSeconds(10));
        Assert.Contains("Quincaillerie Dumas", page.Find("#customer-management-data-grid").TextContent);

        // Block: Boulangerie Martin and Quincaillerie Dumas (rows 1 and 4, by company name).
        await page.InvokeAsync(() => Row(page, "Boulangerie Martin").QuerySelector("td.datagrid-select input")!.Change(true));
        await page.InvokeAsync(() => Row(page, "Quincaillerie Dumas").QuerySelector("td.datagrid-select input")!.Change(true));
        // The action header counts the selected rows, so it reads 2 once both boxes are ticked.
        page.WaitForAssertion(() => Assert.Contains("ActionHeader (2)", page.Find(".sub-header .datalist-container button").TextContent));
        await page.InvokeAsync(() => page.Find(".sub-header .datalist .option[value=BlockUpdate]").Click());
        page.WaitForAssertion(() => Assert.Contains("SoftwareDownloadProhibitionModalText", page.Find(".modal-bg.visible").TextContent));
        // Confirming locks every licence of both selected customers; across all customers in the
        // store the sorted locked set must be exactly 500101, 520001 and 520002.
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("SoftwareDownloadProhibitionModalConfirmTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            var locked = Store.Customers.SelectMany(c => c.Licences).Where(l => l.HasNewVersionDownloadLock).Select(l => l.LicenceNumber);
            Assert.Equal([500101, 520001, 520002], locked.Order());
        }

        // Detach Quincaillerie Dumas: without a reason the modal stays open, with one a ticket is filed.
        await page.InvokeAsync(() => Row(page, "Boulangerie Martin").QuerySelector("td.datagrid-select input")!.Change(false));
        page.WaitForElement(".sub-header .datalist .option[value=Unlink]");
        await page.InvokeAsync(() => page.Find(".sub-header .datalist .option[value=Unlink]").Click());
        // Picks the only visible dialog that has the detach inputs, since another dialog may still
        // be visible; Single fails until exactly one is shown.
        AngleSharp.Dom.IElement Detach() => page.FindAll(".modal-bg.visible").Single(m => m.QuerySelector(".dcmc-inputs") is not null);
        page.WaitForAssertion(() => Detach());
        await page.InvokeAsync(() => Detach().QuerySelectorAll("button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("FieldReasonMandatory", Detach().TextContent));
        // The selector matches the reason field whether the form renders it as a textarea or an
        // input.
        await page.InvokeAsync(() => Detach().QuerySelector(".dcmc-inputs textarea, .dcmc-inputs input")!.Change("Le client change de revendeur"));
        await page.InvokeAsync(() => Detach().QuerySelectorAll("button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("DetachCustomerRequestSentTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The ticket's subject mentions the detach, and its body names the customer code with
            // the company.
            Assert.Contains(Store.Data.Tickets, t => t.Field("Subject")!.Contains("détachement") && t.Ticket.ToString().Contains("RVC001 - Quincaillerie Dumas"));
        }
    }

    [Fact]
    public async Task Only_experts_and_resellers_may_open_the_list()
    {
        // Each pair is an account and whether the policy should allow it: the two partners are
        // allowed, the two other accounts are refused.
        foreach (var (email, allowed) in new[] { (Expert, true), (Reseller, true), ("claire.martin@boulangerie-martin.test", false), ("lucie.durand@atelier-durand.test", false) })
        {
            // A new context for each account so that one sign-in never carries over to the next;
            // using disposes it at the end of each pass.
            using var ctx = new PortalTestContext(factory);
            ctx.AddPolicies("CustomerManagementPolicy");
            await ctx.SignInAsync(email);
            await ctx.WaitTiersLoadedAsync();
            Assert.Equal(allowed, await ctx.IsAllowedAsync("CustomerManagementPolicy"));
        }
    }

    /// <summary>
    /// First grid row whose text contains text; First throws if no row matches.
    /// </summary>
    private static AngleSharp.Dom.IElement Row(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string text)
        => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains(text));
}
