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
/// Customer list (issue 17): the reseller blocks software updates of selected customers and asks
/// to detach one (after a forgotten reason); then the server rules the list rests on.
/// </summary>
public class CustomerManagementTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Reseller = "julien.petit@informatique-petit.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_reseller_blocks_updates_of_selected_customers_and_asks_to_detach_one()
    {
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
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll("tr.datagrid-row").Count), TimeSpan.FromSeconds(10));
        Assert.Contains("Quincaillerie Dumas", page.Find("#customer-management-data-grid").TextContent);

        // Block: Boulangerie Martin and Quincaillerie Dumas (rows 1 and 4, by company name).
        await page.InvokeAsync(() => Row(page, "Boulangerie Martin").QuerySelector("td.datagrid-select input")!.Change(true));
        await page.InvokeAsync(() => Row(page, "Quincaillerie Dumas").QuerySelector("td.datagrid-select input")!.Change(true));
        page.WaitForAssertion(() => Assert.Contains("ActionHeader (2)", page.Find(".sub-header .datalist-container button").TextContent));
        await page.InvokeAsync(() => page.Find(".sub-header .datalist .option[value=BlockUpdate]").Click());
        page.WaitForAssertion(() => Assert.Contains("SoftwareDownloadProhibitionModalText", page.Find(".modal-bg.visible").TextContent));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("SoftwareDownloadProhibitionModalConfirmTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            var locked = Store.Customers.SelectMany(c => c.Licences).Where(l => l.HasNewVersionDownloadLock).Select(l => l.LicenceNumber);
            Assert.Equal([500101, 520001, 520002], locked.Order());
        }

        // Detach Quincaillerie Dumas: without a reason the modal stays open, with one a ticket is filed.
        await page.InvokeAsync(() => Row(page, "Boulangerie Martin").QuerySelector("td.datagrid-select input")!.Change(false));
        await page.InvokeAsync(() => page.Find(".sub-header .datalist .option[value=Unlink]").Click());
        AngleSharp.Dom.IElement Detach() => page.FindAll(".modal-bg.visible").Single(m => m.QuerySelector(".dcmc-inputs") is not null);
        page.WaitForAssertion(() => Detach());
        await page.InvokeAsync(() => Detach().QuerySelectorAll("button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("FieldReasonMandatory", Detach().TextContent));
        await page.InvokeAsync(() => Detach().QuerySelector(".dcmc-inputs textarea, .dcmc-inputs input")!.Change("Le client change de revendeur"));
        await page.InvokeAsync(() => Detach().QuerySelectorAll("button").First(b => b.TextContent.Contains("ModalConfirm")).Click());
        page.WaitForAssertion(() => Assert.Contains("DetachCustomerRequestSentTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.Contains(Store.Data.Tickets, t => t.Field("Subject")!.Contains("détachement") && t.Ticket.ToString().Contains("RVC001 - Quincaillerie Dumas"));
        }
    }

    [Fact]
    public async Task The_list_filters_its_partners_customers_and_refuses_others()
    {
        using var expert = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Expert)).AccessToken);
        async Task<PaginatedResponse<CustomerManagementDto>> Page(int take, params Field[] fields)
            => (await (await expert.PostAsJsonAsync("api/v1/customerManagement/EXP001/True",
                new PaginateQuery(0, take, [new SortParameter("CompanyName", System.ComponentModel.ListSortDirection.Ascending)], fields.ToList()))).Content
                .ReadFromJsonAsync<PaginatedResponse<CustomerManagementDto>>())!;

        // Pages of the expert's own customers; a customer without licence has one empty licence row.
        var first = await Page(4);
        Assert.Equal(11, first.TotalItems);
        Assert.Equal(["Agence Robin", "Boucherie Chevalier", "Cabinet Dentaire Morel", "Café Girard"], first.Datas.Select(c => c.CompanyName));
        Assert.Null(Assert.Single(first.Datas.Single(c => c.PcfCode == "EXC002").Detail).Software);

        // Filters on any licence (contract type, functional level, licence number) and on renamed columns.
        Assert.Equal(["Agence Robin"], (await Page(10, new Field("ServiceId", Condition.Eq, new[] { "PREMIUM" }), new Field("FunctionalLevel", Condition.Eq, new[] { "ELITE" }))).Datas.Select(c => c.CompanyName));
        Assert.Equal(["Menuiserie Blanc"], (await Page(10, new Field("LicenceNumber", Condition.StartsWith, 510002))).Datas.Select(c => c.CompanyName));
        Assert.Equal(["Café Girard"], (await Page(10, new Field("CompanyZipCode", Condition.Contains, "75"))).Datas.Select(c => c.CompanyName));

        // Cards: without services, end of service; the export of chosen customers only.
        var cards = await expert.GetFromJsonAsync<CustomerManagementQuickAccessCardDto>("api/v1/customerManagement/quickAccessCards/EXP001/True");
        Assert.Equal(["EXC002", "EXC006"], cards!.CustomerWithoutServicesPcfCodes);
        Assert.Equal(["EXC001", "EXC003"], cards.EndOfServicePcfCodes);
        var csv = await expert.GetStringAsync("api/v1/customerManagement/EXP001/True/export?pcfCodes=EXC001,RVC001");
        Assert.Equal(3, csv.Trim().Split('\n').Length);
        Assert.DoesNotContain("RVC001", csv);

        // Another partner's list, or locks on licences that are not its customers', are refused.
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.PostAsJsonAsync("api/v1/customerManagement/RVD001/False", new PaginateQuery())).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v1/customerManagement/RVD001/False/export")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await expert.PostAsJsonAsync("api/v1/customerManagement/addSoftwareDownloadProhibition", new[] { 500101, 0 })).StatusCode);
    }

    [Fact]
    public async Task Only_experts_and_resellers_may_open_the_list()
    {
        foreach (var (email, allowed) in new[] { (Expert, true), (Reseller, true), ("claire.martin@boulangerie-martin.test", false), ("lucie.durand@atelier-durand.test", false) })
        {
            using var ctx = new PortalTestContext(factory);
            ctx.AddPolicies("CustomerManagementPolicy");
            await ctx.SignInAsync(email);
            await ctx.WaitTiersLoadedAsync();
            Assert.Equal(allowed, await ctx.IsAllowedAsync("CustomerManagementPolicy"));
        }
    }

    private static AngleSharp.Dom.IElement Row(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string text)
        => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains(text));
}
