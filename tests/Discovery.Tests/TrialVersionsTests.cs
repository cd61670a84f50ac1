using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.Client.Pages;
using Discovery.Dto.Saas;
using Discovery.Dto.TrialVersions;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Trial versions (issue 21): the online trials page as a client uses it, then the server rules it
/// rests on (own tier and own folders only, one trial per article, an end date nothing extends).
/// </summary>
public class TrialVersionsTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Client = "claire.martin@boulangerie-martin.test";
    private const string Colleague = "paul.martin@boulangerie-martin.test";
    private const string Prospect = "lucie.durand@atelier-durand.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_page_lists_the_trials_and_creates_one_after_refusing_an_empty_form()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Client);
        await ctx.WaitTiersLoadedAsync();

        var page = ctx.Render<TrialVersions>(p => p.Add(x => x.Page, "saas"));
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Essai compta", page.Markup);
            Assert.Contains("Essai paie", page.Markup);
        }, TimeSpan.FromSeconds(10));

        page.FindAll("button").First(b => b.TextContent.Contains("CreateFolder")).Click();
        var confirm = () => page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Confirm"));
        confirm().Click();
        page.WaitForAssertion(() => Assert.Contains("FieldFolderNameMandatory", page.Markup), TimeSpan.FromSeconds(5));

        page.WaitForAssertion(() => page.FindAll(".datalist .option").First(o => o.TextContent == "Immobilisations en ligne").MouseDown());
        page.WaitForAssertion(() => Assert.False(page.Find("#FolderFieldName").HasAttribute("disabled")));
        page.Find("#FolderFieldName").Change("Essai immo");
        confirm().Click();

        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tr.datagrid-row"), r => r.TextContent.Contains("Essai immo")), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            var folder = Store.TrialFoldersOf("CLI001").Single(f => f.Folder.FolderName == "Essai immo").Folder;
            Assert.Equal(("SAAS-IMM50", Client), (folder.ArticleCode, folder.AttachedContactEmail));
            Assert.Equal(folder.StartDateUtc.AddDays(DataStore.TrialDays), folder.EndDateUtc);
        }
    }

    [Fact]
    public async Task A_tier_tries_each_article_once_and_only_its_users_see_and_delete_their_own_trials()
    {
        using var prospect = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Prospect)).AccessToken);
        using var colleague = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Colleague)).AccessToken);
        SaasDemoCreateArticleDto Create(string article, string name) => new() { ArticleCode = article, FolderName = name, PcfCode = "PRO001" };
        async Task<SaasDemoArticleAvailableDto[]> Available(string query = "")
            => (await prospect.GetFromJsonAsync<SaasDemoArticleAvailableDto[]>("api/v1/trialVersions/saasDemoArticles/available/PRO001" + query))!;

        // Another tier's list and folders are out of reach.
        Assert.Equal(HttpStatusCode.Forbidden, (await colleague.GetAsync("api/v1/trialVersions/PRO001/online")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await colleague.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-GES50", "Intrus"))).StatusCode);
        Assert.DoesNotContain(await Available(), a => a.ArtCode == "SAAS-ACC50");
        Assert.All(await Available("?countryCode=ES"), a => Assert.Equal("ES", a.CountryCode));

        // A name is needed and free; the article is one the tier never tried.
        Assert.Equal(HttpStatusCode.BadRequest, (await prospect.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-GES50", " "))).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await prospect.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-ACC50", "Encore"))).StatusCode);
        Assert.True(await (await prospect.PostAsJsonAsync("api/v1/saas/folders/exist", new DiscoveryFilteredSaasDossierDto { PcfCode = "PRO001", FolderLabel = "mon essai" })).Content.ReadFromJsonAsync<bool>());
        Assert.Equal(HttpStatusCode.Conflict, (await prospect.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-GES50", "Mon essai"))).StatusCode);
        var created = await (await prospect.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-GES50", "Essai gestion"))).Content.ReadFromJsonAsync<TrialVersionsOnLineDto>();
        Assert.Equal(created!.StartDateUtc.AddDays(DataStore.TrialDays), created.EndDateUtc);

        var page = await prospect.GetFromJsonAsync<PaginatedResponse<TrialVersionsOnLineDto>>("api/v1/trialVersions/PRO001/online?skip=0&take=1&sortParameters%5B0%5D.propertyName=StartDateUtc&sortParameters%5B0%5D.direction=Descending");
        Assert.Equal((2, "Essai gestion"), (page!.TotalItems, page.Datas.Single().FolderName));

        // Deleting is all or nothing, of one's own folders; a deleted trial's article is not offered again.
        var delete = (string email, params int[] ids) => new HttpRequestMessage(HttpMethod.Delete, $"api/v1/trialVersions/PRO001/online/{Uri.EscapeDataString(email)}") { Content = JsonContent.Create(ids) };
        Assert.Equal(HttpStatusCode.NotFound, (await prospect.SendAsync(delete(Prospect, created.FolderId, 9001))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await prospect.SendAsync(delete(Colleague, created.FolderId))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await prospect.SendAsync(delete(Prospect, created.FolderId, 9004))).StatusCode);
        lock (Store.Sync) Assert.Empty(Store.TrialFoldersOf("PRO001"));
        Assert.DoesNotContain(await Available(), a => a.ArtCode is "SAAS-GES50" or "SAAS-ACC50");
        Assert.Equal(HttpStatusCode.Conflict, (await prospect.PostAsJsonAsync("api/v1/trialVersions/online", Create("SAAS-GES50", "Essai gestion"))).StatusCode);
    }
}
