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
/// Billing information (issue 13): the bills and payment-mode tabs as a client's accountant uses
/// them, then the rules the billing rests on (own tier only, nothing gets paid, IBAN checked).
/// </summary>
public class BillingTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Accountant = "nadia.colin@boulangerie-martin.test";
    private const string Expert = "marc.leroy@cabinet-leroy.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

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
        bills.WaitForAssertion(() => Assert.Equal(
            new[] { "F2026-0012", "F2025-0720", "F2025-0588", "F2025-0412", "F2025-0230", "F2025-0101" },
            bills.FindAll("tr.datagrid-row td:first-child").Select(td => td.TextContent.Trim().TrimEnd('▾')).Where(t => t.StartsWith('F'))), TimeSpan.FromSeconds(10));

        bills.Find("input[placeholder=AmountAllTaxesPlaceholder]").Input("348");
        bills.WaitForAssertion(() => Assert.Equal(new[] { "F2026-0012", "F2025-0101" },
            bills.FindAll("tr.datagrid-row td:first-child").Select(td => td.TextContent.Trim())), TimeSpan.FromSeconds(10));

        var tab = RenderTab(ctx, "mode-paiement", PageUrls.PaymentMode);
        tab.WaitForAssertion(() => Assert.Contains("FR76  3000  6000  0112  3456  7890  189", tab.Markup), TimeSpan.FromSeconds(10));
        var modal = () => tab.FindAll(".modal-bg").First(m => m.TextContent.Contains("ShowCurrentRib"));
        tab.FindAll("button, .cta").First(b => b.TextContent.Contains("Modify") && b.ParentElement!.ParentElement!.TextContent.Contains("Rib")).Click();
        modal().QuerySelector("input[type=checkbox]")!.Change(true);
        var input = (int i) => modal().QuerySelectorAll("input[type=text], input:not([type])")[i];
        input(0).Change("FR76 1234");
        input(1).Change("PSSTFRPPPAR");
        modal().QuerySelectorAll("button").First(b => b.TextContent == "Save").Click();
        tab.WaitForAssertion(() => Assert.Contains("IbanInvalid", modal().TextContent));

        input(0).Change("FR14 2004 1010 0505 0001 3M02 606");
        modal().QuerySelectorAll("button").First(b => b.TextContent == "Save").Click();
        tab.WaitForAssertion(() => Assert.Contains("SuccessTitle", tab.Markup), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            var iban = Store.PaymentDetailsOf("CLI001")!.Iban!;
            Assert.Equal(("FR1420041010050500013M02606", "PSSTFRPPPAR"), (iban.Iban, iban.Bic));
            Assert.Equal(Accountant, Store.PaymentDetailsOf("CLI001")!.IbanChangedBy);
        }
    }

    [Fact]
    public async Task A_tier_reads_only_its_own_billing_and_the_lists_honour_the_query()
    {
        using var expert = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Expert)).AccessToken);

        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v3/bills/CLI001")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v1/iban/CLI001")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v1/bills/document/CLI001/F2025-0230")).StatusCode);

        var query = new PaginateQuery(0, 2, new List<SortParameter> { new("AmountAllTaxes", System.ComponentModel.ListSortDirection.Descending) },
            new List<Field> { new("StatusBill", Condition.Equal, nameof(PaymentStatusDto.Unpaid)) });
        var page = await expert.GetFromJsonAsync<PaginatedResponse<BillDto>>(Privivan.Common.Paginate.Extensions.UrlExtension.AppendQueryToUrl("api/v3/bills/EXP001", query));
        Assert.Equal(2, page!.TotalItems);
        Assert.Equal(new[] { "F2025-3107", "F2025-3240" }, page.Datas.Select(b => b.Number));

        // The credit grid filters on DateLocal: it means the credit's date.
        var credits = await expert.GetFromJsonAsync<PaginatedResponse<CreditDto>>(Privivan.Common.Paginate.Extensions.UrlExtension.AppendQueryToUrl("api/v3/credits/EXP001",
            new PaginateQuery(0, 10, new List<SortParameter>(), new List<Field> { new("DateLocal", Condition.Between, new[] { new DateTime(2025, 9, 1), new DateTime(2025, 9, 30) }) })));
        Assert.Equal("A2025-3050", Assert.Single(credits!.Datas).Number);
    }

    [Fact]
    public async Task Payment_never_marks_a_bill_paid_and_requests_are_checked_then_recorded()
    {
        using var api = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Accountant)).AccessToken);
        var form = (GetCreditCardPaymentFormTokenDto dto) => api.PostAsJsonAsync("api/v1/creditcard/paymentFormToken", dto);

        // A card form token for an unpaid bill or instalment; none (204) for a paid one.
        var token = await (await form(new() { PcfCode = "CLI001", BillNumber = "F2025-0230", Amount = 120m, DueIndex = 1 })).Content.ReadFromJsonAsync<CreditCardPaymentFormTokenDto>();
        Assert.False(string.IsNullOrEmpty(token!.FormToken));
        Assert.Equal(HttpStatusCode.OK, (await form(new() { PcfCode = "CLI001", BillNumber = "F2025-0412", Amount = 360m, DueIndex = 2 })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await form(new() { PcfCode = "CLI001", BillNumber = "F2025-0412", Amount = 360m, DueIndex = 1 })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await form(new() { PcfCode = "CLI001", BillNumber = "F2025-0101", Amount = 348m, DueIndex = 1 })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await api.PostAsync("api/v1/creditcard/pendingPayment/CLI001/F2025-0230", null)).StatusCode);
        lock (Store.Sync)
        {
            Assert.Equal(PaymentStatusDto.Unpaid, Store.BillsOf("CLI001").Single(b => b.Number == "F2025-0230").StatusBill);
            Assert.Contains(Store.Data.BillingRequests, r => r.Kind == "PendingPayment" && r.BillNumber == "F2025-0230");
        }

        // A document that is not available answers 404 (the page's "download unavailable").
        Assert.Equal("application/pdf", (await api.GetAsync("api/v1/bills/document/CLI001/F2025-0230")).Content.Headers.ContentType!.MediaType);
        Assert.Equal(HttpStatusCode.NotFound, (await api.GetAsync("api/v1/bills/document/CLI001/F2025-0588")).StatusCode);

        // Exports in each type; the statement of account.
        var export = await api.GetFromJsonAsync<ExportDataDto>("api/v2/bills/export/CLI001?exportType=All");
        Assert.Equal("factures.zip", export!.FileName);
        Assert.Equal("releve-de-compte-CLI001.pdf", (await api.GetFromJsonAsync<ExportDataDto>("api/v1/accountExtract/export/CLI001"))!.FileName);

        // An invalid IBAN, a payment-mode change or termination without a phone are refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PutAsJsonAsync("api/v1/iban", new IbanUpdateDto { PcfCode = "CLI001", Iban = "FR7630006000011234567890188", Bic = "AGRIFRPPXXX" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PostAsJsonAsync("api/v1/bills/changePaymentMode", new ChangePaymentModeDto { PcfCode = "CLI001" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PostAsJsonAsync("api/v1/bills/terminateContract/", new TerminateContractDto { PcfCode = "CLI001", BillNumber = "F2025-0230" })).StatusCode);
        var terminate = new TerminateContractDto { PcfCode = "CLI001", BillNumber = "F2025-0230", PhoneNumber = "+33612345678", SendEmailToAdmin = true, SenderEmail = Accountant, LicenceNumbers = ["500101"] };
        Assert.Equal(HttpStatusCode.OK, (await api.PostAsJsonAsync("api/v1/bills/terminateContract/", terminate)).StatusCode);
        lock (Store.Sync)
        {
            Assert.Contains(Store.Data.BillingRequests, r => r.Kind == "TerminateContract" && r.BillNumber == "F2025-0230");
            Assert.Contains(Store.Data.Mails, m => m.To == "claire.martin@boulangerie-martin.test" && m.Subject.Contains("F2025-0230"));
        }
    }
}
