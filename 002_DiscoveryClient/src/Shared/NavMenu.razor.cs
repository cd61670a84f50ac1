/*
 * Holds the state behind the side navigation menu. Each submenu has an open flag that its toggle
 * handler flips and writes to a per-user menu cache. Each submenu also has an "is active" check
 * that prefix-matches the current URI against page URLs, plus small getters that turn these flags
 * into CSS class names. The whole menu can be collapsed; while it is collapsed, mouse enter and
 * leave start a one-shot timer whose callback flips a hover flag and notifies the parent through
 * CollapsedChanged. OnInitialized must run before any size-class getter, because it loads the
 * media queries those getters read, and Dispose stops a pending timer.
 */
using Discovery.BusinessLogic.Services;
using Privivan.Authentification.Dtos;
using Discovery.Client.Components.RightPanels;
using Discovery.Client.Helpers;
using Discovery.Client.Services;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services.Menu;

namespace Discovery.Client.Shared
{
    public partial class NavMenu : ViewBase<ICurrentUserViewModel, object>, IDisposable
    {
        /// <summary>
        /// True while the whole menu is collapsed. OnInitialized sets it from the Collapsed
        /// parameter, and ChangeMenuCollapse flips it. StartTimer and StopTimer both return at once
        /// while it is false.
        /// </summary>
        private bool _menuCollapsed;
        /// <summary>
        /// One-shot timer created by StartTimer and disposed by StopTimer. It is set to null
        /// whenever StopTimer clears _timerRunning.
        /// </summary>
        private System.Threading.Timer _showTimer;
        /// <summary>
        /// Keeps _showTimer from being created twice. It is read outside the lock and checked again
        /// inside it, because the timer callback runs on a thread-pool thread while mouse events
        /// arrive on the UI side.
        /// </summary>
        private bool _timerRunning;
        private AuthenticationState _authenticationState;
        private bool _hasOnlineSoftwareAccess;
        /// <summary>
        /// Each _show...SubMenu flag below says whether that submenu is open. Its field name, taken
        /// through nameof, is also the MenuName its toggle writes to the cache, so renaming a field
        /// changes the MenuName stored for that submenu.
        /// </summary>
        private bool _showUserCardSubMenu;
        private bool _showCustomersSubMenu;
        private bool _showSoftwareOnlineSubMenu;
        private bool _showAccessOnlineSoftwareSubMenu;
        private bool _showFormationsSubMenu;
        private bool _showProspectSubMenu;
        private bool _showTechnicalSupportSubMenu;
        private bool _showAssistanceSubMenu;
        private bool _showPrescriberRessourcesSubMenu;
        private bool _showMyActivitySubMenu;
        private bool _showCustomerTrainingsSubMenu;
        private bool _showRessourcesSubMenu;
        /// <summary>
        /// Set by the first Dispose call, so that later calls do nothing more.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Supplied by an enclosing cascading authentication state. ApplyPolicy awaits it, so it
        /// must be present before that method is called.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> AuthenticationStateTask { get; set; }
        /// <summary>
        /// Shared by both collapsed-class getters, and compared with the Collapsed parameter at
        /// start-up to decide the initial state.
        /// </summary>
        public const string ConstMenuCollapsedClass = "menu-collapsed";
        /// <summary>
        /// Depends only on _menuCollapsed: empty while expanded, the collapsed class otherwise.
        /// SetMenuCollapsed sends this value to the parent, so a hover change alone sends the same
        /// value as before.
        /// </summary>
        public string CollapsedMenuClass { 
            get {
                if (!_menuCollapsed)
                {
                    return string.Empty;
                }
                return ConstMenuCollapsedClass;  
            }
        }

        /// <summary>
        /// Gives the collapsed class only when the menu is collapsed and the hover flag is also
        /// set. For example, once the hover timer flips _hoverMenuCollapsed to false on a collapsed
        /// menu, this returns empty until a later tick sets the flag back.
        /// </summary>
        public string HoveredCollapsedMenuClass
        {
            get
            {
                if (!_menuCollapsed)
                {
                    return string.Empty;
                }
                if (!_hoverMenuCollapsed)
                {
                    return string.Empty;
                }
                return ConstMenuCollapsedClass;
            }
        }


        [Inject]
        private IUserService UserService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }
        [Inject]
        private IStringLocalizer<NavMenu> Loc { get; set; }
        [Inject]
        private IStringLocalizer<UserRightPanelDetail> LocUser { get; set; }
        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }
        [Inject]
        private INavigationService NavigationService { get; set; }
        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }
        /// <summary>
        /// Per-user store of submenu open states; every toggle handler keys its entry by
        /// UserService.PcfCode.
        /// </summary>
        [Inject]
        private IMenuServiceCache Cache { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; }
        /// <summary>
        /// Bound together with CollapsedChanged and CollapsedExpression; SetMenuCollapsed pushes
        /// the new class through CollapsedChanged, and a menu created again starts from it.
        /// </summary>
        [Parameter]
        public string Collapsed { get; set; }

        /// <summary>
        /// Receives CollapsedMenuClass from SetMenuCollapsed after a manual collapse or expand and
        /// after each hover timer tick.
        /// </summary>
        [Parameter]
        public EventCallback<string> CollapsedChanged { get; set; }

        [Parameter]
        public Expression<Func<string>> CollapsedExpression { get; set; }

        /// <summary>
        /// Set in OnInitialized and replaced on every MediaQueriesChanged event. Every Sizeclass
        /// getter dereferences it, so none of them may be read before initialization.
        /// </summary>
        public MediaQueries MediaQueries { get; set; }





        #region Menu

        /// <summary>
        /// Flips the user card flag, then writes the flag's new value to the cache under the
        /// current user's code; every submenu below repeats this pattern. IsCollapsed receives the
        /// flag as it is after the flip, so opening a closed submenu stores true.
        /// </summary>
        private void ToggleUserCard(MouseEventArgs a)
        {
            _showUserCardSubMenu = !_showUserCardSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showUserCardSubMenu),
                IsCollapsed = _showUserCardSubMenu
            });
        }

        /// <summary>
        /// Each page URL is resolved against the app base with ToAbsoluteUri so it can be compared
        /// with the absolute current URI. Because the match is a case-insensitive prefix, deeper
        /// paths or a query string under any of the three pages also count as active. The property
        /// is expression-bodied, so it is evaluated again on every read.
        /// </summary>
        bool IsUserCardLinkActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.OnlineBackupBase).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                      || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.TrialVersionsBase).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                      || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.MySoftwaresAndServices).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Adds "active" to the user card entry while the current page falls under one of its
        /// pages.
        /// </summary>
        string UserCardActiveCssClass
        {
            get
            {
                if (!IsUserCardLinkActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        /// <summary>
        /// Gives "toggle" while the submenu is open and empty otherwise. UserCardCollapsedClass
        /// below gives "opened" or "closed" from the same flag.
        /// </summary>
        string UserCardSubMenuCssClass
        {
            get
            {
                if (!_showUserCardSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string UserCardCollapsedClass
        {
            get
            {
                if (!_showUserCardSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        /// <summary>
        /// Gives "m" on mobile and "s" otherwise. Each submenu has an identical getter that reads
        /// MediaQueries, which OnInitialized loads.
        /// </summary>
        private string UserCardSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }


        /// <summary>
        /// Same flip-and-cache pattern as ToggleUserCard, applied to the customers submenu.
        /// </summary>
        private void ToggleCustomers(MouseEventArgs a)
        {
            _showCustomersSubMenu = !_showCustomersSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showCustomersSubMenu),
                IsCollapsed = _showCustomersSubMenu
            });
        }

        /// <summary>
        /// Active under the customer management page or the customer tags page, matched by
        /// case-insensitive prefix.
        /// </summary>
        bool IsCustomersActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.CustomerManagement).ToString(),
                                                                              StringComparison.OrdinalIgnoreCase)
                                                              || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.CustomerTags).ToString(),
                                                                              StringComparison.OrdinalIgnoreCase)
        ;

        string CustomersActiveCssClass
        {
            get
            {
                if (!IsCustomersActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string CustomersSubMenuCssClass
        {
            get
            {
                if (!_showCustomersSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string CustomersCollapsedClass
        {
            get
            {
                if (!_showCustomersSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string CustomerSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }


        /// <summary>
        /// Same flip-and-cache pattern, applied to the online software submenu.
        /// </summary>
        private void ToggleSoftwareOnline(MouseEventArgs a)
        {
            _showSoftwareOnlineSubMenu = !_showSoftwareOnlineSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showSoftwareOnlineSubMenu),
                IsCollapsed = _showSoftwareOnlineSubMenu
            });
        }

        /// <summary>
        /// Requests the "Bills" links on every read and blocks on the task's Result. When the list
        /// has a first entry, that entry's Href is returned; an empty list falls back to
        /// PageUrls.Bills. Both reads of Result come from the same task, so the entry checked is
        /// the entry returned. A faulted task throws from Result at render time.
        /// </summary>
        private string BillInformationHRef
        {
            get
            {
                var navigationLinksTask = HeaderNavigationLinkService.GetNavigationLinks("Bills");
                if (navigationLinksTask.Result.FirstOrDefault() is not null)
                {
                    return navigationLinksTask.Result.FirstOrDefault().Href;
                }
                return PageUrls.Bills;
            }
        }

        /// <summary>
        /// Covers the same three pages as IsUserCardLinkActive plus the SaaS console, so this entry
        /// and the user card entry can both be active at once.
        /// </summary>
        bool IsSoftwareOnlineLinkActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.OnlineBackupBase).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                      || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.TrialVersionsBase).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                      || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.MySoftwaresAndServices).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                      || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.SaasConsole).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
        ;

        string SoftwareOnlineActiveCssClass
        {
            get
            {
                if (!IsSoftwareOnlineLinkActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string SoftwareOnlineSubMenuCssClass
        {
            get
            {
                if (!_showSoftwareOnlineSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string SoftwareOnlineCollapsedClass
        {
            get
            {
                if (!_showSoftwareOnlineSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string SoftwareOnlineSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// Chooses which localized title key to use: when MySoftwareAndServiceHelper reports the
        /// user as retailer or expert, the second key is used; otherwise the first.
        /// </summary>
        private string GetSubSoftwaresAndServicesTitle()
        {
            if (!MySoftwareAndServiceHelper.IsRetailerOrExpert(UserService))
            {
                return Loc["MySoftwaresAndServices"];
            }
            else
            {
                return Loc["MySoftwaresAndServicesRvdOrExpert"];
            }
        }

        /// <summary>
        /// Read from configuration on every access. A key absent from configuration yields null, as
        /// IConfiguration's indexer does.
        /// </summary>
        private string ExpertSolutionsUrl => Configuration["ExpertSolutionsUrl"];

        private string PrivivanCatalogUrl => Configuration["PrivivanCatalogUrl"];

        /// <summary>
        /// Same flip-and-cache pattern, applied to the online software access submenu; only its
        /// open flag drives its classes.
        /// </summary>
        private void ToggleAccessOnlineSoftware(MouseEventArgs a)
        {
            _showAccessOnlineSoftwareSubMenu = !_showAccessOnlineSoftwareSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showAccessOnlineSoftwareSubMenu),
                IsCollapsed = _showAccessOnlineSoftwareSubMenu
            });
        }


        string AccessOnlineSoftwareSubMenuCssClass
        {
            get
            {
                if (!_showAccessOnlineSoftwareSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string AccessOnlineSoftwareCollapsedClass
        {
            get
            {
                if (!_showAccessOnlineSoftwareSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string AccessOnlineSoftwareSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// Same flip-and-cache pattern, applied to the formations submenu.
        /// </summary>
        private void ToggleFormations(MouseEventArgs a)
        {
            _showFormationsSubMenu = !_showFormationsSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showFormationsSubMenu),
                IsCollapsed = _showFormationsSubMenu
            });
        }

        /// <summary>
        /// Active under a single page, matched by case-insensitive prefix.
        /// </summary>
        bool IsFormationsActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ArticleFormation).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase);

        string FormationsActiveCssClass
        {
            get
            {
                if (!IsFormationsActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string FormationsSubMenuCssClass
        {
            get
            {
                if (!_showFormationsSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string FormationsCollapsedClass
        {
            get
            {
                if (!_showFormationsSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string FormationsSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }


        /// <summary>
        /// Same flip-and-cache pattern, applied to the prospect submenu.
        /// </summary>
        private void ToggleProspect(MouseEventArgs a)
        {
            _showProspectSubMenu = !_showProspectSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showProspectSubMenu),
                IsCollapsed = _showProspectSubMenu
            });
        }

        /// <summary>
        /// Active under the prospects trials page, matched by case-insensitive prefix.
        /// </summary>
        bool IsProspectActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ProspectsTrials).ToString(),
                                                                            StringComparison.OrdinalIgnoreCase);

        string ProspectActiveCssClass
        {
            get
            {
                if (!IsProspectActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string ProspectSubMenuCssClass
        {
            get
            {
                if (!_showProspectSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string ProspectCollapsedClass
        {
            get
            {
                if (!_showProspectSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string ProspectSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// Same flip-and-cache pattern. This flag also drives the help center classes further
        /// below.
        /// </summary>
        private void ToggleTechnicalSupport(MouseEventArgs a)
        {
            _showTechnicalSupportSubMenu = !_showTechnicalSupportSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showTechnicalSupportSubMenu),
                IsCollapsed = _showTechnicalSupportSubMenu
            });
        }

        /// <summary>
        /// Active under the activation page, the code-of-the-day page or the technical support
        /// article page.
        /// </summary>
        bool IsTechnicalSupportActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.TechnicalSupportActivation).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                       || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.TechnicalSupportCodeOfTheDay).ToString(),
                                                                               StringComparison.OrdinalIgnoreCase)
                                                                       || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ArticleSupportTechnique).ToString(),
                                                                               StringComparison.OrdinalIgnoreCase)
        ;

        string TechnicalSupportActiveCssClass
        {
            get
            {
                if (!IsTechnicalSupportActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string TechnicalSupportSubMenuCssClass
        {
            get
            {
                if (!_showTechnicalSupportSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string TechnicalSupportCollapsedClass
        {
            get
            {
                if (!_showTechnicalSupportSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string TecnicalSupportSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// True when the authenticated user has at least one of the admin, technical or
        /// technical-sales flags. It reads UserService.AuthentifiedUser on every access.
        /// </summary>
        private bool CodeOfTheDayAllowed
        {
            get
            {
                return UserService.AuthentifiedUser.IsAdmin || UserService.AuthentifiedUser.IsTechnical || UserService.AuthentifiedUser.IsTechnicalSales;
            }
        }
        /// <summary>
        /// Reads _showTechnicalSupportSubMenu instead of a flag of its own, so the help center
        /// section opens and closes together with technical support and has no cache entry of its
        /// own.
        /// </summary>
        string AccessHelpCenterSubMenuCssClass
        {
            get
            {
                if (!_showTechnicalSupportSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string AccessHelpCenterCollapsedClass
        {
            get
            {
                if (!_showTechnicalSupportSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }


        /// <summary>
        /// Same flip-and-cache pattern, applied to the assistance submenu.
        /// </summary>
        private void ToggleAssistance(MouseEventArgs a)
        {
            _showAssistanceSubMenu = !_showAssistanceSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showAssistanceSubMenu),
                IsCollapsed = _showAssistanceSubMenu
            });
        }

        /// <summary>
        /// Active under the client contacts page or the migration tools page.
        /// </summary>
        bool IsAssistanceActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ClientContacts).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase)
                                                             || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.MigrationTools).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase)
        ;

        string AssistanceActiveCssClass
        {
            get
            {
                if (!IsAssistanceActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string AssistanceSubMenuCssClass
        {
            get
            {
                if (!_showAssistanceSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string AssistanceCollapsedClass
        {
            get
            {
                if (!_showAssistanceSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string AssistanceSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }





        /// <summary>
        /// Same flip-and-cache pattern, applied to the prescriber resources submenu.
        /// </summary>
        private void TogglePrescriberRessources(MouseEventArgs a)
        {
            _showPrescriberRessourcesSubMenu = !_showPrescriberRessourcesSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showPrescriberRessourcesSubMenu),
                IsCollapsed = _showPrescriberRessourcesSubMenu
            });
        }

        /// <summary>
        /// Active under the resources article page, matched by case-insensitive prefix.
        /// </summary>
        bool IsPrescriberRessourcesActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ArticleRessources).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase);

        string PrescriberRessourcesActiveCssClass
        {
            get
            {
                if (!IsPrescriberRessourcesActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string PrescriberRessourcesSubMenuCssClass
        {
            get
            {
                if (!_showPrescriberRessourcesSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string PrescriberRessourcesCollapsedClass
        {
            get
            {
                if (!_showPrescriberRessourcesSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string PrescriberRessourcesSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// Same flip-and-cache pattern, applied to the activity submenu.
        /// </summary>
        private void ToggleMyActivity(MouseEventArgs a)
        {
            _showMyActivitySubMenu = !_showMyActivitySubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showMyActivitySubMenu),
                IsCollapsed = _showMyActivitySubMenu
            });
        }

        /// <summary>
        /// Active under the statistics page, the activity article page or the activity event page.
        /// </summary>
        bool IsMyActivityLinkActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.MyStatistics).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase)
                                                                       || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ArticleActivite).ToString(),
                                                                               StringComparison.OrdinalIgnoreCase)
                                                                       || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ActiviteEvenement).ToString(),
                                                                               StringComparison.OrdinalIgnoreCase)
        ;

        string MyActivityActiveCssClass
        {
            get
            {
                if (!IsMyActivityLinkActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string MyActivitySubMenuCssClass
        {
            get
            {
                if (!_showMyActivitySubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string MyActivityCollapsedClass
        {
            get
            {
                if (!_showMyActivitySubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string MyActivitySizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }


        /// <summary>
        /// Same flip-and-cache pattern, applied to the customer trainings submenu.
        /// </summary>
        private void ToggleCustomerTrainings(MouseEventArgs a)
        {
            _showCustomerTrainingsSubMenu = !_showCustomerTrainingsSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showCustomerTrainingsSubMenu),
                IsCollapsed = _showCustomerTrainingsSubMenu
            });
        }

        /// <summary>
        /// Active under the e-learning page, matched by case-insensitive prefix.
        /// </summary>
        bool IsCustomerTrainingsActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.Elearning).ToString(),
                                                                                       StringComparison.OrdinalIgnoreCase);

        string CustomerTrainingsActiveCssClass
        {
            get
            {
                if (!IsCustomerTrainingsActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string CustomerTrainingsSubMenuCssClass
        {
            get
            {
                if (!_showCustomerTrainingsSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string CustomerTrainingsCollapsedClass
        {
            get
            {
                if (!_showCustomerTrainingsSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string CustomerTrainingsSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }

        /// <summary>
        /// Read from configuration on every access, like the other URL getters in this region.
        /// </summary>
        private string TrainingCatalogUrl => Configuration["TrainingCatalogUrl"];

        /// <summary>
        /// Same flip-and-cache pattern, applied to the resources submenu.
        /// </summary>
        private void ToggleRessources(MouseEventArgs a)
        {
            _showRessourcesSubMenu = !_showRessourcesSubMenu;
            Cache.TryAddOrUpdateValue(UserService.PcfCode, new MenuItemState
            {
                MenuName = nameof(_showRessourcesSubMenu),
                IsCollapsed = _showRessourcesSubMenu
            });
        }

        /// <summary>
        /// Active under the client news page, the prospect contact page or the resources event
        /// page.
        /// </summary>
        bool IsRessourcesActive => NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ClientNews).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase)
                                                             || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.ProspectContact).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase)
                                                             || NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(PageUrls.RessourcesEvenement).ToString(),
                                                                             StringComparison.OrdinalIgnoreCase)
        ;

        string RessourcesActiveCssClass
        {
            get
            {
                if (!IsRessourcesActive)
                {
                    return string.Empty;
                }

                return "active";
            }
        }


        string RessourcesSubMenuCssClass
        {
            get
            {
                if (!_showRessourcesSubMenu)
                {
                    return string.Empty;
                }

                return "toggle";
            }
        }

        string RessourcesCollapsedClass
        {
            get
            {
                if (!_showRessourcesSubMenu)
                {
                    return "closed";
                }
                return "opened";
            }
        }

        private string RessourcesSizeclass
        {
            get
            {
                if (!MediaQueries.IsMobile)
                {
                    return "s";
                }

                return "m";
            }
        }


        private string BlogLinkUrl => Configuration["BlogLinkUrl"];

        private string HubbixUrl => Configuration["HubbixUrl"];

        /// <summary>
        /// Each of these returns the raw configured value, with no culture substitution.
        /// </summary>
        private string HorizonUrl => Configuration["ManageHorizonUrl"];

        private string SoftwarOnlineUrl => Configuration["ManageSaasUrl"];


        /// <summary>
        /// Fills placeholder {0} of the configured template with the current UI culture's
        /// two-letter language code in lower case; under fr-FR, for example, the code is "fr".
        /// Because the value is built on every read, a culture change shows up at the next read. A
        /// template with no placeholder comes back unchanged, and a missing key makes string.Format
        /// throw.
        /// </summary>
        private string HelpCenterUrl => string.Format(Configuration["HelpCenterUrl"], CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower());

        /// <summary>
        /// Built the same way as HelpCenterUrl, from its own configured template.
        /// </summary>
        private string TicketsRequestUrl => string.Format(Configuration["TicketsRequestUrl"], CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower());

        /// <summary>
        /// Raw configured value, read on every access.
        /// </summary>
        private string ProspectsLeadsUrl => Configuration["ProspectsLeadsUrl"];

        #endregion


        /// <summary>
        /// Subscribes to media query changes before reading the current values, then sets the
        /// initial collapse state. A Collapsed value equal to the constant gives a collapsed menu;
        /// null or any other string gives an expanded one.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();
            _menuCollapsed = Collapsed == ConstMenuCollapsedClass;
        }

        /// <summary>
        /// Stores the new media queries and asks for a re-render, so the Sizeclass getters can
        /// switch between "s" and "m".
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        /// <summary>
        /// Flips the collapse state. On expanding, the hover flag is set to true, so after the next
        /// collapse HoveredCollapsedMenuClass applies again and a mouse enter waits 200 ms before
        /// the flag flips. The parent is then sent the new CollapsedMenuClass.
        /// </summary>
        private void ChangeMenuCollapse(MouseEventArgs a)
        {
            _menuCollapsed = !_menuCollapsed;
            if (!_menuCollapsed)
            {
            _hoverMenuCollapsed = true;
            }
            SetMenuCollapsed();
        }

        /// <summary>
        /// With the hover flag set, entering starts the timer that will clear it. With the flag
        /// cleared, entering cancels a pending 500 ms timer that would set it back, so leaving and
        /// coming back within 500 ms leaves the flag cleared.
        /// </summary>
        private void OnMouseEnter(EventArgs a)
        {
            if (_hoverMenuCollapsed)
            {
                StartTimer();
            }
            else
            {
                StopTimer();
            }

           
        }

        /// <summary>
        /// Leaving while the hover flag is set cancels the 200 ms timer, so a quick pass over the
        /// menu changes nothing. Leaving with the flag cleared starts the 500 ms timer that sets it
        /// again.
        /// </summary>
        private void OnMouseLeave(EventArgs a)
        {
            if (_hoverMenuCollapsed)
            {
                StopTimer();
            }
            else
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Does nothing on an expanded menu or while a timer is already pending. Because the
        /// timer's period is Timeout.Infinite, it fires once after TimerMillisecondsTimeout.
        /// </summary>
        private void StartTimer()
        {
            if (!_menuCollapsed) { return; }
            if (!_timerRunning)
            {
                lock (_syncRoot)
                {
                    // Checked again under the lock, so two callers that both passed the outer
                    // check cannot each create a timer.
                    if (!_timerRunning)
                    {
                        _timerRunning = true;
                        _showTimer =
                            new System.Threading.Timer(TimerCallback, null, TimerMillisecondsTimeout(), Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Also does nothing on an expanded menu. Under the lock it clears _timerRunning, disposes
        /// the timer and nulls the field, so a later StartTimer can create a fresh timer; disposing
        /// stops a callback that is not yet due.
        /// </summary>
        private void StopTimer()
        {
            if (!_menuCollapsed) { return; }
            
            if (_timerRunning)
            {
                lock (_syncRoot)
                {
                    if (_timerRunning)
                    {
                        _timerRunning = false;
                        _showTimer.Dispose();
                        _showTimer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 200 ms while the hover flag is set (the delay after entering) and 500 ms while
        /// it is cleared (the delay after leaving). The delay is read once, when StartTimer creates
        /// the timer.
        /// </summary>
        private int TimerMillisecondsTimeout()
        {
            if (_hoverMenuCollapsed)
            {
                return 200;
            }
            return 500;
        }

        /// <summary>
        /// Runs on a thread-pool thread once the delay elapses. It flips the hover flag, then calls
        /// StopTimer to dispose this spent one-shot timer and clear _timerRunning so the next mouse
        /// event can start another, and finally notifies the parent.
        /// </summary>
        private void TimerCallback(object state)
        {
            
            _hoverMenuCollapsed = !_hoverMenuCollapsed;
            StopTimer();
            
            SetMenuCollapsed();
        }


        /// <summary>
        /// Notifies the parent only if it bound a handler; the task returned by InvokeAsync is not
        /// awaited here.
        /// </summary>
        private void SetMenuCollapsed()
        {
            if (CollapsedChanged.HasDelegate)
            {
                CollapsedChanged.InvokeAsync(CollapsedMenuClass);
            }
        }

        /// <summary>
        /// Awaits the cascading authentication state to get the current user, then returns whether
        /// the authorization result for the named policy succeeded.
        /// </summary>
        private async Task<bool> ApplyPolicy(string policyName)
        {
            var user = (await AuthenticationStateTask).User;
            return (await AuthorizationService.AuthorizeAsync(user, policyName)).Succeeded;
        }



        /// <summary>
        /// Calls the named JavaScript function synchronously. The cast requires an in-process JS
        /// runtime, as in Blazor WebAssembly; with any other runtime it throws
        /// InvalidCastException.
        /// </summary>
        private void ShowCookiePopup()
        {
            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("shoowCookiePopup");
        }

        /// <summary>
        /// Only the first call acts, and the timer is stopped only when disposing is true. Because
        /// StopTimer returns early on an expanded menu, the timer is stopped here only while the
        /// menu is collapsed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    StopTimer();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Runs the cleanup with disposing set to true and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
