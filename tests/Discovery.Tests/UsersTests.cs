/*
 * Drives the Users page and the UserInformations page as the client tier's administrator.
 * ModalList is always rendered beside the page so the create, confirm and edit modals it opens can
 * appear. RenderUsers builds that two-component tree, and Row finds the first datagrid row whose
 * HTML contains a given text. Each test signs in, waits for the tiers, then steps through the UI
 * inside InvokeAsync so events run on the renderer's dispatcher. It waits with WaitForAssertion
 * after any step that depends on a server call. New users are proven real by signing in over HTTP
 * with the password read back from the store.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Discovery.Client.Components.Modals;
using Discovery.Client.Pages;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Users: the list as the tier's administrator uses it (add a user who then signs in, delete one,
/// give a colleague another profile).
/// </summary>
public class UsersTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Admin = "claire.martin@boulangerie-martin.test";
    private const string Colleague = "paul.martin@boulangerie-martin.test";

    private DataStore Store => factory.Services.GetRequiredService<DataStore>();

    [Fact]
    public async Task The_administrator_sees_the_users_adds_one_who_can_sign_in_and_deletes_another()
    {
        using var ctx = new PortalTestContext(factory);
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();

        var page = RenderUsers(ctx);
        page.WaitForAssertion(() =>
        {
            Assert.Contains("theo.bonnet@boulangerie-martin.test", page.Markup);
            // The primary-contact tag sits on the administrator's own row.
            Assert.Contains(Admin, Row(page, "user-list-primary-tag").TextContent);
        }, TimeSpan.FromSeconds(10));

        // Add: identity with an e-mail already in use is refused, then a new one, then a profile.
        await page.InvokeAsync(() => page.Find("button[data-tutorial]").Click());
        page.WaitForAssertion(() => page.Find("#LastName"));
        await page.InvokeAsync(() => page.Find("#LastName").Change("Lefebvre"));
        await page.InvokeAsync(() => page.Find("#FirstName").Change("Inès"));
        // The colleague's e-mail already belongs to a seeded user, so Continue is refused with
        // EmailAlreadyInUseMessage and nothing is created.
        await page.InvokeAsync(() => page.Find("#Email").Change(Colleague));
        await page.InvokeAsync(() => page.Find("#AcceptLegalTerms").Change(true));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Continue")).Click());
        page.WaitForAssertion(() => Assert.Contains("EmailAlreadyInUseMessage", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("#Email").Change("ines.lefebvre@boulangerie-martin.test"));
        // The form re-renders after the e-mail changes, so the test waits for Continue to be
        // present again before clicking it.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("button"), b => b.TextContent.Contains("Continue")));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Continue")).Click());
        // The profile step renders one element per role, with the role name as its id; clicking
        // Discovery_Accounting selects that role alone, as the Roles check below shows.
        page.WaitForAssertion(() => page.Find("#Discovery_Accounting"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("#Discovery_Accounting").Click());
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Validate").Click());

        page.WaitForAssertion(() => Assert.Contains("UserCreatedTitle", page.Markup), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains("ines.lefebvre@boulangerie-martin.test", page.Find("table").TextContent));
        string password;
        lock (Store.Sync)
        {
            // The generated password is read back from the store. The welcome mail to the new
            // address must contain it, and it is kept for the sign-in below.
            var created = Store.FindUserByEmail("ines.lefebvre@boulangerie-martin.test")!;
            Assert.Equal(["Discovery_Accounting"], created.User.Roles);
            // Creating a user also adds a contact to tier CLI001 with the same ContactId and the
            // typed last name.
            Assert.Contains(Store.FindTier("CLI001")!.Tier.Contacts, c => c.ContactId == created.User.ContactId && c.Nom == "Lefebvre");
            password = created.Password;
            Assert.Contains(Store.Data.Mails, m => m.To == created.User.Email && m.Body.Contains(password));
        }
        // ServerSignIn signs in over HTTP against the factory's server, proving the account works
        // outside the page.
        var (token, _) = await ServerSignIn.SignInAsync(factory, "ines.lefebvre@boulangerie-martin.test", password);
        Assert.NotEmpty(token);

        // Delete one: the row's delete icon, then the confirmation.
        await page.InvokeAsync(() => Row(page, "nina.garnier").QuerySelectorAll(".grid-btns .icon.clickable").Last().Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal-bg.visible button"), b => b.TextContent == "Validate"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "Validate").Click());
        page.WaitForAssertion(() => Assert.DoesNotContain("nina.garnier", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        lock (Store.Sync)
        {
            // Only the targeted user is gone; another seeded user of the same tier is still there.
            Assert.Null(Store.FindUserByEmail("nina.garnier@boulangerie-martin.test"));
            Assert.NotNull(Store.FindUserByEmail("theo.bonnet@boulangerie-martin.test"));
        }
    }

    [Fact]
    public async Task Closing_a_typed_new_user_asks_first_and_deleting_oneself_among_others_stops_before_the_primary_handover()
    {
        using var ctx = new PortalTestContext(factory);
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        var page = RenderUsers(ctx);
        page.WaitForAssertion(() => Assert.Contains("theo.bonnet@boulangerie-martin.test", page.Markup), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.Find("button[data-tutorial]").Click());
        page.WaitForAssertion(() => page.Find("#LastName"));
        await page.InvokeAsync(() => page.Find("#LastName").Change("Lefebvre"));
        // Closing the modal once a field has been typed asks UnsaveTitle first;
        // UnsaveExitButtonText leaves without saving.
        await page.InvokeAsync(() => page.Find(".modal-bg.visible .close").Click());
        page.WaitForAssertion(() => Assert.Contains("UnsaveTitle", page.Markup));
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent == "UnsaveExitButtonText").Click());

        // Herself, the primary contact, with Paul: refused before a new primary contact is asked for.
        await page.InvokeAsync(() => Row(page, Admin).QuerySelector("td.datagrid-select input")!.Change(true));
        await page.InvokeAsync(() => Row(page, Colleague).QuerySelector("td.datagrid-select input")!.Change(true));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Delete").Click());
        // The refusal CantDeleteCurrentUserTitle comes first, and no EditPrimaryUserModalTitle
        // modal is open, so the handover of the primary contact is never reached.
        page.WaitForAssertion(() => Assert.Contains("CantDeleteCurrentUserTitle", page.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain(page.FindAll(".modal-bg.visible"), m => m.TextContent.Contains("EditPrimaryUserModalTitle"));
    }

    [Fact]
    public async Task With_the_alternative_batch_off_the_plain_form_adds_a_user_who_can_sign_in()
    {
        using var ctx = new PortalTestContext(factory);
        // Every batch but ProfileNextGen (CreateUserAlternative): Users shows the plain CreateUser.
        ctx.Configuration["Delivery"] = "Development_576460750155939839";
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();
        var page = RenderUsers(ctx);
        page.WaitForAssertion(() => Assert.Contains("theo.bonnet@boulangerie-martin.test", page.Markup), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.Find("button[data-tutorial]").Click());
        // The plain form is recognised by its create-user-header element.
        page.WaitForAssertion(() => page.Find(".modal-bg.visible .create-user-header"));
        await page.InvokeAsync(() => page.Find("#LastName").Change("Girard"));
        await page.InvokeAsync(() => page.Find("#FirstName").Change("Hugo"));
        await page.InvokeAsync(() => page.Find("#Email").Change(Colleague));
        await page.InvokeAsync(() => page.Find("#AcceptLegalTerms").Change(true));
        // On this form the e-mail is checked as soon as the terms are accepted, without pressing
        // Continue, and the message clears once a free e-mail is typed.
        page.WaitForAssertion(() => Assert.Contains("EmailAlreadyInUseMessage", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("#Email").Change("hugo.girard@boulangerie-martin.test"));
        page.WaitForAssertion(() => Assert.DoesNotContain("EmailAlreadyInUseMessage", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Continue")).Click());
        // Continue moves the modal to create-user-page-1, where the profile is chosen.
        page.WaitForAssertion(() => Assert.Contains("create-user-page-1", page.Find(".create-user-modal").ClassName), TimeSpan.FromSeconds(10));
        // Here a profile is an input whose id ends in _False; changing its value to
        // Discovery_Sales selects that role.
        await page.InvokeAsync(() => page.Find("#Discovery_Sales_False").Change("Discovery_Sales"));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Validate").Click());

        page.WaitForAssertion(() => Assert.Contains("hugo.girard@boulangerie-martin.test", page.Find("table").TextContent), TimeSpan.FromSeconds(10));
        string password;
        lock (Store.Sync)
        {
            var created = Store.FindUserByEmail("hugo.girard@boulangerie-martin.test")!;
            Assert.Equal(["Discovery_Sales"], created.User.Roles);
            password = created.Password;
        }
        // A non-empty AccessToken shows the new user can sign in.
        Assert.NotEmpty((await ServerSignIn.SignInAsync(factory, "hugo.girard@boulangerie-martin.test", password)).AccessToken);
    }

    [Fact]
    public async Task The_administrator_sees_a_colleagues_profile_and_gives_him_another()
    {
        using var ctx = new PortalTestContext(factory).AddPolicies("PersonalInformationsPolicy");
        await ctx.SignInAsync(Admin);
        await ctx.WaitTiersLoadedAsync();

        // UserInformations is opened on its profil page for contact 102, whose current role is
        // Discovery_Accounting, as the checked input confirms.
        var page = ctx.Render(b =>
        {
            b.OpenComponent<ModalList>(0);
            b.CloseComponent();
            b.OpenComponent<UserInformations>(1);
            b.AddAttribute(2, nameof(UserInformations.Page), "profil");
            b.AddAttribute(3, nameof(UserInformations.ContactId), 102);
            b.CloseComponent();
        });
        page.WaitForAssertion(() => Assert.True(page.Find("#Discovery_Accounting").HasAttribute("checked")), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Modify").Click());
        page.WaitForAssertion(() => page.Find(".modal-bg.visible #Discovery_Sales"), TimeSpan.FromSeconds(10));
        // The radio is chosen by clicking its .profile-edit-radio container rather than the input
        // itself.
        await page.InvokeAsync(() => page.Find(".modal-bg.visible #Discovery_Sales").Closest(".profile-edit-radio")!.Click());
        await page.InvokeAsync(() => page.FindAll(".modal-bg.visible button").First(b => b.TextContent.Contains("SaveButtonTextShort")).Click());

        page.WaitForAssertion(() =>
        {
            // The save is asynchronous, so the store read is itself retried inside
            // WaitForAssertion, taking the lock on each try.
            lock (Store.Sync) Assert.Equal(["Discovery_Sales"], Store.FindUserByContactId(102)!.User.Roles);
        }, TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Builds ModalList and Users as siblings; the sequence numbers 0 and 1 only order the
    /// builder's frames.
    /// </summary>
    private static IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> RenderUsers(PortalTestContext ctx) => ctx.Render(b =>
    {
        b.OpenComponent<ModalList>(0);
        b.CloseComponent();
        b.OpenComponent<Users>(1);
        b.CloseComponent();
    });

    /// <summary>
    /// Returns the first row whose inner HTML contains the text, and throws if there is none. A
    /// partial text such as a local part of an e-mail is enough.
    /// </summary>
    private static AngleSharp.Dom.IElement Row(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string text)
        => page.FindAll("tr.datagrid-row").First(r => r.InnerHtml.Contains(text));
}
