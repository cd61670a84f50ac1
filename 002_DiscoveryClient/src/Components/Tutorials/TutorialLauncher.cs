/*
 * Starts guided tutorials in the Blazor client. Each public method gets a TutorialOptions and a
 * NavigationInfos from static builders on a page component, then passes both to the shared
 * TutorialManager with local storage and configuration. The page-help method picks its builders by
 * matching the current URL against known page prefixes, falling back to home. The bill and console
 * methods first call the foldUpMainHeader JavaScript function, and the console one also reads the
 * signed-in user.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Services;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;

using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Tutorials
{
	/// <summary>
	/// Keeps only the injected services, so each call works from the current URL, user and
	/// services.
	/// </summary>
	public class TutorialLauncher
	{
		IAuthorizationService _authorizationService;
		AuthenticationStateProvider _authenticationStateProvider;
		IConfiguration _configuration { get; set; }

		Discovery.BusinessLogic.Services.IUserService _userService { get; set; }
		Microsoft.Extensions.Localization.IStringLocalizer<TutorialText> _tutorialLoc { get; set; }
		NavigationManager _navigationManager { get; set; }
		TutorialManager _tutorialManager { get; set; }
		Blazored.LocalStorage.ILocalStorageService _localStorageService { get; set; }

		Microsoft.JSInterop.IJSRuntime _jsRuntime;
		public TutorialLauncher(IConfiguration Configuration,
			Discovery.BusinessLogic.Services.IUserService UserService,
			Microsoft.Extensions.Localization.IStringLocalizer<TutorialText> TutorialLoc,
			NavigationManager navigationManager,
			TutorialManager TutorialManager,
			ILocalStorageService LocalStorageService,
			Microsoft.JSInterop.IJSRuntime JsRuntime,
			AuthenticationStateProvider authenticationStateProvider,
			IAuthorizationService authorizationService
			)
		{
			_configuration = Configuration;
			_userService = UserService;
			_tutorialLoc = TutorialLoc;
			_navigationManager = navigationManager;
			_tutorialManager = TutorialManager;
			_localStorageService = LocalStorageService;
			_jsRuntime = JsRuntime;
			_authenticationStateProvider = authenticationStateProvider;
			_authorizationService = authorizationService;
		}
		/// <summary>
		/// Starts the navigation tutorial matching the current page
		/// </summary>
		public async Task PersonalInformationTutorial()
		{
			// Base-relative path with leading and trailing slashes removed, so a URI of base plus
			// "a/b/" becomes "a/b" and compares with page URLs trimmed the same way.
			var relativeUrl = _navigationManager.ToBaseRelativePath(_navigationManager.Uri).Trim('/');
			TutorialOptions options;
			// The branches test prefixes in order and the first match wins, so a page whose URL
			// begins with an earlier listed page's URL would get that earlier page's tutorial.
			NavigationInfos navigationInfo;
			//personal information
			if (relativeUrl.StartsWith(BusinessLogic.Services.PageUrls.PersonalInformations.Trim('/')))
			{
				options = Discovery.Client.Components.UserInformations.PersonalInformations.PersonalInformation.GetTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
				navigationInfo = Discovery.Client.Components.UserInformations.PersonalInformations.PersonalInformation.GetTutorialNavigationInfos(_userService);
			}
			else if (relativeUrl.StartsWith(BusinessLogic.Services.PageUrls.PreferencesCenter.Trim('/')))
			{
				options = Discovery.Client.Components.UserInformations.PreferencesCenters.PreferencesCenter.GetTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
				navigationInfo = Discovery.Client.Components.UserInformations.PreferencesCenters.PreferencesCenter.GetTutorialNavigationInfos(_userService);
			}
			else if (relativeUrl.StartsWith(BusinessLogic.Services.PageUrls.UserProfile.Trim('/')))
			{
				options = Discovery.Client.Components.UserInformations.UserProfiles.UserProfile.GetTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
				navigationInfo = Discovery.Client.Components.UserInformations.UserProfiles.UserProfile.GetTutorialNavigationInfos(_userService);
			}
			else if (relativeUrl.StartsWith(PageUrls.Users.Trim('/')))
			{
				options = Discovery.Client.Components.Users.UsersList.GetTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
				navigationInfo = Discovery.Client.Components.Users.UsersList.GetTutorialNavigationInfos(_userService);
			}
			else
			{
				// Any other path falls back to the home tutorial; when not already on home it
				// navigates there first, adding a history entry because replace is false, then
				// starts the home tutorial in the same call.
				if (relativeUrl != PageUrls.Home.Trim('/'))
				{
					_navigationManager.NavigateTo(PageUrls.Home, false, false);
				}
				options = Pages.Home.GetTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
				// Unlike the other branches, the home navigation builder takes no user service.
				navigationInfo = Pages.Home.GetTutorialNavigationInfos();
			}
			await _tutorialManager.StartTutorial(options, navigationInfo, 0, _localStorageService, _configuration, true);
		}
		/// <summary>
		/// Needs an in-process JS runtime; with any other runtime the as-cast gives null and the
		/// call throws before the tutorial starts.
		/// </summary>
		public async Task BillTutorial()
		{
			(_jsRuntime as Microsoft.JSInterop.IJSInProcessRuntime).InvokeVoid("foldUpMainHeader");
			var options = Pages.Home.GetBillsTutorialOptions(_tutorialManager, _userService, _tutorialLoc);
			// The bill navigation builder also receives the NavigationManager, unlike the
			// page-help builders.
			var navigationInfo = Pages.Home.GetBillTutorialNavigationInfos(_userService, _navigationManager);
			await _tutorialManager.StartTutorial(options, navigationInfo, 0, _localStorageService, _configuration, true);
		}
		public async Task ConsoleTutorial()
		{
			// The authentication state is read first because the console options builder is
			// asynchronous and needs the current principal along with the authorization service.
			var userState = await _authenticationStateProvider.GetAuthenticationStateAsync();
			var principal = userState.User;
			(_jsRuntime as Microsoft.JSInterop.IJSInProcessRuntime).InvokeVoid("foldUpMainHeader");
			var options = await Pages.Home.GetConsoleTutorialOptions(_tutorialManager, _userService, _tutorialLoc, principal, _authorizationService);
			var navigationInfo = Pages.Home.GetConsoleTutorialNavigationInfos(_userService, _navigationManager);
			await _tutorialManager.StartTutorial(options, navigationInfo, 0, _localStorageService, _configuration, true);
		}
	}
}
