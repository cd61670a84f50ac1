/*
 * Builds step-by-step guided tours and drives them through JavaScript interop. A static table
 * lists each scenario's step numbers, and GenerateTemplates turns it once into untranslated Step
 * templates. GetTutorial then chains the requested scenarios, drops the steps the user's profile
 * may not see and localizes titles and intros. StartTutorial checks a local-storage flag,
 * navigates to the start page and calls the script function startTutorial. The script reports back
 * through the JSInvokable callbacks, which re-raise PreviousStep, NextStep and Exit and clear the
 * running flag on exit, so only one tour runs at a time per instance.
 */
using Blazored.LocalStorage;
using Discovery.Client.Components.UserInformations.UserProfiles;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Tutorials;

public class TutorialManager
{
    /// <summary>
    /// Marker inside an allowed-steps array meaning every step of the template is permitted;
    /// IsStepAllowed checks it before looking for a specific index.
    /// </summary>
    public const int All = -1;

    /// <summary>
    /// Entry in _allowedStepsForProfile used when the user's own profile has no entry, so a
    /// template keyed by it applies to every profile.
    /// </summary>
    private const string ProfileWildcard = "*";
    private const string LocalStorageTutorialAlreadyLaunchedKey_PersonalInformations = "tutorialAlreadyLaunched";
    private const string LocalStorageTutorialAlreadyLaunchedKey_BillsInformations = "tutorialAlreadyLaunched_bills";
    private const string LocalStorageTutorialAlreadyLaunchedKey_SaasConsole = "tutorialAlreadyLaunched_saasConsole";

    /// <summary>
    /// These names are keys in _allowedStepsForProfile and are also translated in GetStep to fill
    /// the profile-description intro.
    /// </summary>
    private const string AdministratorProfile = "Discovery_Administrator";
    private const string TechnicalProfile = "Discovery_Technical";
    private const string SalesProfile = "Discovery_Sales";
    private const string TechnicalSalesProfile = "Discovery_TechnicalSales";
    private const string AccountingProfile = "Discovery_Accounting";

    /// <summary>
    /// Copied into Step.Position for the steps listed in _tooltipPositions.
    /// </summary>
    private const string TooltipRight = "right";
    private const string TooltipLeft = "left";

    //Key
    public const string StartElement = "start";

    /// <summary>
    /// Scenario keys: each names a template in _templateStepsOrder and _allowedStepsForProfile, and
    /// prefixes its steps' resource keys, as in "UserList_Admin_10_Title".
    /// </summary>
    public const string Welcome = nameof(Welcome);
    public const string LeftMenu = nameof(LeftMenu);
    public const string Header = nameof(Header);

    public const string PersonalInformations = nameof(PersonalInformations);
    public const string PersonalInformations_Admin = nameof(PersonalInformations_Admin);

    public const string PreferencesCenter = nameof(PreferencesCenter);
    public const string PreferencesCenter_Admin = nameof(PreferencesCenter_Admin);

    public const string Profiles = nameof(Profiles);

    public const string Profiles_Admin = nameof(Profiles_Admin);

    public const string UserList = nameof(UserList);
    public const string UserList_Admin = nameof(UserList_Admin);

    /// <summary>
    /// Step numbers: each becomes the data-tutorial token element_N of the element the step
    /// highlights and appears in the step's resource keys; step 0 gets no element selector in
    /// GenerateTemplates.
    /// </summary>
    public const int Welcome_Message = 0;

    public const int LeftMenu_TopPart = 1;

    public const int Header_Picto = 2;

    public const int PersonalInformations_Nav = 3;
    public const int PersonalInformations_Nav_Admin = 4;

    public const int PreferencesCenter_Nav = 5;
    public const int PreferencesCenter_Nav_Admin = 6;

    public const int Profiles_Nav = 7;
    public const int Profiles_Description_Admin = 8;

    public const int UserList_FilterHeader = 9;
    public const int UserList_CreateUserButton = 10;
    public const int UserList_ListButton = 11;
    public const int UserList_CreateUserModal = 12;

    //Bill
    public const string Bills_Welcome = nameof(Bills_Welcome);
    public const string Bills_RightMenu = nameof(Bills_RightMenu);
    public const string Bills_BillsList = nameof(Bills_BillsList);
    public const string Bills_BillsAddress = nameof(Bills_BillsAddress);
    public const string Bills_BillsAddress_Admin = nameof(Bills_BillsAddress_Admin);
    /// <summary>
    /// The selector of step 22 gets extra scrolling in OnNextStep.
    /// </summary>
    public const int Bill_Welcome_Message = 20;
    public const int My_Account = 21;
    public const int Bills_BillsList_MenuEntry = 22;
    public const int Bills_BillsList_FilterHeader = 23;
    public const int Bills_BillsList_Status = 24;
    public const int Bills_BillsList_Download = 25;
    public const int Bills_BillsList_Export = 26;
    public const int Bills_BillsAddress_MenuEntry = 27;
    public const int Bills_BillsAddress_Admin_MenuEntry = 28;

    //SaasConsole
    public const string Console_Welcome_Ec = nameof(Console_Welcome_Ec);
    public const string Console_Welcome_Rvd = nameof(Console_Welcome_Rvd);
    public const string Console_Welcome_Cli = nameof(Console_Welcome_Cli);
    public const int Console_Welcome_Message_Ec = 30;
    public const int Console_Welcome_Message_Rvd = 31;
    public const int Console_Welcome_Message_Cli = 32;

    /// <summary>
    /// Scenario key to its step numbers in display order, so UserList_Admin shows 10, then 12, then
    /// 11.
    /// </summary>
    private static readonly Dictionary<string, int[]> _templateStepsOrder;
    /// <summary>
    /// Step number to tooltip side; steps missing here keep a null Position.
    /// </summary>
    private static readonly Dictionary<int, string> _tooltipPositions;
    /// <summary>
    /// Scenario key, then profile, then allowed step indices. A scenario with neither the user's
    /// profile nor the wildcard yields no steps, so a Technical user gets nothing from
    /// Bills_Welcome.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, int[]>> _allowedStepsForProfile;

    private readonly IJSRuntime _jsRuntime;
    private readonly NavigationManager _navigationManager;
    /// <summary>
    /// Handle given to the script so it can call the JSInvokable callbacks on this instance;
    /// created once and reused for every launch.
    /// </summary>
    private readonly DotNetObjectReference<TutorialManager> _elementReference;
    /// <summary>
    /// Built lazily by GetTutorial on first use and shared by later calls; holds resource keys, not
    /// translated text.
    /// </summary>
    private Dictionary<string, TutorialOptions> _templates;
    /// <summary>
    /// Set in StartTutorial and cleared only by OnIntroJsExit; while true, further StartTutorial
    /// calls return at once.
    /// </summary>
    private bool _isTutorialRunning = false;
    /// <summary>
    /// Stored so LaunchScript can send the same options and navigation data to the script.
    /// </summary>
    private TutorialOptions _runningTutorialOptions;
    private NavigationInfos _runningNavigationInfos;

    /// <summary>
    /// The static tables are filled once, before the type is first used, and are only read
    /// afterwards.
    /// </summary>
    static TutorialManager()
    {
        _templateStepsOrder = new()
        {
            [Welcome] = new int[] { Welcome_Message },
            [LeftMenu] = new int[] { LeftMenu_TopPart },
            [Header] = new int[] { Header_Picto },
            [PersonalInformations] = new int[] { PersonalInformations_Nav },
            [PersonalInformations_Admin] = new int[] { PersonalInformations_Nav_Admin },
            [PreferencesCenter] = new int[] { PreferencesCenter_Nav },
            [PreferencesCenter_Admin] = new int[] { PreferencesCenter_Nav_Admin },
            [Profiles] = new int[] { Profiles_Nav },
            [Profiles_Admin] = new int[] { Profiles_Description_Admin },
            [UserList] = new int[] { UserList_FilterHeader },
            [UserList_Admin] = new int[] { UserList_CreateUserButton, UserList_CreateUserModal, UserList_ListButton },
            [Bills_Welcome] = new int[] { Bill_Welcome_Message },
            [Bills_RightMenu] = new int[] { My_Account },
            [Bills_BillsList] = new int[] { Bills_BillsList_MenuEntry, Bills_BillsList_FilterHeader, Bills_BillsList_Status, Bills_BillsList_Download, Bills_BillsList_Export },
            [Bills_BillsAddress] = new int[] { Bills_BillsAddress_MenuEntry },
            [Bills_BillsAddress_Admin] = new int[] { Bills_BillsAddress_Admin_MenuEntry },
            [Console_Welcome_Ec] = new int[] { Console_Welcome_Message_Ec },
            [Console_Welcome_Rvd] = new int[] { Console_Welcome_Message_Rvd },
            [Console_Welcome_Cli] = new int[] { Console_Welcome_Message_Cli },
        };

        _tooltipPositions = new()
        {
            [LeftMenu_TopPart] = TooltipRight,
            [PersonalInformations_Nav] = TooltipRight,
            [PreferencesCenter_Nav] = TooltipRight,
            [Profiles_Nav] = TooltipRight,
            [UserList_CreateUserButton] = TooltipLeft,
            [UserList_ListButton] = TooltipLeft,
            [UserList_CreateUserModal] = TooltipLeft,
            [PersonalInformations_Nav_Admin] = TooltipRight,
            [PreferencesCenter_Nav_Admin] = TooltipRight,
            [Profiles_Description_Admin] = TooltipRight,
            [My_Account] = TooltipLeft,
            [Bills_BillsList_MenuEntry] = TooltipRight,
            [Bills_BillsAddress_MenuEntry] = TooltipRight,
            [Bills_BillsAddress_Admin_MenuEntry] = TooltipRight
        };

        // Each entry here uses All, so a profile sees either a whole scenario or none of it.
        _allowedStepsForProfile = new()
        {
            [Welcome] = new() { [ProfileWildcard] = new int[] { All } },
            [LeftMenu] = new() { [ProfileWildcard] = new int[] { All } },
            [Header] = new() { [ProfileWildcard] = new int[] { All } },
            [PersonalInformations] = new() { [ProfileWildcard] = new int[] { All } },
            [PersonalInformations_Admin] = new() { [AdministratorProfile] = new int[] { All } },
            [PreferencesCenter] = new() { [ProfileWildcard] = new int[] { All } },
            [PreferencesCenter_Admin] = new() { [AdministratorProfile] = new int[] { All } },
            [Profiles] = new() { [ProfileWildcard] = new int[] { All } },
            [Profiles_Admin] = new() { [AdministratorProfile] = new int[] { All } },
            [UserList] = new() { [ProfileWildcard] = new int[] { All } },
            [UserList_Admin] = new() { [AdministratorProfile] = new int[] { All } },
            [Bills_Welcome] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Bills_RightMenu] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Bills_BillsList] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Bills_BillsAddress] = new() { [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Bills_BillsAddress_Admin] = new() { [AdministratorProfile] = new int[] { All } },
            [Console_Welcome_Ec] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Console_Welcome_Rvd] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } },
            [Console_Welcome_Cli] = new() { [AdministratorProfile] = new int[] { All }, [AccountingProfile] = new int[] { All }, [SalesProfile] = new int[] { All }, [TechnicalSalesProfile] = new int[] { All } }
        };
    }

    /// <summary>
    /// The object reference is tied to this instance, so the script's callbacks always reach this
    /// manager.
    /// </summary>
    public TutorialManager(IJSRuntime jsRuntime, NavigationManager navigationManager)
    {
        _jsRuntime = jsRuntime;
        _navigationManager = navigationManager;
        _elementReference = DotNetObjectReference.Create(this);
    }

    /// <summary>
    /// Raised from the script callbacks with the step index and the highlighted element's selector.
    /// </summary>
    public event Action<int, string> PreviousStep;
    public event Action<int, string> NextStep;
    public event Action<int, string, bool> Exit;

    /// <summary>
    /// Returns the console key, so StartTutorial reads and writes a single flag.
    /// </summary>
    private async Task<string> LocalStorageTutorialAlreadyLaunchedKey(IConfiguration configuration)
    {
        return LocalStorageTutorialAlreadyLaunchedKey_SaasConsole;
    }

    /// <summary>
    /// Scenario keys whose steps StartTutorial removes when a tour that already ran is forced to
    /// run again, so the welcome message is not repeated.
    /// </summary>
    private static string[] LocalStorageTutorialExeption()
    {
        return new string[]
        {
             Welcome,
             Bills_Welcome
        };
    }

    public bool IsTutorialRunning()
    {
        return _isTutorialRunning;
    }

    /// <summary>
    /// Scenario order is kept: passing Welcome then LeftMenu yields Welcome's step first. A key
    /// missing from the tables throws KeyNotFoundException from the dictionary lookups.
    /// </summary>
    public TutorialOptions GetTutorial(string profile, IStringLocalizer<TutorialText> resources, params string[] scenariosChain)
    {
        _templates ??= GenerateTemplates();

        return GetOptions(profile, resources, scenariosChain);
    }

    /// <summary>
    /// Order matters: the running guard, then the launched flag, then navigation, then the script
    /// call. The options object passed in may be trimmed in place.
    /// </summary>
    public async Task StartTutorial(TutorialOptions options, NavigationInfos navigationInfos, int startStep, ILocalStorageService localStorageService, IConfiguration configuration, bool force = false)
    {
        if (_isTutorialRunning)
        {
            return;
        }

        string localStorageKey = await LocalStorageTutorialAlreadyLaunchedKey(configuration);
        bool tutorialAlreadyLaunched = await localStorageService.GetItemAsync<bool>(localStorageKey);

        // Already launched and not forced: nothing happens and the running flag stays false.
        if (tutorialAlreadyLaunched && !force)
        {
            return;
        }

        // Set before the await below, so a second call made while the flag is being saved returns
        // at the guard.
        _isTutorialRunning = true;

        // A first run records the flag so later unforced starts are skipped.
        if (!tutorialAlreadyLaunched)
        {
            await localStorageService.SetItemAsync(localStorageKey, true);
        }
        else
        {
            // Iterates a copy because removing from the list being enumerated would throw.
            foreach (var step in options.Steps.ToList())
            {

                if (LocalStorageTutorialExeption().Contains(step.Key))
                {
                    options.Steps.Remove(step);
                }
            }
        }

        // With no start URL the tour begins on the home page.
        string url = navigationInfos.StartUrl ?? PageUrls.Home;

        // Navigates only when needed; the two false arguments ask for neither a full reload nor a
        // replaced history entry.
        if (!IsCurrentUrl(url))
        {
            _navigationManager.NavigateTo(url, false, false);
        }

        _runningTutorialOptions = options;
        _runningNavigationInfos = navigationInfos;

        // The script is called right after navigation is requested, with nothing awaited between
        // them.
        LaunchScript(startStep);
    }

    /// <summary>
    /// Compares base-relative paths with slashes trimmed. An empty target (home) must match
    /// exactly, since every path starts with ""; otherwise a prefix match is enough, so "bills"
    /// matches "bills/list".
    /// </summary>
    private bool IsCurrentUrl(string url)
    {
        string currentUrl = _navigationManager.ToBaseRelativePath(_navigationManager.Uri).Trim('/');
        url = url.Trim('/');

        if (url == string.Empty)
        {
            return currentUrl == url;
        }

        return currentUrl.StartsWith(url);
    }

    /// <summary>
    /// Does nothing until StartTutorial has stored the options and navigation data. A start step of
    /// 0 is sent as null, so the script receives no start step.
    /// </summary>
    private void LaunchScript(int startStep)
    {
        if (_runningTutorialOptions is null || _runningNavigationInfos is null)
        {
            return;
        }

        (_jsRuntime as IJSInProcessRuntime).InvokeVoid("startTutorial", _elementReference, _runningTutorialOptions, _runningNavigationInfos, startStep == 0 ? null : startStep);
    }

    /// <summary>
    /// Called by the script when the tour ends; clearing the flag first lets Exit handlers start
    /// another tour.
    /// </summary>
    [JSInvokable]
    public void OnIntroJsExit(int step, string elementDataAttribute, bool isLastStep = false)
    {
        _isTutorialRunning = false;
        Exit?.Invoke(step, elementDataAttribute, isLastStep);
    }

    [JSInvokable]
    public void OnPreviousStep(int step, string elementDataAttribute)
    {
        PreviousStep?.Invoke(step, elementDataAttribute);
    }

    /// <summary>
    /// This literal is the selector GetElementDataAttributeQuerySelector(22) builds for
    /// Bills_BillsList_MenuEntry. The scroll call runs both before and after the NextStep handlers.
    /// </summary>
    [JSInvokable]
    public void OnNextStep(int step, string elementDataAttribute)
    {
        if (elementDataAttribute == "[data-tutorial~='element_22']")
        {
            (_jsRuntime as IJSInProcessRuntime).InvokeVoid("scrollToY", null, null, 500);
        }
        NextStep?.Invoke(step, elementDataAttribute);
        if (elementDataAttribute == "[data-tutorial~='element_22']")
        {
            (_jsRuntime as IJSInProcessRuntime).InvokeVoid("scrollToY", null, null, 500);
        }
    }

    /// <summary>
    /// Joins tokens with spaces: (3, 7) gives "element_3 element_7", and the trailing space is
    /// removed. An empty array makes Remove get -1 and throw ArgumentOutOfRangeException.
    /// </summary>
    public static string GetElementDataAttributes(params int[] stepNumbers)
    {
        var elementDataAttribute = new StringBuilder();

        foreach (var step in stepNumbers)
        {
            elementDataAttribute.Append("element_");
            elementDataAttribute.Append(step);
            elementDataAttribute.Append(' ');
        }
        elementDataAttribute.Remove(elementDataAttribute.Length - 1, 1);

        return elementDataAttribute.ToString();
    }

    /// <summary>
    /// The ~= operator matches one whitespace-separated word of the data-tutorial attribute, so an
    /// element tagged "element_3 element_7" is found by either step's selector.
    /// </summary>
    public static string GetElementDataAttributeQuerySelector(string dataAttributeValue)
    {
        return $"[data-tutorial~='{dataAttributeValue}']";
    }

    public static string GetElementDataAttributeQuerySelector(int stepId)
    {
        return GetElementDataAttributeQuerySelector(GetElementDataAttributes(stepId));
    }

    /// <summary>
    /// Builds one template per scenario. Title and Intro hold resource keys such as
    /// "Header_2_Intro"; GetStep translates them per request.
    /// </summary>
    private static Dictionary<string, TutorialOptions> GenerateTemplates()
    {
        Dictionary<string, TutorialOptions> templates = new();

        foreach (var template in _templateStepsOrder)
        {
            templates[template.Key] = new();

            foreach (var stepNumber in template.Value)
            {
                Step step = new()
                {
                    Key = template.Key,
                    Title = $"{template.Key}_{stepNumber}_Title",
                    Intro = $"{template.Key}_{stepNumber}_Intro"
                };

                // Step 0 gets no selector, so the welcome message is not anchored to a page
                // element.
                if (stepNumber > 0)
                {
                    step.ElementQuerySelector = GetElementDataAttributeQuerySelector(GetElementDataAttributes(stepNumber));
                }

                if (_tooltipPositions.TryGetValue(stepNumber, out var tooltipPosition))
                {
                    step.Position = tooltipPosition;
                }

                templates[template.Key].Steps.Add(step);
            }
        }

        return templates;
    }

    /// <summary>
    /// Labels are HTML mixing localized text with SVG icons; steps are appended scenario by
    /// scenario.
    /// </summary>
    private TutorialOptions GetOptions(string profile, IStringLocalizer<TutorialText> resources, params string[] scenariosChain)
    {
        TutorialOptions tutorial = new()
        {
            PrevLabel = $"<span>{IconsManager.GetSvg(Icons.ArrowLeft).Value}</span><span>{resources["PreviousLabel"]}</span>",
            NextLabel = $"<span>{resources["NextLabel"]}</span><span>{IconsManager.GetSvg(Icons.ArrowRight).Value}</span>",
            DoneLabel = $"<span>{resources["DoneLabel"]}</span><span>{IconsManager.GetSvg(Icons.Close).Value}</span>",
            SkipLabel = IconsManager.GetSvg(Icons.Close).Value
        };

        foreach (var scenario in scenariosChain)
        {
            tutorial.Steps.AddRange(GetSteps(scenario, profile, resources));
        }

        return tutorial;
    }

    /// <summary>
    /// The index passed to IsStepAllowed is the position inside the template, not the step number:
    /// in UserList_Admin, step 12 is index 1. The query is lazy and runs when AddRange enumerates
    /// it.
    /// </summary>
    private IEnumerable<Step> GetSteps(string templateKey, string profile, IStringLocalizer<TutorialText> resources)
    {
        return _templates[templateKey].Steps
            .Where((w, i) => IsStepAllowed(templateKey, i, profile))
            .Select(s => GetStep(s, resources));
    }

    /// <summary>
    /// Returns a new Step so the shared templates keep their resource keys.
    /// </summary>
    private static Step GetStep(Step step, IStringLocalizer<TutorialText> resources)
    {
        string intro = TranslateText(step.Intro, resources);

        // Only the intro keyed "Profiles_Admin_8_Intro" is a format string; placeholders {0} to
        // {4} receive the translated administrator, technical, sales, technical sales and
        // accounting profile names.
        if (step.Intro == $"{Profiles_Admin}_{Profiles_Description_Admin}_Intro")
        {
            // Resource location: UserProfile's namespace with the "Discovery.Client." prefix
            // removed, followed by ".UserProfile".
            string profileAppNamespace = typeof(UserProfile).Namespace.Replace("Discovery.Client.", string.Empty) + ".UserProfile";
            intro = string.Format(intro,
                StringLocalizerProvider.GetTranslation(AdministratorProfile, profileAppNamespace),
                StringLocalizerProvider.GetTranslation(TechnicalProfile, profileAppNamespace),
                StringLocalizerProvider.GetTranslation(SalesProfile, profileAppNamespace),
                StringLocalizerProvider.GetTranslation(TechnicalSalesProfile, profileAppNamespace),
                StringLocalizerProvider.GetTranslation(AccountingProfile, profileAppNamespace));
        }

        return new()
        {
            Key = step.Key,
            Title = TranslateText(step.Title, resources),
            Intro = intro,
            ElementQuerySelector = step.ElementQuerySelector,
            Position = step.Position,
            ScrollToElement = step.ScrollToElement
        };
    }

    /// <summary>
    /// When the localizer returns null, the key itself is shown.
    /// </summary>
    private static string TranslateText(string key, IStringLocalizer<TutorialText> resources)
    {
        return resources[key]?.Value ?? key;
    }

    /// <summary>
    /// Uses the user's profile entry, else the wildcard entry. Sales on PersonalInformations falls
    /// back to the wildcard, finds All and returns true; Sales on UserList_Admin has neither entry
    /// and returns false.
    /// </summary>
    private static bool IsStepAllowed(string templateKey, int stepNumber, string profile)
    {
        var stepAccessForTemplate = _allowedStepsForProfile[templateKey];

        if (!stepAccessForTemplate.ContainsKey(profile))
        {
            if (!stepAccessForTemplate.ContainsKey(ProfileWildcard))
            {
                return false;
            }
            else
            {
                profile = ProfileWildcard;
            }
        }

        return stepAccessForTemplate[profile].Contains(All) || stepAccessForTemplate[profile].Contains(stepNumber);
    }
}

/// <summary>
/// Options object passed to the script's startTutorial; StartTutorial may remove entries from
/// Steps.
/// </summary>
public class TutorialOptions
{
    public string PrevLabel { get; set; }
    public string NextLabel { get; set; }
    public string DoneLabel { get; set; }
    public string SkipLabel { get; set; }
    public bool ShowBullets { get; set; }
    public bool ScrollToElement { get; set; }
    /// <summary>
    /// Default CSS class for the tooltip.
    /// </summary>
    public string TooltipClass { get; set; } = "tutorials-tooltip";
    public List<Step> Steps { get; set; } = new();
}

/// <summary>
/// Empty type used only as the type argument of IStringLocalizer, which selects the resource set by
/// this type.
/// </summary>
public class TutorialText
{
}
