/*
 * Tests the online backups page as a customer admin uses it. The grid lists backups with a storage
 * bar per licence, and each row's icons rename or delete a backup. Each action is clicked in the
 * rendered page and the test waits for the grid or bars to change. At the end the server's
 * DataStore is read under Store.Sync to confirm the rename, the deletions and the recorded delete
 * event.
 */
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
/// Online backup: the backups page as a client's admin uses it.
/// </summary>
public class OnlineBackupTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// The admin whose tier is CLI001 in the final store checks.
    /// </summary>
    private const string Admin = "claire.martin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_page_shows_the_backups_and_their_storage_renames_one_and_deletes_one()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        // Navigating first gives the page its address; the Page parameter selects the backups tab.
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
        // The grid starts with five backups.
        page.WaitForAssertion(() => Assert.Equal(5, rows().Count), TimeSpan.FromSeconds(10));
        // 8.5 Mo of 10 Mo and 2.5 Mo of 20 Mo.
        Assert.Equal(new[] { "88", "12" }, page.FindAll("progress").Select(p => p.GetAttribute("value")));

        // In a row, the first clickable icon renames and the second deletes; the name is typed
        // with Input and then Change so both binding events fire.
        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        page.WaitForElement(".modal-content input", TimeSpan.FromSeconds(5)).Input("Clôture janvier 2025");
        page.Find(".modal-content input").Change("Clôture janvier 2025");
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Confirm")).Click();
        page.WaitForAssertion(() => Assert.Contains("Clôture janvier 2025", rows()[0].TextContent), TimeSpan.FromSeconds(10));
        // A blank name is refused: the dialog opened again shows the name kept.
        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        // Confirming a blank name closes the dialog without renaming, so opening it again still
        // shows the previous name.
        page.WaitForElement(".modal-content input", TimeSpan.FromSeconds(5)).Input("");
        page.Find(".modal-content input").Change("");
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Confirm")).Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal-bg.visible")), TimeSpan.FromSeconds(10));
        rows()[0].QuerySelectorAll(".grid-btns .icon.clickable")[0].Click();
        page.WaitForAssertion(() => Assert.Equal("Clôture janvier 2025", page.Find(".modal-content input").GetAttribute("value")), TimeSpan.FromSeconds(5));
        page.FindAll(".modal-footer button").First(b => b.TextContent.Contains("Cancel")).Click();

        // Deleting the fifth row leaves four rows, and the second storage bar drops to 5.
        rows()[4].QuerySelectorAll(".grid-btns .icon.clickable")[1].Click();
        // Running the click inside WaitForAssertion retries it until the confirmation dialog has
        // rendered its button.
        page.WaitForAssertion(() => page.FindAll(".modal-bg.visible .modal-footer button").Last(b => b.TextContent == "Confirm").Click(), TimeSpan.FromSeconds(5));
        page.WaitForAssertion(() => Assert.Equal(4, rows().Count), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Equal("5", page.FindAll("progress")[1].GetAttribute("value")));
        // The licence's last backup deleted, its storage reads empty and the page still shows.
        rows().Single(r => r.TextContent.Contains("Bilan trimestriel")).QuerySelectorAll(".grid-btns .icon.clickable")[1].Click();
        page.WaitForAssertion(() => page.FindAll(".modal-bg.visible .modal-footer button").Last(b => b.TextContent == "Confirm").Click(), TimeSpan.FromSeconds(5));
        page.WaitForAssertion(() => Assert.Equal(3, rows().Count), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Equal("0", page.FindAll("progress")[1].GetAttribute("value")));

        lock (Store.Sync)
        {
            // The store must hold the new name on backup 1, no longer hold backups 4 and 5, and
            // have a DeleteBackup event recorded for CLI001 with the title of a deleted backup.
            var backups = Store.OnlineBackupsOf("CLI001").Select(b => b.Backup).ToList();
            Assert.Equal("Clôture janvier 2025", backups.Single(b => b.Id == 1).CustomName);
            Assert.DoesNotContain(backups, b => b.Id is 4 or 5);
            Assert.Contains(Store.Data.OnlineBackupEvents, e => e.PcfCode == "CLI001" && e.BackupEvent == BackupEvent.DeleteBackup && e.Title == "Sauvegarde du 30/04/2025");
        }
    }
}
