// Stand-in for the web API: bills, credits, account extract, card and IBAN of a tier, read by BillService, CreditService, AccountExtractService, CreditCardService and IbanService.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using Discovery.Dto.Bill;
using Discovery.Dto.CreditCard;
using Discovery.Dto.Exports;
using Discovery.Dto.IBAN;
using DiscoveryServer.Store;
using IbanNet;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Api;

/// <summary>
/// The stand-in is no payment provider: no route here marks a bill paid. A card payment only hands
/// out a form token and records a pending payment; the bill stays as it is.
/// </summary>
public static class BillingEndpoints
{
    private static readonly CultureInfo French = CultureInfo.GetCultureInfo("fr-FR");

    public static void MapBilling(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        var v2 = Versioned(app, "v2");
        var v3 = Versioned(app, "v3");

        // A tier's lists go to its own users only.
        v3.MapGet("/bills/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => Results.Ok(request.Paginate(store.BillsOf(pcfCode)))));

        // The credit grid names the date DateLocal, the bill grid DateUtc: both mean the credit's date.
        v3.MapGet("/credits/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => Results.Ok(CreditQuery(request).Apply(store.CreditsOf(pcfCode)))));

        v2.MapGet("/bills/export/{pcfCode}", (string pcfCode, ExportType exportType, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => Results.Ok(Export("factures", exportType, Lines(request.Paginate(store.BillsOf(pcfCode)).Datas)))));

        api.MapGet("/credits/export/{pcfCode}", (string pcfCode, ExportType exportType, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => Results.Ok(Export("avoirs", exportType, Lines(CreditQuery(request).Apply(store.CreditsOf(pcfCode)).Datas)))));

        // The statement of account: every bill and credit, and what is left to pay.
        api.MapGet("/accountExtract/export/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () =>
            {
                var bills = store.BillsOf(pcfCode);
                var credits = store.CreditsOf(pcfCode);
                var due = bills.Where(b => b.StatusBill is PaymentStatusDto.Unpaid or PaymentStatusDto.Payable or PaymentStatusDto.ToBePaid or PaymentStatusDto.Expired).Sum(b => b.AmountAllTaxes)
                          - credits.Sum(c => c.AmountAllTaxes);
                var lines = new[] { $"Relevé de compte {pcfCode} au {DateTime.Today.ToString("d", French)}" }
                    .Concat(Lines(bills).Skip(1)).Concat(Lines(credits).Skip(1))
                    .Append($"Solde dû : {due.ToString("N2", French)} €");
                return Results.Ok(new ExportDataDto { FileName = $"releve-de-compte-{pcfCode}.pdf", Datas = Pdf(lines) });
            }));

        api.MapGet("/bills/document/{pcfCode}/{number}", (string pcfCode, string number, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => store.BillsOf(pcfCode).FirstOrDefault(b => b.Number == number && b.IsValidLink) is { } bill
                ? Results.File(Pdf(Lines(new[] { bill })), "application/pdf", $"{number}.pdf")
                : Results.NotFound()));

        api.MapGet("/credits/document/{pcfCode}/{number}", (string pcfCode, string number, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => store.CreditsOf(pcfCode).FirstOrDefault(c => c.Number == number && c.IsValidLink) is { } credit
                ? Results.File(Pdf(Lines(new[] { credit })), "application/pdf", $"{number}.pdf")
                : Results.NotFound()));

        // 204 when the tier has no card; empty bank details when it has none (IbanModule reads them at once).
        api.MapGet("/creditcard/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => store.PaymentDetailsOf(pcfCode)?.CreditCard is { } card ? Results.Ok(card) : Results.NoContent()));

        api.MapGet("/iban/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () => Results.Ok(store.PaymentDetailsOf(pcfCode)?.Iban ?? new IbanDto())));

        api.MapPut("/iban", (IbanUpdateDto dto, HttpRequest request, DataStore store) =>
            Own(store, request, dto.PcfCode, () =>
            {
                if (!new IbanValidator().Validate(dto.Iban).IsValid || string.IsNullOrWhiteSpace(dto.Bic))
                {
                    return Results.BadRequest("Invalid IBAN or BIC.");
                }

                var details = store.PaymentDetailsOf(dto.PcfCode, create: true)!;
                details.Iban = new IbanDto { Iban = dto.Iban, Bic = dto.Bic, DateCreation = DateTime.UtcNow };
                details.IbanChangedBy = dto.UserEmail;
                return Results.Ok();
            }));

        // The card form of the payment provider: a token only; the card itself never changes here.
        api.MapPost("/creditcard/updateCardFormToken", (GetUpdateCreditCardFormTokenDto dto, HttpRequest request, DataStore store) =>
            Own(store, request, dto.PcfCode, () => Results.Ok(new UpdateCreditCardFormTokenDto
            {
                FormToken = store.RecordBillingRequest("UpdateCardForm", dto.PcfCode!, null, dto.Email, dto, NewToken()).Token,
            })));

        // 204 (the service's "payment unavailable" message) for a bill or instalment with nothing to pay.
        api.MapPost("/creditcard/paymentFormToken", (GetCreditCardPaymentFormTokenDto dto, HttpRequest request, DataStore store) =>
            Own(store, request, dto.PcfCode, () =>
            {
                var bill = store.BillsOf(dto.PcfCode!).FirstOrDefault(b => b.Number == dto.BillNumber);
                if (bill is null)
                {
                    return Results.NotFound();
                }

                var status = bill.BillSchedules.Count == 0 ? bill.StatusBill
                    : bill.BillSchedules.FirstOrDefault(s => s.Number == dto.DueIndex.ToString(CultureInfo.InvariantCulture))?.StatusBill;
                if (status != PaymentStatusDto.Unpaid || dto.Amount <= 0)
                {
                    return Results.NoContent();
                }

                return Results.Ok(new CreditCardPaymentFormTokenDto
                {
                    FormToken = store.RecordBillingRequest("PaymentForm", dto.PcfCode!, dto.BillNumber, dto.Email, dto, NewToken()).Token,
                });
            }));

        // Recorded only: the payment provider would confirm the payment later, which never happens here.
        api.MapPost("/creditcard/pendingPayment/{pcfCode}/{billNumber}", (string pcfCode, string billNumber, HttpRequest request, DataStore store) =>
            Own(store, request, pcfCode, () =>
            {
                if (store.BillsOf(pcfCode).All(b => b.Number != billNumber))
                {
                    return Results.NotFound();
                }

                store.RecordBillingRequest("PendingPayment", pcfCode, billNumber, store.CurrentUser(request.HttpContext)?.User.Email, null);
                return Results.Ok();
            }));

        api.MapPost("/bills/changePaymentMode", (ChangePaymentModeDto dto, HttpRequest request, DataStore store) =>
            Own(store, request, dto.PcfCode, () =>
            {
                if (string.IsNullOrWhiteSpace(dto.Phone))
                {
                    return Results.BadRequest("A phone number is needed.");
                }

                store.RecordBillingRequest("ChangePaymentMode", dto.PcfCode!, null, dto.UserEmail, dto);
                return Results.Ok();
            }));

        // Recorded, with a mail to the tier's administrators when asked.
        api.MapPost("/bills/terminateContract", (TerminateContractDto dto, HttpRequest request, DataStore store) =>
            Own(store, request, dto.PcfCode, () =>
            {
                if (string.IsNullOrWhiteSpace(dto.PhoneNumber) || store.BillsOf(dto.PcfCode!).All(b => b.Number != dto.BillNumber))
                {
                    return Results.BadRequest("A phone number and a bill of the tier are needed.");
                }

                store.RecordBillingRequest("TerminateContract", dto.PcfCode!, dto.BillNumber, dto.SenderEmail, dto);
                if (dto.SendEmailToAdmin)
                {
                    foreach (var admin in store.Users.Where(u => u.User.PcfCode == dto.PcfCode && u.User.Roles.Contains("Admin")))
                    {
                        store.RecordMail(admin.User.Email ?? "", $"Demande de résiliation (facture {dto.BillNumber})",
                            $"{dto.SenderFirstName} {dto.SenderLastName} ({dto.SenderEmail}) demande la résiliation des licences {string.Join(", ", dto.LicenceNumbers ?? [])}. Rappel au {dto.PhoneNumber}.");
                    }
                }

                return Results.Ok();
            }));
    }

    private static RouteGroupBuilder Versioned(IEndpointRouteBuilder app, string version)
        => app.MapGroup($"/api/{version}")
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser());

    /// <summary>Runs <paramref name="answer"/> under the store's lock when the signed-in user belongs to the tier; 403 otherwise.</summary>
    private static IResult Own(DataStore store, HttpRequest request, string? pcfCode, Func<IResult> answer)
    {
        lock (store.Sync)
        {
            var user = store.CurrentUser(request.HttpContext);
            return user is not null && string.Equals(user.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)
                ? answer()
                : Results.Forbid();
        }
    }

    private static PaginateQuery CreditQuery(HttpRequest request)
    {
        var query = PaginateQuery.FromQueryString(request.QueryString.Value ?? "");
        query.Fields.Where(f => f.PropertyName == "DateLocal").ToList().ForEach(f => f.PropertyName = "DateUtc");
        query.SortParameters.Where(s => s.PropertyName == "DateLocal").ToList().ForEach(s => s.PropertyName = "DateUtc");
        return query;
    }

    /// <summary>
    /// The form token is only a random GUID in base64 that no payment provider issued; it goes to
    /// RecordBillingRequest, and the Token of the record it returns is what the client gets.
    /// </summary>
    private static string NewToken() => Convert.ToBase64String(Guid.NewGuid().ToByteArray());

    /// <summary>A heading line, then one line a bill (or instalment) or credit, fields split by ';'.</summary>
    private static IEnumerable<string> Lines(IEnumerable<BillDto> bills)
        => bills.SelectMany(b => b.BillSchedules.Select(s => $"{b.Number}/{s.Number};{Date(s.DateUtc)};{Amount(s.AmountAllTaxes)};{s.PaymentMode};{s.StatusBill};{b.Typology}")
                .Prepend($"{b.Number};{Date(b.DateUtc)};{Amount(b.AmountAllTaxes)};{b.PaymentMode};{b.StatusBill};{b.Typology}"))
            .Prepend("Numéro;Date;Montant TTC;Mode de paiement;Statut;Typologie");

    private static IEnumerable<string> Lines(IEnumerable<CreditDto> credits)
        => credits.Select(c => $"{c.Number};{Date(c.DateUtc)};{Amount(c.AmountAllTaxes)};;;{c.Typology}")
            .Prepend("Numéro;Date;Montant TTC;;;Typologie");

    private static string Date(DateTime date) => date.ToString("dd/MM/yyyy", French);

    private static string Amount(decimal amount) => amount.ToString("N2", French);

    /// <summary>The lines as CSV, PDF, or both in a zip (All).</summary>
    private static ExportDataDto Export(string name, ExportType type, IEnumerable<string> lines)
    {
        var list = lines.ToList();
        var csv = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(string.Join("\r\n", list))).ToArray();
        if (type != ExportType.All)
        {
            return type == ExportType.Csv
                ? new ExportDataDto { FileName = $"{name}.csv", Datas = csv }
                : new ExportDataDto { FileName = $"{name}.pdf", Datas = Pdf(list) };
        }

        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
        {
            foreach (var (entry, bytes) in new[] { ($"{name}.csv", csv), ($"{name}.pdf", Pdf(list)) })
            {
                using var stream = archive.CreateEntry(entry).Open();
                stream.Write(bytes);
            }
        }

        return new ExportDataDto { FileName = $"{name}.zip", Datas = zip.ToArray() };
    }

    /// <summary>A one-page PDF showing the lines in Helvetica.</summary>
    private static byte[] Pdf(IEnumerable<string> lines)
    {
        static string Escape(string text) => text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        // The text starts 800 points up the 842-point page and each T* moves down 14 points, so
        // only about 57 lines fit; later lines fall below the page's bottom edge, since every
        // export and document here is this single page.
        var content = "BT /F1 10 Tf 40 800 Td 14 TL " + string.Concat(lines.Select(l => $"({Escape(l.Replace(';', ' '))}) Tj T* ")) + "ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {Latin1(content).Length} >>\nstream\n{content}\nendstream",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(Latin1(pdf.ToString()).Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = Latin1(pdf.ToString()).Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Latin1(pdf.ToString());
    }

    /// <summary>
    /// Encoding.Latin1 has no euro sign and no narrow no-break space, which French "N2" formatting
    /// puts between thousands, so they are swapped for "EUR" and a plain space before encoding. The
    /// PDF offsets are counted on these same bytes, so the xref table matches the file.
    /// </summary>
    private static byte[] Latin1(string text) => Encoding.Latin1.GetBytes(text.Replace('\u202f', ' ').Replace('\u00a0', ' ').Replace("€", "EUR"));
}
