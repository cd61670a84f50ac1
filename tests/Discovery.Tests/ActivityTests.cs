using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Store.Elearning;
using Discovery.BusinessLogic.Store.Elearning.Actions;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using Discovery.Dto;
using Discovery.Dto.Elearning;
using DiscoveryServer.Store;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Statistics, events, CMS articles and e-learning (issue 24): each page as its user uses it, then
/// the rules they rest on (own tier only, the refusals of an assignment, the Fluxor store found).
/// </summary>
public class ActivityTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Reseller = "julien.petit@informatique-petit.test";
    private const string Expert = "marc.leroy@cabinet-leroy.test";
    private const string Client = "claire.martin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    private static async Task<PortalTestContext> SignedInAsync(WebApplicationFactory<Program> factory, string email)
    {
        var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        await ctx.SignInAsync(email);
        await ctx.WaitTiersLoadedAsync();
        return ctx;
    }

    [Fact]
    public async Task The_reseller_sees_six_charts_computed_from_its_customers()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        var page = ctx.Render<MyStatistics>();

        // A column chart and five circular ones (the functional-level pair is a reseller's), none loading nor empty.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".center-wrapper")), TimeSpan.FromSeconds(10));
        Assert.Equal((1, 5), (page.FindAll(".disco-chart:not(.circular)").Count, page.FindAll(".disco-chart.circular").Count));
    }

    [Fact]
    public async Task The_events_toggle_between_upcoming_and_past()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        var page = ctx.Render<Evenement>();
        string Titles() => string.Join(" | ", page.FindAll(".event h3").Select(h => h.TextContent));

        page.WaitForAssertion(() => Assert.Equal("What's new webinar | Partner fair 2030 | Partner tour 2030", Titles()), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".toggle-switch-text button").First(b => !b.ClassList.Contains("active")).Click());
        page.WaitForAssertion(() => Assert.Equal("Partner fair 2025 | Year-end closing webinar", Titles()), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task An_article_link_downloads_the_operation_csv_and_missing_or_forbidden_articles_redirect()
    {
        using var ctx = await SignedInAsync(factory, Reseller);
        var article = ctx.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "outils-marketing"));
        article.WaitForAssertion(() => Assert.Contains("OP-GP-2026", article.Markup), TimeSpan.FromSeconds(10));

        await article.InvokeAsync(() => article.Instance.CmsMarketingOperationDownloadFile("OP-GP-2026", "gp.csv"));
        var download = ctx.JSInterop.Invocations["downloadFileFast"].Single();
        Assert.Equal("gp.csv", download.Arguments[0]);
        Assert.Equal("Code;Client;Gamme;Niveau;Licences actives\nSAU001;Fleurs Moreau;Grand public;AUTONOME;1\n", System.Text.Encoding.UTF8.GetString((byte[])download.Arguments[2]!));

        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var missing = ctx.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "nothing-here"));
        missing.WaitForAssertion(() => Assert.EndsWith(PageUrls.NotFound.TrimStart('/'), navigation.Uri), TimeSpan.FromSeconds(10));

        using var client = await SignedInAsync(factory, Client);
        var clientNavigation = client.Services.GetRequiredService<NavigationManager>();
        var forbidden = client.Render<ArticleCms>(p => p.Add(a => a.Categorie, "ressources").Add(a => a.Article, "outils-marketing"));
        forbidden.WaitForAssertion(() => Assert.EndsWith(PageUrls.Unauthorized.TrimStart('/'), clientNavigation.Uri), TimeSpan.FromSeconds(10));
    }

    [Theory]
    [InlineData("Development_78363B3F-E30C-491A-9DC4-1CBD114F801B", "v2", 9102, "Nina Garnier", 111)]
    [InlineData("Prod_1099511627776", "v1", 9103, "Paul Martin", 102)]
    public async Task The_administrator_assigns_a_course_through_the_api_its_batch_picks(string delivery, string variant, int course, string user, int contactId)
    {
        using var ctx = await SignedInAsync(factory, Client);
        ctx.Configuration["Delivery"] = delivery;
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<Elearning>(1);
            b.CloseComponent();
        });
        var label = course == 9102 ? "Invoicing in practice" : "Payroll essentials";
        var row = () => page.FindAll("tr.datagrid-row").First(r => r.TextContent.Contains(label));
        page.WaitForAssertion(() => Assert.Contains("AttachContactToCourse", row().TextContent), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => row().QuerySelector("button, a")!.Click());
        var modal = () => page.FindAll(".modal-bg").First(m => m.TextContent.Contains("AssignementModalTitle"));
        await page.InvokeAsync(() => modal().QuerySelectorAll("button").First(b => b.TextContent == "Confirm").Click());
        page.WaitForAssertion(() => Assert.Contains("FieldContactMandatory", modal().TextContent));
        await page.InvokeAsync(() => modal().QuerySelectorAll(".datalist .option").First(o => o.TextContent == user).MouseDown());
        await page.InvokeAsync(() => modal().QuerySelectorAll("button").First(b => b.TextContent == "Confirm").Click());

        page.WaitForAssertion(() => Assert.Contains(user, row().TextContent), TimeSpan.FromSeconds(10));
        Assert.Contains("AssignementValidatedTitle", page.Markup);
        lock (Store.Sync)
        {
            var stored = Store.Data.TrainingCourses.Single(c => c.Course.TierServiceId == course);
            Assert.Equal((contactId, variant, Client), (stored.Course.ContactId, stored.AssignedThrough, stored.AssignedBy));
        }
    }

    [Fact]
    public async Task Figures_courses_and_assignments_are_the_own_tiers_and_refused_when_invalid()
    {
        using var expert = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Expert)).AccessToken);
        var years = await expert.GetFromJsonAsync<AnnualTurnoverBySaleTypeDto[]>("api/v1/myactivity/EXP001/annualTurnoverBySaleType");
        Assert.Equal(new[] { (2024, 1200m, 2000m, 3200m), (2025, 1050m, 3000m, 4050m) },
            years!.Select(y => (y.Year.Year, y.AnnualTurnoverConquete, y.AnnualTurnoverRecurent, y.AnnualTurnoverTotal)));
        var licences = await expert.GetFromJsonAsync<LicenseCountPerServiceTypeDto[]>("api/v1/myactivity/EXP001/licenseCountPerServiceType");
        Assert.Equal((2, 2), (licences![0].ActiveServiceCount, licences[0].InactiveServiceCount));
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v1/myactivity/RVD001/annualTurnoverBySaleType")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await expert.GetAsync("api/v1/Elearning/CLI001")).StatusCode);

        using var client = ServerSignIn.ApiClient(factory, (await ServerSignIn.SignInAsync(factory, Client)).AccessToken);
        var assign = (int course, string plan, int contact) => client.PostAsJsonAsync("api/v2/Elearning",
            new ElearningAssignementDto { PcfCode = "CLI001", TierServiceId = course, ArtFormParcoursId = plan, ContactId = contact });
        Assert.Equal(HttpStatusCode.Conflict, (await assign(9105, "2105", 111)).StatusCode);
        Assert.Equal(HttpStatusCode.Gone, (await assign(9104, "2104", 111)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await assign(9501, "2101", 111)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await assign(9103, "2103", 501)).StatusCode);

        // Only the user a course is assigned to is enrolled (and gets its link).
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("api/v1/Elearning/enrollment", new ElearningEnrollmentDto { LearningPlanId = 2105, ReferenceId = "101" })).StatusCode);
        var link = await (await client.PostAsJsonAsync("api/v1/Elearning/enrollment", new ElearningEnrollmentDto { LearningPlanId = 2101, ReferenceId = "101" })).Content.ReadFromJsonAsync<string>();
        Assert.StartsWith("https://learning.example.com/learningplan/2101", link);
    }

    [Fact]
    public async Task The_program_registers_the_elearning_store_with_its_reducers_and_effects()
    {
        using var ctx = new PortalTestContext(factory);
        ctx.Services.AddFluxor(o => o.ScanAssemblies(typeof(Discovery.Client.Program).Assembly).ScanAssemblies(typeof(Discovery.BusinessLogic.Services.CustomUserFactory).Assembly));
        var store = ctx.Services.GetRequiredService<IStore>();
        await store.InitializeAsync();
        var state = ctx.Services.GetRequiredService<IState<ElearningState>>();
        Assert.Equal(10, state.Value.NbrClics);

        // Both reducers (+1, +5), then both effects set the count from the action (10 - 10).
        ctx.Services.GetRequiredService<IDispatcher>().Dispatch(new ClicAddOne(state.Value.NbrClics));
        await Task.Delay(200);
        Assert.Equal(0, state.Value.NbrClics);
    }
}
