/*
 * Signs in seeded accounts with the technical-support policies. It then either drives the
 * TechnicalSupport page through bUnit or calls ICodeOfTheDayService and the policy checks
 * directly. The page tests navigate to the wanted sub-route before rendering, so the one component
 * starts on the activation wizard or on the code-of-the-day form. The wizard test renders
 * ModalList beside the page so the modals it opens can appear. Both page tests end on the licence
 * server's refusal. The code-of-the-day test also compares the store's mail count before and after
 * the flow.
 */
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Technical support: the activation wizard and the code of the day through their pages, as a reseller uses
/// them; the licence server's steps are always refused.
/// </summary>
public class TechnicalSupportTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Reseller = "julien.petit@informatique-petit.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    /// <summary>
    /// Used only by the last test: registers the three support policies, signs in and waits for the
    /// tiers. The caller disposes the context.
    /// </summary>
    private async Task<PortalTestContext> SignInAsync(string email)
    {
        var ctx = new PortalTestContext(factory).AddPolicies("TechnicalSupportPolicy", "ActivationPolicy", "CodeOfTheDayPolicy");
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        return ctx;
    }

    [Fact]
    public async Task The_activation_wizard_finds_the_licence_and_the_customer_then_shows_the_licence_server_refusal()
    {
        // ShellPolicies is used here instead of the helper, because the wizard's modals and page
        // need the shell's policies.
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Reseller);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(PageUrls.TechnicalSupportActivation);
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<TechnicalSupport>(1);
            b.CloseComponent();
        });
        // Finds a visible modal whose text contains the given key; Last takes the final match in
        // document order when several are stacked.
        var modal = (string text) => page.FindAll(".modal-bg.visible").Last(m => m.TextContent.Contains(text));
        // Retries finding and clicking the first Validate button until it exists, since each
        // wizard step renders its buttons asynchronously.
        var validate = () => page.WaitForAssertion(() => page.FindAll(".buttons button").First(b => b.TextContent == "Validate").Click(), TimeSpan.FromSeconds(10));

        // Opens the activation module; from here every step waits up to ten seconds for the
        // licence server's round trip.
        page.FindAll("button").First(b => b.TextContent == "ButtonText").Click();
        // The module asks the licence server for an activation code first, then resets and shows the wizard.
        page.WaitForAssertion(() => modal("ProductsReferencesTitle").QuerySelector(".license-input input")!.Input("Boul"), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains("500101", page.Find(".license-input .option").TextContent), TimeSpan.FromSeconds(10));
        // The dropdown picks an option on MouseDown, not on Click.
        await page.InvokeAsync(() => page.Find(".license-input .option").MouseDown());
        // Next come the web key, the customer e-mail, a check that the debridage view names the
        // customer's company, and the activation code, each step followed by Validate.
        page.WaitForAssertion(() => page.Find(".webkey-input input").Change("CW1234"));
        validate();
        page.WaitForAssertion(() => page.Find(".email-input input").Change("claire.martin@boulangerie-martin.test"), TimeSpan.FromSeconds(10));
        validate();
        page.WaitForAssertion(() => Assert.Contains("Boulangerie Martin", page.Find(".computer-debridage").InnerHtml), TimeSpan.FromSeconds(10));
        validate();
        page.WaitForAssertion(() => page.Find(".computer-activation input").Change("123456-654321"), TimeSpan.FromSeconds(10));
        validate();

        // The last Validate is refused with PhoenixLightMaximumReachError in an error modal, and
        // the activation step stays on screen.
        page.WaitForAssertion(() => Assert.Contains("PhoenixLightMaximumReachError", modal("ComputerActivationErrorTitle").TextContent), TimeSpan.FromSeconds(10));
        Assert.NotNull(page.Find(".computer-activation"));
    }

    [Fact]
    public async Task The_code_of_the_day_page_finds_the_licence_and_its_reason_then_shows_the_refusal()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(Reseller);
        await ctx.WaitTiersLoadedAsync();
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(PageUrls.TechnicalSupportCodeOfTheDay);
        // The mail count is taken under Store.Sync before the flow, so the end can show the
        // refusal sent no mail.
        int mails;
        lock (Store.Sync)
        {
            mails = Store.Data.Mails.Count;
        }
        var page = ctx.Render<TechnicalSupport>();
        // Only buttons in the active step are searched, so a button with the same text in a hidden
        // step is never hit.
        var button = (string text) => page.FindAll(".buttons.active button").First(b => b.TextContent == text);

        // Validating with no licence chosen first shows MandatoryLicenseMessage.
        await page.InvokeAsync(() => button("Validate").Click());
        page.WaitForAssertion(() => Assert.Equal("MandatoryLicenseMessage", page.Find(".invalide-message").TextContent));
        await page.InvokeAsync(() => page.Find(".license-input input").Input("Boul"));
        page.WaitForAssertion(() => Assert.Contains("500101", page.Find(".license-input .option").TextContent), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find(".license-input .option").MouseDown());
        await page.InvokeAsync(() => button("Validate").Click());
        // Once the licence is chosen, the active select offers the seed's two reasons in this
        // order; index 0 picks the first.
        page.WaitForAssertion(() => Assert.Equal(["Réinstallation du logiciel", "Changement de poste"], page.FindAll(".select.active .option").Select(o => o.TextContent)), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".select.active .option")[0].MouseDown());
        await page.InvokeAsync(() => button("Next").Click());
        // ClickAsync is awaited, so the GetCode handler, including its call to the licence server,
        // has finished before the assertions. They therefore run without WaitForAssertion.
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
        // With the arguments "Garage", 0 and 50, the expert gets one licence and the reseller
        // none, which shows the list is scoped to the signed-in account.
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
