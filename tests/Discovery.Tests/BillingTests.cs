/*
 * Renders the billing pages as a client's accountant and checks the bills list and the
 * payment-mode tab against the server's store. RenderTab navigates to the tab's URL and renders
 * BillInformation with the matching Page value, next to ModalList so its modals appear in the
 * markup. The test checks the bill order and an amount filter, then rejects a bad IBAN and stores
 * a good one. It ends by reading under the store lock which IBAN, BIC and changing user were
 * saved.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto.Bill;
using Discovery.Dto.CreditCard;
using Discovery.Dto.Exports;
using Discovery.Dto.IBAN;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Common.Paginate;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Billing information: the bills and payment-mode tabs as a client's accountant uses them.
/// </summary>
public class BillingTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Accountant = "nadia.colin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// Navigates before rendering so the URL matches the tab named by page. Each call renders a new
    /// tree in the same signed-in context.
    /// </summary>
    private static IRenderedComponent<IComponent> RenderTab(PortalTestContext ctx, string page, string url)
    {
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        return ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<BillInformation>(1);
            b.AddAttribute(2, nameof(BillInformation.Page), page);
            b.CloseComponent();
        });
    }

    [Fact]
    public async Task The_bills_show_newest_first_and_a_new_iban_is_stored_from_the_payment_mode_tab()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Accountant);
        await ctx.WaitTiersLoadedAsync();

        var bills = RenderTab(ctx, "factures", PageUrls.Bills);
        // The cells are trimmed of spaces and the '▾' marker, and only texts starting with 'F' are
        // kept, so other rows drop out. The bill numbers must come newest first.
        bills.WaitForAssertion(() => Assert.Equal(
            new[] { "F2026-0012", "F2025-0720", "F2025-0588", "F2025-0412", "F2025-0230", "F2025-0101" },
            bills.FindAll("tr.datagrid-row td:first-child").Select(td => td.TextContent.Trim().TrimEnd('▾')).Where(t => t.StartsWith('F'))), TimeSpan.FromSeconds(10));

        // Typing 348 in the amount filter must leave only the two bills that match it, still
        // newest first.
        bills.Find("input[placeholder=AmountAllTaxesPlaceholder]").Input("348");
        bills.WaitForAssertion(() => Assert.Equal(new[] { "F2026-0012", "F2025-0101" },
            bills.FindAll("tr.datagrid-row td:first-child").Select(td => td.TextContent.Trim())), TimeSpan.FromSeconds(10));

        var tab = RenderTab(ctx, "mode-paiement", PageUrls.PaymentMode);
        // The stored IBAN is displayed in groups of four characters separated by two spaces.
        tab.WaitForAssertion(() => Assert.Contains("FR76  3000  6000  0112  3456  7890  189", tab.Markup), TimeSpan.FromSeconds(10));
        var modal = () => tab.FindAll(".modal-bg").First(m => m.TextContent.Contains("ShowCurrentRib"));
        // Several buttons read "Modify", so the one whose grandparent mentions "Rib" is chosen.
        tab.FindAll("button, .cta").First(b => b.TextContent.Contains("Modify") && b.ParentElement!.ParentElement!.TextContent.Contains("Rib")).Click();
        modal().QuerySelector("input[type=checkbox]")!.Change(true);
        // Re-queries the modal each time. It takes text inputs and inputs with no type attribute,
        // in order: 0 is the IBAN, 1 the BIC.
        var input = (int i) => modal().QuerySelectorAll("input[type=text], input:not([type])")[i];
        // A too-short IBAN must be refused with IbanInvalid while the modal stays open.
        input(0).Change("FR76 1234");
        input(1).Change("PSSTFRPPPAR");
        modal().QuerySelectorAll("button").First(b => b.TextContent == "Save").Click();
        tab.WaitForAssertion(() => Assert.Contains("IbanInvalid", modal().TextContent));

        // The valid IBAN is typed with spaces; the store must hold it without them.
        input(0).Change("FR14 2004 1010 0505 0001 3M02 606");
        modal().QuerySelectorAll("button").First(b => b.TextContent == "Save").Click();
        tab.WaitForAssertion(() => Assert.Contains("SuccessTitle", tab.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // CLI001 is the accountant's tier code. The store also records which user changed the
            // IBAN.
            var iban = Store.PaymentDetailsOf("CLI001")!.Iban!;
            Assert.Equal(("FR1420041010050500013M02606", "PSSTFRPPPAR"), (iban.Iban, iban.Bic));
            Assert.Equal(Accountant, Store.PaymentDetailsOf("CLI001")!.IbanChangedBy);
        }
    }
}
