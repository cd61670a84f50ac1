using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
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
/// SaaS console, clients and folders (issue 14): an expert's client folders as the page shows them
/// (delete one), then the server rules the folder lists, creation and deletion rest on.
/// </summary>
public class SaasConsoleFoldersTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Rvd = "julien.petit@informatique-petit.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_expert_sees_a_clients_folders_and_deletes_one()
    {
        using var ctx = new PortalTestContext(factory);
        ctx.AddPolicies("CheckTiersIsSaasRvd");
        await ctx.SignInAsync(Expert);
        await ctx.WaitTiersLoadedAsync();

        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<ClientFoldersList>(1);
            b.AddAttribute(2, "PcfCodeClient", "SAD001");
            b.AddAttribute(3, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)(_ => m => m.AddContent(0, "DeleteFolderTemplate")));
            b.CloseComponent();
        });
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Garage Lambert", page.Markup);
            Assert.Contains("Garage compta", page.Find("table").TextContent);
            Assert.Contains("Garage paie", page.Find("table").TextContent);
        }, TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains("Garage paie")).QuerySelector("[aria-label=Delete]")!.ParentElement!.Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible button"), b => b.TextContent == "Validate"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "Validate").Click());

        page.WaitForAssertion(() => Assert.DoesNotContain("Garage paie", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.DoesNotContain(Store.SaasFolders, f => f.Name == "Garage paie");
            Assert.Contains(Store.SaasFolders, f => f.Name == "Garage compta");
        }
    }

    [Fact]
    public async Task Folders_are_created_deleted_and_listed_only_by_their_tier_or_its_manager_within_the_licence_limit()
    {
        var (expertToken, _) = await ServerSignIn.SignInAsync(factory, Expert);
        var (rvdToken, _) = await ServerSignIn.SignInAsync(factory, Rvd);
        using var expert = ServerSignIn.ApiClient(factory, expertToken);
        using var rvd = ServerSignIn.ApiClient(factory, rvdToken);
        DiscoverySaasCreateDosDto Create(string label, string pcfCode = "SMI001", int licence = 500701)
            => new() { Label = label, PcfCode = pcfCode, LicenceNumero = licence, ArticleCode = "CLI-SAAS" };

        // The mixed client's licence takes a third folder (the expert's), then is full.
        Assert.Equal(HttpStatusCode.BadRequest, (await expert.PostAsJsonAsync("api/v1/saas/folders/create", Create(" "))).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await expert.PostAsJsonAsync("api/v1/saas/folders/create", Create("pharmacie STOCKS"))).StatusCode);
        Assert.False(await expert.GetFromJsonAsync<bool>("api/v1/saas/folders/available/SMI001/500701"));
        Assert.Equal(HttpStatusCode.OK, (await expert.PostAsJsonAsync("api/v1/saas/folders/create", Create("Pharmacie paie"))).StatusCode);
        Assert.True(await expert.GetFromJsonAsync<bool>("api/v1/saas/folders/available/SMI001/500701"));
        Assert.Equal(HttpStatusCode.Conflict, (await expert.PostAsJsonAsync("api/v1/saas/folders/create", Create("Pharmacie caisse"))).StatusCode);
        var exists = await expert.PostAsJsonAsync("api/v1/saas/folders/exist", new DiscoveryFilteredSaasDossierDto { PcfCode = "SMI001", FolderLabel = "Pharmacie paie" });
        Assert.True(await exists.Content.ReadFromJsonAsync<bool>());
        lock (Store.Sync)
        {
            var created = Store.SaasFolders.Single(f => f.Name == "Pharmacie paie");
            Assert.Equal("P", created.LicUse);
            Assert.Equal([Expert], created.ContactEmails);
        }

        // A reseller reaches neither an expert's client nor its folders.
        Assert.Equal(HttpStatusCode.Forbidden, (await rvd.PostAsJsonAsync("api/v1/saas/folders/create", Create("Autre"))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await rvd.GetAsync("api/v1/saas/ExpertAccessibleFolders/SMI001/x")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await rvd.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "api/v1/folder/delete/folders")
            { Content = JsonContent.Create(new DiscoverySaasDeleteDossiersDto { DosIds = [7008] }) })).StatusCode);
        lock (Store.Sync)
        {
            Assert.Contains(Store.SaasFolders, f => f.Id == 7008);
        }

        // The reseller lists and pages its client's licence folders.
        var page = await rvd.GetFromJsonAsync<Privivan.Common.Paginate.PaginatedResponse<DiscoveryFilteredSaasDossierDto>>("api/v1/saas/rvd/500501/folders/x?skip=1&take=1");
        Assert.Equal(2, page!.TotalItems);
        Assert.Single(page.Datas!);
    }
}
