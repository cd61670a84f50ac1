/*
 * Shows one customer's detail page, addressed by a tab slug and a customer code in the route. On
 * every parameter change it checks the "CustomerManagementPolicy" policy first and sends a blank
 * tab to the softwares URL. On first load it builds the header tab links and breadcrumb, then
 * redirects to the first link unless the current URL already matches one. Company name and contact
 * email come from the shared page cache. A media-query subscription keeps the layout current until
 * Dispose removes it.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.CustomerManagement.DetailInformationsTab;
using Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;
using Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;
using Discovery.Client.Services;
using Privivan.Blazor.Components.DataGrid;
using IbanNet.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Security.Claims;
namespace Discovery.Client.Pages
{
    [Route("/clients/liste/detail-client/{Page}/{CustomerPcfCode}")]
    public partial class CustomerManagementDetail : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage, IDisposable
    {
        [Inject] private IStringLocalizer<CustomerManagementDetail> Loc { get; set; } = default!;
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
        [Inject] private IAuthorizationService AuthorizationService { get; set; } = default!;
        /// <summary>
        /// Shared cache read by the title, breadcrumb and tab properties; its company name may
        /// still be empty when this page first loads.
        /// </summary>
        [Inject] private ICustomerManagementDetailPageCache CustomerManagementDetailPageCache { get; set; } = default!;
        [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = default!;
        [Inject] public INavigationService NavigationService { get; set; } = default!;

        [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = default!;

        [Parameter] public string? Page { get; set; }
        /// <summary>
        /// Passed as the single URL argument of every header tab link, so all tabs stay on the same
        /// customer.
        /// </summary>
        [Parameter] public string CustomerPcfCode { get; set; } = string.Empty;

        public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();
        /// <summary>
        /// Assigned in OnInitializedAsync; it stays unset until then.
        /// </summary>
        private MediaQueries MediaQueries = default!;

        /// <summary>
        /// ToBaseRelativePath drops the base URI and the leading slash, which is added back so the
        /// result compares equal to link Hrefs and PageUrls values, e.g. base + "clients/liste"
        /// gives "/clients/liste".
        /// </summary>
        private string CurrentRelativePathUrl
        {
            get { return "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri); }
        }

        private string PrimaryContactEmail
        {
            get { return CustomerManagementDetailPageCache.SendDownloadLinkData.PrimaryContactEmail; }
        }


        private string CustomerCompanyName
        {
            get { return CustomerManagementDetailPageCache.CompanyName; }
        }

        #region Life Cycle
        /// <summary>
        /// Clears the view bag first so header values from the previous page don't carry over, then
        /// fills it and calls Refresh so the header shows them.
        /// </summary>
        protected override void OnInitialized()
        {
            ViewBag.Clear();
            ViewBag.Set("Title", GetPageTitle());
            ViewBag.Set("HeaderClass", "img");
            ViewBag.Set("TitleClass", "title-light");
            ViewBag.Set("ImageUrl", "/images/header-customer-management-img.jpg");
            ViewBag.Refresh();
        }

        /// <summary>
        /// Runs on each parameter change, so the policy is checked again whenever the tab or
        /// customer in the route changes.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await ApplyPolicy();

            if (string.IsNullOrWhiteSpace(Page))
            {
                NavigationManager.NavigateTo(PageUrls.CustomerManagementDetailSoftwares);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            MediaQueries = MediaQueriesService.GetMediaQueries();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

            // Links are built before defaultUrl is read, because that value comes from
            // NavigationLinks.
            await ((IWithHeaderPage)this).SetupNavigationLinks();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
            // Null when no links were built, which skips the redirect.
            string? defaultUrl = NavigationLinks.FirstOrDefault()?.Href;


            // Redirects only when the current URL matches none of the header links, which avoids
            // navigating away from the tab already shown.
            if (defaultUrl is not null && NavigationLinks.All(link => link.Href != CurrentRelativePathUrl))
            {
                NavigationManager.NavigateTo(defaultUrl);
            }
        }
        #endregion

        /// <summary>
        /// Stores the new breakpoint state and calls StateHasChanged so the layout switches without
        /// a reload.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        /// <summary>
        /// Unsubscribing stops the service from calling this component after it has been removed.
        /// </summary>
        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }
        private async Task ApplyPolicy()
        {
            // Awaiting the cascaded task gives the current user once authentication has resolved.
            AuthenticationState authenticationState = await AuthenticationStateTask;
            ClaimsPrincipal user = authenticationState.User;

            AuthorizationResult authorizationResult = await AuthorizationService.AuthorizeAsync(user, "CustomerManagementPolicy");

            if (authorizationResult.Succeeded is false)
            {
                NavigationManager.NavigateTo(PageUrls.Unauthorized);
            }
        }

        public Task<string> Url => Task.FromResult(PageUrls.CustomerManagementDetailBase);

        /// <summary>
        /// The breadcrumb label is the cached company name when set, otherwise the localized
        /// "BreadcrumbTitle" text.
        /// </summary>
        public Task<string> Title
        {
            get
            {
                if (string.IsNullOrEmpty(CustomerManagementDetailPageCache.CompanyName) is false)
                {
                    return Task.FromResult(CustomerManagementDetailPageCache.CompanyName);
                }
                return Task.FromResult(Loc["BreadcrumbTitle"].Value);
            }
        }

        /// <summary>
        /// Lists the customer list and home pages as the ancestors this page may appear under in
        /// the breadcrumb.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.CustomerManagement;
                yield return PageUrls.Home;
            }
        }

        /// <summary>
        /// If the company name is empty and the URL equals
        /// PageUrls.CustomerManagementDetailSoftwares, the title is
        /// "CustomerManagementDetailSoftwares". Any URL that matches neither detail page gives
        /// "CustomerManagement".
        /// </summary>
        private string GetPageTitle()
        {
            if (!string.IsNullOrEmpty(CustomerManagementDetailPageCache.CompanyName))
            {
                return CustomerManagementDetailPageCache.CompanyName;
            }
            return CurrentRelativePathUrl switch
            {
                var url when url == PageUrls.CustomerManagementDetailSoftwares => "CustomerManagementDetailSoftwares",
                var url when url == PageUrls.CustomerManagementDetailInformations => "CustomerManagementDetailInformations",
                _ => "CustomerManagement"
            };
        }

        #region IWithHeaderPage
        public string PageName => "CustomerManagementDetailBase";

        /// <summary>
        /// Each header link key gets the customer code as its only URL argument.
        /// </summary>
        public Dictionary<string, object[]> GetHeaderUrlArguments()
        {
            return new()
            {
                ["CustomerSoftwares"] = new object[]
                {
                CustomerPcfCode
                },
                ["CustomerInformations"] = new object[]
                {
                CustomerPcfCode
                },
                ["CustomerTrialVersions"] = new object[]
                {
                CustomerPcfCode
                }
            };
        }

        /// <summary>
        /// Keyed by nameof, so the keys are the literal strings "CustomerManagementDetailSoftwares"
        /// and "CustomerManagementDetailInformations", each with an empty attribute set.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
        {
            return new()
            {
                [nameof(PageUrls.CustomerManagementDetailSoftwares)] = new(),
                [nameof(PageUrls.CustomerManagementDetailInformations)] = new(),
            };
        }

        #endregion

    }
}
