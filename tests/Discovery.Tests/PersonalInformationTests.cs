/*
 * Drives the personal-information page in bUnit against the fixture's in-process server, then
 * reads the server's DataStore to check what each save wrote. Each test builds its own
 * PortalTestContext, grants the page's policy, signs a user in and waits for the tiers to load
 * before rendering. Store reads hold Store.Sync so they do not interleave with the server's
 * writes. The page is rendered either directly as UserInformations or through RenderInfos, which
 * places a ModalList beside it so the page's dialogs have a host. The class fixture shares one
 * server across these tests, so a save made by one test is still in the store for the next.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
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
    /// <summary>
    /// The administrator of tier CLI001; contact 101 is this user's own contact, as the first test
    /// reads it back through FindUserByContactId(101).
    /// </summary>
    private const string Admin = "claire.martin@boulangerie-martin.test";

    /// <summary>
    /// Resolved on every access from the fixture's services; this is the store the tests read to
    /// check each save.
    /// </summary>
    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_infos_page_shows_the_contact_and_saves_a_changed_first_name_and_delivery_street()
    {
        // AddPolicies returns the context itself, so the using declaration covers the chained call
        // and disposes the context when the test ends.
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        // Rendering waits for this so the page starts from a loaded tier instead of racing its
        // load.
        await ctx.WaitTiersLoadedAsync();

        // Page "infos" selects the information section, and ContactId 101 is the signed-in
        // administrator's own contact.
        var page = ctx.Render<UserInformations>(p => p.Add(x => x.Page, "infos").Add(x => x.ContactId, 101));
        // The inputs fill from asynchronous loads, so WaitForAssertion retries the block until
        // both values are there or 20 seconds pass; the _2 suffix picks the address with index 2.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("Martin", page.Find("#LastName").GetAttribute("value"));
            Assert.Equal("5 Rue Mercière", page.Find("#AdrRue_2").GetAttribute("value"));
        }, TimeSpan.FromSeconds(20));
        // Nothing typed yet: the phone input's E.164 form of the stored "+33 1 40 00 01 01" is no change.
        Assert.True(page.FindAll("button").First(b => b.TextContent.Contains("SaveButtonText")).HasAttribute("disabled"));

        // Each Change runs through InvokeAsync so the change event and any async handler it starts
        // are dispatched on the renderer.
        await page.InvokeAsync(() => page.Find("#FirstName").Change("Claire-Anne"));
        await page.InvokeAsync(() => page.Find("#AdrRue_2").Change("30 Rue de la République"));
        // The save button is looked up again after the edits, because the element found before
        // them can be replaced when the page re-renders.
        var save = page.FindAll("button").First(b => b.TextContent.Contains("SaveButtonText"));
        await page.InvokeAsync(() => save.Click());

        // The save is asynchronous, so the store is polled: the first name must reach both the
        // user record and the contact record, and the street must reach address 2 of tier CLI001.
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
    public async Task A_colleagues_page_shows_and_saves_the_contact_of_its_url_even_one_added_since_the_tier_loaded()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        // A user created after the tier loaded is the case under test: the page has to find this
        // contact from the id in its URL and cannot rely on what it loaded earlier.
        var added = await ctx.Services.GetRequiredService<ILoginService>().CreateUser(new UserModel
        {
            Civility = "MME", FirstName = "Alice", LastName = "Petitjean", Email = "alice.petitjean@boulangerie-martin.test", AllProfiles = ["Discovery_Sales"],
        });

        // added! asserts that CreateUser returned a model; its ContactId is the new contact's id.
        var page = ctx.Render<UserInformations>(p => p.Add(x => x.Page, "infos").Add(x => x.ContactId, added!.ContactId));
        // The desktop button saves every section: the addresses are loaded before it is clicked.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("Petitjean", page.Find("#LastName").GetAttribute("value"));
            Assert.False(string.IsNullOrEmpty(page.Find("#AdrRue_2").GetAttribute("value")));
        }, TimeSpan.FromSeconds(20));
        await page.InvokeAsync(() => page.Find("#FirstName").Change("Alicia"));
        // The professional phone is given in national form, so the save also carries a phone
        // change alongside the name.
        await page.InvokeAsync(() => page.Find("#ProfessionalPhoneNumber").Change("0140000199"));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("SaveButtonText")).Click());

        page.WaitForAssertion(() =>
        {
            // Only the new user's record is polled for the changed first name.
            lock (Store.Sync) Assert.Equal("Alicia", Store.FindUserByContactId(added.ContactId)!.User.FirstName);
        }, TimeSpan.FromSeconds(20));
        // The signed-in administrator's record must be untouched; StartsWith instead of Equal
        // passes whether or not the first test has already saved its hyphenated first name on the
        // shared server.
        lock (Store.Sync) Assert.StartsWith("Claire", Store.FindUserByContactId(101)!.User.FirstName);
    }

    [Fact]
    public async Task On_a_colleagues_page_the_mobile_phone_form_checks_and_changes_the_colleagues_own()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        // Contact 103 is another contact of the tier; RenderInfos supplies the ModalList the phone
        // dialog appears in.
        var page = RenderInfos(ctx, 103);
        // The page has loaded contact 103 once its last name shows.
        page.WaitForAssertion(() => Assert.Equal("Colin", page.Find("#LastName").GetAttribute("value")), TimeSpan.FromSeconds(10));
        // The dialog gets its options on the render after the first one.
        page.WaitForAssertion(() => Assert.Contains("MobilePhone_Update_Title", page.Markup));

        // The mobile phone's update button sits in the same .inputWithButton wrapper as the input,
        // so it is found from the input and not by its text.
        await page.InvokeAsync(() => page.Find("#CellPhoneNumber").Closest(".inputWithButton")!.QuerySelector("button")!.Click());
        // Only a dialog under .modal-bg.visible counts, so the wait ends when the dialog is open,
        // not merely present in the markup.
        page.WaitForAssertion(() => page.Find(".modal-bg.visible #NewMobilePhone"));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #NewMobilePhone").Change("0611223344"));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #ConfirmMobilePhone").Change("0611223344"));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #MobileActualPassword").Change("demo1234"));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("Validate")).Click());

        page.WaitForAssertion(() =>
        {
            // The typed national number 0611223344 is stored in E.164 form: the leading 0 is
            // dropped and +33 is put in front, giving +33611223344.
            lock (Store.Sync) Assert.Equal("+33611223344", Store.FindContact(103)!.TelM);
        }, TimeSpan.FromSeconds(20));
        // The administrator's own mobile keeps its seeded value, which shows the dialog changed
        // the page's contact and not the signed-in user's.
        lock (Store.Sync) Assert.Equal("+33 6 10 00 01 01", Store.FindContact(101)!.TelM);
    }

    [Fact]
    public async Task A_head_office_abroad_keeps_its_postcode_and_ones_own_change_is_saved()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        // A user of another tier signs in, and its contact 501 is shown.
        await ctx.SignInAsync("emma.moreau@fleurs-moreau.test");
        await ctx.WaitTiersLoadedAsync();
        var page = RenderInfos(ctx, 501);
        page.WaitForAssertion(() =>
        {
            // Both addresses, index 4 and index 2, must show the four-digit postcode 1000 exactly
            // as stored.
            Assert.Equal("1000", page.Find("#AdrCp_4").GetAttribute("value"));
            Assert.Equal("1000", page.Find("#AdrCp_2").GetAttribute("value"));
        }, TimeSpan.FromSeconds(20));

        await page.InvokeAsync(() => page.Find("#FirstName").Change("Emmanuelle"));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("SaveButtonText")).Click());

        page.WaitForAssertion(() =>
        {
            // The contact's first name is saved even though its postcodes have four digits.
            lock (Store.Sync) Assert.Equal("Emmanuelle", Store.FindContact(501)!.Prenom);
        }, TimeSpan.FromSeconds(20));
        // No postcode error message was rendered at any point through the save.
        Assert.DoesNotContain("FieldCpInvalid", page.Markup);
    }

    [Fact]
    public async Task The_company_name_change_needs_its_documents_then_sends_them_with_a_ticket_and_the_request()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        var page = RenderInfos(ctx, 101);
        // The data-tutorial attribute is the hook used to find the company-name button.
        page.WaitForAssertion(() => page.Find("[data-tutorial=updateCompanyNameBtn]"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("[data-tutorial=updateCompanyNameBtn]").Click());
        page.WaitForAssertion(() => page.Find(".modal-bg.visible #CompanyType_Enterprise"));
        // Choosing the enterprise type makes two documents required, which the two MandatoryField
        // messages below show.
        await page.InvokeAsync(() => page.Find("#CompanyType_Enterprise").Change("Enterprise"));
        // The validate click is kept as a delegate because it runs twice, before and after the
        // uploads, and each run finds the dialog's button again.
        var valid = () => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("ValidButtonText")).Click();

        // No document: both are required of an enterprise, nothing is sent.
        await page.InvokeAsync(valid);
        // Count must be exactly 2: one required-field message for each missing document.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal-bg.visible .validation-message").Count(m => m.TextContent == "MandatoryField")));
        // While validation fails, no company-name request for CLI001 reaches the store.
        lock (Store.Sync) Assert.DoesNotContain(Store.Data.CompanyNameRequests, r => r.PcfCode == "CLI001");

        // The InputFile components are taken in rendering order: the first gets the old document
        // and the second the new one.
        var inputs = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>();
        // Each upload is a short text body that begins with a PDF header and carries a PDF content
        // type.
        inputs[0].UploadFiles(InputFileContent.CreateFromText("%PDF-1.4", "kbis-ancien.pdf", contentType: "application/pdf"));
        inputs[1].UploadFiles(InputFileContent.CreateFromText("%PDF-1.4", "kbis-nouveau.pdf", contentType: "application/pdf"));
        // Waiting until the second file's name shows makes sure both uploads are processed before
        // validating again.
        page.WaitForAssertion(() => Assert.Contains("kbis-nouveau.pdf", page.Markup));
        await page.InvokeAsync(valid);

        // The saved popup appears after the whole send, so the request, the ticket and the files
        // are only checked once it shows.
        page.WaitForAssertion(() => Assert.Contains("CompanyNameSavedPopupText", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.Contains(Store.Data.CompanyNameRequests, r => r.PcfCode == "CLI001" && r.Request.Email == Admin);
            // The most recent ticket sent from UpdateCompanyName is taken; its GroupKey field ties
            // it to the uploaded files.
            var ticket = Store.Data.Tickets.Last(t => t.Field("From") == "UpdateCompanyName");
            // Order sorts the file names, so the check does not depend on the order in which the
            // files were stored.
            Assert.Equal(["kbis-ancien.pdf", "kbis-nouveau.pdf"], Store.Data.Files.Where(f => f.GroupKey == ticket.Field("GroupKey")).Select(f => f.FileName).Order());
        }
    }

    /// <summary>
    /// ModalList is opened first, at sequence 0, so the dialogs the page opens have a host in the
    /// same render tree; the numbers are the builder's fixed sequence positions.
    /// </summary>
    private static IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> RenderInfos(PortalTestContext ctx, int contactId) => ctx.Render(b =>
    {
        b.OpenComponent<ModalList>(0);
        b.CloseComponent();
        b.OpenComponent<UserInformations>(1);
        b.AddAttribute(2, nameof(UserInformations.Page), "infos");
        b.AddAttribute(3, nameof(UserInformations.ContactId), contactId);
        b.CloseComponent();
    });
}
