/*
 * Drives the contact page through bUnit to check which request forms each kind of user can reach
 * and what a sent form stores on the server. OpenAsync signs in with the three contact policies,
 * navigates to a contacts route and renders Contacts beside ModalList. It then waits for the sales
 * card, which every user in these tests sees. ClickAsync opens a form from the page or presses a
 * button inside one, and ConfirmAsync submits it and waits for the expected message. On success it
 * closes the modal so the next form opens fresh. The stored tickets and call-backs are read under
 * the store lock.
 */
using System.Net;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Ressources.Contacts;
using Discovery.Client.Helpers;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Authentification.Dtos;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Contacts and call-back requests: the contact page as a client uses it (a contact form, a
/// call-back, a premium call-back), then the blocks each kind of user sees.
/// </summary>
public class ContactsTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Client = "claire.martin@boulangerie-martin.test";

    /// <summary>
    /// The only policies added to the context, so the blocks shown depend on these three and on the
    /// route.
    /// </summary>
    private static readonly string[] Policies = ["ContactAssistanceAccessPolicy", "ContactCommercialAccessPolicy", "ContactPartnershipAccessPolicy"];

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// Navigates before rendering because the blocks depend on the route; for an expert, the
    /// accompaniment block shows only on the activity route. The caller disposes the returned
    /// context.
    /// </summary>
    private async Task<(PortalTestContext, IRenderedComponent<IComponent>)> OpenAsync(string email, string url)
    {
        var ctx = new PortalTestContext(factory).AddPolicies(Policies);
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<Contacts>(1);
            b.CloseComponent();
        });
        page.WaitForAssertion(() => Assert.Contains("CommercialServiceCardTitle", page.Markup), TimeSpan.FromSeconds(10));
        return (ctx, page);
    }

    /// <summary>
    /// Headings and "no service" labels in document order, so comparing arrays checks both which
    /// blocks are shown and their order.
    /// </summary>
    private static string[] Cards(IRenderedComponent<IComponent> page) => page.FindAll("h2, h3, .no-service-label").Select(h => h.TextContent).ToArray();

    /// <summary>
    /// Find throws when no visible modal is present, which fails any step that expected an open
    /// form.
    /// </summary>
    private static IElement Modal(IRenderedComponent<IComponent> page) => page.Find(".modal-bg.visible");

    /// <summary>Clicks a button of the page, which opens its form, or of the form given.</summary>
    private static async Task ClickAsync(IRenderedComponent<IComponent> page, string text, IElement? within = null)
    {
        // With no element given it searches the page's buttons and then waits for a modal to
        // become visible. With an element given it clicks only inside it and does not wait, since
        // the form may stay open with a message.
        await page.InvokeAsync(() => (within?.QuerySelectorAll("button") ?? page.FindAll("button")).First(b => b.TextContent.Trim() == text).Click());
        if (within is null)
        {
            page.WaitForElement(".modal-bg.visible");
        }
    }

    private static async Task ConfirmAsync(IRenderedComponent<IComponent> page, string expected)
    {
        await ClickAsync(page, "Confirm", Modal(page));
        page.WaitForAssertion(() => Assert.Contains(expected, Modal(page).TextContent), TimeSpan.FromSeconds(10));
        if (expected == "RequestSuccess")
        {
            // On success the modal is closed through the last classed div of its header, and the
            // helper waits until no modal is visible, so the next ClickAsync waits for a new one.
            await page.InvokeAsync(() => Modal(page).QuerySelector(".modal-header > div[class]:last-child")!.Click());
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal-bg.visible")));
        }
    }

    [Fact]
    public async Task A_client_sends_a_contact_form_a_call_back_and_a_premium_call_back()
    {
        var (ctx, page) = await OpenAsync(Client, PageUrls.AssistanceContacts);
        using var _ = ctx;
        page.WaitForAssertion(() => Assert.Equal(["AssistanceAndActivation", "PhoneAssistanceCardTitle", "MailAssistanceCardTitle", "PremiumRdvCardTitle",
            "Accompaniement", "CommercialServiceCardTitle", "PartnershipCardTitle"], Cards(page)), TimeSpan.FromSeconds(10));

        // The sales form: the comment is required, then the request goes as a ticket with the tier's licences.
        await ClickAsync(page, "CommercialServiceMiddleBtnText");
        // Confirming with an empty comment must show the mandatory-comment message and send
        // nothing.
        await ConfirmAsync(page, "FieldCommentariesMandatory");
        await page.InvokeAsync(() => Modal(page).QuerySelector("textarea")!.Change("Un devis pour deux postes"));
        await ConfirmAsync(page, "RequestSuccess");

        // A call-back for a licence.
        await ClickAsync(page, "CommercialServiceBottomBtnText");
        await page.InvokeAsync(() => Modal(page).QuerySelector("#LicenceNumber")!.Change("500101"));
        await page.InvokeAsync(() => Modal(page).QuerySelector("textarea")!.Change("Rappel pour la licence"));
        await ConfirmAsync(page, "RequestSuccess");

        // A premium call-back: a licence, a working day and a slot.
        var day = DateTime.Today.AddDays(1);
        while (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday || DateHelper.NationalDaysOff.Contains($"{day.Day}/{day.Month}")
               || DateHelper.GetDateMondayPaqueAndAscensionByYear(day.Year).Contains(day))
        {
            day = day.AddDays(1);
        }
        await ClickAsync(page, "PremiumRdvBtnTexte");
        // Confirming before choosing a licence must show the mandatory-licence message.
        await ConfirmAsync(page, "FieldLicenceMandatory");
        await page.InvokeAsync(() => Modal(page).QuerySelectorAll("select")[0].Change("500101"));
        // Date inputs take values in the yyyy-MM-dd form.
        await page.InvokeAsync(() => Modal(page).QuerySelector("input[type=date]")!.Change(day.ToString("yyyy-MM-dd")));
        await page.InvokeAsync(() => Modal(page).QuerySelectorAll("select")[1].Change("14h-17h"));
        await page.InvokeAsync(() => Modal(page).QuerySelector("textarea")!.Change("Mise à jour bloquée"));
        await ConfirmAsync(page, "RequestSuccess");

        lock (Store.Sync)
        {
            // Last picks the most recent sales ticket, so tickets left by earlier tests do not
            // interfere.
            var ticket = Store.Data.Tickets.Last(t => t.Field("From") == "AppointmentTicketCommercialPrivivan");
            Assert.Contains("Un devis pour deux postes", ticket.Field("Comment"));
            Assert.Contains("Licences : 500101", ticket.Field("Comment"));
            var callBacks = Store.Data.CallBacks.Where(c => c.CallBack.Email == Client).ToList();
            // A classic call-back must carry service ENT, and a premium one must carry service
            // TEC, the CLI001 code, the chosen slot and the chosen day.
            Assert.Contains(callBacks, c => c is { Kind: "Classic", CallBack: { LicenceNumber: 500101, Service: "ENT", Comment: "Rappel pour la licence" } });
            Assert.Contains(callBacks, c => c is { Kind: "Premium", PcfCode: "CLI001", CallBack: { LicenceNumber: 500101, Service: "TEC", ScheduledAppointmentTimeSlot: "14h-17h" } }
                                            && c.CallBack.ScheduledAppointmentDate!.Value.Date == day);
        }
    }

    [Fact]
    public async Task Each_kind_of_user_sees_the_blocks_its_policies_admit()
    {
        // An expert: assistance (no premium), sales; the accompaniment only on the activity route; no partnership.
        var (expert, page) = await OpenAsync("marc.leroy@cabinet-leroy.test", PageUrls.ActiviteContacts);
        // The expert's context is disposed before the prospect signs in with a new one.
        using (expert)
        {
            page.WaitForAssertion(() => Assert.Equal(["AssistanceAndActivation", "AddonsNoService", "Accompaniement", "CommercialServiceCardTitle"], Cards(page)), TimeSpan.FromSeconds(10));
        }

        // A prospect: no assistance; sales and partnership, whose expert form needs a phone number.
        var (prospect, prospectPage) = await OpenAsync("lucie.durand@atelier-durand.test", PageUrls.RessourcesContacts);
        using var _ = prospect;
        prospectPage.WaitForAssertion(() => Assert.Equal(["Accompaniement", "CommercialServiceCardTitle", "PartnershipCardTitle"], Cards(prospectPage)), TimeSpan.FromSeconds(10));
        await ClickAsync(prospectPage, "PartnershipBottomBtnText");
        // The phone number is cleared, so the expert form must refuse to send.
        await prospectPage.InvokeAsync(() => Modal(prospectPage).QuerySelector("input[type=tel]")!.Change(""));
        await prospectPage.InvokeAsync(() => Modal(prospectPage).QuerySelector("textarea")!.Change("Un expert à Bordeaux"));
        await ConfirmAsync(prospectPage, "FieldPhoneNumberMandatory");
        lock (Store.Sync)
        {
            // The refused form must leave no expert ticket for the prospect's PRO001 code.
            Assert.DoesNotContain(Store.Data.Tickets, t => t.Field("From") == "AppointmentTicketExpert" && t.Field("PcfCode") == "PRO001");
        }
    }
}
