using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Saas;
using Discovery.Client.Pages;
using Discovery.Dto.Saas;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// SaaS launcher (issue 16): a user's folders as the page shows them (filter, reset, favourites,
/// launch), then the server rules the launcher rests on.
/// </summary>
public class SaasLauncherTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Emma = "emma.moreau@fleurs-moreau.test";
    private const string Marc = "marc.leroy@cabinet-leroy.test";
    private const string Hugo = "hugo.lambert@garage-lambert.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_user_filters_their_folders_marks_favourites_and_launches_one()
    {
        using var ctx = new PortalTestContext(factory);
        await ctx.SignInAsync(Emma);
        await ctx.WaitTiersLoadedAsync();

        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<SaasLauncher>(1);
            b.CloseComponent();
        });
        IReadOnlyList<string> Rows() => page.FindAll("tr.datagrid-row").Select(r => r.TextContent).ToList();
        page.WaitForAssertion(() => Assert.Equal(3, Rows().Count(r => r.Contains("Fleurs"))), TimeSpan.FromSeconds(10));

        // Filter on the folder name, then reset.
        await page.InvokeAsync(() => page.Find("tr.datagrid-filter-row input").Change("compta"));
        page.WaitForAssertion(() => Assert.Contains("Fleurs compta", Assert.Single(Rows())), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("button.cancel-filter").Click());
        page.WaitForAssertion(() => Assert.Equal(3, Rows().Count), TimeSpan.FromSeconds(10));

        // Launch: the row's onclick hands this model to JS, which asks CanLaunchFolderAsync before opening the window.
        var launcher = page.FindComponent<MyFoldersLauncher>().Instance;
        var row = page.FindAll("tr.datagrid-row [onclick]").First(e => e.TextContent.Contains("Fleurs compta")).GetAttribute("onclick")!;
        var folder = JsonSerializer.Deserialize<SaasFolderModel>(row["SaasLaunchOpenFolder(".Length..^1])!;
        Assert.True(await page.InvokeAsync(() => launcher.CanLaunchFolderAsync(folder)));
        lock (Store.Sync)
        {
            Assert.NotNull(Store.LastSaasLaunch(Emma, 7003));
        }

        // A folder that is not hers is refused with the error popup; a window the browser blocks gets its own (each answers once closed).
        folder.FolderId = 7005;
        var refused = page.InvokeAsync(() => launcher.CanLaunchFolderAsync(folder));
        page.WaitForAssertion(() => Assert.Contains("FolderOpenSystemErrorTitle", page.Find(".modal-bg.visible").TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "PopupClose").Click());
        Assert.False(await refused);
        var blocked = page.InvokeAsync(() => launcher.PopupBlockerMessageAsync(folder));
        page.WaitForAssertion(() => Assert.Contains("PopupBlocker", page.Find(".modal-bg.visible").TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "PopupClose").Click());
        await blocked.WaitAsync(TimeSpan.FromSeconds(10));

        // Unmark the seeded favourite, mark another (highlighted with a message until the timer clears it).
        AngleSharp.Dom.IElement Star(string name) => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains(name)).QuerySelector(".grid-btns .material-icons")!;
        await page.InvokeAsync(() => Star("Fleurs gestion").Click());
        page.WaitForAssertion(() => { lock (Store.Sync) { Assert.False(Store.IsSaasFavorite(Emma, 7004)); } }, TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => Star("Fleurs compta").Click());
        page.WaitForAssertion(() => Assert.Contains("NewFavorite", page.Markup), TimeSpan.FromSeconds(10));
        // That timer calls StateHasChanged from its own thread, as the browser's single thread allows and bUnit does not: stop it.
        await page.InvokeAsync(launcher.Dispose);
        lock (Store.Sync)
        {
            Assert.True(Store.IsSaasFavorite(Emma, 7003));
        }

        // A new folder is made on the console's folder page.
        await page.InvokeAsync(() => page.Find("#Saas_MyFoldersLauncher_CreateFolder").Click());
        Assert.EndsWith(PageUrls.Myfolders, ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Folders_favourites_and_launches_keep_to_the_users_own_assigned_folders()
    {
        using var marc = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Marc)).AccessToken);
        using var hugo = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Hugo)).AccessToken);
        async Task<List<DiscoveryFilteredSaasDossierDto>> Folders(HttpClient client, string email, string query = "")
            => (await client.GetFromJsonAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>($"api/v1/saas/{email}/folders{query}"))!.Datas.ToList();

        // Only one's own list; a folder assigned in the console shows in it; the licence filter is "License".
        Assert.Equal(HttpStatusCode.Forbidden, (await hugo.GetAsync($"api/v1/saas/{Marc}/folders")).StatusCode);
        Assert.Equal(["Garage compta"], (await Folders(hugo, Hugo)).Select(f => f.FolderLabel));
        lock (Store.Sync)
        {
            Store.SaasFolders.First(f => f.Id == 7006).ContactEmails.Add(Hugo);
        }
        Assert.Equal(2, (await Folders(hugo, Hugo)).Count);
        var byLicence = new PaginateQuery(0, 10, new List<SortParameter>(), new List<Field> { new("License", Condition.Contains, "5003") });
        Assert.All(await Folders(marc, Marc, "".AppendQueryToUrl(byLicence, addIndexation: true)), f => Assert.Equal("500301", f.LicenceNumber));

        // Favourites: one's own login and folders only, five at most.
        Assert.Equal(HttpStatusCode.Forbidden, (await hugo.PostAsync($"api/v1/saas/{Marc}/favorite/7001", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await hugo.PostAsync($"api/v1/saas/{Hugo}/favorite/7001", null)).StatusCode);
        lock (Store.Sync)
        {
            for (var id = 7101; id <= 7104; id++)
            {
                Store.SaasFolders.Add(new StoredSaasFolder { Id = id, Name = $"Essai {id}", PcfCode = "EXP001", LicenceNumber = 500301, ContactEmails = [Marc] });
                Store.SetSaasFavorite(Marc, id, true);
            }
        }
        Assert.Equal(HttpStatusCode.Conflict, (await marc.PostAsync($"api/v1/saas/{Marc}/favorite/7001", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await marc.DeleteAsync($"api/v1/saas/{Marc}/favorite/7101")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await marc.PostAsync($"api/v1/saas/{Marc}/favorite/7001", null)).StatusCode);

        // Launch: not for another's e-mail, nor a folder on a licence that has run out.
        var open = new DiscoverySaasDossierDto { DosId = 7005 };
        Assert.Equal(HttpStatusCode.Forbidden, (await marc.PostAsJsonAsync($"api/v1/saas/{Hugo}/OpenSoftwareByInfos", open)).StatusCode);
        lock (Store.Sync)
        {
            Store.FindLicence(500601)!.Value.Licence.LicencesServices.ForEach(s => s.ServFin = DateTime.Now.AddDays(-1));
        }
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await hugo.PostAsJsonAsync($"api/v1/saas/{Hugo}/OpenSoftwareByInfos", open)).StatusCode);
    }
}
