/*
 * Tests the customer detail and prospect trial pages of the partner portal, using bUnit components
 * that talk to the in-process server from WebApplicationFactory. Each test signs a partner in and
 * waits for its tiers. It then renders the page next to a ModalList so the page's dialogs can
 * appear, and clicks through cards, tabs and forms. Results are checked in the server's DataStore,
 * always read under lock(Store.Sync) because the server writes that store while handling the
 * page's requests. The class fixture shares one factory, and so one store, across these tests.
 * That is why assertions look at the last mail or use Contains rather than exact counts.
 */
using System.Net;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto.CustomerManagement;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Customer detail and prospect trial versions: a partner opens a customer of its list (software
/// cards, informations, trial versions) and its prospects' trial versions.
/// </summary>
public class CustomerDetailTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Sign-in emails of the two partner accounts; each detail test passes a customer code that the
    /// signed-in partner holds.
    /// </summary>
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Reseller = "julien.petit@informatique-petit.test";

    /// <summary>
    /// Taken from the factory's services, not the test context, so it is the same store the server
    /// answers from.
    /// </summary>
    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>Signs in and opens the detail of the customer as the list does (its row in the page cache).</summary>
    private async Task<(PortalTestContext, IRenderedComponent<IComponent>)> OpenDetailAsync(string email, string page, string pcfCode, string company, string primaryEmail)
    {
        // A new context on every call; the caller owns it and disposes it with using.
        var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        // The detail page reads the customer's code, name and download-link defaults from this
        // cache, which the list fills when a row is opened; filling it here replaces that step.
        var cache = ctx.Services.GetRequiredService<ICustomerManagementDetailPageCache>();
        (cache.PcfCode, cache.CompanyName) = (pcfCode, company);
        cache.SendDownloadLinkData = new CustomerManagementSendDownloadLinkModel { CustomerPcfCode = pcfCode, PrimaryContactEmail = primaryEmail };
        // Navigating before the render sets the address of the chosen tab, which the informations
        // test relies on to keep that tab.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/clients/liste/detail-client/{page}/{pcfCode}");
        return (ctx, ctx.Render(b =>
        {
            // ModalList is rendered beside the page so the dialogs it opens have a place to show;
            // the sequence numbers only need to be fixed and increasing.
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<CustomerManagementDetail>(1);
            b.AddAttribute(2, "Page", page);
            b.AddAttribute(3, "CustomerPcfCode", pcfCode);
            b.CloseComponent();
        }));
    }

    /// <summary>
    /// Clicks, on the renderer's dispatcher, the first footer button of a visible dialog whose text
    /// equals text exactly; First throws if no button matches.
    /// </summary>
    private static Task Confirm(IRenderedComponent<IComponent> page, string text)
        => page.InvokeAsync(() => page.FindAll(".modal-bg.visible .modal-footer button").First(b => b.TextContent == text).Click());

    [Fact]
    public async Task The_reseller_stops_new_versions_mails_the_download_link_and_asks_to_change_the_offer()
    {
        var (ctx, page) = await OpenDetailAsync(Reseller, "logiciels-et-services", "RVC001", "Quincaillerie Dumas", "yves.dumas@quincaillerie-dumas.test");
        using var _ = ctx;
        // A local function that queries again on every call because a re-render replaces the
        // elements; Single fails if licence 520001 is on no card or on more than one.
        IElement Card() => page.FindAll(".software-and-service").Single(c => c.TextContent.Contains("520001"));
        page.WaitForAssertion(() => Assert.Contains("v12.0.0", Card().QuerySelector(".last-version")!.TextContent), TimeSpan.FromSeconds(10));

        // Turning the card's switch on sets the new-version download lock that is checked in the
        // store below.
        await page.InvokeAsync(() => Card().QuerySelector(".toggle-switch input")!.Change(true));
        page.WaitForAssertion(() =>
        {
            // Polled inside WaitForAssertion because the switch's request reaches the store
            // asynchronously; the customer alert on the quick access cards becomes 1 along with
            // the lock.
            lock (Store.Sync)
            {
                Assert.True(Store.PartnerCustomer("RVD001", "RVC001")!.Licences.Single(l => l.LicenceNumber == 520001).HasNewVersionDownloadLock);
                Assert.Equal(1, Store.QuickAccessCards("RVD001").CustomerAlert);
            }
        });

        // The link of the latest version: without a message the form stays open.
        await page.InvokeAsync(() => Card().QuerySelectorAll("button").First(b => b.TextContent.Contains("SendDownloadLink")).Click());
        page.WaitForElement(".modal-bg.visible .modal-footer button");
        // Confirming with an empty message must leave the form open and show the mandatory-message
        // error.
        await Confirm(page, "SendDownloadLinkModalConfirm");
        page.WaitForAssertion(() => Assert.Contains("SendDownloadLinkModalMessageMandatory", page.Find(".modal-bg.visible").TextContent));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible textarea").Change("Voici la version 12."));
        await Confirm(page, "SendDownloadLinkModalConfirm");
        page.WaitForAssertion(() => Assert.Contains("SendDownloadLinkOkModalTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The last mail is the one just sent: it goes to the primary contact put in the cache
            // and carries the typed message and the setup path of version 12.0.
            var mail = Store.Data.Mails.Last();
            Assert.Equal(("yves.dumas@quincaillerie-dumas.test", "Téléchargement de Gestion commerciale"), (mail.To, mail.Subject));
            Assert.Contains("Voici la version 12.", mail.Body);
            Assert.Contains("/12.0/setup.exe", mail.Body);
        }

        // The card's manage-offer button opens a list of choices; options are picked with
        // MouseDown, as every option list in these tests is.
        await page.InvokeAsync(() => Card().QuerySelector("#licensesServices_softwareAndServices_customerManageOffer")!.Click());
        page.WaitForElement(".modal-bg.visible .option");
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible .option").First(o => o.TextContent == "ManageSoftwareChoiceEnum_ChangeOffer").MouseDown());
        await Confirm(page, "Confirm");
        page.WaitForAssertion(() => Assert.Contains("CustomerManageSoftwareValidatedText", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // The request is stored as a ticket keyed by the customer code, and its text names the
            // licence and the software.
            Assert.Contains(Store.Data.Tickets, t => t.Field("PcfCode") == "RVC001" && t.Ticket.ToString().Contains("520001 / Gestion commerciale"));
        }
    }

    [Fact]
    public async Task The_expert_reads_the_customers_informations_and_asks_for_a_contact_update()
    {
        // The expert opens the informations tab straight from its address rather than the first
        // tab.
        var (ctx, page) = await OpenDetailAsync(Expert, "informations", "EXC001", "Menuiserie Blanc", "anne.blanc@menuiserie-blanc.test");
        using var _ = ctx;
        page.WaitForAssertion(() => Assert.Contains("12 rue des Ateliers", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("anne.blanc@menuiserie-blanc.test", page.Markup);
        // The tab asked by its URL stays: the page leads to its first tab only from another URL.
        Assert.EndsWith("/detail-client/informations/EXC001", ctx.Services.GetRequiredService<NavigationManager>().Uri);

        // An empty confirm shows the mandatory-message error; a filled one files a ticket that
        // contains the typed text.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("ClientUpdateCtaText")).Click());
        page.WaitForElement(".modal-bg.visible .modal-footer button");
        await Confirm(page, "Confirm");
        page.WaitForAssertion(() => Assert.Contains("FieldContactUpdateMessageMandatory", page.Find(".modal-bg.visible").TextContent));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible textarea").Change("Nouvelle adresse : 4 quai de la Fosse"));
        await Confirm(page, "Confirm");
        page.WaitForAssertion(() => Assert.Contains("ClientUpdateRequestValidatedTitle", page.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            Assert.Contains(Store.Data.Tickets, t => t.Field("PcfCode") == "EXC001" && t.Ticket.ToString().Contains("4 quai de la Fosse"));
        }
    }

    [Fact]
    public async Task The_expert_opens_a_trial_version_for_a_prospect()
    {
        // The prospect trial page needs no customer, so it is rendered without the detail cache or
        // a navigation.
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Expert);
        await ctx.WaitTiersLoadedAsync();
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<ProspectTrialVersion>(1);
            b.CloseComponent();
        });
        // Two rows already list an online product before the new trial is created.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.datagrid-row").Count(r => r.TextContent.Contains("en ligne"))), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("CreateTrialVersion")).Click());
        page.WaitForElement(".modal-bg.visible #Radio_Saas");
        // Returns the dialog's text inputs in order, [0] the company and [1] the email, and
        // queries them again after each re-render.
        var inputs = () => page.FindAll(".modal-bg.visible .discovery-input > input[type=text]");
        await page.InvokeAsync(() => inputs()[0].Change("Boutique Lenoir"));
        await page.InvokeAsync(() => inputs()[1].Change("jeanne.lenoir@"));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #Radio_Saas").Change("True"));
        // Typing into the autocomplete fetches matching software; the first option shown is then
        // picked.
        await page.InvokeAsync(() => page.Find(".modal-bg.visible .autocomplete input").Input("paie"));
        page.WaitForElement(".modal-bg.visible .autocomplete .option", TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find(".modal-bg.visible .autocomplete .option").MouseDown());
        await Confirm(page, "ModalConfirm");
        // An email without a domain is refused and the dialog stays open; after it is corrected
        // the trial is created and shows in the first grid row.
        page.WaitForAssertion(() => Assert.Contains("FieldEmailInvalid", page.Find(".modal-bg.visible").TextContent));
        await page.InvokeAsync(() => inputs()[1].Change("jeanne.lenoir@boutique-lenoir.test"));
        await Confirm(page, "ModalConfirm");
        page.WaitForAssertion(() => Assert.Contains("CreateSuccessTitle", page.Markup), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains("Boutique Lenoir", page.Find("tr.datagrid-row").TextContent));
        lock (Store.Sync)
        {
            // The newest trial under EXP001 holds the chosen label, the email and the SaaS flag,
            // and a mail to the prospect carries the software's shortname parameter.
            var trial = Store.ProspectTrials("EXP001").Last();
            Assert.Equal(("Paie en ligne", "jeanne.lenoir@boutique-lenoir.test", true), (trial.Trial.SoftwareLabel, trial.Trial.CustomerEmail, trial.IsSaas));
            Assert.Contains(Store.Data.Mails, m => m.To == "jeanne.lenoir@boutique-lenoir.test" && m.Body.Contains("shortname=PAY60"));
        }
    }
}
