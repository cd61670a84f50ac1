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
/// SaaS launcher: a user's folders as the page shows them (filter, reset, favourites, launch).
/// </summary>
public class SaasLauncherTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Emma = "emma.moreau@fleurs-moreau.test";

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
}
