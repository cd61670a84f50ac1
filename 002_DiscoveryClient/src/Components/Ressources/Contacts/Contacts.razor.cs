/*
 * Renders the contact and assistance page: which cards appear depends on the user's assistance
 * service, tier, role and current path. The page also hosts five modals that collect contact or
 * callback requests. OnInitialized and OnInitializedAsync fill the fields the render tree reads:
 * modal options, user email and phone, licences and service flags. Each card button awaits Show()
 * on a captured Modal reference; that modal's confirm button validates the captured form and sends
 * its Model through the view model. A true result leads to a shared success modal. The form
 * references are assigned only during render, so the validate, submit and reset handlers depend on
 * the matching modal content having been rendered.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Components.Ressources.Contacts;

/// <summary>
/// [Authorize] gates the page as a whole, while the AuthorizeView policies inside BuildRenderTree
/// gate single sections. All four routes reach the same component, which tells them apart by
/// comparing currentRelativePathUrl with PageUrls constants.
/// </summary>
[Authorize]
[Route("/assistance/contacts")]
[Route("/ressources/contacts")]
[Route("/activite/contacts")]
[Route("/support-technique/assistance")]
public class Contacts : ViewBase<IContactsViewModel, Discovery.BusinessLogic.Models.ContactsModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// Each modal pairs an options object, built once in OnInitialized, with a Modal reference that
    /// is assigned by a reference capture in BuildRenderTree. Show() is called on that reference,
    /// so it stays null until the page has rendered once.
    /// </summary>
    private ModalOptions _contactConceilorModalOptions;
    private Discovery.Client.Components.Modals.Modal _contactConceilorModal;
    
    /// <summary>
    /// Opened by the first partnership button; its confirm button sends the form as
    /// ContactType.Rvd.
    /// </summary>
    private ModalOptions _findRvdModalOptions;
    private Discovery.Client.Components.Modals.Modal _findRvdModal;
    
    /// <summary>
    /// Opened by the second partnership button; its confirm button sends the form as
    /// ContactType.Expert.
    /// </summary>
    private ModalOptions _findExpertModalOptions;
    private Discovery.Client.Components.Modals.Modal _findExpertModal;

    /// <summary>
    /// One modal serves two cases, chosen at render time: the premium callback form, or the booking
    /// widget for expert or RVD users on the VIP tier.
    /// </summary>
    private Discovery.Client.Components.Modals.Modal _preOrVipRdvModal;
    private ModalOptions _preOrVipRdvModalOptions;
    
    /// <summary>
    /// Opened by the commercial card's bottom button; unlike the other ContactsCreateModalContent
    /// modals, its form is rendered with IsCallBackModal set to true.
    /// </summary>
    private Discovery.Client.Components.Modals.Modal _callBackModal;
    private ModalOptions _callBackModalOptions;

    /// <summary>
    /// Supplies every visible text on the page, including modal titles, button captions and the
    /// HTML fragments wrapped in MarkupString.
    /// </summary>
    [Inject]
    private IStringLocalizer<Contacts> Loc { get; set; }
    
    [Inject]
    public IUserService UserService { get; set; }

    [Inject]
    public IConfiguration Configuration { get; set; }

    [Inject]
    public INavigationService NavigationService { get; set; }
    
    [Inject]
    private IModalService ModalService { get; set; }
    
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// ToBaseRelativePath removes the app base, and the leading slash is added back so the result
    /// can be compared with PageUrls constants. For example, a base-relative "activite/contacts"
    /// becomes "/activite/contacts". A query string stays in the result, so the equality checks
    /// match only a bare path.
    /// </summary>
    private string currentRelativePathUrl => "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri);
    
    /// <summary>
    /// Set from ViewModel.IsContactPremium() during async initialization. It makes the premium card
    /// visible and decides whether the premium modal shows its Cancel and Confirm buttons.
    /// </summary>
    private bool _isTierPremium { get; set; }
    /// <summary>
    /// Together with the current path, decides whether the phone and mail assistance cards are
    /// shown.
    /// </summary>
    private bool _hasAssistanceService { get; set; }
    /// <summary>
    /// Maps licence keys to values. The contact requests use only the keys, while the premium
    /// callback form receives the whole dictionary. Starts empty rather than null, so reading .Keys
    /// before the load yields an empty list instead of throwing.
    /// </summary>
    private Dictionary<string, string> _licences { get; set; } = new();

    /// <summary>
    /// These form references are assigned only by the reference-capture lambdas in BuildRenderTree.
    /// The handlers that call ValidateFormAsync, ResetForm or read Model on them assume the
    /// matching modal content has already rendered.
    /// </summary>
    private ContactsCreateModalContent _contactsCommercialContactModalContent { get; set; }
    private ContactsCreateModalContent _contactsRvdContactModalContent { get; set; }
    private ContactsCreateModalContent _contactsExpertContactModalContent { get; set; }
    private ContactsCreateModalContent _callBackModalContent { get; set; }
    /// <summary>
    /// Also stays unassigned when the VIP branch renders the booking widget instead of the form.
    /// </summary>
    private CallBackCreateModalContent _callBackCreateModalContent { get; set; }
        
    /// <summary>
    /// Copied from UserService.CurrentUser once in OnInitialized and passed as Email and
    /// PhoneNumber to every modal form, so the forms start pre-filled with the connected user's
    /// data.
    /// </summary>
    public string UserConnectedEmail { get; set; }
    public string UserConnectedPhone { get; set; }
    
    /// <summary>
    /// Built once from configuration and used as the href of the mail assistance button, which
    /// opens in a new tab.
    /// </summary>
    private string _helpCenterTicketUrl { get; set; }
    
    /// <summary>
    /// Computed once in OnInitialized and written into the head title. Unlike the breadcrumb, it is
    /// not recomputed in OnParametersSetAsync when parameters change.
    /// </summary>
    private string _pageTitle { get; set; }

    /// <summary>
    /// Re-evaluated on every read. The VIP text is chosen only when the user is an expert or RVD
    /// and the tiers is VIP; premium users otherwise get the premium wording.
    /// </summary>
    private string _premiumOrVipCardTitle =>
        ViewModel.IsUserExpertOrRvd() && ViewModel.IsTiersVip()
            ? Loc["VipRdvCardTitle"]
            : Loc["PremiumRdvCardTitle"];
    
    private string _premiumOrVipCardText =>
        ViewModel.IsUserExpertOrRvd() && ViewModel.IsTiersVip()
            ? Loc["VipRdvCardTexte"]
            : Loc["PremiumRdvCardTexte"];

    /// <summary>
    /// Under the usual component lifecycle this runs after OnInitialized. A render can happen while
    /// these awaits are pending, with both flags still false and the licences empty, so the first
    /// output may show the no-service card.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The licence keys are later sent with every contact request, and the whole dictionary is
        // handed to the premium callback form. Any send before this call completes would find
        // _licences still empty.
        _licences = await ViewModel.GetUserLicences();
        // Awaited one after another, so the three view-model calls never overlap and the page
        // waits for all of them before base initialization.
        _hasAssistanceService = await ViewModel.HasAssistanceService();
        _isTierPremium = await ViewModel.IsContactPremium();
        // Called last, so the base class sees the licences and flags already loaded.
        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// Runs before OnInitializedAsync, so modal options, contact details and titles exist before
    /// the first render, even though the async flags do not yet.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Clear comes before the three Set calls, so the bag holds only the values set here;
        // Refresh comes last, once all values are in place.
        ViewBag.Clear();
        // Uses the breadcrumb title, which differs from _pageTitle only in the localization key
        // picked for the same path test.
        ViewBag.Set("Title", GetBCTitle());
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-background");
        ViewBag.Refresh();
        
        _contactConceilorModalOptions = new(ModalType.Default, Loc["ConceilorModalTitle"]);
        _findRvdModalOptions = new(ModalType.Default, Loc["RvdModalTitle"]);
        _findExpertModalOptions = new(ModalType.Default, Loc["ExpertModalTitle"]);
        // The VIP or premium modal title is fixed here, from the same role and tier checks that
        // _premiumOrVipCardTitle re-reads on each render.
        _preOrVipRdvModalOptions = new(ModalType.Default, ViewModel.IsUserExpertOrRvd() && ViewModel.IsTiersVip()
            ? Loc["PremOrVipModalTitle"]
            : Loc["PremModalTitle"]);
        _callBackModalOptions = new(ModalType.Default, Loc["CallBackModalTitle"]);
        UserConnectedEmail = UserService.CurrentUser.Email;
        UserConnectedPhone = UserService.CurrentUser.ProfessionalPhoneNumber;

        // The configured HelpCenterUrl is a format template whose {0} receives the request path.
        // string.Format throws ArgumentNullException if the setting is missing, since the indexer
        // then returns null.
        _helpCenterTicketUrl = string.Format(Configuration["HelpCenterUrl"], "fr/requests/new?ticket_form_id=249605");
        // Must follow the NavigationManager-based path logic; it picks the assistance title only
        // when the path equals SupportTechAssistanceContacts.
        _pageTitle = GetPageTitle();
    }

    /// <summary>
    /// Re-runs on every parameter update, so the breadcrumb follows the current path even though
    /// the page title does not.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // The cast lets the breadcrumb setup be called through the interface, which reads this
        // class's Url, Title and AllowedAncestorUrls.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Opens the callback modal and waits until it closes. Confirm submits through
    /// OnCreateCallBackAsync, and only a true result shows the success message.
    /// </summary>
    private async Task OnCallBackCreation()
    {
        // Show() returns the modal result; it is converted with as to ModalBoolResult and then
        // cast to bool to decide on the success modal.
        if ((bool)(await _callBackModal.Show() as ModalBoolResult))
        {
            await ModalService.ShowSuccessModal(Loc["ResquestSuccessTitle"], Loc["RequestSuccess"]);
        }
    }
    
    /// <summary>
    /// Shared by the premium and VIP cases. When the VIP widget is shown there are no confirm
    /// buttons, so success depends only on what Show() yields on close.
    /// </summary>
    private async Task OnPremOrVipCreation()
    {
        if ((bool)(await _preOrVipRdvModal.Show() as ModalBoolResult))
        {
            await ModalService.ShowSuccessModal(Loc["ResquestSuccessTitle"], Loc["RequestSuccess"]);
        }
    }

    /// <summary>
    /// Confirm callback of the premium form. It sends the captured form's Model to
    /// CreatePremiumCallBack and wraps the returned bool for the modal. It relies on
    /// _callBackCreateModalContent having been captured, which happens only in the non-VIP branch.
    /// </summary>
    private async Task<IModalResult>
        OnPremCreationAsync(IModalOptions options, IModal modal)
    {
        return new ModalBoolResult(
            await ViewModel.CreatePremiumCallBack(_callBackCreateModalContent.Model));
    }
    
    private async Task OnContactConceilorFormCreation()
    {
        if ((bool)(await _contactConceilorModal.Show() as ModalBoolResult))
        {
            await ModalService.ShowSuccessModal(Loc["ResquestSuccessTitle"], Loc["RequestSuccess"]);
        }
    }
    
    private async Task OnFindExpertFormCreation()
    {
        if ((bool)(await _findExpertModal.Show() as ModalBoolResult))
        {
            await ModalService.ShowSuccessModal(Loc["ResquestSuccessTitle"], Loc["RequestSuccess"]);
        }
    }
    
    private async Task OnFindRvdFormCreation()
    {
        if ((bool)(await _findRvdModal.Show() as ModalBoolResult))
        {
            await ModalService.ShowSuccessModal(Loc["ResquestSuccessTitle"], Loc["RequestSuccess"]);
        }
    }

    /// <summary>
    /// The commercial, RVD and expert submit handlers differ only in the form they read and the
    /// ContactType they pass.
    /// </summary>
    private async Task<IModalResult>
        OnCreateCommercialContactAsync(IModalOptions options, IModal modal)
    {
        return new ModalBoolResult(
            await ViewModel.CreateContactFormAsync(_contactsCommercialContactModalContent.Model, ContactType.Commercial, _licences.Keys.ToList()));
    }

    private async Task<IModalResult>
        OnCreateRvdContactAsync(IModalOptions options, IModal modal)
    {
        return new ModalBoolResult(
            await ViewModel.CreateContactFormAsync(_contactsRvdContactModalContent.Model, ContactType.Rvd, _licences.Keys.ToList()));
    }
    
    private async Task<IModalResult>
        OnCreateExpertContactAsync(IModalOptions options, IModal modal)
    {
        return new ModalBoolResult(
            await ViewModel.CreateContactFormAsync(_contactsExpertContactModalContent.Model, ContactType.Expert, _licences.Keys.ToList()));
    }
    
    /// <summary>
    /// Unlike the three contact handlers, this sends no licence keys and no ContactType; only the
    /// form model goes to CreateCallBackAsync.
    /// </summary>
    private async Task<IModalResult>
        OnCreateCallBackAsync(IModalOptions options, IModal modal)
    {
        return new ModalBoolResult(
            await ViewModel.CreateCallBackAsync(_callBackModalContent.Model));
    }

    /// <summary>
    /// These validators are wired as the confirm buttons' CloseModalFunction. Each returns its
    /// form's ValidateFormAsync result and ignores the options argument.
    /// </summary>
    private async Task<bool> OnValidateExpertContactCreation(IModalOptions options)
    {
        return await _contactsExpertContactModalContent.ValidateFormAsync();
    }
    
    private async Task<bool> OnValidateCommercialContactCreation(IModalOptions options)
    {
        return await _contactsCommercialContactModalContent.ValidateFormAsync();
    }
    
    private async Task<bool> OnValidateRvdContactCreation(IModalOptions options)
    {
        return await _contactsRvdContactModalContent.ValidateFormAsync();
    }
    
    private async Task<bool> OnValidateCallBackCreation(IModalOptions options)
    {
        return await _callBackModalContent.ValidateFormAsync();
    } 
    
    private async Task<bool> OnValidatePremCreation(IModalOptions options)
    {
        return await _callBackCreateModalContent.ValidateFormAsync();
    }

    /// <summary>
    /// Wired as the cancel buttons' CloseModalFunction. The enum value selects which captured form
    /// is cleared; a value that matches no case resets nothing.
    /// </summary>
    private async Task<bool> OnResetForm(IModalOptions options, ContactModalEnum contactModal)
    {
        switch (contactModal)
        {
            case ContactModalEnum.Prem:
                _callBackCreateModalContent.ResetForm();
                break;
            case ContactModalEnum.Rdv:
                _contactsRvdContactModalContent.ResetForm();
                break;
            case ContactModalEnum.Expert:
                _contactsExpertContactModalContent.ResetForm();
                break;
            case ContactModalEnum.Conceilor:
                _contactsCommercialContactModalContent.ResetForm();
                break;
            case ContactModalEnum.CallBack:
                _callBackModalContent.ResetForm();
                break;
        }

        // Returns true whatever the enum value, so cancelling never reports a failure.
        return true;
    }
    
    // Implementations
    
    public Task<string> Url => Task.FromResult(currentRelativePathUrl);

    /// <summary>
    /// Shares the path test with GetBCTitle, so the breadcrumb and the layout title always agree.
    /// </summary>
    public Task<string> Title => Task.FromResult(GetBCTitle());

    /// <summary>
    /// The iterator yields a single entry, so Home is the only ancestor this page declares for its
    /// breadcrumb.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }
    
    /// <summary>
    /// Both title methods test only SupportTechAssistanceContacts. The other three routes,
    /// including ActiviteContacts, fall through to the generic contact title.
    /// </summary>
    public string GetPageTitle()
    {
        if (currentRelativePathUrl == PageUrls.SupportTechAssistanceContacts)
        {
            return Loc["TitlePageAssistance"];
        }
        return Loc["TitlePageContact"];
    }
    
    public string GetBCTitle()
    {
        if (currentRelativePathUrl == PageUrls.SupportTechAssistanceContacts)
        {
            return Loc["TitleAssistance"];
        }

        return Loc["TitleContact"];
    }

    /// <summary>
    /// The integer passed with each call is a sequence number that the renderer uses to match
    /// output between renders. Each must stay unique and unchanged for its source position; gaps
    /// are allowed, but reusing or reordering them breaks the diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HeadTitle>(0);
        // Writes the title computed in OnInitialized into the document head.
        builder.AddAttribute(1, "Value", _pageTitle);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");

        // With no NotAuthorized fragment supplied, users who fail ContactAssistanceAccessPolicy
        // get nothing for this section, not even the no-service card.
        builder.OpenComponent<AuthorizeView>(3);
        builder.AddAttribute(4, "Policy", "ContactAssistanceAccessPolicy");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", "main-container");
            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "part-title");
            content.OpenElement(12, "h2");
            content.AddAttribute(13, "class", "black");
            content.AddContent(15, Loc["AssistanceAndActivation"].Value);
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(16, "\n            ");
            content.OpenElement(17, "div");
            content.AddAttribute(18, "class", "cards-container");

            // The assistance cards need the assistance service and are hidden on the
            // ActiviteContacts path even when the user has that service.
            var showAssistanceCards = _hasAssistanceService && currentRelativePathUrl != PageUrls.ActiviteContacts;
            // Because && binds tighter than ||, this reads (expert or RVD and VIP) or premium. For
            // example, a premium user who is not an expert still gets the card, while a VIP tier
            // alone does not.
            var showPremiumCard = ViewModel.IsUserExpertOrRvd() && ViewModel.IsTiersVip() || _isTierPremium;

            // When neither card group applies, the else branch renders the no-service card
            // instead, so this container is never left empty.
            if (showAssistanceCards || showPremiumCard)
            {
                if (showAssistanceCards)
                {
                    content.OpenElement(20, "div");
                    content.AddAttribute(21, "class", "card");
                    content.OpenElement(23, "div");
                    content.AddAttribute(24, "class", "card-data");
                    content.OpenElement(26, "div");
                    content.OpenElement(28, "h3");
                    content.AddAttribute(29, "class", "black");
                    content.AddContent(31, Loc["PhoneAssistanceCardTitle"].Value);
                    content.CloseElement();
                    content.AddMarkupContent(32, "\n                                    ");
                    content.OpenElement(33, "p");
                    content.AddAttribute(34, "class", "p-card");
                    // Wrapping the localized value in MarkupString renders it as HTML rather than
                    // escaped text, so the resource entries can carry tags.
                    content.AddContent(36, new MarkupString(Loc["PhoneAssistanceCardTexte"].Value));
                    content.CloseElement();
                    content.AddMarkupContent(37, "\n                                    ");
                    content.OpenElement(38, "div");
                    content.AddAttribute(39, "class", "btn-max-width");
                    content.OpenComponent<Spacer3>(41);
                    content.AddAttribute(42, "Vertical", true);
                    content.CloseComponent();
                    content.AddMarkupContent(43, "\n                                        ");
                    content.OpenComponent<CallToAction>(44);
                    content.AddAttribute(45, "CtaText", Loc["PhoneAssistanceBtnNumber"].Value);
                    content.AddAttribute(46, "CtaStyle", (CtaStyle?)(CtaStyle)0);
                    content.AddAttribute(47, "CtaSize", (CtaSize)12);
                    content.AddAttribute(48, "class", "special-button");
                    content.AddAttribute(49, "id", "Ressources_Contact_PhoneAssistanceNumber");
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(50, "div");
                    content.AddAttribute(51, "class", "card");
                    content.OpenElement(53, "div");
                    content.AddAttribute(54, "class", "card-data");
                    content.OpenElement(56, "div");
                    content.OpenElement(58, "h3");
                    content.AddAttribute(59, "class", "black");
                    content.AddContent(61, Loc["MailAssistanceCardTitle"].Value);
                    content.CloseElement();
                    content.AddMarkupContent(62, "\n                                    ");
                    content.OpenElement(63, "p");
                    content.AddAttribute(64, "class", "p-card");
                    content.AddContent(66, new MarkupString(Loc["MailAssistanceCardTexte"].Value));
                    content.CloseElement();
                    content.AddMarkupContent(67, "\n                                    ");
                    content.OpenElement(68, "div");
                    content.AddAttribute(69, "class", "btn-max-width");
                    content.OpenComponent<CallToAction>(71);
                    content.AddAttribute(72, "CtaText", Loc["MailAssistanceBtnTexte"].Value);
                    content.AddAttribute(73, "CtaStyle", (CtaStyle?)(CtaStyle)0);
                    content.AddAttribute(74, "CtaSize", (CtaSize)12);
                    content.AddAttribute(75, "class", "special-button");
                    content.AddAttribute(76, "id", "Ressources_Contact_MailAssistanceBtn");
                    // Links the mail card to the ticket URL built in OnInitialized, opened in a
                    // new tab by the target attribute.
                    content.AddAttribute(77, "href", _helpCenterTicketUrl);
                    content.AddAttribute(78, "target", "_blank");
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }

                if (showPremiumCard)
                {
                    content.OpenElement(79, "div");
                    content.AddAttribute(80, "class", "card");
                    content.OpenElement(82, "div");
                    content.AddAttribute(83, "class", "card-data");
                    content.OpenElement(85, "div");
                    content.OpenElement(87, "h3");
                    content.AddAttribute(88, "class", "black");
                    // The title and text come from the role and tier check, while the button
                    // caption below uses the premium key in both cases.
                    content.AddContent(90, _premiumOrVipCardTitle);
                    content.CloseElement();
                    content.AddMarkupContent(91, "\n                                    ");
                    content.OpenElement(92, "p");
                    content.AddAttribute(93, "class", "p-card");
                    content.AddContent(95, new MarkupString(_premiumOrVipCardText));
                    content.CloseElement();
                    content.AddMarkupContent(96, "\n                                    ");
                    content.OpenElement(97, "div");
                    content.AddAttribute(98, "class", "btn-max-width");
                    content.OpenComponent<CallToAction>(100);
                    content.AddAttribute(101, "CtaText", Loc["PremiumRdvBtnTexte"].Value);
                    content.AddAttribute(102, "CtaStyle", (CtaStyle?)(CtaStyle)0);
                    content.AddAttribute(103, "CtaSize", (CtaSize)12);
                    // EventCallback.Factory.Create binds the click to this component, so the
                    // component re-renders after the handler completes.
                    content.AddAttribute(104, "OnClick", EventCallback.Factory.Create(this, OnPremOrVipCreation));
                    content.AddAttribute(105, "class", "special-button");
                    content.AddAttribute(106, "id", "Ressources_Contact_PremiumRdvBtn");
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            }
            else
            {
                // Shown when neither the assistance cards nor the premium card apply.
                content.OpenElement(107, "div");
                content.AddAttribute(108, "class", "no-data-card");
                content.OpenElement(110, "div");
                content.AddAttribute(111, "class", "picto-label");
                content.OpenComponent<IconComponent>(113);
                content.AddAttribute(114, "Icon", (Icons)81);
                content.AddAttribute(115, "IconStyle", (IconStyle)0);
                content.CloseComponent();
                content.AddMarkupContent(116, "\n                            ");
                content.OpenElement(117, "div");
                content.AddAttribute(118, "class", "no-service-label");
                content.AddContent(120, Loc["AddonsNoService"].Value);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(121, "\n                        ");
                content.OpenElement(122, "div");
                content.AddAttribute(123, "class", "contact-text");
                content.AddContent(125, new MarkupString(Loc["AddonsContactText"].Value));
                content.CloseElement();
                content.CloseElement();
            }

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        // Precedence gives (ActiviteContacts and expert or RVD) or not expert or RVD. So
        // non-expert users see the support section on every route, while expert or RVD users see
        // it only on ActiviteContacts.
        if (currentRelativePathUrl == PageUrls.ActiviteContacts && ViewModel.IsUserExpertOrRvd() || !ViewModel.IsUserExpertOrRvd())
        {
            builder.OpenComponent<Spacer3>(126);
            builder.AddAttribute(127, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(128, "\n    ");
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "main-container");
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "part-title");
            builder.OpenElement(135, "h2");
            builder.AddAttribute(136, "class", "black");
            builder.AddContent(138, Loc["Accompaniement"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(139, "\n        ");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "cards-container");

            // The commercial and partnership cards each have their own policy and may appear
            // independently inside this container.
            builder.OpenComponent<AuthorizeView>(143);
            builder.AddAttribute(144, "Policy", "ContactCommercialAccessPolicy");
            builder.AddAttribute(145, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenElement(146, "div");
                content.AddAttribute(147, "class", "card");
                content.OpenElement(149, "div");
                content.AddAttribute(150, "class", "card-data");
                content.OpenElement(152, "div");
                content.OpenElement(154, "h3");
                content.AddAttribute(155, "class", "black");
                content.AddContent(157, Loc["CommercialServiceCardTitle"].Value);
                content.CloseElement();
                content.AddMarkupContent(158, "\n                                ");
                content.OpenElement(159, "p");
                content.AddAttribute(160, "class", "p-card");
                content.AddContent(162, new MarkupString(Loc["CommercialServiceCardText"].Value));
                content.CloseElement();
                content.AddMarkupContent(163, "\n                                ");
                content.OpenElement(164, "div");
                content.AddAttribute(165, "class", "btn-width");
                content.OpenComponent<CallToAction>(167);
                content.AddAttribute(168, "CtaText", Loc["CommercialServiceTopBtnNumber"].Value);
                content.AddAttribute(169, "CtaStyle", (CtaStyle?)(CtaStyle)6);
                content.AddAttribute(170, "CtaSize", (CtaSize)14);
                content.AddAttribute(171, "class", "special-button");
                content.AddAttribute(172, "id", "Ressources_Contact_CommercialContactNumber");
                content.CloseComponent();
                content.AddMarkupContent(173, "\n                                    ");
                content.OpenComponent<CallToAction>(174);
                content.AddAttribute(175, "CtaText", Loc["CommercialServiceMiddleBtnText"].Value);
                content.AddAttribute(176, "CtaStyle", (CtaStyle?)(CtaStyle)7);
                content.AddAttribute(177, "CtaSize", (CtaSize)14);
                // Opens the commercial contact form, which is submitted as ContactType.Commercial.
                content.AddAttribute(178, "OnClick", EventCallback.Factory.Create(this, OnContactConceilorFormCreation));
                content.AddAttribute(179, "class", "special-button");
                content.AddAttribute(180, "id", "Ressources_Contact_CommercialContactNumber");
                content.CloseComponent();
                content.AddMarkupContent(181, "\n                                    ");
                content.OpenComponent<CallToAction>(182);
                content.AddAttribute(183, "CtaText", Loc["CommercialServiceBottomBtnText"].Value);
                content.AddAttribute(184, "CtaStyle", (CtaStyle?)(CtaStyle)8);
                content.AddAttribute(185, "CtaSize", (CtaSize)14);
                // The bottom button opens the separate callback modal rather than a contact form.
                content.AddAttribute(186, "OnClick", EventCallback.Factory.Create(this, OnCallBackCreation));
                content.AddAttribute(187, "class", "special-button");
                content.AddAttribute(188, "id", "Ressources_Contact_CommercialContactNumber");
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(189, "\n            ");

            // Partnership buttons lead to the RVD and expert request modals, both sent with the
            // licence keys.
            builder.OpenComponent<AuthorizeView>(190);
            builder.AddAttribute(191, "Policy", "ContactPartnershipAccessPolicy");
            builder.AddAttribute(192, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenElement(193, "div");
                content.AddAttribute(194, "class", "card");
                content.OpenElement(196, "div");
                content.AddAttribute(197, "class", "card-data");
                content.OpenElement(199, "div");
                content.OpenElement(201, "h3");
                content.AddAttribute(202, "class", "black");
                content.AddContent(204, Loc["PartnershipCardTitle"].Value);
                content.CloseElement();
                content.AddMarkupContent(205, "\n                                ");
                content.OpenElement(206, "p");
                content.AddAttribute(207, "class", "p-card");
                content.AddContent(209, new MarkupString(Loc["PartnershipCardText"].Value));
                content.CloseElement();
                content.AddMarkupContent(210, "\n                                ");
                content.OpenElement(211, "div");
                content.AddAttribute(212, "class", "btn-width");
                content.OpenComponent<CallToAction>(214);
                content.AddAttribute(215, "CtaText", Loc["PartnershipTopBtnText"].Value);
                content.AddAttribute(216, "CtaStyle", (CtaStyle?)(CtaStyle)6);
                content.AddAttribute(217, "CtaSize", (CtaSize)14);
                content.AddAttribute(218, "class", "extended");
                content.AddAttribute(219, "id", "Ressources_Contact_Partnership");
                content.AddAttribute(220, "OnClick", EventCallback.Factory.Create(this, OnFindRvdFormCreation));
                content.CloseComponent();
                content.AddMarkupContent(221, "\n                                    ");
                content.OpenComponent<CallToAction>(222);
                content.AddAttribute(223, "CtaText", Loc["PartnershipBottomBtnText"].Value);
                content.AddAttribute(224, "CtaStyle", (CtaStyle?)(CtaStyle)8);
                content.AddAttribute(225, "CtaSize", (CtaSize)14);
                content.AddAttribute(226, "class", "extended");
                content.AddAttribute(227, "id", "Ressources_Contact_Partnership");
                content.AddAttribute(228, "OnClick", EventCallback.Factory.Create(this, OnFindExpertFormCreation));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        // All five modals are always placed in the tree, whatever the cards show, so their
        // references get captured even when no card can open them.
        builder.OpenComponent<Discovery.Client.Components.Modals.Modal>(229);
        builder.AddAttribute(230, "Options", (IModalOptions)_contactConceilorModalOptions);
        builder.AddAttribute(231, "Content", (RenderFragment<IModalOptions>)(modalOptions => content =>
        {
            content.OpenComponent<ContactsCreateModalContent>(232);
            content.AddAttribute(233, "ModalText", Loc["CommercialPopUpPrivivanText"].Value);
            content.AddAttribute(234, "Email", UserConnectedEmail);
            content.AddAttribute(235, "PhoneNumber", UserConnectedPhone);
            content.AddAttribute(236, "IsCallBackModal", false);
            // This capture is the only place the commercial form reference is set.
            // OnValidateCommercialContactCreation, OnCreateCommercialContactAsync and the reset
            // case rely on it.
            content.AddComponentReferenceCapture(237, component => _contactsCommercialContactModalContent = (ContactsCreateModalContent)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(238, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(239);
            buttons.AddAttribute(240, "Text", Loc["Cancel"].Value);
            // Cancel's callback is built with BoolResult(false); when that false is what Show()
            // yields, no success modal follows.
            buttons.AddAttribute(241, "Callback", ModalButton.BoolResult(false));
            // The lambda binds the enum value, so this cancel button clears only the commercial
            // form.
            buttons.AddAttribute(242, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(options => OnResetForm(options, ContactModalEnum.Conceilor)));
            buttons.CloseComponent();
            buttons.AddMarkupContent(243, "\n        ");
            buttons.OpenComponent<ModalLoadingButton>(244);
            buttons.AddAttribute(245, "Text", Loc["Confirm"].Value);
            buttons.AddAttribute(246, "LoadingText", Loc["ConfirmLoading"].Value);
            // The confirm button gets two hooks: the Callback that submits and returns the result,
            // and the CloseModalFunction that validates the form.
            buttons.AddAttribute(247, "Callback", new ModalButtonCallback(OnCreateCommercialContactAsync));
            buttons.AddAttribute(248, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateCommercialContactCreation));
            buttons.CloseComponent();
        }));
        // The Show() target for OnContactConceilorFormCreation, assigned on each render of this
        // component.
        builder.AddComponentReferenceCapture(249, component => _contactConceilorModal = (Discovery.Client.Components.Modals.Modal)component);
        builder.CloseComponent();
        builder.AddMarkupContent(250, "\n\n");

        builder.OpenComponent<Discovery.Client.Components.Modals.Modal>(251);
        builder.AddAttribute(252, "Options", (IModalOptions)_findExpertModalOptions);
        builder.AddAttribute(253, "Content", (RenderFragment<IModalOptions>)(modalOptions => content =>
        {
            content.OpenComponent<ContactsCreateModalContent>(254);
            content.AddAttribute(255, "ModalText", Loc["ExpertPopUpText"].Value);
            content.AddAttribute(256, "Email", UserConnectedEmail);
            content.AddAttribute(257, "PhoneNumber", UserConnectedPhone);
            content.AddAttribute(258, "IsCallBackModal", false);
            content.AddComponentReferenceCapture(259, component => _contactsExpertContactModalContent = (ContactsCreateModalContent)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(260, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(261);
            buttons.AddAttribute(262, "Text", Loc["Cancel"].Value);
            buttons.AddAttribute(263, "Callback", ModalButton.BoolResult(false));
            buttons.AddAttribute(264, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(options => OnResetForm(options, ContactModalEnum.Expert)));
            buttons.CloseComponent();
            buttons.AddMarkupContent(265, "\n        ");
            buttons.OpenComponent<ModalLoadingButton>(266);
            buttons.AddAttribute(267, "Text", Loc["Confirm"].Value);
            buttons.AddAttribute(268, "LoadingText", Loc["ConfirmLoading"].Value);
            buttons.AddAttribute(269, "Callback", new ModalButtonCallback(OnCreateExpertContactAsync));
            buttons.AddAttribute(270, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateExpertContactCreation));
            buttons.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(271, component => _findExpertModal = (Discovery.Client.Components.Modals.Modal)component);
        builder.CloseComponent();
        builder.AddMarkupContent(272, "\n\n");

        builder.OpenComponent<Discovery.Client.Components.Modals.Modal>(273);
        builder.AddAttribute(274, "Options", (IModalOptions)_findRvdModalOptions);
        builder.AddAttribute(275, "Content", (RenderFragment<IModalOptions>)(modalOptions => content =>
        {
            content.OpenComponent<ContactsCreateModalContent>(276);
            content.AddAttribute(277, "ModalText", Loc["RvdPopUpText"].Value);
            content.AddAttribute(278, "Email", UserConnectedEmail);
            content.AddAttribute(279, "PhoneNumber", UserConnectedPhone);
            content.AddAttribute(280, "IsCallBackModal", false);
            content.AddComponentReferenceCapture(281, component => _contactsRvdContactModalContent = (ContactsCreateModalContent)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(282, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(283);
            buttons.AddAttribute(284, "Text", Loc["Cancel"].Value);
            buttons.AddAttribute(285, "Callback", ModalButton.BoolResult(false));
            buttons.AddAttribute(286, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(options => OnResetForm(options, ContactModalEnum.Rdv)));
            buttons.CloseComponent();
            buttons.AddMarkupContent(287, "\n        ");
            buttons.OpenComponent<ModalLoadingButton>(288);
            buttons.AddAttribute(289, "Text", Loc["Confirm"].Value);
            buttons.AddAttribute(290, "LoadingText", Loc["ConfirmLoading"].Value);
            buttons.AddAttribute(291, "Callback", new ModalButtonCallback(OnCreateRvdContactAsync));
            buttons.AddAttribute(292, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateRvdContactCreation));
            buttons.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(293, component => _findRvdModal = (Discovery.Client.Components.Modals.Modal)component);
        builder.CloseComponent();
        builder.AddMarkupContent(294, "\n\n");

        builder.OpenComponent<Discovery.Client.Components.Modals.Modal>(295);
        // Title fixed in OnInitialized; the content and buttons below repeat the role, tier and
        // premium checks on each render.
        builder.AddAttribute(296, "Options", (IModalOptions)_preOrVipRdvModalOptions);
        builder.AddAttribute(297, "Content", (RenderFragment<IModalOptions>)(modalOptions => content =>
        {
            // Expert or RVD users on the VIP tier get only the embedded booking widget here, with
            // no form. Because of the early return, _callBackCreateModalContent is not captured by
            // this content.
            if (ViewModel.IsUserExpertOrRvd() && ViewModel.IsTiersVip())
            {
                // Fixed-size booking frame injected as raw markup; nothing from the user's data is
                // passed into it.
                content.AddMarkupContent(298, "<iframe width=\"800\" height=\"800\" frameborder=\"0\" src=\"https://app.agendize.com/web/widget/?c=AGENDIZE_WIDGET_ID&cs=false&lang=fr\"></iframe>");
                return;
            }

            content.OpenComponent<CallBackCreateModalContent>(299);
            content.AddAttribute(300, "Email", UserConnectedEmail);
            content.AddAttribute(301, "PhoneNumber", UserConnectedPhone);
            // Only this form receives the full licence dictionary, with values as well as keys.
            content.AddAttribute(302, "Licences", _licences);
            content.AddAttribute(303, "ModalText", Loc["PremiumCallBackPopUpText"].Value);
            content.AddComponentReferenceCapture(304, component => _callBackCreateModalContent = (CallBackCreateModalContent)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(305, "Buttons", (RenderFragment)(buttons =>
        {
            // Without premium, the modal has no Cancel or Confirm buttons. A VIP expert or RVD
            // user who is not premium gets only the widget and no buttons.
            if (_isTierPremium)
            {
                buttons.OpenComponent<ModalSecondaryButton>(306);
                buttons.AddAttribute(307, "Text", Loc["Cancel"].Value);
                buttons.AddAttribute(308, "Callback", ModalButton.BoolResult(false));
                buttons.AddAttribute(309, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(options => OnResetForm(options, ContactModalEnum.Prem)));
                buttons.CloseComponent();
                buttons.AddMarkupContent(310, "\n            ");
                buttons.OpenComponent<ModalLoadingButton>(311);
                buttons.AddAttribute(312, "Text", Loc["Confirm"].Value);
                buttons.AddAttribute(313, "LoadingText", Loc["ConfirmLoading"].Value);
                buttons.AddAttribute(314, "Callback", new ModalButtonCallback(OnPremCreationAsync));
                buttons.AddAttribute(315, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidatePremCreation));
                buttons.CloseComponent();
            }
        }));
        builder.AddComponentReferenceCapture(316, component => _preOrVipRdvModal = (Discovery.Client.Components.Modals.Modal)component);
        builder.CloseComponent();
        builder.AddMarkupContent(317, "\n\n");

        builder.OpenComponent<Discovery.Client.Components.Modals.Modal>(318);
        builder.AddAttribute(319, "Options", (IModalOptions)_callBackModalOptions);
        builder.AddAttribute(320, "Content", (RenderFragment<IModalOptions>)(modalOptions => content =>
        {
            content.OpenComponent<ContactsCreateModalContent>(321);
            content.AddAttribute(322, "ModalText", Loc["CallBackPopUpText"].Value);
            content.AddAttribute(323, "Email", UserConnectedEmail);
            content.AddAttribute(324, "PhoneNumber", UserConnectedPhone);
            // The only form rendered with IsCallBackModal set to true; the other three
            // ContactsCreateModalContent instances pass false.
            content.AddAttribute(325, "IsCallBackModal", true);
            content.AddComponentReferenceCapture(326, component => _callBackModalContent = (ContactsCreateModalContent)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(327, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(328);
            buttons.AddAttribute(329, "Text", Loc["Cancel"].Value);
            buttons.AddAttribute(330, "Callback", ModalButton.BoolResult(false));
            buttons.AddAttribute(331, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(options => OnResetForm(options, ContactModalEnum.CallBack)));
            buttons.CloseComponent();
            buttons.AddMarkupContent(332, "\n        ");
            buttons.OpenComponent<ModalLoadingButton>(333);
            buttons.AddAttribute(334, "Text", Loc["Confirm"].Value);
            buttons.AddAttribute(335, "LoadingText", Loc["ConfirmLoading"].Value);
            buttons.AddAttribute(336, "Callback", new ModalButtonCallback(OnCreateCallBackAsync));
            buttons.AddAttribute(337, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateCallBackCreation));
            buttons.CloseComponent();
        }));
        // The Show() target for OnCallBackCreation; like the other Modal references, it is null
        // until this render has run.
        builder.AddComponentReferenceCapture(338, component => _callBackModal = (Discovery.Client.Components.Modals.Modal)component);
        builder.CloseComponent();
    }
}
