/*
 * Builds a right-hand panel with two menu sections of software links, one for opening the online
 * software and one for managing it. On initialization the component checks authorization policies
 * against the cascaded authentication state and stores two flags. The render tree turns each flag
 * into a "hidden" CSS class on its section, and each button inside is also wrapped in an
 * AuthorizeView for its own policy. Static helpers emit the repeated subtitle, policy wrapper,
 * button and spacer markup, each inside its own region.
 */
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System.Security.Claims;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components.Routing;
using Discovery.BusinessLogic.Services;

namespace Discovery.Client.Components.RightPanels
{
	public class OnlineSoftwareMenu : ComponentBase
	{
		/// <summary>
		/// Added as a valueless attribute to every element built here, including the literal
		/// element in the markup string at the top of the panel, so all of this component's
		/// elements carry the same marker.
		/// </summary>
		private const string ScopeAttribute = "b-bchaubmrfr";

		[CascadingParameter]
		private Task<AuthenticationState> authenticationStateTask { get; set; }

		private bool _softwareAccess;
		private bool _softwareAdminAccess;

		[Inject] private IAuthorizationService AuthorizationService { get; set; }
		[Inject] private IStringLocalizer<OnlineSoftwareMenu> Loc { get; set; }

		[Inject] private IConfiguration Configuration { get; set; }

		/// <summary>
		/// Empty when the flag is set, otherwise "hidden". Both flags start false, so both sections
		/// carry "hidden" until InitializeMenuAccess has completed and the component re-renders.
		/// </summary>
		public string SoftwareAdminAccessClass => _softwareAdminAccess ? string.Empty : "hidden";
		public string SoftwareAccessClass => _softwareAccess ? string.Empty : "hidden";

		/// <summary>
		/// Read from configuration on every access. A missing key yields null, which is then passed
		/// as the button's href.
		/// </summary>
		private string HubbixUrl => Configuration["HubbixUrl"];
		private string HorizonUrl => Configuration["ManageHorizonUrl"];
		private string SoftwarOnlineUrl => Configuration["ManageSaasUrl"];

		protected override void OnInitialized()
		{
			base.OnInitialized();
		}

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();
			await InitializeMenuAccess();
		}

		/// <summary>
		/// Each flag is the OR of two policies, checked in order, with the second checked only if
		/// the first fails. The access section needs the SaaS console tier policy or HorizonPolicy,
		/// and the manager section needs HubbixPolicy or that same tier policy. Example: a user
		/// passing only HubbixPolicy gets the access section hidden and the manager section shown
		/// with just the Hubbix button.
		/// </summary>
		private async Task InitializeMenuAccess()
		{
			// Tiers
			bool tierAuthorized = await ApplyPolicy("CheckTiersCanAccessSaasConsole");
			if (!tierAuthorized)
			{
				tierAuthorized = await ApplyPolicy("HorizonPolicy");
			}
			_softwareAccess = tierAuthorized;

			tierAuthorized = await ApplyPolicy("HubbixPolicy");
			if (!tierAuthorized)
			{
				// Tiers
				tierAuthorized = await ApplyPolicy("CheckTiersCanAccessSaasConsole");
			}
			_softwareAdminAccess = tierAuthorized;
		}

		private async Task<bool> ApplyPolicy(string policyName)
		{
			// Awaits the cascaded authentication state on each call. Awaiting a task that has
			// already completed returns its result again, so repeated policy checks reuse the same
			// user.
			ClaimsPrincipal user = (await authenticationStateTask).User;
			AuthorizationResult authorizationResult = await AuthorizationService.AuthorizeAsync(user, policyName);
			if (authorizationResult.Succeeded)
			{
				return true;
			}
			return false;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers are fixed literals so the diff can match frames between renders.
			// Each helper receives one number and opens a region, so its inner numbering restarts
			// at 0.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "right-panel software-menu");
			builder.AddAttribute(2, ScopeAttribute);
			builder.AddMarkupContent(3, "<div class=\"null-spacer\" b-bchaubmrfr></div>");

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "right-panel-ctn");
			builder.AddAttribute(6, ScopeAttribute);

			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "right-panel-header");
			builder.AddAttribute(9, ScopeAttribute);
			builder.OpenElement(10, "div");
			builder.AddAttribute(11, ScopeAttribute);
			builder.AddContent(12, Loc["OnlineSoftware"].Value);
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "right-panel-content");
			builder.AddAttribute(15, ScopeAttribute);

			builder.OpenElement(16, "div");
			// A section stays hidden when neither of its two policies passed. When it is shown,
			// the AuthorizeView wrappers still show only the buttons whose own policy passes.
			builder.AddAttribute(17, "class", "panel-part-menu " + SoftwareAccessClass);
			builder.AddAttribute(18, ScopeAttribute);
			AddSubtitle(builder, 19, Loc["AccessSoftware"].Value);
			AddPolicyView(builder, 20, "CheckTiersCanAccessSaasConsole", content =>
			{
				AddCallToAction(content, 0, Icons.Cloud, Loc["OnlineSoftware"].Value, "RightPanels_OnlineSoftwareMenu_OnlineSoftware", true, SoftwarOnlineUrl);
				AddVerticalSpacer(content, 1);
			});
			AddPolicyView(builder, 21, "HorizonPolicy", content =>
			{
				AddCallToAction(content, 0, Icons.Horizon, Loc["HorizonSoftware"].Value, "RightPanels_OnlineSoftwareMenu_HorizonSoftware", true, HorizonUrl);
				AddVerticalSpacer(content, 1);
			});
			AddVerticalSpacer(builder, 22);
			builder.CloseElement();

			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "panel-part-menu " + SoftwareAdminAccessClass);
			builder.AddAttribute(25, ScopeAttribute);
			// ToUpper uses the current culture to upper-case the localized text.
			AddSubtitle(builder, 26, Loc["SoftwareManager"].ToString().ToUpper());
			AddPolicyView(builder, 27, "CheckTiersCanAccessSaasConsole", content =>
			{
				// The manager entry navigates inside the app through TrackedNavLink to
				// PageUrls.SaasConsole, so its button is built as an internal link without href or
				// target.
				content.OpenComponent<TrackedNavLink>(0);
				content.AddAttribute(1, "href", PageUrls.SaasConsole);
				content.AddAttribute(2, "ChildContent", (RenderFragment)(linkContent =>
				{
					AddCallToAction(linkContent, 0, Icons.Settings, Loc["OnlineSoftwareManager"].Value, "RightPanels_OnlineSoftwareMenu_OnlineSoftwareManager", false, null);
				}));
				content.CloseComponent();
			});
			AddPolicyView(builder, 28, "HubbixPolicy", content =>
			{
				AddCallToAction(content, 0, Icons.Hubbix, Loc["HubbixUrl"].Value, "RightPanels_OnlineSoftwareMenu_HubbixSoftware", true, HubbixUrl);
			});
			AddVerticalSpacer(builder, 29);
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		private static void AddSubtitle(RenderTreeBuilder builder, int sequence, string text)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "subtitle");
			builder.AddAttribute(2, ScopeAttribute);
			builder.AddContent(3, text);
			builder.CloseElement();
			builder.CloseRegion();
		}

		/// <summary>
		/// The Authorized template ignores its AuthenticationState argument and returns the
		/// fragment passed in, so that content renders only when AuthorizeView grants the named
		/// policy.
		/// </summary>
		private static void AddPolicyView(RenderTreeBuilder builder, int sequence, string policy, RenderFragment authorizedContent)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<AuthorizeView>(0);
			builder.AddAttribute(1, "Policy", policy);
			builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedContent));
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private static void AddCallToAction(RenderTreeBuilder builder, int sequence, Icons icon, string text, string id, bool isExternalLink, string href)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<CallToAction>(0);
			builder.AddAttribute(1, "CtaSize", CtaSize.Medium);
			builder.AddAttribute(2, "CtaIcon", icon);
			builder.AddAttribute(3, "CtaText", text);
			builder.AddAttribute(4, "CtaStyle", CtaStyle.Secondary);
			builder.AddAttribute(5, "CtaIconColor", IconStyle.Primary);
			builder.AddAttribute(6, "CtaIconSize", IconSize.Medium);
			builder.AddAttribute(7, "CtaType", CtaType.Link);
			// External links get the configured href and open in a new tab. Internal ones skip
			// sequence numbers 8 and 9, which is allowed because sequence numbers only need to
			// increase.
			if (isExternalLink)
			{
				builder.AddAttribute(8, "href", href);
				builder.AddAttribute(9, "target", "_blank");
			}
			builder.AddAttribute(10, "id", id);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private static void AddVerticalSpacer(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<Spacer2>(0);
			builder.AddAttribute(1, "Vertical", true);
			builder.CloseComponent();
			builder.CloseRegion();
		}
	}
}
