/*
 * Renders a software's add-ons panel as three tabs (contracted services, complementary services
 * and modules), plus a modal that confirms terminating a service. All data comes from the
 * SoftwaresAndServicesModel parameter. On every parameter set, an active DIGICPTA or DIGICPTM
 * complementary service triggers a fetch of usage figures, from which two formatted lines are
 * built for the complementary tab. The terminate button stores the chosen service in component
 * state and opens the captured Modal. The modal's Confirm button validates the captured
 * ManageLicenseModalContent and submits the request through TerminateContractService. Media-query
 * updates are subscribed in OnInitializedAsync and removed in Dispose.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Extensions;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Microsoft.Extensions.Configuration;
using Discovery.BusinessLogic.Helper;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.DiscoveryTab;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components.CallToAction;
using CallToActionComponent = Privivan.Blazor.Components.CallToAction.CallToAction;

namespace Discovery.Client.Components.SoftwareDetail;

public class SoftwareAddons : ComponentBase, IDisposable
{
    /// <summary>
    /// Blazor CSS-isolation attribute. It is added with no value to every element this class emits,
    /// so the scoped stylesheet's selectors match markup built by hand here.
    /// </summary>
    private const string CssScope = "b-c42zjzhvbo";

    /// <summary>
    /// Service targeted by the termination modal. TerminateAddonsServiceClickAsync replaces it
    /// before the modal opens. It starts as an empty instance so the modal content can render
    /// before any click.
    /// </summary>
    private SoftwareAddonsModel _currentSoftwareAddons = new SoftwareAddonsModel();
    private MediaQueries MediaQueries { get; set; } = null!;

    private AuthenticationState? _authenticationState;
    private Modal? _manageLicenseModal;
    private ModalOptions? _manageLicenseModalOptions;
    private ManageLicenseModalContent? _manageLicenseModalContent;
    private string? _softwareLicenseLabel = string.Empty;
    /// <summary>
    /// Usage figures for the DigiCompta service, or null until GetDigicomptaData completes. Item1
    /// is formatted as the consumed amount and Item2 as the included amount. While it is null, the
    /// complementary tab shows a loader instead of the figures.
    /// </summary>
    private Tuple<int, int>? _digicompta;
    /// <summary>
    /// Recomputed on every parameter set, so the DigiCompta block disappears if the service is
    /// removed or expires.
    /// </summary>
    private bool _hasActiveDigiComptaService;

    [Inject]
    private IStringLocalizer<SoftwareInfo> SoftwareInfoLoc { get; set; } = null!;

    [Inject]
    private IStringLocalizer<SoftwareAndServices> SoftwareAndServicesLoc { get; set; } = null!;

    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IRedirectUriService RedirectUriService { get; set; } = null!;

    [Inject]
    private IConfiguration Configuration { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    private ITerminateContractService TerminateContractService { get; set; } = null!;

    [Inject]
    private ITierService TierService { get; set; } = null!;

    [Inject]
    private ISoftwareDetailService SoftwareDetailService { get; set; } = null!;

    [Parameter]
    public SoftwaresAndServicesModel SoftwaresAndServicesModel { get; set; } = null!;

    [CascadingParameter]
    private Task<AuthenticationState>? AuthenticationStateTask { get; set; }

    protected override async Task OnInitializedAsync()
    {
        MediaQueries = MediaQueriesService.GetMediaQueries();

        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        // Cached once so the DeliveryHelper.CanDisplayCode checks during rendering can read it
        // synchronously.
        _authenticationState = await AuthenticationStateTask!;

        // Built once. The same options object is handed to the Modal on every render.
        _manageLicenseModalOptions = new ModalOptions(BusinessLogic.Enumerations.ModalType.Default, SoftwareAndServicesLoc["ManageLicenseModalTitle"])
        {
            CssClass = "modal-min-width"
        };
    }

    private readonly DataGridOptions _options = new DataGridOptions
    {
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = false,
        DisableRowSelection = true,
        ShowSearchBar = false,
        HidePagination = true,
        ItemsPerPage = new[] { int.MaxValue },
        PreviousPageLabel = @"<div class=""material-icons"">keyboard_arrow_left</div>",
        NextPageLabel = @"<div class=""material-icons"">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = false,
        ShowLoader = false,
        RemoteFiltering = false,
        MaxPaginationElement = 5,
        ShowLoaderOnRemoteLoading = true,
        RemoteFilteringMillisecondTimeout = 300
    };

    /// <summary>
    /// Recomputes the DigiCompta state each time the parent supplies parameters. The fetch and both
    /// formatted lines happen only when a matching service exists and its expiration date counts as
    /// active.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Matches either id, so annual and monthly subscriptions share the same path. Only the
        // first match is used.
        var digiComptaService = SoftwaresAndServicesModel.ComplementaryServices.FirstOrDefault(x => x.Id == "DIGICPTA" || x.Id == "DIGICPTM");

        // Reset before the lookup so stale state from an earlier parameter set does not leave the
        // block visible.
        _hasActiveDigiComptaService = false;
        if (digiComptaService != null)
        {
            _hasActiveDigiComptaService = SoftwaresAndServicesHelper.IsActif(digiComptaService.ExpirationDate);

            if (_hasActiveDigiComptaService)
            {
                // Awaited before the formatters run, because both dereference _digicompta.
                await GetDigicomptaData();

                _digiComptaConsumed = GetDigiComptaConsumed(digiComptaService);
                _digiComptaPlan = GetDigiComptaPlan(digiComptaService);
            }
        }
    }

    /// <summary>
    /// Takes the new breakpoint state and re-renders, because the event is raised outside Blazor's
    /// own render cycle.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    public void Dispose()
    {
        // Detaches the handler so the service no longer holds this component or calls
        // StateHasChanged on it after disposal.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Picks the call-to-action text depending on whether the service already has an account.
    /// </summary>
    private string GetJeDeclareButtonLabel(SoftwareAddonsModel model)
    {
        if (model.HasJeDeclareAccount)
        {
            return SoftwareInfoLoc["AccessJeDeclareInfo"];
        }

        return SoftwareInfoLoc["CreateJeDeclareAccount"];
    }

    private bool CanDisplayTerminateButtom(bool hasRetailerOnService, string ecPcfCode, bool isAdministratedByExpert, bool isTacite, string serviceId)
    {
        return TerminateContractService.CanDisplayTerminateButtom(hasRetailerOnService, ecPcfCode, isAdministratedByExpert, isTacite, serviceId);
    }

    private bool ShowActionColumn()
    {
        return SoftwaresAndServicesModel.ComplementaryServices.Any(a => a.IsJeDeclareService);
    }

    private string GetActionColumnWidth()
    {
        if (SoftwaresAndServicesModel.ComplementaryServices.Any(a => a.HasJeDeclareAccount))
        {
            return "11.2rem";
        }

        return "15rem";
    }

    private void NavigateToJeDeclare()
    {
        // Records the current page under the "cancel" key before leaving, so the target page can
        // send the user back here. The navigation is client-side (forceLoad false) and adds a
        // history entry (replace false).
        RedirectUriService.AddRedirection(PageUrls.JeDeclare, "cancel", NavigationManager.Uri);
        NavigationManager.NavigateTo(PageUrls.JeDeclare, false, false);
    }

    /// <summary>
    /// The service and its label are stored first, so the modal content renders with the selected
    /// service when Show is called.
    /// </summary>
    private async Task TerminateAddonsServiceClickAsync(SoftwareAddonsModel model)
    {
        _currentSoftwareAddons = model;
        _softwareLicenseLabel = model.Label;

        // Show resolves only when the modal closes, either through Cancel with a false BoolResult
        // or through Confirm with the result of SaveManageSoftwareAsync. The form is then reset in
        // both cases.
        var modalResult = await _manageLicenseModal!.Show();
        _manageLicenseModalContent!.Reset();

        // The success modal appears only when the returned result is a ModalBoolResult equal to
        // true. A cancel or a failed request shows nothing.
        if (modalResult as ModalBoolResult == true)
        {
            await ModalService.ShowSuccessModal(SoftwareAndServicesLoc["ManageSoftwareTerminateContractTitle"], SoftwareAndServicesLoc["ManageSoftwareTerminateContractText"]);
        }
    }

    /// <summary>
    /// Confirm callback. It sends the form model together with the whole software model, resets the
    /// form and wraps the request's boolean outcome so TerminateAddonsServiceClickAsync can test
    /// it.
    /// </summary>
    private async Task<IModalResult> SaveManageSoftwareAsync()
    {
        var result = await TerminateContractService.TerminateContractRequest(_manageLicenseModalContent!.Model, SoftwaresAndServicesModel);
        _manageLicenseModalContent!.Reset();

        return new ModalBoolResult(result);
    }

    /// <summary>
    /// Wired as the Confirm button's CloseModalFunction and delegates entirely to the form's
    /// validation.
    /// </summary>
    private Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options)
    {
        return _manageLicenseModalContent!.ValidateFormAsync();
    }

    private async Task GetDigicomptaData()
    {
        // SoftwaresAndServicesModel.License is asserted non-null here, so this path assumes a
        // license is present whenever a DigiCompta service exists.
        _digicompta = await SoftwareDetailService.GetDigicomptaInfos(SoftwaresAndServicesModel.License!);
    }

    private MarkupString _digiComptaConsumed;

    /// <summary>
    /// Fills the localized template with Item1 and yesterday's date, formatted with the current
    /// culture's short date pattern ("d"). The result is wrapped as markup, so HTML in the template
    /// renders as-is.
    /// </summary>
    private MarkupString GetDigiComptaConsumed(SoftwareAddonsModel service)
    {
        var result = SoftwareInfoLoc["DigiComptaConsumed"];

        return new MarkupString(string.Format(result, _digicompta!.Item1, DateTime.Now.AddDays(-1).ToString("d")));
    }

    private MarkupString _digiComptaPlan;

    /// <summary>
    /// Computes the current billing period from the expiration date's day (and its month for annual
    /// plans), then fills one of two localized templates. A missing expiration date falls back to
    /// today.
    /// </summary>
    private MarkupString GetDigiComptaPlan(SoftwareAddonsModel service)
    {
        var result = "";

        var today = DateTime.Now.Date;
        var serviceName = service.Id == "DIGICPTA" ? SoftwareInfoLoc["DigiComptaAnnual"] : SoftwareInfoLoc["DigiComptaMonthly"];

        var expD = service.ExpirationDate == null ? today : service.ExpirationDate.GetValueOrDefault();

        var start = today;
        var end = today;

        if (service.Id == "DIGICPTM")
        {
            // The monthly period starts on the expiration day in the current month, clamped to
            // that month's length. For example, expiring on the 10th with today the 15th gives
            // start on the 10th and end on the 9th of next month. If the 10th is still ahead, the
            // period starts in the previous month.
            var startDay = new DateTime(today.Year, today.Month, Math.Min(expD.Day, DateTime.DaysInMonth(today.Year, today.Month)));

            if (startDay <= today)
            {
                start = startDay;
            }
            else
            {
                start = startDay.AddMonths(-1);
            }

            // Pour éviter les problèmes de février
            if (start.Day > 28)
            {
                // A 30th becomes the 28th here, so AddMonths below cannot clamp a period to a
                // shorter month and produce a skewed end date.
                start = start.AddDays(28 - start.Day);
            }

            // Start plus one month minus one day. A start on March 28 ends on April 27.
            end = start.AddMonths(1);
            end = end.AddDays(-1); // pour avoir le dernier jour du mois


        }
        else
        {
            // The annual period starts on the expiration month and day in the current year. For
            // example, an expiration on June 20 with today March 15 gives start June 20 of last
            // year and end June 19 of this year.
            var startDay = new DateTime(today.Year, expD.Month, Math.Min(expD.Day, DateTime.DaysInMonth(today.Year, expD.Month)));

            if (startDay <= today)
            {
                start = startDay;
            }
            else
            {
                start = startDay.AddYears(-1);
            }

            // Pour éviter les problèmes d'année bissextile
            if (start.Day == 29 && start.Month == 2)
            {
                // A February 29 start moves to February 28, so adding a year always lands on a
                // valid date and every period stays the same length.
                start = start.AddDays(-1);
            }

            end = start.AddYears(1);
            end = end.AddDays(-1); // pour avoir le dernier jour de l'année
        }

        // When this branch is taken the template gets no quota. Otherwise Item2 is inserted as the
        // second argument, ahead of the dates.
        if (_digicompta!.Item2 == 999999) // illimité
        {
            result = string.Format(SoftwareInfoLoc["DigiComptaIllimited"], serviceName, start.ToString("d"), end.ToString("d"));
        }
        else
        {
            result = string.Format(SoftwareInfoLoc["DigiComptaIncluded"], serviceName, _digicompta.Item2, start.ToString("d"), end.ToString("d"));
        }

        return new MarkupString(result);
    }

    /// <summary>
    /// The root div holds three tabs (services is the default) whose bodies are delegated to the
    /// Render*Tab methods. The termination Modal always sits in the tree and stays hidden until
    /// Show, followed by a spacer.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "software-addons");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<DiscoveryTab.DiscoveryTab>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<Tab>(5);
            tabs.AddAttribute(6, "IsDefault", true);
            tabs.AddAttribute(7, "TabIcon", (Icons?)Icons.SupportAgent);
            tabs.AddAttribute(8, "TabText", SoftwareInfoLoc["AddonsService"].Value);
            tabs.AddAttribute(9, "ChildContent", (RenderFragment)RenderServicesTab);
            tabs.CloseComponent();

            tabs.OpenComponent<Tab>(10);
            tabs.AddAttribute(11, "TabIcon", (Icons?)Icons.Widgets);
            tabs.AddAttribute(12, "TabText", SoftwareInfoLoc["AddonsAddons"].Value);
            tabs.AddAttribute(13, "ChildContent", (RenderFragment)RenderComplementaryServicesTab);
            tabs.CloseComponent();

            tabs.OpenComponent<Tab>(14);
            tabs.AddAttribute(15, "TabIcon", (Icons?)Icons.Extension);
            tabs.AddAttribute(16, "TabText", SoftwareInfoLoc["AddonsModules"].Value);
            tabs.AddAttribute(17, "ChildContent", (RenderFragment)RenderModulesTab);
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<Modal>(18);
        // The options are null until OnInitializedAsync creates them.
        builder.AddAttribute(19, "Options", _manageLicenseModalOptions);
        builder.AddAttribute(20, "Content", (RenderFragment<IModalOptions>)(context => content =>
        {
            content.OpenComponent<ManageLicenseModalContent>(21);
            content.AddAttribute(22, "SoftwareLicenseLabel", _softwareLicenseLabel);
            content.AddAttribute(23, "SoftwareAddonsModel", _currentSoftwareAddons);
            // Captures the form instance that SaveManageSoftwareAsync,
            // OnValidateManageSoftwareModalAsync and the click handler reach through
            // _manageLicenseModalContent.
            content.AddComponentReferenceCapture(24, value => _manageLicenseModalContent = (ManageLicenseModalContent)value);
            content.CloseComponent();
        }));
        builder.AddAttribute(25, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<ModalSecondaryButton>(26);
            buttons.AddAttribute(27, "Text", SoftwareInfoLoc["Cancel"].Value);
            // Cancel closes the modal with a false result, which skips the success message.
            buttons.AddAttribute(28, "Callback", ModalButton.BoolResult(false));
            buttons.CloseComponent();

            buttons.OpenComponent<ModalLoadingButton>(29);
            buttons.AddAttribute(30, "Text", SoftwareInfoLoc["Confirm"].Value);
            buttons.AddAttribute(31, "LoadingText", SoftwareInfoLoc["Saving"].Value);
            // Validation gate for Confirm, with SaveManageSoftwareAsync as the action that
            // produces the modal result.
            buttons.AddAttribute(32, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateManageSoftwareModalAsync));
            buttons.AddAttribute(33, "Callback", new ModalButtonCallback(async (options, modal) => await SaveManageSoftwareAsync()));
            buttons.CloseComponent();
        }));
        // The reference is set after the first render, and TerminateAddonsServiceClickAsync relies
        // on it being present by the time a button is clicked.
        builder.AddComponentReferenceCapture(34, value => _manageLicenseModal = (Modal)value);
        builder.CloseComponent();

        builder.OpenComponent<Spacer3>(35);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one card per contracted service, each with icon, name, info text and actions,
    /// followed by the contact card. When the helper reports no services, only the no-data card,
    /// which carries the contact text, is shown.
    /// </summary>
    private void RenderServicesTab(RenderTreeBuilder builder)
    {
        if (SoftwaresAndServicesHelper.NoServices(SoftwaresAndServicesModel))
        {
            RenderNoDataCard(builder, SoftwareInfoLoc["AddonsNoService"]);
            return;
        }

        foreach (var service in SoftwaresAndServicesModel.Services)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "data-card");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "label-caps");
            builder.AddAttribute(5, CssScope);
            builder.AddContent(6, SoftwareInfoLoc["AddonsServiceContractLabel"].Value);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "service-info");
            builder.AddAttribute(9, CssScope);

            // In this tab the icon wrapper is a span, while the complementary tab uses a div.
            RenderServiceIcon(builder, "span", service);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, CssScope);
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "service-name");
            builder.AddAttribute(14, CssScope);
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, CssScope);
            builder.AddContent(17, service.Label);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, CssScope);
            builder.OpenElement(20, "i");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, SoftwaresAndServicesHelper.GetServiceInfoText(SoftwareAndServicesLoc, service));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            RenderServiceActions(builder, service);

            builder.CloseElement();
            builder.CloseElement();
        }

        RenderContactCard(builder);
    }

    /// <summary>
    /// Renders all complementary services inside a single card under one caption. An empty list
    /// falls back to the no-data card.
    /// </summary>
    private void RenderComplementaryServicesTab(RenderTreeBuilder builder)
    {
        if (SoftwaresAndServicesModel.ComplementaryServices.Count == 0)
        {
            RenderNoDataCard(builder, SoftwareInfoLoc["AddonsNoAddons"]);
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "data-card");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "label-caps");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, SoftwareInfoLoc["AddonsServiceComplementaryLabel"].Value);
        builder.CloseElement();

        foreach (var service in SoftwaresAndServicesModel.ComplementaryServices)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "service-info");
            builder.AddAttribute(9, CssScope);

            RenderServiceIcon(builder, "div", service);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, CssScope);
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "service-name");
            builder.AddAttribute(14, CssScope);
            builder.AddContent(15, service.Label);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "service-info-detail");
            builder.AddAttribute(18, CssScope);
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, CssScope);
            builder.OpenElement(21, "i");
            builder.AddAttribute(22, CssScope);
            builder.AddContent(23, SoftwaresAndServicesHelper.GetServiceInfoText(SoftwareAndServicesLoc, service));
            builder.CloseElement();
            builder.CloseElement();

            // The DigiCompta block appears under every complementary service in the loop, not just
            // the DigiCompta entry, as long as the configuration and user allow that batch and the
            // service is active.
            if (DeliveryHelper.CanDisplayCode(BatchSets.Digicompta, Configuration, _authenticationState) && _hasActiveDigiComptaService)
            {
                // Shown during the window in which OnParametersSetAsync is still awaiting the
                // fetch.
                if (_digicompta == null)
                {
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "digicompta-loader");
                    builder.AddAttribute(26, CssScope);
                    builder.OpenComponent<Loader>(27);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "digicompta");
                    builder.AddAttribute(30, CssScope);
                    // Prebuilt markup strings from OnParametersSetAsync, rendered as raw HTML.
                    builder.AddContent(31, _digiComptaConsumed);
                    builder.CloseElement();

                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "digicompta");
                    builder.AddAttribute(34, CssScope);
                    builder.AddContent(35, _digiComptaPlan);
                    builder.CloseElement();

                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "digicompta-info");
                    builder.AddAttribute(38, CssScope);
                    builder.OpenComponent<IconComponent>(39);
                    builder.AddAttribute(40, "Icon", Icons.Info);
                    builder.AddAttribute(41, "IconStyle", IconStyle.Filled);
                    builder.AddAttribute(42, "Size", IconSize.Small);
                    builder.CloseComponent();
                    builder.AddContent(43, SoftwareInfoLoc["DigiComptaInfo"].Value);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();

            RenderServiceActions(builder, service);

            builder.CloseElement();
        }

        builder.CloseElement();

        RenderContactCard(builder);
    }

    /// <summary>
    /// A null Modules collection is treated as empty, so the loop below only runs on a non-empty
    /// list.
    /// </summary>
    private void RenderModulesTab(RenderTreeBuilder builder)
    {
        if ((SoftwaresAndServicesModel.Modules?.Count ?? 0) == 0)
        {
            RenderNoDataCard(builder, SoftwareInfoLoc["AddonsNoModules"]);
            return;
        }

        foreach (var module in SoftwaresAndServicesModel.Modules)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "module");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<IconComponent>(3);
            builder.AddAttribute(4, "Icon", Icons.CheckCircle);
            builder.AddAttribute(5, "IconStyle", IconStyle.Outlined);
            builder.CloseComponent();
            // A literal newline between the icon and the label, the same whitespace a template
            // would leave between the two elements.
            builder.AddMarkupContent(6, "\n");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, module.Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        RenderContactCard(builder);
    }

    /// <summary>
    /// elementName lets each tab choose its wrapper tag. Icon and style both come from
    /// SoftwaresAndServicesHelper per service.
    /// </summary>
    private void RenderServiceIcon(RenderTreeBuilder builder, string elementName, SoftwareAddonsModel service)
    {
        builder.OpenElement(0, elementName);
        builder.AddAttribute(1, "class", "icon");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<IconComponent>(3);
        builder.AddAttribute(4, "Icon", SoftwaresAndServicesHelper.GetServiceIcon(service));
        builder.AddAttribute(5, "IconStyle", SoftwaresAndServicesHelper.GetServiceIconStyle(service));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits up to two action cells per service: a JeDeclare call-to-action, gated by configuration
    /// and the JeDeclarePolicy, and a terminate button, gated by TerminateContractService.
    /// </summary>
    private void RenderServiceActions(RenderTreeBuilder builder, SoftwareAddonsModel service)
    {
        if (DeliveryHelper.CanDisplayCode(BatchSets.JeDeclare, Configuration, _authenticationState))
        {
            // When the policy fails, AuthorizeView renders nothing. When it passes, the sub-cell
            // is emitted even for services without a JeDeclare link, so the layout stays aligned.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Policy", "JeDeclarePolicy");
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(policyContext => cell =>
            {
                cell.OpenElement(3, "div");
                cell.AddAttribute(4, "class", "sub-cell");
                cell.AddAttribute(5, CssScope);
                if (service.IsJeDeclareService)
                {
                    cell.OpenComponent<CallToActionComponent>(6);
                    cell.AddAttribute(7, "CtaText", GetJeDeclareButtonLabel(service));
                    cell.AddAttribute(8, "OnClick", EventCallback.Factory.Create(this, NavigateToJeDeclare));
                    cell.CloseComponent();
                }
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }

        // The decision mixes service-level flags with software-level ones: the EC PCF code, and
        // HasExpert, which is passed as isAdministratedByExpert.
        if (CanDisplayTerminateButtom(service.HasRetailerOnService, SoftwaresAndServicesModel.EcPcfCode, SoftwaresAndServicesModel.HasExpert, service.IsTacite, service.Id))
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "sub-cell");
            builder.AddAttribute(11, CssScope);
            builder.OpenComponent<CallToActionComponent>(12);
            builder.AddAttribute(13, "CtaType", CtaType.Secondary);
            builder.AddAttribute(14, "CtaText", SoftwareInfoLoc["TerminateServiceLabel"].Value);
            builder.AddAttribute(15, "CtaStyle", (CtaStyle?)CtaStyle.Danger);
            // The lambda captures this iteration's service, so each button opens the modal for its
            // own row.
            builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create(this, () => TerminateAddonsServiceClickAsync(service)));
            builder.AddAttribute(17, "id", "softwareAddonsDetail_AddonsService_TerminateLicense");
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Info icon plus the given label, followed by the shared contact text, all inside one card.
    /// </summary>
    private void RenderNoDataCard(RenderTreeBuilder builder, string noDataLabel)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "no-data-card");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "picto-label");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<IconComponent>(6);
        builder.AddAttribute(7, "Icon", Icons.Info);
        builder.AddAttribute(8, "IconStyle", IconStyle.Outlined);
        builder.CloseComponent();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "no-service-label");
        builder.AddAttribute(11, CssScope);
        builder.AddContent(12, noDataLabel);
        builder.CloseElement();
        builder.CloseElement();

        RenderContactText(builder);

        builder.CloseElement();
    }

    /// <summary>
    /// Same card class as the no-data card but holding only the contact text. It is appended after
    /// every non-empty tab.
    /// </summary>
    private void RenderContactCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "no-data-card");
        builder.AddAttribute(2, CssScope);
        RenderContactText(builder);
        builder.CloseElement();
    }

    private void RenderContactText(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "contact-text");
        builder.AddAttribute(2, CssScope);
        // The localized contact text is wrapped as markup, so any HTML it contains is rendered
        // rather than escaped.
        builder.AddContent(3, new MarkupString(SoftwareInfoLoc["AddonsContactText"]));
        builder.CloseElement();
    }
}
