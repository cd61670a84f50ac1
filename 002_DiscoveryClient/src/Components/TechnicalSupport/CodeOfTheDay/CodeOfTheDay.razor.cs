/*
 * Runs a four-step wizard that gets a code of the day for a license. The user picks a license
 * through an autocomplete, then a reason, then a date (yesterday, today or tomorrow), and finally
 * sees the code returned by ICodeOfTheDayService. _currentStep decides which step's inputs and
 * buttons get the "active" CSS class, and _doneStep decides which step headers get "done". Every
 * section is built on each render, and CSS alone decides what shows. License search results fill
 * shared caches that the validate handlers later read to check the choice, load reasons and build
 * the code request, so a search must run before any validation. OnPrevious and OnGetAnotherCode
 * move back through the wizard, and media-query changes switch between desktop and mobile labels.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Discovery.Client.Components.TechnicalSupport.CodeOfTheDay
{
    public partial class CodeOfTheDay : ComponentBase, IWithBreadcrumbPage, IDisposable
    {
        [Inject] private IStringLocalizer<CodeOfTheDay> Loc { get; set; } = null!;
        [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
        [Inject] private ICodeOfTheDayService CodeOfTheDayService { get; set; } = null!;
        [Inject] private ITierService TierService { get; set; } = null!;
        [Inject] public INavigationService NavigationService { get; set; } = null!;

        /// <summary>
        /// Assigned in OnInitialized; every property that reads IsDesktop relies on that having run
        /// first, so none of them may be read earlier.
        /// </summary>
        private MediaQueries MediaQueries = null!;
        private CodeOfTheDayStep _currentStep = CodeOfTheDayStep.Licence;
        /// <summary>
        /// Steps whose header shows as "done". The constructor and both reset paths seed it with
        /// Licence, so the first header is marked done from the start.
        /// </summary>
        private List<CodeOfTheDayStep> _doneStep;
        /// <summary>
        /// Nothing in this component assigns it, so it stays 0 and every search asks for the first
        /// page only.
        /// </summary>
        private int _skip;
        /// <summary>
        /// Page size for a license search, set to 50 in the constructor; the autocomplete is told
        /// to show _take + 1 rows so the extra "too many results" entry also fits.
        /// </summary>
        private int _take;
        /// <summary>
        /// Last search text sent to the service, after " / " has been collapsed to a space; an
        /// empty value means no search is active.
        /// </summary>
        private string _searchCache = string.Empty;
        /// <summary>
        /// License key bound two-way to the autocomplete; 0 means nothing is chosen, and it is also
        /// the key of the "too many licences" row.
        /// </summary>
        private int _selectedLicenseNumber;
        /// <summary>
        /// Keys are license numbers and values are display labels, plus an optional key 0 for the
        /// overflow message; it feeds the autocomplete and _selectedLicenseCache.
        /// </summary>
        private Dictionary<int, string> _licensesDataSource = new();
        /// <summary>
        /// Full license records from the last search; the later steps look up the chosen license
        /// here to get its product, level, version and codes.
        /// </summary>
        private List<CodeOfTheDayLicenseModel> _codeOfTheDayLicensesCache;
        /// <summary>
        /// License numbers from the last search whose FunctionalLevelCode is "A"; choosing one of
        /// these blocks the move to the Reason step.
        /// </summary>
        private List<int> _noCodeOfTheDaylicenses;
        private List<CodeOfTheDayActionModel> _reasons = new();
        /// <summary>
        /// Reason code to label, shown in the select; holds the single "_" entry when the service
        /// returns no reasons.
        /// </summary>
        private Dictionary<string, string> _reasonsDataSource;
        private string _selectedReasonKey = string.Empty;
        /// <summary>
        /// Becomes true once the Reason step's Next button is pressed, so the reason error stays
        /// hidden until the user has tried to continue.
        /// </summary>
        private bool _isValidSelect;
        /// <summary>
        /// Date sent as CodeOfTheDayDate; starts at CurrentDay and is bound to the radio group.
        /// </summary>
        private DateTime _timeLimit;
        /// <summary>
        /// The three choosable dates, computed once in OnInitialized, so they do not move if the
        /// page stays open past midnight.
        /// </summary>
        private DateTime PreviousDay { get; set; }
        private DateTime CurrentDay { get; set; }
        private DateTime NextDay { get; set; }
        /// <summary>
        /// Error shown under the license input; any non-empty value also adds the "invalid-input"
        /// class.
        /// </summary>
        private string InvalidLicenseMessage { get; set; } = string.Empty;
        private string _theCode = string.Empty;
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree; OnGetAnotherCode calls Reset
        /// on it, so it must not run before the first render.
        /// </summary>
        private DiscoveryInputAutocomplete<int> _licenseAutocomplete = null!;
        private string LicenceIcon => IconsManager.GetSvg(Icons.License).Value;

        /// <summary>
        /// The fourth step's header uses a shorter text on non-desktop layouts.
        /// </summary>
        private string _stepKeyLabel => MediaQueries.IsDesktop ? Loc["StepKey"] : Loc["StepKeyMobile"];
        /// <summary>
        /// Each of these four properties returns "active" only for the step equal to _currentStep,
        /// so exactly one step's sections are active at any time.
        /// </summary>
        private string IsLicenceActiveClass => _currentStep == CodeOfTheDayStep.Licence ? "active" : string.Empty;
        private string IsReasonActiveClass => _currentStep == CodeOfTheDayStep.Reason ? "active" : string.Empty;
        private string IsTimeLimitActiveClass => _currentStep == CodeOfTheDayStep.TimeLimit ? "active" : string.Empty;
        private string IsKeyActiveClass => _currentStep == CodeOfTheDayStep.Key ? "active" : string.Empty;

        /// <summary>
        /// These four properties mark headers as "done" from _doneStep, independently of which step
        /// is active.
        /// </summary>
        private string IsLicenceDoneClass => _doneStep.Contains(CodeOfTheDayStep.Licence) ? "done" : string.Empty;
        private string IsReasonDoneClass => _doneStep.Contains(CodeOfTheDayStep.Reason) ? "done" : string.Empty;
        private string IsTimeLimitDoneClass => _doneStep.Contains(CodeOfTheDayStep.TimeLimit) ? "done" : string.Empty;
        private string IsKeyDoneClass => _doneStep.Contains(CodeOfTheDayStep.Key) ? "done" : string.Empty;

        private string IsInvalidInputClass => !string.IsNullOrEmpty(InvalidLicenseMessage) ? "invalid-input" : string.Empty;
        /// <summary>
        /// Hides the "selected license" line until _selectedLicenseCache gives a label.
        /// </summary>
        private string IslicenceSelectedClass => string.IsNullOrEmpty(_selectedLicenseCache) ? "hide" : string.Empty;

        /// <summary>
        /// On desktop the value is wrapped in &lt;b&gt; and passed as raw markup; on other layouts
        /// it goes through unchanged, with null turned into an empty string.
        /// </summary>
        private MarkupString ToBeStrongOrNot(string value) => MediaQueries.IsDesktop ? new MarkupString($"<b>{value}</b>") : new MarkupString(value ?? "");
        /// <summary>
        /// One placeholder is shown while no search text is cached and another once a search has
        /// run.
        /// </summary>
        private string LicensePlaceholder => string.IsNullOrEmpty(_searchCache) ? Loc["ChooseLicencePlaceholder"] : Loc["LicencePlaceholder"];

        private string ConfirmedLicense => $"{Loc["SelectedLicense"]} : ";

        /// <summary>
        /// Label of the chosen license, or empty. It needs a search in progress, a key above 0 and
        /// that key in the current data source. For example, key 1234 gives "License 1234 / app /
        /// company" after a search, while the overflow row (key 0) or a key from an older search
        /// gives "". The validation, the "selected license" line and the reset check in
        /// LicencesAsDataSourceAsync all rely on it.
        /// </summary>
        private string _selectedLicenseCache => (!string.IsNullOrWhiteSpace(_searchCache) && _selectedLicenseNumber > 0 && _licensesDataSource is not null && _licensesDataSource.Count > 0 && _licensesDataSource.TryGetValue(_selectedLicenseNumber, out string value)) ? value : string.Empty;
        /// <summary>
        /// Returns "" (message shown) only when Next was pressed with no reason chosen; in every
        /// other case it returns "hide". OnValidateReason reads it back as its pass test.
        /// </summary>
        private string IsInvalidReasonMessageHidden => _isValidSelect && string.IsNullOrEmpty(_selectedReasonKey) ? string.Empty : "hide";
        private string CodeOfTheDayLabel => $"{Loc["CodeOfTheDayLabel"]} : ";

        /// <summary>
        /// Sets up collections that the CSS-class properties read on the first render, before
        /// OnInitialized has run.
        /// </summary>
        public CodeOfTheDay()
        {
            _doneStep = new List<CodeOfTheDayStep> { CodeOfTheDayStep.Licence };
            _take = 50;
            _codeOfTheDayLicensesCache = new List<CodeOfTheDayLicenseModel>();
            _noCodeOfTheDaylicenses = new List<int>();
            _reasonsDataSource = new Dictionary<string, string>();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Dates keep only the day part and get an Unspecified kind, so they compare equal to
            // the radio values and go into the request without a time zone.
            DateTime now = DateTime.Now;
            PreviousDay = DateTime.SpecifyKind(now.AddDays(-1).Date, DateTimeKind.Unspecified);
            CurrentDay = DateTime.SpecifyKind(now.Date, DateTimeKind.Unspecified);
            NextDay = DateTime.SpecifyKind(now.AddDays(1).Date, DateTimeKind.Unspecified);
            _timeLimit = CurrentDay;

            // The subscription is removed in Dispose; the handler swaps the cached MediaQueries
            // and re-renders.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();

            // The two branches fill the same page header keys with different styles; the mobile
            // branch also adds an image header. Each branch clears the bag first and calls Refresh
            // last.
            if (MediaQueries.IsDesktop)
            {
                ViewBag.Clear();
                ViewBag.Set("Title", GetPageTitle());
                ViewBag.Set("TitleClass", "title-dark");
                ViewBag.Set("ContentAdditionalClass", "without-background");

                ViewBag.Refresh();
            }
            else
            {
                ViewBag.Clear();
                ViewBag.Set("Title", GetPageTitle());
                ViewBag.Set("TitleClass", "title-light");
                ViewBag.Set("HeaderClass", "img");
                ViewBag.Set("ImageUrl", "/images/header-mobile-code-of-the-day-img.png");
                ViewBag.Set("ContentAdditionalClass", "without-background");

                ViewBag.Refresh();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Registers this page with the breadcrumb, using the Url, Title and
            // AllowedAncestorUrls members below.
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        private string GetPageTitle()
        {
            // The mobile title entry is read and discarded; both layouts get the desktop title.
            _ = Loc["TitleForMobile"].Value;
            return Loc["TitleForDesktopCodeOfTheDay"];
        }

        /// <summary>
        /// Raised by the media-query service; StateHasChanged is needed because the event comes
        /// from outside Blazor's own event handling.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;

            StateHasChanged();
        }

        /// <summary>
        /// Unsubscribing stops the service from calling into a component that has been removed.
        /// </summary>
        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        // Here we should call async service to take on the service what we write in invalid input
        public async Task<IReadOnlyDictionary<int, string>> LicencesAsDataSourceAsync(string _search, int resultCount, CancellationToken token)
        {
            // If the user select the same license number or assume to see more licences he wants an other code !
            if (_search == _selectedLicenseCache || _search == Loc["MoreLicences"])
            {
                // Resetting clears _licensesDataSource, so the returned dictionary is empty and
                // the list closes.
                await OnGetAnotherCode();

                return _licensesDataSource;
            }

            // Display labels separate their fields with " / ", so this turns label text back into
            // plain words before the search; the normalized text is what _searchCache keeps.
            _search = _search.Replace(" / ", " ");
            _searchCache = _search;
            // Always asks for page _skip (0) of _take (50) items that match the text.
            PaginatedResponse<CodeOfTheDayLicenseModel> _licenses = await CodeOfTheDayService.GetLicencesAsync(_search, _skip, _take);
            _codeOfTheDayLicensesCache = _licenses.Datas.ToList();
            // Licenses at functional level "A" still appear in the list, but they are recorded so
            // that validation can refuse them.
            _noCodeOfTheDaylicenses = _licenses.Datas.Where(x => x.FunctionalLevelCode == "A").Select(x => x.LicenseNumber).ToList();

            // Builds labels as "<License> number / application / company". ToDictionary throws if
            // two results share a license number, so each number must be unique within a page.
            _licensesDataSource = _licenses.Datas.ToDictionary(x => x.LicenseNumber, x => $"{Loc["License"]} {x.LicenseNumber} / {x.ApplicationName} / {x.CompanyName}");

            // Example: 120 matches with _take 50 gives 50 license rows plus this key-0 row, 51 in
            // all, which matches ResultCount. Choosing that row leaves no selected label, because
            // key 0 is excluded.
            if (_licenses.TotalItems > _take)
            {
                _licensesDataSource.Add(0, string.Format(Loc["TooMuchLicences"], _search));
            }

            // The message is cleared first so a new search with results removes an earlier error.
            InvalidLicenseMessage = string.Empty;

            // A non-empty search that returns no license shows the "invalid license" message.
            if (!string.IsNullOrWhiteSpace(_searchCache) && _codeOfTheDayLicensesCache.Count() == 0)
            {
                InvalidLicenseMessage = Loc["InvalidLicenseMessage"];
            }

            // Needed because the result changes fields shown outside the autocomplete, such as the
            // message and the placeholder.
            StateHasChanged();

            return _licensesDataSource;
        }

        /// <summary>
        /// Handler for the Licence step's Validate button. It advances to Reason only when the
        /// chosen label exists and the license is not level "A". Otherwise it picks a message in
        /// this order: an empty search result, then a blocked license, then a missing choice.
        /// </summary>
        private async Task OnValidateLicenseSelected()
        {
            InvalidLicenseMessage = string.Empty;

            if (!string.IsNullOrEmpty(_selectedLicenseCache) && !_noCodeOfTheDaylicenses.Contains(_selectedLicenseNumber))
            {
                _currentStep = CodeOfTheDayStep.Reason;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(_searchCache) && _codeOfTheDayLicensesCache.Count() == 0)
                {
                    InvalidLicenseMessage = Loc["InvalidLicenseMessage"];
                }
                else if (_noCodeOfTheDaylicenses.Contains(_selectedLicenseNumber))
                {
                    InvalidLicenseMessage = Loc["NoCodeOfTheDayLicenseMessage"];
                }
                else
                {
                    InvalidLicenseMessage = Loc["MandatoryLicenseMessage"];
                }
            }

            // Runs on every path, even a failed one; reasons load only when the chosen number is
            // found in the license cache.
            await SetReasonsAsDataSourceAsync();

            StateHasChanged();
        }

        /// <summary>
        /// Loads the reasons for the chosen license's product, functional level and major version.
        /// If no license matches, the current reasons stay as they are.
        /// </summary>
        public async Task SetReasonsAsDataSourceAsync()
        {
            CodeOfTheDayLicenseModel codeOfTheDayLicenseSelected = _codeOfTheDayLicensesCache.Where(l => l.LicenseNumber == _selectedLicenseNumber).FirstOrDefault();

            if(codeOfTheDayLicenseSelected is not null)
            {
                _reasons = await CodeOfTheDayService.GetReasonsAsync(codeOfTheDayLicenseSelected.ArtProduct ,codeOfTheDayLicenseSelected.FunctionalLevelCode ,codeOfTheDayLicenseSelected.MajorVersion);
                if(_reasons.Count == 0)
                {
                    // With no reasons from the service, the select offers one "_" entry. The
                    // request builder checks for "_" and then sends empty function, label and
                    // software.
                    _reasonsDataSource = new Dictionary<string, string> { { "_", Loc["SimpleCodeOfTheDay"] } };
                }
                else
                {
                    _reasonsDataSource = _reasons.ToDictionary(x => x.Code, x => x.Label);
                }
            }
        }

        /// <summary>
        /// The Reason step's Next handler. After _isValidSelect is set,
        /// IsInvalidReasonMessageHidden is non-empty exactly when a reason key is chosen, so an
        /// empty key keeps the step and shows the message.
        /// </summary>
        private async Task OnValidateReason()
        {
            _isValidSelect = true;

            if (!string.IsNullOrEmpty(IsInvalidReasonMessageHidden))
            {
                _doneStep.Add(CodeOfTheDayStep.Reason);
                _currentStep = CodeOfTheDayStep.TimeLimit;
            }

            StateHasChanged();
        }

        /// <summary>
        /// The TimeLimit step's "get code" handler. It marks the step done and moves to Key, then
        /// builds the request and waits for the code.
        /// </summary>
        private async Task OnValidateTimeLimit()
        {
            _doneStep.Add(CodeOfTheDayStep.TimeLimit);
            _currentStep = CodeOfTheDayStep.Key;

            // Renders the Key step right away with an empty code, which keeps the "get another
            // code" button disabled until the service answers.
            StateHasChanged();

            // The chosen license is dereferenced without a null check below. Reaching this step
            // needs a non-empty _selectedLicenseCache, and that and this cache come from the same
            // search result.
            CodeOfTheDayLicenseModel _codeOfTheDayLicenseSelected = _codeOfTheDayLicensesCache.Where(l => l.LicenseNumber == _selectedLicenseNumber).FirstOrDefault();
            // Null for the "_" entry or an unknown key; the request then uses "" or a
            // null-conditional read.
            CodeOfTheDayActionModel _optionSelected = _reasons.FirstOrDefault(x => x.Code == _selectedReasonKey);

            // The company comes from the tier service and the date from _timeLimit; the remaining
            // license fields are copied from the cached search record.
            CodeOfTheDayRequestModel codeOfTheDayRequestModel = new CodeOfTheDayRequestModel
            {
                PcfCode = _codeOfTheDayLicenseSelected.PcfCode,
                CompanyName = TierService.CompanyName,
                PcfRvd = _codeOfTheDayLicenseSelected.PcfRvd,
                RequestDate = DateTime.Now,
                LicenseNumber = _selectedLicenseNumber,
                ActionCode = _selectedReasonKey,
                CodeOfTheDayDate = _timeLimit,
                ArtCode = _codeOfTheDayLicenseSelected.ArtCode,
                ArtProduct = _codeOfTheDayLicenseSelected.ArtProduct,
                FunctionalLevelCode = _codeOfTheDayLicenseSelected.FunctionalLevelCode,
                Function = _selectedReasonKey != "_" ? _optionSelected?.Function : "",
                ReasonLabel = _selectedReasonKey != "_" ? _optionSelected?.Label : "",
                Software = _selectedReasonKey != "_" ? _optionSelected?.Software : ""
            };

            // The page shows the result once the handler completes and the component renders
            // again.
            _theCode = await CodeOfTheDayService.GetCodeAsync(codeOfTheDayRequestModel);
        }

        /// <summary>
        /// Puts the wizard back to its starting state: it clears the license search and selection,
        /// the reasons and the code, sets the date back to today and sets the step to Licence.
        /// </summary>
        private async Task OnGetAnotherCode()
        {
            _isValidSelect = false;

            // License
            _licensesDataSource = new Dictionary<int, string>();
            _selectedLicenseNumber = 0;
            _searchCache = string.Empty;
            // Clears the autocomplete's own text; the field resets above do not reach inside that
            // component.
            _licenseAutocomplete.Reset();

            //Reason
            _selectedReasonKey = string.Empty;
            _reasons = new List<CodeOfTheDayActionModel>();
            _reasonsDataSource = new Dictionary<string, string>();

            // Date
            _timeLimit = CurrentDay;

            // CodeOfTheDay
            _theCode = string.Empty;

            // Step
            _currentStep = CodeOfTheDayStep.Licence;
            // A new list replaces the old one, so the Reason and TimeLimit entries added during
            // the run are gone.
            _doneStep = new List<CodeOfTheDayStep> { CodeOfTheDayStep.Licence };

            StateHasChanged();
        }

        /// <summary>
        /// Previous is offered only on the Reason and TimeLimit steps, so any step other than
        /// Reason here means TimeLimit.
        /// </summary>
        private async Task OnPrevious()
        {
            // Going back to Licence keeps the chosen license and search, so Validate can be
            // pressed again at once.
            if (_currentStep == CodeOfTheDayStep.Reason)
            {
                _currentStep = CodeOfTheDayStep.Licence;
                _doneStep = new List<CodeOfTheDayStep> { CodeOfTheDayStep.Licence };
            }
            else
            {
                // Going back to Reason keeps the chosen reason and date.
                _currentStep = CodeOfTheDayStep.Reason;
                _doneStep.Remove(CodeOfTheDayStep.TimeLimit);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Breadcrumb data for IWithBreadcrumbPage; Home is the only allowed ancestor.
        /// </summary>
        public Task<string> Url => Task.FromResult(PageUrls.TechnicalSupportCodeOfTheDay);
        public Task<string> Title => Task.FromResult(GetPageTitle());
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.Home;
            }
        }

        /// <summary>
        /// A hand-written render tree. The sequence numbers are fixed per call site so Blazor can
        /// diff renders, and they must stay constant when code is edited. Every step's section is
        /// emitted on each render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sub-title");
            builder.AddContent(6, Loc["SubTitle"].Value);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "code-of-the-day");
            builder.AddMarkupContent(11, "<div class=\"lineBox\"><div class=\"line\"></div></div>");

            // Steps
            builder.OpenElement(12, "div");
            // Four step headers, each an icon plus a label that get the same active and done
            // classes.
            builder.AddAttribute(13, "class", "steps");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "step");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", $"icon {IsLicenceActiveClass} {IsLicenceDoneClass}");
            builder.AddContent(21, new MarkupString(LicenceIcon));
            builder.CloseElement();
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", $"label {IsLicenceActiveClass} {IsLicenceDoneClass}");
            builder.AddContent(26, Loc["StepLicense"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "step");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", $"icon {IsReasonActiveClass} {IsReasonDoneClass}");
            builder.AddContent(34, IconsManager.GetSvg(Icons.Message));
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", $"label {IsReasonActiveClass} {IsReasonDoneClass}");
            builder.AddContent(39, Loc["StepReason"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "step");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", $"icon {IsTimeLimitActiveClass} {IsTimeLimitDoneClass}");
            builder.AddContent(47, IconsManager.GetSvg(Icons.Calendar));
            builder.CloseElement();
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", $"label {IsTimeLimitActiveClass} {IsTimeLimitDoneClass}");
            builder.AddContent(52, Loc["StepTimeLimit"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "step");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", $"icon {IsKeyActiveClass} {IsKeyDoneClass}");
            builder.AddContent(60, IconsManager.GetSvg(Icons.Key));
            builder.CloseElement();
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", $"label {IsKeyActiveClass} {IsKeyDoneClass}");
            builder.AddContent(65, _stepKeyLabel);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Form
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "form");

            builder.OpenElement(70, "div");
            // The license input is styled as invalid whenever InvalidLicenseMessage is set.
            builder.AddAttribute(71, "class", $"license-input {IsLicenceActiveClass} {IsInvalidInputClass}");
            builder.OpenComponent<DiscoveryInputAutocomplete<int>>(73);
            builder.AddAttribute(74, "Label", LicensePlaceholder);
            // LicencesAsDataSourceAsync supplies the options; results are not filtered again on
            // the client, and one typed character starts a search.
            builder.AddAttribute(75, "DataProvider", (Func<string, int, CancellationToken, Task<IReadOnlyDictionary<int, string>>>)LicencesAsDataSourceAsync);
            builder.AddAttribute(76, "UseEditForm", false);
            builder.AddAttribute(77, "MinChar", 1);
            builder.AddAttribute(78, "FilterValue", false);
            builder.AddAttribute(79, "ResultCount", _take + 1);
            builder.AddAttribute(80, "SkipCssOverflow", true);
            // Two-way binding of the chosen license number through Key, KeyChanged and
            // KeyExpression.
            builder.AddAttribute(81, "Key", _selectedLicenseNumber);
            builder.AddAttribute(82, "KeyChanged", EventCallback.Factory.Create<int>(this, value => _selectedLicenseNumber = value));
            builder.AddAttribute(83, "KeyExpression", (Expression<Func<int>>)(() => _selectedLicenseNumber));
            // Stores the autocomplete instance so OnGetAnotherCode can reset it.
            builder.AddComponentReferenceCapture(84, value => _licenseAutocomplete = (DiscoveryInputAutocomplete<int>)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "invalide-message");
            builder.OpenElement(89, "span");
            builder.AddContent(91, InvalidLicenseMessage);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(93, "div");
            // Shown only on the Licence step after a license label resolves; the label is bold on
            // desktop.
            builder.AddAttribute(94, "class", $"selected-license {IsLicenceActiveClass} {IslicenceSelectedClass}");
            builder.OpenElement(96, "span");
            builder.AddContent(98, ConfirmedLicense);
            builder.CloseElement();
            builder.OpenElement(99, "span");
            builder.AddContent(101, ToBeStrongOrNot(_selectedLicenseCache));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", $"select {IsReasonActiveClass}");
            builder.OpenComponent<DiscoveryInputSelect>(106);
            builder.AddAttribute(107, "placeholder", Loc["ReasonPlaceholder"].Value);
            // Select bound to _selectedReasonKey, with options from _reasonsDataSource.
            builder.AddAttribute(108, "Data", (IReadOnlyDictionary<string, string>)_reasonsDataSource);
            builder.AddAttribute(109, "Value", _selectedReasonKey);
            builder.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedReasonKey = value));
            builder.AddAttribute(111, "ValueExpression", (Expression<Func<string>>)(() => _selectedReasonKey));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(113, "div");
            // The reason error span is hidden unless IsInvalidReasonMessageHidden returns "".
            builder.AddAttribute(114, "class", $"invalide-message {IsInvalidReasonMessageHidden}");
            builder.OpenElement(116, "span");
            builder.AddContent(118, Loc["InvalidReasonMessage"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", $"time-limit {IsTimeLimitActiveClass}");
            builder.OpenElement(123, "div");
            builder.AddContent(125, Loc["TimeLimitLabel"].Value);
            builder.CloseElement();
            // Radio group bound to _timeLimit; its three options use the values fixed in
            // OnInitialized, so the selected value always matches one of them.
            builder.OpenComponent<InputRadioGroup<DateTime>>(127);
            builder.AddAttribute(128, "Value", _timeLimit);
            builder.AddAttribute(129, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => _timeLimit = value));
            builder.AddAttribute(130, "ValueExpression", (Expression<Func<DateTime>>)(() => _timeLimit));
            builder.AddAttribute(131, "ChildContent", (RenderFragment)(radioBuilder =>
            {
                radioBuilder.OpenComponent<DiscoveryInputRadio<DateTime>>(132);
                radioBuilder.AddAttribute(133, "Value", PreviousDay);
                radioBuilder.AddAttribute(134, "Id", "Radio_yesterday");
                // Labels use a fixed day/month/year pattern whatever the culture.
                radioBuilder.AddAttribute(135, "Label", string.Format("{0:dd/MM/yyyy}", PreviousDay));
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<Spacer2>(137);
                radioBuilder.AddAttribute(138, "Vertical", true);
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<DiscoveryInputRadio<DateTime>>(140);
                radioBuilder.AddAttribute(141, "Value", CurrentDay);
                radioBuilder.AddAttribute(142, "Id", "Radio_today");
                radioBuilder.AddAttribute(143, "Label", string.Format("{0:dd/MM/yyyy}", CurrentDay));
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<Spacer2>(145);
                radioBuilder.AddAttribute(146, "Vertical", true);
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<DiscoveryInputRadio<DateTime>>(148);
                radioBuilder.AddAttribute(149, "Value", NextDay);
                radioBuilder.AddAttribute(150, "Id", "Radio_tomorrow");
                radioBuilder.AddAttribute(151, "Label", string.Format("{0:dd/MM/yyyy}", NextDay));
                radioBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(153, "div");
            // The code appears in bold once GetCodeAsync has returned.
            builder.AddAttribute(154, "class", $"key {IsKeyActiveClass}");
            builder.OpenElement(156, "span");
            builder.AddContent(158, CodeOfTheDayLabel);
            builder.CloseElement();
            builder.OpenElement(159, "strong");
            builder.AddContent(161, _theCode);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Buttons
            builder.OpenElement(163, "div");
            // Each step has its own buttons block, and only the active step's block carries the
            // "active" class.
            builder.AddAttribute(164, "class", $"buttons {IsLicenceActiveClass}");
            builder.OpenComponent<CallToAction>(166);
            builder.AddAttribute(167, "CtaText", Loc["Validate"].Value);
            builder.AddAttribute(168, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(169, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
            builder.AddAttribute(170, "OnClick", EventCallback.Factory.Create(this, OnValidateLicenseSelected));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "class", $"buttons {IsReasonActiveClass}");
            builder.OpenComponent<CallToAction>(175);
            builder.AddAttribute(176, "CtaText", Loc["Previous"].Value);
            builder.AddAttribute(177, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(178, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(179, "OnClick", EventCallback.Factory.Create(this, OnPrevious));
            builder.CloseComponent();
            builder.OpenComponent<CallToAction>(181);
            builder.AddAttribute(182, "CtaText", Loc["Next"].Value);
            builder.AddAttribute(183, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(184, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
            builder.AddAttribute(185, "OnClick", EventCallback.Factory.Create(this, OnValidateReason));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(187, "div");
            builder.AddAttribute(188, "class", $"buttons {IsTimeLimitActiveClass}");
            builder.OpenComponent<CallToAction>(190);
            builder.AddAttribute(191, "CtaText", Loc["Previous"].Value);
            builder.AddAttribute(192, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(193, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(194, "OnClick", EventCallback.Factory.Create(this, OnPrevious));
            builder.CloseComponent();
            builder.OpenComponent<CallToAction>(196);
            builder.AddAttribute(197, "CtaText", Loc["GetCode"].Value);
            builder.AddAttribute(198, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(199, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
            builder.AddAttribute(200, "OnClick", EventCallback.Factory.Create(this, OnValidateTimeLimit));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", $"buttons {IsKeyActiveClass}");
            builder.OpenComponent<CallToAction>(205);
            // "Get another code" stays disabled while no code has been received.
            builder.AddAttribute(206, "disabled", string.IsNullOrEmpty(_theCode));
            builder.AddAttribute(207, "CtaText", Loc["GetAnotherCode"].Value);
            builder.AddAttribute(208, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(209, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(210, "OnClick", EventCallback.Factory.Create(this, OnGetAnotherCode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
