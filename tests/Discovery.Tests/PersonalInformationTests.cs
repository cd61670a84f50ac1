using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;
using SubscriptionsDtos;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Personal information: the page as a signed-in administrator uses it.
/// </summary>
public class PersonalInformationTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Admin = "claire.martin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_infos_page_shows_the_contact_and_saves_a_changed_first_name_and_delivery_street()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();

        var page = ctx.Render<UserInformations>(p => p.Add(x => x.Page, "infos").Add(x => x.ContactId, 101));
        page.WaitForAssertion(() =>
        {
            Assert.Equal("Martin", page.Find("#LastName").GetAttribute("value"));
            Assert.Equal("5 Rue Mercière", page.Find("#AdrRue_2").GetAttribute("value"));
        }, TimeSpan.FromSeconds(10));

        page.Find("#FirstName").Change("Claire-Anne");
        page.Find("#AdrRue_2").Change("30 Rue de la République");
        var save = page.FindAll("button").First(b => b.TextContent.Contains("SaveButtonText"));
        await page.InvokeAsync(() => save.Click());

        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                Assert.Equal("Claire-Anne", Store.FindUserByContactId(101)!.User.FirstName);
                Assert.Equal("Claire-Anne", Store.FindContact(101)!.Prenom);
                Assert.Equal("30 Rue de la République", Store.FindAddress("CLI001", "2")!.AdrRue);
            }
        }, TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task The_company_name_change_needs_its_documents_then_sends_them_with_a_ticket_and_the_request()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<UserInformations>(1);
            b.AddAttribute(2, nameof(UserInformations.Page), "infos");
            b.AddAttribute(3, nameof(UserInformations.ContactId), 101);
            b.CloseComponent();
        });
        page.WaitForAssertion(() => page.Find("[data-tutorial=updateCompanyNameBtn]"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("[data-tutorial=updateCompanyNameBtn]").Click());
        page.WaitForAssertion(() => page.Find(".modal-bg.visible #CompanyType_Enterprise"));
        await page.InvokeAsync(() => page.Find("#CompanyType_Enterprise").Change("Enterprise"));
        var valid = () => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("ValidButtonText")).Click();

        // No document: both are required of an enterprise, nothing is sent.
        await page.InvokeAsync(valid);
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal-bg.visible .validation-message").Count(m => m.TextContent == "MandatoryField")));
        lock (Store.Sync) Assert.DoesNotContain(Store.Data.CompanyNameRequests, r => r.PcfCode == "CLI001");

        var inputs = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>();
        inputs[0].UploadFiles(InputFileContent.CreateFromText("%PDF-1.4", "kbis-ancien.pdf", contentType: "application/pdf"));
        inputs[1].UploadFiles(InputFileContent.CreateFromText("%PDF-1.4", "kbis-nouveau.pdf", contentType: "application/pdf"));
        page.WaitForAssertion(() => Assert.Contains("kbis-nouveau.pdf", page.Markup));
        await page.InvokeAsync(valid);

        page.WaitForAssertion(() => Assert.Contains("CompanyNameSavedPopupText", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.Contains(Store.Data.CompanyNameRequests, r => r.PcfCode == "CLI001" && r.Request.Email == Admin);
            var ticket = Store.Data.Tickets.Last(t => t.Field("From") == "UpdateCompanyName");
            Assert.Equal(["kbis-ancien.pdf", "kbis-nouveau.pdf"], Store.Data.Files.Where(f => f.GroupKey == ticket.Field("GroupKey")).Select(f => f.FileName).Order());
        }
    }
}
