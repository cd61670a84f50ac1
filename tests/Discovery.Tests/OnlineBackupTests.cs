using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto.OnlineBackup;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Online backup (issue 20): the backups page as a client's admin uses it, then the server rules it
/// rests on (own tier only, admins rename and delete, a name is needed, the history pages).
/// </summary>
public class OnlineBackupTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Admin = "claire.martin@boulangerie-martin.test";
    private const string Colleague = "paul.martin@boulangerie-martin.test";
    private const string Pharmacy = "lea.roux@pharmacie-roux.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_page_shows_the_backups_and_their_storage_renames_one_and_deletes_one()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(PageUrls.OnlineBackup);

        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<OnlineBackup>(1);
            b.AddAttribute(2, nameof(OnlineBackup.Page), "sauvegardes");
            b.CloseComponent();
        });
        var rows = () => page.FindAll("tr.datagrid-row");
        page.WaitForAssertion(() => Assert.Equal(5, rows().Count), TimeSpan.FromSeconds(10));
        // 8.5 Mo of 10 Mo and 2.5 Mo of 20 Mo.
        Assert.Equal(new[] { "88", "12" }, page.FindAll("progress").Select(p => p.GetAttribute("value")));

        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        page.Find(".modal-content input").Input("Clôture janvier 2025");
        page.Find(".modal-content input").Change("Clôture janvier 2025");
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Confirm")).Click();
        page.WaitForAssertion(() => Assert.Contains("Clôture janvier 2025", rows()[0].TextContent), TimeSpan.FromSeconds(10));
        // A blank name is refused: the dialog opened again shows the name kept.
        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        page.Find(".modal-content input").Input("");
        page.Find(".modal-content input").Change("");
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Confirm")).Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal-bg.visible")), TimeSpan.FromSeconds(10));
        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        Assert.Equal("Clôture janvier 2025", page.Find(".modal-content input").GetAttribute("value"));
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Cancel")).Click();

        rows()[4].QuerySelectorAll(".grid-btns .icon.clickable")[1].Click();
        page.WaitForAssertion(() => page.FindAll(".modal-bg.visible .modal-footer button").Last(b => b.TextContent == "Confirm").Click(), TimeSpan.FromSeconds(5));
        page.WaitForAssertion(() => Assert.Equal(4, rows().Count), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Equal("5", page.FindAll("progress")[1].GetAttribute("value")));

        lock (Store.Sync)
        {
            var backups = Store.OnlineBackupsOf("CLI001").Select(b => b.Backup).ToList();
            Assert.Equal("Clôture janvier 2025", backups.Single(b => b.Id == 1).CustomName);
            Assert.DoesNotContain(backups, b => b.Id == 5);
            Assert.Contains(Store.Data.OnlineBackupEvents, e => e.PcfCode == "CLI001" && e.BackupEvent == BackupEvent.DeleteBackup && e.Title == "Sauvegarde du 30/04/2025");
        }
    }

    [Fact]
    public async Task Only_the_tiers_admins_rename_download_and_delete_its_own_backups()
    {
        using var admin = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Admin)).AccessToken);
        using var colleague = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Colleague)).AccessToken);
        using var other = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Pharmacy)).AccessToken);
        OnlineBackupDto Backup(int id, string name) => new() { Id = id, CustomName = name };

        // Another tier's lists and backups are out of reach.
        Assert.Equal(HttpStatusCode.Forbidden, (await other.GetAsync("api/v1/OnlineBackup/CLI001")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await other.GetAsync("api/v1/OnlineBackup/CLI001/history")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync("api/v1/OnlineBackup/download/2")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsJsonAsync("api/v1/OnlineBackup/delete", new[] { 2, 6 })).StatusCode);

        // The download is the backup's bytes; a user who is not an admin reads but does not change.
        var bytes = await colleague.GetByteArrayAsync("api/v1/OnlineBackup/download/4");
        Assert.Equal(1048576, bytes.Length);
        Assert.Equal(HttpStatusCode.Forbidden, (await colleague.PutAsJsonAsync("api/v1/OnlineBackup", Backup(2, "Renommée"))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await colleague.PostAsync("api/v1/OnlineBackup/delete/2", null)).StatusCode);

        // A blank name is refused and the backup keeps its own (the service then answers false).
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("api/v1/OnlineBackup", Backup(2, " "))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("api/v1/OnlineBackup/delete", new[] { 2, 3 })).StatusCode);
        var sizes = await admin.GetFromJsonAsync<OnlineBackupFileSizeDto[]>("api/v1/OnlineBackup/CLI001/fileSizes");
        Assert.Equal(2621440, sizes!.Single(s => s.LicenceNumber == 500101).UsedSpace);

        // The history pages and filters on the event's name.
        var history = await admin.GetFromJsonAsync<PaginatedResponse<OnlineBackupHistoryDto>>(
            "api/v1/OnlineBackup/CLI001/history?skip=0&take=10&sortParameters.propertyName=EventDateTimeUtc&sortParameters.direction=Descending");
        Assert.Equal((10, (int)BackupEvent.DeleteBackup), (history!.Datas.Count(), history.Datas.First().BackupEvent));
        Assert.True(history.TotalItems > 12);
        var inits = await admin.GetFromJsonAsync<PaginatedResponse<OnlineBackupHistoryDto>>(
            "api/v1/OnlineBackup/CLI001/history?fields.propertyName=BackupEvent&fields.condition=1&fields.value=InitBackup");
        Assert.Equal(2, inits!.TotalItems);
    }
}
