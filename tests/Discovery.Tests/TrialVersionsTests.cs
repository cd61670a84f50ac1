/*
 * Renders TrialVersions on its saas tab for the client account and checks that the two seeded
 * trials are listed. It then goes through the create-folder modal. Confirming it empty shows
 * FieldFolderNameMandatory, choosing an offer enables the name field, and a second confirm creates
 * the folder. The result is checked in the grid, then in DataStore under Store.Sync. The folder
 * must belong to tier CLI001, carry the chosen article code and the signed-in e-mail, and end
 * DataStore.TrialDays after its start.
 */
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
/// Trial versions: the online trials page as a client uses it.
/// </summary>
public class TrialVersionsTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Client = "claire.martin@boulangerie-martin.test";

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

        // The name field stays disabled until an offer is picked from the datalist with MouseDown,
        // so the test waits for it to become enabled before typing.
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
}
