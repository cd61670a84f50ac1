/*
 * Serves the account billing page, which shows one of four sections (bills, credit notes, payment
 * mode or billing address) chosen from the current URL. OnInitialized checks the Page route value,
 * sets up scripts, fills the shared ViewBag for the header, and subscribes to media-query changes.
 * OnInitializedAsync then builds the breadcrumb and navigation links. After each render,
 * OnAfterRenderAsync checks the authorization policy for the current path and redirects when it
 * fails. BuildRenderTree picks a mobile or desktop header from MediaQueries and then the matching
 * section component. Dispose undoes the toolbar and the event subscription.
 */
#nullable disable
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.BillInformations;
using Discovery.Client.Components.BillInformations.BillAddresses;
using Discovery.Client.Extensions;
using Discovery.Client.Services;
using Discovery.Client.Shared;
using Discovery.Dto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.ViewModels;
using Fluxor;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.Client.Components.Modals;
using ZalnoMex.Blazor.MVVM;
using Microsoft.Extensions.Configuration;
using Discovery.Client.Helpers;
using Discovery.Client.Components.Headers;
using System.ComponentModel.Design.Serialization;
using PhoneNumbers;
using Microsoft.Extensions.DependencyInjection;
using Substitution = Discovery.Dto.Substitution;
using Privivan.Common.Paginate;
using Microsoft.Extensions.Options;
using Discovery.Client.Components.Tutorials;
using Blazored.SessionStorage;

namespace Discovery.Client.Pages;

[Authorize]
[Route("/mon-compte/informations-facturation/")]
[Route("/mon-compte/informations-facturation/{Page}")]
public partial class BillInformation : ComponentBase, IWithBreadcrumbPage, IWithHeaderPage, IDisposable
{
    private string currentRelativePathUrl => $"/{NavigationManager.ToBaseRelativePath(NavigationManager.Uri)}";
    private void NavMenuMobile_Show()
    {
        // _navMenuMobile is only set by the reference capture in the mobile branch of
        // BuildRenderTree, which is the only branch that wires this click handler.
        _navMenuMobile.IsCollapsed = false;
    }
    protected override void OnInitialized()
    {
        #region Vérification des parametres d'url

        // On the base route without {Page}, Page is null and fails every comparison, so the user
        // is redirected to the bills section.
        if (Page != "factures" && Page != "avoirs" && Page != "mode-paiement" && Page != "adresse")
        {
            NavigationManager.NavigateTo(PageUrls.Bills, false);
            // Returning here skips the ViewBag setup and the media-query subscription; Dispose
            // still removes the handler, and removing a handler that was never added does nothing.
            return;
        }

        #endregion

        base.OnInitialized();
        SogeCommerceHelper.SetupScripts(Configuration, JSRuntime);
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("showKrToolbar");

        // The ViewBag is cleared before setting values so keys from a previously shown page do not
        // leak into this header.
        ViewBag.Clear();
        ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-facture-img.jpg");
        ViewBag.Set("ContentAdditionalClass", "model-list");
        ViewBag.Refresh();

        // setup media queries
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        // Reads the current state once, because the event only reports later changes.
        MediaQueries = MediaQueriesService.GetMediaQueries();
        // prepare ErrorScroller
        _errorScrollerHandleUserProfile = new ErrorScrollerHandle(JSRuntime);
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Both setups run through the interface methods, which read Url, Title,
        // AllowedAncestorUrls and the header members defined below.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await ((IWithHeaderPage)this).SetupNavigationLinks();

    }
    /// <summary>
    /// firstRender is not checked, so the policy is re-evaluated after every render, including
    /// renders triggered by media-query changes.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        var relativePathUrl = currentRelativePathUrl;
        if (relativePathUrl == PageUrls.Bills)
        {
            await ApplyPolicy("BillInformationPolicy");
        }
        else if (relativePathUrl == PageUrls.Credits)
        {
            await ApplyPolicy("CreditInformationPolicy");
        }
        else if (relativePathUrl == PageUrls.PaymentMode)
        {
            await ApplyPolicy("BillPaymentModePolicy");
        }
        else if (relativePathUrl == PageUrls.BillAddress)
        {
            await ApplyPolicy("BillingAddressPolicy");
        }
        else if (relativePathUrl == PageUrls.Unauthorized)
        {
            NavigationManager.NavigateTo(PageUrls.Unauthorized, false);
        }
        else
        {
            // Any path that matches none of the four sections or the unauthorized page falls back
            // to the bills section.
            NavigationManager.NavigateTo(PageUrls.Bills, false);
        }
    }
    private async Task ApplyPolicy(string policyName)
    {
        // Awaits the cascaded authentication state so the policy is evaluated against the current
        // user.
        var authState = await AuthenticationStateTask;
        var user = authState.User;

        var result = await AuthorizationService.AuthorizeAsync(user, policyName);
        if (!result.Succeeded)
        {
            // A successful check leaves navigation untouched; only a failure redirects,
            // client-side since forceLoad is false.
            NavigationManager.NavigateTo(PageUrls.Unauthorized, false);
        }
    }
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        // Stores the new state and requests a render so BuildRenderTree can swap between the
        // mobile and desktop headers.
        MediaQueries = mediaQueries;
        StateHasChanged();
    }
    #region Breadcrumb
    /// <summary>
    /// The breadcrumb points to the billing root whatever section is shown, with Home as its only
    /// allowed ancestor.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.BillInformations);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get { yield return PageUrls.Home; }
    }
    #endregion
    #region Header
    public string? PageName => "Bills";

    public Dictionary<string, object[]> GetHeaderUrlArguments() => null;

    public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
    {
        var attributes = new Dictionary<string, Dictionary<string, object>>();

        attributes.Add("Bills", new Dictionary<string, object>()
        {
            ["data-tutorial"] = TutorialManager.GetElementDataAttributes(22)
        });
        // The address tab carries two tutorial attribute strings joined by a space in one
        // data-tutorial value.
        attributes.Add("BillAddress", new Dictionary<string, object>()
        {
            ["data-tutorial"] = TutorialManager.GetElementDataAttributes(27)
                                + " " + TutorialManager.GetElementDataAttributes(28)
        });

        return attributes;
    }
    #endregion

    public void Dispose()
    {
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("hideKrToolbar");
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Hand-written render tree: sequence numbers are fixed per source position so the diffing
    /// stays stable between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (MediaQueries?.IsMobile ?? false)
        {
            builder.OpenComponent<PageNavHeaderMobile>(0);
            builder.AddAttribute(1, "Links", (IEnumerable<HeaderNavigationLink>)NavigationLinks);
            builder.AddAttribute(2, "CurrentPage", Page);
            builder.AddAttribute(3, "Onclick", EventCallback.Factory.Create(this, new Action(NavMenuMobile_Show)));
            // Keys keep the same header component instances across renders instead of letting the
            // diff rebuild them.
            builder.SetKey(PageNavHeaderMobileKey);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\n    ");
            builder.OpenComponent<NavMenuMobile>(5);
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<PageNavHeader>(7);
                body.AddAttribute(8, "Links", (IEnumerable<HeaderNavigationLink>)NavigationLinks);
                // The desktop header reuses PageNavHeaderKey inside the mobile menu body so the
                // same component identity appears in both layouts.
                body.SetKey(PageNavHeaderKey);
                body.CloseComponent();
            }));
            // Captures the rendered menu so NavMenuMobile_Show can expand it.
            builder.AddComponentReferenceCapture(9, component => _navMenuMobile = (NavMenuMobile)component);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<PageNavHeader>(10);
            builder.AddAttribute(11, "Links", (IEnumerable<HeaderNavigationLink>)NavigationLinks);
            builder.SetKey(PageNavHeaderKey);
            builder.CloseComponent();
        }

        // The section is chosen with the same path comparisons that OnAfterRenderAsync uses for
        // the policies, so each section renders under its own policy check.
        var relativePathUrl = currentRelativePathUrl;
        if (relativePathUrl == PageUrls.Bills)
        {
            builder.OpenComponent<BillsList>(12);
            // Passes a template that wraps TerminateContract in a cascading IModalOptions, so the
            // modal content can reach the options of the modal that hosts it.
            builder.AddAttribute(13, "TerminateContractModalContent", (RenderFragment<IModalOptions>)(modalOptions => content =>
            {
                content.OpenComponent<CascadingValue<IModalOptions>>(14);
                content.AddAttribute(15, "Value", modalOptions);
                content.AddAttribute(16, "ChildContent", (RenderFragment)(child =>
                {
                    child.OpenComponent<TerminateContract>(17);
                    child.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else if (relativePathUrl == PageUrls.Credits)
        {
            builder.OpenComponent<CreditList>(18);
            builder.CloseComponent();
        }
        else if (relativePathUrl == PageUrls.PaymentMode)
        {
            builder.OpenComponent<Components.BillInformations.PaymentMode>(19);
            builder.CloseComponent();
        }
        else if (relativePathUrl == PageUrls.BillAddress)
        {
            builder.OpenComponent<ErrorScroller>(20);
            // The handle created in OnInitialized is shared with the scroller that wraps the
            // address form.
            builder.AddAttribute(21, "Value", _errorScrollerHandleUserProfile);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(scrollerContent =>
            {
                scrollerContent.OpenComponent<Components.BillInformations.BillAddresses.BillAddress>(23);
                scrollerContent.AddAttribute(24, "SavedModalContent", (RenderFragment<IModalOptions>)(savedOptions => saved =>
                {
                    // The saved and unsaved modals show plain localized text and ignore the modal
                    // options they receive.
                    saved.AddContent(25, (string)Loc["BillInformationSavedPopupText"]);
                }));
                scrollerContent.AddAttribute(26, "UnsavedModalContent", (RenderFragment<IModalOptions>)(unsavedOptions => unsaved =>
                {
                    unsaved.AddContent(27, (string)Loc["BillInformationUnsavedPopupText"]);
                }));
                scrollerContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
