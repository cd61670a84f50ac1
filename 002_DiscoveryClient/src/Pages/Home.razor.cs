/*
 * Renders the authenticated home page by hand-building its render tree: CMS sections, a sticky
 * header of anchors and buttons, a quick-access block and a contacts block. Initialization picks
 * the CMS article by culture, subscribes to media-query changes and scrolls to any URL fragment.
 * The first render on desktop measures the header height, may start a browser download from query
 * parameters, and then launches the tutorial that fits the user's policies. The media-query
 * subscription made during initialization is removed in Dispose, and the measured header height is
 * shared with the sticky-header click handler.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.Client.Services;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Components.Youtube;
using Discovery.Dto;
using Discovery.Dto.Helpers;
using Discovery.Dto.Models;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Common.Paginate;

using Fluxor;

using IbanNet;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using PhoneNumbers;

using SubscriptionsDtos;

using ZalnoMex.Blazor.MVVM;

using Privivan.Blazor.Components.DataGrid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Privivan.Authentification.Dtos;
using Discovery.Dto.Models.Profiles;

using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Discovery.Dto.Helpers;

using System.Globalization;
using System.Security.Claims;

namespace Discovery.Client.Pages;

[Authorize]
[Route("/")]
public partial class Home : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element this page builds itself, so styles scoped to
    /// this attribute match them. Markup that comes from CMS sections or from child components does
    /// not receive it.
    /// </summary>
    private const string CssScopeAttribute = "b-qleuy7ycfz";

    /// <summary>
    /// These three members serve the breadcrumb interface; the strings are wrapped in completed
    /// tasks because the interface exposes them as tasks, and the home page declares no allowed
    /// ancestor URLs.
    /// </summary>
    public Task<string> Url => Task.FromResult<string>(PageUrls.Home);
    public Task<string> Title => Task.FromResult<string>(Loc["DefaultBreadcrumbTitle"]);
    public IEnumerable<string> AllowedAncestorUrls => Enumerable.Empty<string>();

    /// <summary>
    /// Read from configuration on every access and used as the link target of the Horizon
    /// quick-access button.
    /// </summary>
    private string ManageHorizonUrl
    {
        get
        {
            return Configuration["ManageHorizonUrl"];
        }
    }

    /// <summary>
    /// The sticky header always carries "home-sticky-header", followed by whatever
    /// CollapsedMenuClass returns.
    /// </summary>
    private string StickyHeaderCssClass
    {
        get
        {
            return $"home-sticky-header {CollapsedMenuClass}";
        }
    }

    /// <summary>
    /// Picks the help-center path segment from the UI language only, ignoring the region. For
    /// example, "es-MX" gives "es", while "en-US" or "de-DE" falls back to "fr".
    /// </summary>
    private static string CountryIsoCode
    {
        get
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "es")
                return "es";

            return "fr";
        }
    }

    /// <summary>
    /// Takes the href of the first "Bills" navigation link, blocking on the task's Result; when the
    /// list is empty it falls back to PageUrls.Bills.
    /// </summary>
    private string BillInformationHRef
    {
        get
        {
            var links = HeaderNavigationLinkService.GetNavigationLinks("Bills", null, null);
            var firstLink = links.Result.FirstOrDefault();
            if (firstLink != null)
                return firstLink.Href;

            return PageUrls.Bills;
        }
    }

    /// <summary>
    /// Clearing the view bag before setting the entry keeps entries left by a previously shown page
    /// from carrying over. Refresh then lets the layout pick up the "home" content class.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        ViewBag.Clear();
        ViewBag.Set("ContentAdditionalClass", "home");
        ViewBag.Refresh();
    }

    /// <summary>
    /// Media queries are read before subscribing, so the first render already has a value; the
    /// handler attached here must be detached in Dispose.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        // Called through the interface type because SetupBreadcrumb is reached via
        // IWithBreadcrumbPage rather than as a member of the class.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        // Only a culture whose name is exactly "es" selects the Spanish article; a regional name
        // such as "es-ES" takes the else branch and loads "home".
        if (CultureInfo.CurrentCulture.ToString().Equals("es"))
        {
            var x = await CmsService.GeArticleByUrlAsync("accueil", "home-es");
            // Only the second tuple item, the article content, is kept; BuildRenderTree iterates
            // its sections.
            HomepageContent = x.Item2;
        }
        else 
        {
            var x = await CmsService.GeArticleByUrlAsync("accueil", "home");
            HomepageContent = x.Item2;
        }

        // For a URI ending in "/#opening", the split gives two parts and "opening" is passed to
        // scrollToY with an offset of 50. Only the text between the first and second "#" is used.
        var urlSplit = NavigationService.Uri.Split("#");
        if (urlSplit.Length > 1)
        {
            (((IJSInProcessRuntime)JSRuntime))
                                .InvokeVoid("scrollToY", urlSplit[1], null, 50);
        }
    }

    /// <summary>
    /// Runs after every render, not just the first, so anchors in content rendered later (such as
    /// CMS sections) are also handled. The synchronous in-process call needs a runtime that
    /// implements IJSInProcessRuntime; otherwise the cast throws.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("ModifyHrefAnchor");
    }

    /// <summary>
    /// Runs its work once, on the first render and only on desktop. On mobile nothing here runs, so
    /// the header height is never measured and the tutorial is not started from this page.
    /// </summary>
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            if (MediaQueries.IsDesktop)
            {
                // Stored for OnStickyHeaderNodeClicked, which passes it to the scroll function so
                // targets are not hidden under the header.
                _headerHeight = ((IJSInProcessRuntime)JSRuntime).Invoke<int>("getHeaderHeight");

                // All four checks must hold. For example, command "dl" with a hash and an absolute
                // link passes, while a relative link such as "/files/a.zip" fails the well-formed
                // absolute URI check and nothing is downloaded.
                if (
                    QueryCommand == "dl" &&
                    !string.IsNullOrEmpty(DemoHash) &&
                    !string.IsNullOrEmpty(QueryDownloadLink) &&
                    Uri.IsWellFormedUriString(QueryDownloadLink, UriKind.Absolute)
                    )
                {
                    // The server is told about the email click first, using the hash; the browser
                    // download starts only when that call returns true.
                    var isDownloadLinkOk = await CustomerManagementService.NotifyCustomerEmailClickedAsync(DemoHash);
                    if (isDownloadLinkOk)
                    {
                        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("basicBrowserDownload", QueryDownloadLink);
                    }
                }

                // Passing false lets StartTutorial decide from its own stored state whether to
                // show the tutorial, unlike a forced start.
                await RunTutorial(false);
            }
        }
    }

    /// <summary>
    /// Raised by the media-query service outside Blazor's own event handling, so StateHasChanged is
    /// needed to re-render with the new layout flags.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Without this unsubscription, the service would keep a reference to the disposed page and
    /// keep calling StateHasChanged on it.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    private async Task<bool> CanAccessSaasSoftware()
    {
        return await ApplyPolicy("CheckTiersCanAccessSaasConsole");
    }

    private async Task<bool> CanAccessHorizonSoftware()
    {
        return await ApplyPolicy("HorizonPolicy");
    }

    /// <summary>
    /// The title is singular only when the count is 1, that is, when neither the SaaS nor the
    /// Horizon policy succeeds.
    /// </summary>
    private string QuickAccessTitle => QuickAccessButtonCount() == 1 ? Loc["QuickAccess"] : Loc["QuickAccesses"];

    /// <summary>
    /// Produces a layout class from the button count; for example, a user passing both policies
    /// gets "column-3".
    /// </summary>
    private string GetQuickAccessButtonsClass()
    {
        return $"column-{QuickAccessButtonCount()}";
    }

    /// <summary>
    /// Awaits the cascaded authentication state and evaluates the named policy for its user; only a
    /// succeeded result returns true.
    /// </summary>
    private async Task<bool> ApplyPolicy(string policyName)
    {
        var user = (await authenticationStateTask).User;

        if ((await AuthorizationService.AuthorizeAsync(user, policyName)).Succeeded)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts at 1 for the help-center button, which is always rendered, and adds one for each of
    /// the two policies that succeed, so the result is 1 to 3. Each policy check blocks on the
    /// task's Result, and the count does not look at the media queries.
    /// </summary>
    private int QuickAccessButtonCount()
    {
        var buttonsCount = 1;

        if (CanAccessSaasSoftware().Result)
            buttonsCount++;

        if (CanAccessHorizonSoftware().Result)
            buttonsCount++;

        return buttonsCount;
    }

    /// <summary>
    /// Returns the CSS class for a sticky-header node: "active" when its linked section is marked
    /// active, otherwise an empty string.
    /// </summary>
    private static string NodeActiveClass(bool active)
    {
        if (!active)
            return string.Empty;

        return "active";
    }

    /// <summary>
    /// Scrolls to the element matched by the selector, offset by the header height measured on the
    /// first desktop render.
    /// </summary>
    private Task OnStickyHeaderNodeClicked(string linkedItemQuerySelector)
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector", linkedItemQuerySelector, null, null, _headerHeight);

        return Task.CompletedTask;
    }


    /// <summary>
    /// Opens the video modal titled with the localized button text; this page is passed as the
    /// receiver for the player-event callback, and logAction is set to true.
    /// </summary>
    private async Task ShowYoutubeModal()
    {
        // Parameters for youtube popup
        var videoLink = YoutubeVideoLink;
        var title = Loc["DiscoverWithVideoBtn"].ToString();
        var logAction = true;

        await ModalService.ShowYoutubeModal(
            title,
            videoLink,
            logAction,
            this,
            OnYoutubePlayerEvent);
    }

    /// <summary>
    /// Accepts player events from the modal and does nothing with them.
    /// </summary>
    private Task OnYoutubePlayerEvent(YoutubePlayer youtubePlayer)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Starts the bills tutorial on demand from the sticky-header button shown to users who pass
    /// BillInformationPolicy.
    /// </summary>
    private async Task OnBill_AddressClick()
    {
        await TutorialLauncher.BillTutorial();
    }

    /// <summary>
    /// Returns early on mobile. Otherwise it chooses exactly one tutorial in priority order: SaaS
    /// console first, then bills, then the general one. A user who passes both the console and
    /// bills policies gets the console tutorial.
    /// </summary>
    private async Task RunTutorial(bool force)
    {
        var user = (await authenticationStateTask).User;

        if (MediaQueries.IsMobile)
            return;

        TutorialOptions tutoOptions = null;
        NavigationInfos tutoInfos = null;

        // Evaluated before the console check and used only when that check fails.
        var billInformationPolicy = (await AuthorizationService.AuthorizeAsync(user, "BillInformationPolicy")).Succeeded;

        if ((await AuthorizationService.AuthorizeAsync(user, "CheckTiersCanAccessSaasConsole")).Succeeded)
        {
            tutoOptions = await GetConsoleTutorialOptions(Tutorials, UserService, TutorialLoc, user, AuthorizationService);
            tutoInfos = GetConsoleTutorialNavigationInfos(UserService, NavigationManager);
        }
        else if (billInformationPolicy)
        {
            tutoOptions = GetBillsTutorialOptions(Tutorials, UserService, TutorialLoc);
            tutoInfos = GetBillTutorialNavigationInfos(UserService, NavigationManager);
        }
        else
        {
            tutoOptions = GetTutorialOptions(Tutorials, UserService, TutorialLoc);
            tutoInfos = GetTutorialNavigationInfos();
        }

        // Every branch starts from step index 0; force is passed through so callers can restart a
        // tutorial that the stored state would otherwise skip.
        await Tutorials.StartTutorial(tutoOptions, tutoInfos, 0, LocalStorageService, Configuration, force);
    }

    /// <summary>
    /// Builds the general tutorial from a fixed list of step keys, passing the user's profile
    /// string and the tutorial localizer to the manager.
    /// </summary>
    public static TutorialOptions GetTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc)
    {
        var tutorialSteps = new string[] { "Welcome", "LeftMenu", "Header", "PersonalInformations", "PreferencesCenter", "Profiles", "UserList", "UserList_Admin", "PersonalInformations_Admin", "PreferencesCenter_Admin"
            , "Profiles_Admin"};
        var tutorialOptions = tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, tutorialSteps);

        return tutorialOptions;
    }

    /// <summary>
    /// Maps tutorial steps, identified by the element data attribute built from each number, to the
    /// clicks replayed when moving to the next or previous step. A click with
    /// WaitForElementQuerySelector waits for that element to appear before continuing, and Restart
    /// marks clicks that switch page or open content. Entries are listed in flow order, not numeric
    /// order.
    /// </summary>
    public static NavigationInfos GetTutorialNavigationInfos()
    {
        NavigationInfos infos = new NavigationInfos();

        infos.Infos.AddRange(new NavigationInfo[] {
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(2),
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // Moving past element 2 clicks the personal-information navigation
                            // entry and waits for element 3 to exist on the new page.
                            TargetQuerySelector = "[data-tutorialnav='personal-informations']",
                            WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3),
                            Restart = true
                        }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(3),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // Going back from element 3 clicks the logo container.
                            TargetQuerySelector = ".logo-ctn"
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(5),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3)
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7)
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(7),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // From element 7, the next step opens the user list and waits for the
                            // grid header before restarting.
                            TargetQuerySelector = "[data-tutorialnav='user-list']",
                            WaitForElementQuerySelector = ".datagrid-header",
                            Restart = true
                        }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(9),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // Going back from element 9 takes two clicks: first to personal
                            // information, waiting for element 7, then a click on element 7 itself
                            // with a restart.
                            TargetQuerySelector = "[data-tutorialnav='personal-informations']",
                            WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                        },
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                            Restart = true
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(10),
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // The next click from element 10 clicks that same element and waits
                            // for a modal background, so the following steps run inside the modal.
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                            WaitForElementQuerySelector = ".modal-bg",
                            Restart =  true
                        }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(12),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // Both directions from element 12 click ".close", dismissing the modal
                            // opened from element 10.
                            TargetQuerySelector = ".close"
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = ".close"
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(11),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                            WaitForElementQuerySelector = ".modal-bg",
                            Restart = true
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // From element 11, the flow clicks the show-other-user entry and waits
                            // for element 4 before restarting.
                            TargetQuerySelector = "[data-tutorialnav='show-other-user']",
                            WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4),
                            Restart = true
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(4),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = "[data-tutorialnav='user-list']",
                            WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(11),
                            Restart = true
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                        }
                    },
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(6),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4)
                        }
                    },
                    NextClicks = new List<NavigationClick> {
                        new NavigationClick {
                            // From element 6, the flow clicks element 7 and waits for element 8,
                            // which has only a previous click back to element 6.
                            TargetQuerySelector =TutorialManager.GetElementDataAttributeQuerySelector(7),
                            WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8),
                            Restart = true
                        }
                    }
                },
                new NavigationInfo
                {
                    CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(8),
                    PreviousClicks = new List<NavigationClick> {
                        new NavigationClick {
                            TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                        }
                    }
                }
            });

        return infos;
    }

    /// <summary>
    /// Builds the bills tutorial from five fixed step keys, resolved against the user's profile in
    /// the same way as the general tutorial.
    /// </summary>
    public static TutorialOptions GetBillsTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc)
    {
        var tutorialSteps = new string[] { "Bills_Welcome", "Bills_RightMenu", "Bills_BillsList", "Bills_BillsAddress", "Bills_BillsAddress_Admin" };
        var tutorialOptions = tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, tutorialSteps);

        return tutorialOptions;
    }

    /// <summary>
    /// StartUrl records the current URI, and the first entry is a plain "start" marker with no
    /// clicks.
    /// </summary>
    public static NavigationInfos GetBillTutorialNavigationInfos(IUserService userService, NavigationManager navigationManager)
    {
        NavigationInfos infos = new NavigationInfos() { StartUrl = navigationManager.Uri };

        infos.Infos.AddRange(new NavigationInfo[] {
            new NavigationInfo
            {
                CurrentStepElementDataAttribute = "start"
            },
            new NavigationInfo
            {
                CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(21),
                NextClicks = new List<NavigationClick>
                {
                    new NavigationClick {
                        TargetQuerySelector =  "[data-tutorialnav='bill-informations']",
                        WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(22),
                        Restart = true
                    }
                }
            },
            new NavigationInfo
            {
                CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(22),
                NextClicks = new List<NavigationClick>
                {
                    new NavigationClick {
                        TargetQuerySelector = "[data-tutorialnav='bill-informations']",
                        WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(23),
                        Restart = true
                    }
                }
            },

            new NavigationInfo{
                CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(26),
                PreviousClicks = new List<NavigationClick>
                {
                    new NavigationClick
                    {
                        TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(22),
                        WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(25),
                        Restart = true
                    }
                },
                NextClicks = new List<NavigationClick>{
                    new NavigationClick{
                        TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(27)
                    }
                }
            }
        });

        // The final step's attribute depends on the parsed profile: Client_Admin ends on 28, every
        // other profile on 27.
        var endTuto = ProfileHelper.ProfileFromString(userService.AuthentifiedUser.Profile) == Profiles.Client_Admin ?
            28 : 27;

        // From the final step, going back clicks element 22 and waits for element 26 before
        // restarting.
        infos.Infos.Add(new NavigationInfo
        {
            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(endTuto),
            PreviousClicks = new List<NavigationClick>
            {
                new NavigationClick
                {
                    TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(22),
                    WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(26),
                    Restart = true
                }
            }
        });

        return infos;
    }
    
    /// <summary>
    /// Evaluates both the expert and Rvd policies up front; expert wins when both succeed, and a
    /// user passing neither gets the client welcome step. Each variant has a single step.
    /// </summary>
    public static async Task<TutorialOptions> GetConsoleTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc, ClaimsPrincipal user, IAuthorizationService AuthorizationService)
    {
        var IsExpertPolicy = (await AuthorizationService.AuthorizeAsync(user, "CheckTiersIsSaasExpert")).Succeeded;
        var IsRvdPolicy = (await AuthorizationService.AuthorizeAsync(user, "CheckTiersIsSaasRvd")).Succeeded;

        if (IsExpertPolicy)
        {
            var tutorialSteps = new string[] { "Console_Welcome_Ec" };
            return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, tutorialSteps);
        }

        if (IsRvdPolicy)
        {
            var tutorialSteps = new string[] { "Console_Welcome_Rvd" };
            return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, tutorialSteps);
        }

        var tutorialStepsCli = new string[] { "Console_Welcome_Cli" };
        return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, tutorialStepsCli);
    }

    /// <summary>
    /// Holds only the "start" marker, as each console tutorial has one step and needs no navigation
    /// clicks.
    /// </summary>
    public static NavigationInfos GetConsoleTutorialNavigationInfos(IUserService userService, NavigationManager navigationManager)
    {
        NavigationInfos infos = new NavigationInfos() { StartUrl = navigationManager.Uri };

        infos.Infos.AddRange(new NavigationInfo[] {
            new NavigationInfo
            {
                CurrentStepElementDataAttribute = "start"
            }
          });

        return infos;
    }

    /// <summary>
    /// Builds the render tree directly. Sequence numbers are fixed per source position and are
    /// reused across loop iterations, so the diff can match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the browser document title from the localized "TitlePage" text.
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, CssScopeAttribute);
        // Until the CMS article has loaded, HomepageContent is null and no sections render.
        foreach (var section in HomepageContent?.Section ?? Enumerable.Empty<SectionCmsModel>())
        {
            // On mobile, a section whose markup contains "cms-container-header-responsive" is
            // wrapped in a scoped div. Every other section is inserted unwrapped.
            if (MediaQueries.IsMobile && section.SecFileData.Contains("cms-container-header-responsive"))
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "cms-container-part-header-responsive");
                builder.AddAttribute(7, CssScopeAttribute);
                // The CMS HTML is inserted as markup, not encoded text, so its tags render as
                // elements.
                builder.AddContent(8, (MarkupString)section.SecFileData);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(9, (MarkupString)section.SecFileData);
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n\n");

        // The sticky header: anchors to the page's blocks, the video and the bills tutorial.
        builder.OpenComponent<StickyHeader>(103);
        builder.AddAttribute(104, "class", StickyHeaderCssClass);
        // The two nodes link to ".quick-access" and ".opening-times", the class names of the
        // sections rendered further down; renaming either class breaks the link.
        builder.AddAttribute(105, "ChildContent", (RenderFragment)(header =>
        {
            foreach (var (selector, label) in new[] { (".quick-access", QuickAccessTitle), (".opening-times", Loc["Contacts"].Value) })
            {
                header.OpenComponent<StickyHeaderNode>(106);
                header.AddAttribute(107, "LinkedElementQuerySelector", selector);
                // StickyHeaderNode supplies the active flag, which NodeActiveClass turns into the
                // node's class.
                header.AddAttribute(108, "Template", (RenderFragment<bool>)(active => node =>
                {
                    node.OpenElement(109, "a");
                    node.AddAttribute(110, "class", $"sticky-node {NodeActiveClass(active)}");
                    // Each loop iteration has its own selector variable, so every node's click
                    // handler scrolls to its own section.
                    node.AddAttribute(111, "onclick", EventCallback.Factory.Create(this, () => OnStickyHeaderNodeClicked(selector)));
                    node.AddContent(112, label);
                    node.CloseElement();
                }));
                header.CloseComponent();
            }
            header.OpenElement(113, "button");
            header.AddAttribute(114, "class", "btn-2 cta-2 youtube-btn");
            header.AddAttribute(115, "onclick", EventCallback.Factory.Create(this, ShowYoutubeModal));
            header.AddContent(116, Loc["DiscoverWithVideoBtn"].Value);
            header.CloseElement();
            // Shows the bills-tutorial button only to users who pass BillInformationPolicy; others
            // see nothing in its place.
            header.OpenComponent<AuthorizeView>(117);
            header.AddAttribute(118, "Policy", "BillInformationPolicy");
            header.AddAttribute(119, "Authorized", (RenderFragment<AuthenticationState>)(context => bill =>
            {
                bill.OpenElement(120, "button");
                bill.AddAttribute(121, "class", "btn-2 cta-2 bills-tutorial-btn");
                bill.AddAttribute(122, "onclick", EventCallback.Factory.Create(this, OnBill_AddressClick));
                bill.AddContent(123, Loc["BillsTutorial"].Value);
                bill.CloseElement();
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();

        // Quick-access section; its title and column class both depend on QuickAccessButtonCount.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "bottom-part");
        builder.AddAttribute(13, CssScopeAttribute);
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "part-title");
        builder.AddAttribute(16, CssScopeAttribute);
        builder.OpenElement(17, "h2");
        builder.AddAttribute(18, "class", "black");
        builder.AddAttribute(19, CssScopeAttribute);
        builder.AddContent(20, QuickAccessTitle);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n    ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "quick-access");
        builder.AddAttribute(24, CssScopeAttribute);
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", $"btn-ctn {GetQuickAccessButtonsClass()}");
        builder.AddAttribute(27, CssScopeAttribute);
        builder.OpenElement(28, "a");
        builder.AddAttribute(29, "class", "btn-2 cta-2");
        // The help-center link always renders, with its path ending in the country code ("es" or
        // "fr").
        builder.AddAttribute(30, "href", $"https://support.vendor.example/hc/{CountryIsoCode}");
        builder.AddAttribute(31, "target", "_blank");
        builder.AddAttribute(32, CssScopeAttribute);
        builder.AddContent(33, Loc["HelpCenter"].Value);
        builder.CloseElement();
        // The SaaS and Horizon buttons exist only on desktop, each one gated by its own policy.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenComponent<AuthorizeView>(34);
            builder.AddAttribute(35, "Policy", "CheckTiersCanAccessSaasConsole");
            builder.AddAttribute(36, "Authorized", (RenderFragment<AuthenticationState>)(context => saasBuilder =>
            {
                saasBuilder.OpenElement(37, "a");
                saasBuilder.AddAttribute(38, "class", "btn-2 cta-2");
                saasBuilder.AddAttribute(39, "href", PageUrls.SaasConsole);
                saasBuilder.AddAttribute(40, CssScopeAttribute);
                saasBuilder.AddContent(41, Loc["ManageSaasSoftware"].Value);
                saasBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<AuthorizeView>(42);
            builder.AddAttribute(43, "Policy", "HorizonPolicy");
            builder.AddAttribute(44, "Authorized", (RenderFragment<AuthenticationState>)(context => horizonBuilder =>
            {
                horizonBuilder.OpenElement(45, "a");
                horizonBuilder.AddAttribute(46, "class", "btn-2 cta-2");
                // Opens the configured Horizon address in a new tab.
                horizonBuilder.AddAttribute(47, "href", ManageHorizonUrl);
                horizonBuilder.AddAttribute(48, "target", "_blank");
                horizonBuilder.AddAttribute(49, CssScopeAttribute);
                horizonBuilder.AddContent(50, Loc["HorizonSoftware"].Value);
                horizonBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        // These closes end the button container, the quick-access div and the bottom-part div, in
        // that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The spacer between the two sections is larger on desktop than on other layouts.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenComponent<Spacer6>(51);
            builder.AddAttribute(52, "Vertical", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Spacer4>(53);
            builder.AddAttribute(54, "Vertical", true);
            builder.CloseComponent();
        }

        // Contacts section; its ".opening-times" class is the target of the second sticky-header
        // node.
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "bottom-part light-gray-bg");
        builder.AddAttribute(57, CssScopeAttribute);
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "part-title");
        builder.AddAttribute(60, CssScopeAttribute);
        builder.OpenElement(61, "h2");
        builder.AddAttribute(62, "class", "black");
        builder.AddAttribute(63, CssScopeAttribute);
        builder.AddContent(64, Loc["Contacts"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(65, "\n    ");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "opening-times");
        builder.AddAttribute(68, CssScopeAttribute);

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, CssScopeAttribute);
        builder.OpenElement(71, "h3");
        builder.AddAttribute(72, "class", "black");
        builder.AddAttribute(73, CssScopeAttribute);
        builder.AddContent(74, Loc["AssistanceAndActivation"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(75, "\n            ");
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "phone");
        builder.AddAttribute(78, CssScopeAttribute);
        builder.AddContent(79, Loc["AssistanceAndActivationPhone"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(80, "\n            ");
        builder.OpenElement(81, "p");
        builder.AddAttribute(82, CssScopeAttribute);
        // The opening-time text is rendered as markup, so HTML held in the localized resource is
        // displayed as formatting, not as literal text.
        builder.AddContent(83, new MarkupString(Loc["AssistanceAndActivationOpeningTime"].Value));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(84, "\n        ");

        builder.OpenElement(85, "div");
        builder.AddAttribute(86, CssScopeAttribute);
        builder.OpenElement(87, "h3");
        builder.AddAttribute(88, "class", "black");
        builder.AddAttribute(89, CssScopeAttribute);
        builder.AddContent(90, Loc["Sales"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(91, "\n            ");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "phone");
        builder.AddAttribute(94, CssScopeAttribute);
        builder.AddContent(95, Loc["SalesPhone"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(96, "\n            ");
        builder.OpenElement(97, "p");
        builder.AddAttribute(98, CssScopeAttribute);
        // Same markup handling for the sales opening times.
        builder.AddContent(99, new MarkupString(Loc["SalesOpeningTime"].Value));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(100, "\n");

        // A trailing vertical spacer closes the page on every layout.
        builder.OpenComponent<Spacer6>(101);
        builder.AddAttribute(102, "Vertical", true);
        builder.CloseComponent();
    }
}
