/*
 * Tests the software pages as a customer admin uses them. These are the software list with its
 * filter, manage-offer form and activation, the software detail with its computers request, add-on
 * termination and not-found redirect, and the JeDeclare account form. SignedInAsync signs in,
 * waits for the tiers and navigates first, so each page renders at its own address.
 * RenderWithModals then renders that page beside a ModalList with any parameters. Assertions poll
 * the markup, then read the server's DataStore under Store.Sync for the requests, tickets and
 * mails each action produced.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// My software and services, the software detail and JeDeclare: the pages as a client's admin
/// uses them.
/// </summary>
public class MySoftwareTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// The admin used by every test here; the store checks find its tier under CLI001.
    /// </summary>
    private const string Admin = "claire.martin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    private static async Task<PortalTestContext> SignedInAsync(WebApplicationFactory<Program> factory, string email, string url)
    {
        // JeDeclarePolicy is added on top of the shell policies for the JeDeclare page.
        var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies).AddPolicies("JeDeclarePolicy");
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        return ctx;
    }

    /// <summary>
    /// Renders ModalList and then TPage, passing each name and value pair to the page as an
    /// attribute in the given order.
    /// </summary>
    private static IRenderedComponent<IComponent> RenderWithModals<TPage>(PortalTestContext ctx, params (string Name, object Value)[] parameters) where TPage : IComponent
        => ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<TPage>(1);
            foreach (var (name, value) in parameters)
            {
                b.AddAttribute(2, name, value);
            }
            b.CloseComponent();
        });

    [Fact]
    public async Task The_list_shows_the_licences_filters_them_records_a_manage_offer_request_and_guides_an_activation()
    {
        using var ctx = await SignedInAsync(factory, Admin, PageUrls.MySoftwaresAndServices);
        var page = RenderWithModals<MySoftwaresAndServices>(ctx);
        var cards = () => page.FindAll(".software-and-service");
        // The admin's tier shows two software cards.
        page.WaitForAssertion(() => Assert.Equal(2, cards().Count), TimeSpan.FromSeconds(10));

        // Choosing one software in the filter leaves a single card, the one of licence 500101.
        await page.InvokeAsync(() => page.FindAll(".select-wrapper .option").Single(o => o.TextContent == "Gestion commerciale").MouseDown());
        page.WaitForAssertion(() => Assert.Single(cards()));
        Assert.Contains("500101", cards()[0].TextContent);

        // Returns the click's task; the click handler waits for the dialog it opens, so the task
        // only completes when that dialog closes.
        var manageMyOffer = () => page.InvokeAsync(() => page.Find("#licensesServices_softwareAndServices_manageMyOffer").ClickAsync(new()));
        var button = (string text) => page.InvokeAsync(() => page.FindAll(".modal-bg.visible .modal-footer button").First(b => b.TextContent == text).Click());
        // Cancel closes the form quietly.
        var cancelled = manageMyOffer();
        page.WaitForElement(".modal-bg.visible .manage-software-modal");
        await button("Cancel");
        await cancelled;
        // Discarded on purpose: this opening ends by confirming, and the test then reads the
        // outcome from the page.
        _ = manageMyOffer();
        page.WaitForElement(".modal-bg.visible .manage-software-modal");
        var confirm = () => button("Confirm");
        // No reason and a number too short: the form stays open and says both.
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #PhoneNumber").Change("12"));
        await confirm();
        // Both errors show, in this order: the reason first, then the phone number.
        page.WaitForAssertion(() => Assert.Equal(["FieldMotifMandatory", "InvalidPhoneNumberError"], page.FindAll(".modal-bg.visible .validation-message").Select(m => m.TextContent)));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #PhoneNumber").Change("0610000101"));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible .option").First(o => o.TextContent == "ManageSoftwareChoiceEnum_ChangeOffer").MouseDown());
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("ManageSoftwareValidatedTitle", page.Find(".modal-bg.visible").TextContent), TimeSpan.FromSeconds(10));

        lock (Store.Sync)
        {
            var request = Store.Data.SoftwareRequests.Last(r => r.Kind == "ManageSoftware");
            // The last ManageSoftware request names licence 500101, the change-offer label and the
            // admin as sender; the software's last computer edition date must fall within the last
            // five minutes.
            Assert.Equal((500101, "Changer d’offre (logiciel, service, option)", Admin), (request.Request.License, request.Request.MotifZendesk, request.By));
            Assert.True(Store.FindSoftware(500101)!.Software.LastComputerEditionDate > DateTime.UtcNow.AddMinutes(-5));
            Assert.Contains(Store.Data.Mails, m => m.To == Admin && m.Body.Contains("500101"));
        }

        // Out of technical support, activating a local product without a retailer guides it; the
        // activation site itself is not opened.
        _ = page.InvokeAsync(() => page.Find("#licensesServices_softwareAndServices_activation").ClickAsync(new()));
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible"), m => m.TextContent.Contains("LocalActivationModalTitle")), TimeSpan.FromSeconds(10));
        Assert.Empty(page.FindAll(".modal-bg.visible iframe"));
    }

    [Fact]
    public async Task The_detail_shows_its_tabs_and_records_the_termination_of_an_add_on()
    {
        using var ctx = await SignedInAsync(factory, Admin, string.Format(PageUrls.MySoftwareDetail, 500101));
        // The detail is opened both by address and by the Licence parameter, for licence 500101.
        var page = RenderWithModals<MySoftwareDetail>(ctx, (nameof(MySoftwareDetail.Licence), 500101));
        page.WaitForAssertion(() => Assert.Contains("Module de synchronisation", page.Find(".software-component").TextContent), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains("12.40.1.3", page.Find(".software-installed").TextContent));
        var confirm = () => page.InvokeAsync(() => page.FindAll(".modal-bg.visible .modal-footer button").First(b => b.TextContent == "Confirm").Click());

        // The computers block asks for more computers: its request carries that reason.
        await page.InvokeAsync(() => page.Find("#softwareDetail_softwareSetup_EditComputerNumber").Click());
        page.WaitForElement(".modal-bg.visible .modal-footer button");
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("ManageSoftwareValidatedTitle", page.Find(".modal-bg.visible").TextContent), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.Equal("Modifier le nombre de postes", Store.Data.SoftwareRequests.Last(r => r.Kind == "ManageSoftware").Request.MotifZendesk);
        }
        // Closes the success dialog through the last element whose text is close.
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button, .modal-bg.visible div").Last(b => b.TextContent == "close").Click());

        // The second add-on tab lists the online backup add-on; its first terminate button opens
        // the termination form.
        await page.InvokeAsync(() => page.FindAll(".software-addons .discovery-tab-header .tab a")[1].Click());
        page.WaitForAssertion(() => Assert.Contains("Sauvegarde en ligne", page.Find(".software-addons").TextContent));
        await page.InvokeAsync(() => page.FindAll("#softwareAddonsDetail_AddonsService_TerminateLicense")[0].Click());
        page.WaitForElement(".modal-bg.visible .manage-softwareLicense-modal");
        // Without a reason the form stays open and says so.
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("FieldTerminateContractReasonMandatory", page.Find(".modal-bg.visible").TextContent));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible .option").First(o => o.TextContent == "TerminateContractReason_NewEditor").MouseDown());
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("ManageSoftwareTerminateContractTitle", page.Find(".modal-bg.visible").TextContent), TimeSpan.FromSeconds(10));

        lock (Store.Sync)
        {
            // The last termination request is for licence 500101 and holds the chosen reason, and
            // a ticket with the termination subject is filed.
            var request = Store.Data.SoftwareRequests.Last(r => r.Kind == "TerminateContract").Request;
            Assert.Equal(500101, request.License);
            Assert.Contains("NewEditor", request.TerminateContractReason);
            Assert.Contains(Store.Data.Tickets, t => t.Field("Subject") == "Mes Logiciels et Services - Résiliation");
        }

        // A licence the tier does not hold is not found.
        using var other = await SignedInAsync(factory, Admin, string.Format(PageUrls.MySoftwareDetail, 500701));
        RenderWithModals<MySoftwareDetail>(other, (nameof(MySoftwareDetail.Licence), 500701));
        var navigation = other.Services.GetRequiredService<NavigationManager>();
        // The page waits on a title that never comes, so it does not render again: watch the address.
        for (var i = 0; i < 100 && !navigation.Uri.EndsWith(PageUrls.NotFound); i++)
        {
            await Task.Delay(100);
        }
        Assert.EndsWith(PageUrls.NotFound, navigation.Uri);
    }

    [Fact]
    public async Task JeDeclare_refuses_an_invalid_siren_then_creates_the_account_and_resends_its_mail()
    {
        using var ctx = await SignedInAsync(factory, Admin, PageUrls.JeDeclare);
        var page = RenderWithModals<JeDeclare>(ctx);
        // Waits until an input holds Lyon, which shows the form has been filled from the tier.
        page.WaitForAssertion(() => Assert.Equal("Lyon", page.FindAll("input").Select(i => i.GetAttribute("value")).FirstOrDefault(v => v == "Lyon")), TimeSpan.FromSeconds(10));
        // Blocks on each change with Wait so that it lands before the next field is typed.
        void Type(string id, string value) => page.InvokeAsync(() => page.Find(id).Change(value)).Wait();
        // A five-digit SIREN is refused, and the store then has no account for CLI001.
        Type("#Siren", "12345");
        Type("#Nic", "00012");
        Type("#JdcLogin", "boulangerie.martin");
        page.Find("#Civility_M").Change("M");
        var confirm = () => page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Confirm")).Click());
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("FieldSirenInvalid", page.Markup));
        lock (Store.Sync)
        {
            Assert.Null(Store.JeDeclareAccountOf("CLI001"));
        }

        // With nine digits the account is created; the Step1Text5 button of the success view then
        // sends the account mail again.
        Type("#Siren", "123456789");
        await confirm();
        page.WaitForAssertion(() => Assert.Contains("Step1Text5", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Step1Text5")).Click());
        page.WaitForElement(".modal-bg.visible .modal-header .close, .modal-bg.visible .modal-header div[class]");
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible .modal-header div").Last(d => d.TextContent.Contains("close")).Click());

        lock (Store.Sync)
        {
            Assert.Equal("boulangerie.martin", Store.JeDeclareAccountOf("CLI001")!.JdcLogin);
            Assert.True(Store.FindSoftware(500101)!.Software.ComplementaryServices.Single(s => s.IsJeDeclareService).HasJeDeclareAccount);
        }
        page.WaitForAssertion(() =>
        {
            lock (Store.Sync)
            {
                // Two mails must reach the admin, one at creation and one from the resend; polled
                // because the resend is handled asynchronously.
                Assert.Equal(2, Store.Data.Mails.Count(m => m.To == Admin && m.Subject == "Votre compte JeDeclare"));
            }
        }, TimeSpan.FromSeconds(10));
    }
}
