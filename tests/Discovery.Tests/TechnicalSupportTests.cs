using System.Net;
using Bunit;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.Tier;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.Client.Pages;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Technical support: the code of the day through its page and the activation wizard's calls
/// through the program's services, as a reseller makes them; the licence server's steps are always refused.
/// </summary>
public class TechnicalSupportTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Reseller = "julien.petit@informatique-petit.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    private async Task<PortalTestContext> SignInAsync(string email)
    {
        var ctx = new PortalTestContext(factory).AddPolicies("TechnicalSupportPolicy", "ActivationPolicy", "CodeOfTheDayPolicy");
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        return ctx;
    }

    [Fact]
    public async Task The_wizard_finds_the_licence_creates_the_new_customer_and_the_activation_is_refused()
    {
        using var ctx = await SignInAsync(Reseller);
        var licences = ctx.Services.GetRequiredService<ILicenceService>();

        Assert.Empty((await licences.GetLicencesAsync("999999", 0, 10))!.Datas);
        Assert.Equal(500101, Assert.Single((await licences.GetLicencesAsync("Boul", 0, 10))!.Datas).LicenceNumber);
        Assert.Equal(204, (await licences.GetLicence(500101, "CW0000")).Item1);
        Assert.Equal(200, (await licences.GetLicence(500101, "CW1234")).Item1);

        // The customer: a known e-mail gives the contact, a new one makes the tier, the login and the contact.
        var contacts = ctx.Services.GetRequiredService<IContactService>();
        Assert.Equal("Boulangerie Martin", (await contacts.GetContactByEmail("claire.martin@boulangerie-martin.test")).Content.RaisonSociale);
        Assert.Equal(204, (await contacts.GetContactByEmail("paul.girard@epicerie-girard.test")).StatusCode);
        var tier = await ctx.Services.GetRequiredService<ITierService>().CreateTiersAsync(new CreateTiersModel { PcfType = "C", PcfOrigine = "ACT", PcfRs = "Épicerie Girard", PcfPartOuSoc = "SOC" });
        var contact = new ActivationWizardContactModel { PcfCode = tier.Tier.PcfCode, Nom = "Girard", Prenom = "Paul", Email = "paul.girard@epicerie-girard.test", TelB = "0145000909", CctType = "PRI" };
        Assert.Equal(200, (await contacts.CreateContactWithExpertAsync(contact.ConvertToContactActivationDto(), "Internet")).StatusCode);
        lock (Store.Sync)
        {
            Assert.Equal("RVD001", Store.FindTier(tier.Tier.PcfCode)!.ExpertPcfCode);
            Assert.Equal(tier.Tier.PcfCode, Store.FindUserByEmail("paul.girard@epicerie-girard.test")!.User.PcfCode);
            Assert.Contains(Store.FindTier(tier.Tier.PcfCode)!.Tier.Contacts, c => c.Nom == "Girard" && c.Email == "paul.girard@epicerie-girard.test");
        }

        var (status, errors, result) = await ctx.Services.GetRequiredService<IActivationService>().Activate(new() { PcfCode = "CLI001", LicNumero = 500101, CleWeb = "CW1234", MachineKeys = ["123456-654321"] });
        Assert.Equal((403, null, null), (status, errors, result));
    }

    [Fact]
    public async Task The_code_of_the_day_page_finds_the_licence_and_its_reason_then_shows_the_refusal()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Reseller);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(PageUrls.TechnicalSupportCodeOfTheDay);
        int mails;
        lock (Store.Sync)
        {
            mails = Store.Data.Mails.Count;
        }
        var page = ctx.Render<TechnicalSupport>();
        var button = (string text) => page.FindAll(".buttons.active button").First(b => b.TextContent == text);

        await page.InvokeAsync(() => button("Validate").Click());
        Assert.Equal("MandatoryLicenseMessage", page.Find(".invalide-message").TextContent);
        await page.InvokeAsync(() => page.Find(".license-input input").Input("Boul"));
        page.WaitForAssertion(() => Assert.Contains("500101", page.Find(".license-input .option").TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find(".license-input .option").MouseDown());
        await page.InvokeAsync(() => button("Validate").Click());
        page.WaitForAssertion(() => Assert.Equal(["Réinstallation du logiciel", "Changement de poste"], page.FindAll(".select.active .option").Select(o => o.TextContent)), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".select.active .option")[0].MouseDown());
        await page.InvokeAsync(() => button("Next").Click());
        await button("GetCode").ClickAsync(new());

        // The licence server refuses: no code, and no other code to ask for.
        Assert.Equal("", page.Find(".key.active strong").TextContent);
        Assert.True(button("GetAnotherCode").HasAttribute("disabled"));
        lock (Store.Sync)
        {
            Assert.Equal(mails, Store.Data.Mails.Count);
        }
    }

    [Fact]
    public async Task Each_kind_sees_its_own_licences_and_the_policies_admit_their_kinds()
    {
        // An expert: the licences of the tiers it manages, technical support and code of the day, not activation.
        using var ctx = await SignInAsync("marc.leroy@cabinet-leroy.test");
        Assert.Single((await ctx.Services.GetRequiredService<ICodeOfTheDayService>().GetLicencesAsync("Garage", 0, 50))!.Datas);
        Assert.True(await ctx.IsAllowedAsync("TechnicalSupportPolicy") && await ctx.IsAllowedAsync("CodeOfTheDayPolicy"));
        Assert.False(await ctx.IsAllowedAsync("ActivationPolicy"));
        // A reseller: activation, and not the licences it did not sell; a client: none.
        using var reseller = await SignInAsync(Reseller);
        Assert.True(await reseller.IsAllowedAsync("ActivationPolicy"));
        Assert.Empty((await reseller.Services.GetRequiredService<ICodeOfTheDayService>().GetLicencesAsync("Garage", 0, 50))!.Datas);
        using var client = await SignInAsync("claire.martin@boulangerie-martin.test");
        Assert.False(await client.IsAllowedAsync("TechnicalSupportPolicy"));
    }
}
