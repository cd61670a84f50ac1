using System.Net;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.Tier;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Technical support (issue 23): the activation wizard's and the code of the day's calls, through the
/// program's services, as a reseller makes them; the licence server's steps are always refused.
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
    public async Task The_code_of_the_day_lists_reasons_but_is_never_given_and_the_policies_admit_their_kinds()
    {
        using var ctx = await SignInAsync("marc.leroy@cabinet-leroy.test");
        var codes = ctx.Services.GetRequiredService<ICodeOfTheDayService>();
        Assert.Empty((await codes.GetLicencesAsync("999999", 0, 50))!.Datas);
        var licence = Assert.Single((await codes.GetLicencesAsync("Garage", 0, 50))!.Datas);
        Assert.Empty(await codes.GetReasonsAsync(licence.ArtProduct, licence.FunctionalLevelCode, licence.MajorVersion));
        Assert.Equal(2, (await codes.GetReasonsAsync("GC", "S", 12)).Count);
        Assert.Equal(string.Empty, await codes.GetCodeAsync(new CodeOfTheDayRequestModel { PcfCode = licence.PcfCode, LicenseNumber = licence.LicenseNumber, CodeOfTheDayDate = DateTime.Today }));
        // An expert: technical support and code of the day, not activation; a client: none.
        Assert.True(await ctx.IsAllowedAsync("TechnicalSupportPolicy") && await ctx.IsAllowedAsync("CodeOfTheDayPolicy"));
        Assert.False(await ctx.IsAllowedAsync("ActivationPolicy"));
        using var reseller = await SignInAsync(Reseller);
        Assert.True(await reseller.IsAllowedAsync("ActivationPolicy"));
        Assert.Empty((await reseller.Services.GetRequiredService<ICodeOfTheDayService>().GetLicencesAsync("Garage", 0, 50))!.Datas);
        using var client = await SignInAsync("claire.martin@boulangerie-martin.test");
        Assert.False(await client.IsAllowedAsync("TechnicalSupportPolicy"));
    }
}
