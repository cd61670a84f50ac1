using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Activation;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Chip;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Extensions;
using Discovery.Client.Pages;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.LicensesServices;

public class SoftwareAndServices : ComponentBase, IDisposable
{
    /// <summary>
    /// Added with no value to every element opened through OpenScopedElement, and by hand to the
    /// mobile manage-offer div, so the elements this component writes carry the same scope
    /// attribute.
    /// </summary>
    private const string CssScopeAttribute = "b-x8q106p0c5";

    /// <summary>
    /// Filled once the cascading task completes in OnInitializedAsync and read by RenderButtons
    /// when deciding whether to show activation; a render that happens before the task has finished
    /// sees it as null.
    /// </summary>
    private AuthenticationState _authenticationState;

    [CascadingParameter]
    private Task<AuthenticationState> AuthenticationStateTask { get; set; }

    [Inject]
    private IStringLocalizer<SoftwareAndServices> Loc { get; set; }


    [Inject]
    private IStringLocalizer<ManageSoftwareModal> LocModal { get; set; }


    [Inject]
    public INavigationService NavigationService { get; set; }


    [Inject]
    public IManageSoftwareService ManageSoftwareService { get; set; }


    [Inject]
    public IUserService UserService { get; set; }


    [Inject]
    public ILoginService LoginService { get; set; }

    [Inject]
    private IModalService ModalService { get; set; }

    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Parameter]
    public SoftwaresAndServicesModel Model { get; set; }

    [Parameter]
    public bool IsDownloadInfoIncluded { get; set; }

    [Parameter]
    public bool IsCustomerManagement { get; set; }

    [Parameter]
    public EventCallback<int> OnActivation { get; set; }

    /// <summary>
    /// The model bound to whichever manage modal is open; the two open handlers set it before
    /// calling Show, the modal content fragments pass it to the form, and SaveManageSoftwareAsync
    /// copies its contact and licence fields into the request.
    /// </summary>
    private SoftwaresAndServicesModel SoftwaresAndServicesModel { get; set; }

    /// <summary>
    /// These references are captured during rendering by RenderModals, so they stay null until the
    /// full desktop card has rendered once.
    /// </summary>
    private Modal _manageSoftwareModal;
    private ModalOptions _manageSoftwareModalOptions;
    private ManageSoftwareModal _manageSoftwareModalContent;

    private Modal _customerManageSoftwareModal;
    private ModalOptions _customerManageSoftwareModalOptions;
    private CustomerManageSoftwareModalContent _customerManageSoftwareModalContent;

    /// <summary>
    /// Read by BuildRenderTree to pick the layout; replaced whenever the service raises
    /// MediaQueriesChanged.
    /// </summary>
    public MediaQueries MediaQueries { get; set; }

    private string MobileShowDetailUrl
        => string.Format(PageUrls.MySoftwareDetail, Model.License);

    private string ManageOffer
        => IsCustomerManagement ? Loc["ManageOffer"] : Loc["ManageMyOffer"];

    /// <summary>
    /// Uses the expiration date of the service that expires latest, formatted as a short date
    /// ("d"); with no services the placeholder receives null.
    /// </summary>
    private string MobileEndOfService(SoftwaresAndServicesModel model)
        => string.Format(Loc["EndOfService"], GetActiveService(model)?.ExpirationDate?.ToString("d"));

    /// <summary>
    /// Shows the installed version cut to its first two parts, or the "no installed version" text
    /// when the download info or its version is missing or empty.
    /// </summary>
    private string MobileVersion(SoftwaresAndServicesModel model)
        => !string.IsNullOrEmpty(model.SoftwareDownload?.LastInstalledVersion)
            ? string.Format(Loc["Version"], GetShortVersion(model.SoftwareDownload.LastInstalledVersion))
            : Loc["NoInstalledVersion"];

    /// <summary>
    /// Keeps only the first two dot-separated parts: "12.3.4567" splits into three parts and
    /// becomes "12.3". A version with fewer than two non-empty parts, such as "7", is returned
    /// unchanged, and null stays null because the split is skipped and the empty array has length
    /// zero.
    /// </summary>
    private static string GetShortVersion(string version)
    {
        var versions = version?.Split('.', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();

        if (versions.Length < 2)
        {
            return version;
        }

        return string.Join('.', versions[..2]);
    }

    /// <summary>
    /// Both option objects are built once, before the first render, because RenderModals hands them
    /// to the Modal components; both use the customer modal type, no buttons in the options and the
    /// "modal-min-width" class.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        _manageSoftwareModalOptions = new ModalOptions(
            ModalType.Customer,
            LocModal["ManageSoftwareModalTitle"],
            null,
            Array.Empty<IModalButton>())
        {
            CssClass = "modal-min-width"
        };

        _customerManageSoftwareModalOptions = new ModalOptions(
            ModalType.Customer,
            LocModal["CustomerManageSoftwareModalTitle"],
            null,
            Array.Empty<IModalButton>())
        {
            CssClass = "modal-min-width"
        };

        // Subscribing before reading the current value means a change raised between the two calls
        // is not lost.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Blazor renders once when this method yields on the await, so that first render can run
        // while _authenticationState is still null.
        _authenticationState = await AuthenticationStateTask;
    }

    /// <summary>
    /// Raised by the service, so StateHasChanged is called to re-run BuildRenderTree with the new
    /// layout flags.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Removing the handler stops the service from calling into a component that has left the page
    /// and from keeping it referenced.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// True when at least one contract service or complementary service is tacit and its expiration
    /// is at or after the current UTC time; it drives the tacit-renewal chip in RenderLeft.
    /// </summary>
    private bool CanDisplayRenewAutoLabel()
    {
        return Model.Services.Any(s => s.IsTacite && s.ExpirationDate >= DateTime.UtcNow)
               || Model.ComplementaryServices.Any(cs => cs.IsTacite && cs.ExpirationDate >= DateTime.UtcNow);
    }

    /// <summary>
    /// The state comes from the last service in list order. The resource source passed to
    /// TranslateEnum is the namespace of the CustomerManagement page joined with its name, giving
    /// "Discovery.Client.Pages.CustomerManagement".
    /// </summary>
    private string GetContractStateLabel()
    {
        var contractState = GetContractState(Model.Services?.LastOrDefault()?.ExpirationDate);

        var source = string.Concat(typeof(Discovery.Client.Pages.CustomerManagement).Namespace, ".", nameof(Discovery.Client.Pages.CustomerManagement));

        return contractState.TranslateEnum(this, source);
    }

    /// <summary>
    /// Maps the same state to the CSS word appended to the mobile contract line: None gives
    /// "tocome", Active "paid", Expired "unpaid".
    /// </summary>
    private string GetContractStateColor()
    {
        var contractState = GetContractState(Model.Services?.LastOrDefault()?.ExpirationDate);

        return contractState switch
        {
            ContractState.None => "tocome",
            ContractState.Active => "paid",
            ContractState.Expired => "unpaid",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// A null date means no contract; a date equal to or after the current UTC time counts as
    /// active, an earlier one as expired. Example: a date one day ahead is Active, a date one
    /// second ago is Expired.
    /// </summary>
    public static ContractState GetContractState(DateTime? dateUtc)
    {
        return dateUtc switch
        {
            null => ContractState.None,
            _ when dateUtc.Value >= DateTime.UtcNow => ContractState.Active,
            _ => ContractState.Expired
        };
    }

    /// <summary>
    /// Same URL as the mobile detail link, reached from the desktop footer button.
    /// </summary>
    private async Task OnShowDetailAsync()
    {
        await NavigationService.NavigateTo(
            string.Format(PageUrls.MySoftwareDetail, Model.License),
            forceLoad: true);
    }
    /// <summary>
    /// When the helper says no renewal icon applies, an expired model gets the globe and any other
    /// the cup icon; otherwise the hourglass is used. GetServiceIconStyle follows the same split,
    /// giving red for expired, default otherwise, and leaving the renewal style to the helper.
    /// </summary>
    private static Icons GetServiceIcon(SoftwaresAndServicesModel model)
    {
        if (!SoftwaresAndServicesHelper.CanShowRenewalIcon(model))
        {
            return model.Expired() ? Icons.Globe : Icons.CupCrush;
        }

        return Icons.Hourglass;
    }

    private static IconStyle GetServiceIconStyle(SoftwaresAndServicesModel model)
    {
        if (!SoftwaresAndServicesHelper.CanShowRenewalIcon(model))
        {
            return model.Expired() ? IconStyle.Red : IconStyle.Default;
        }

        return SoftwaresAndServicesHelper.RenewalIconStyle(model);
    }

    /// <summary>
    /// Sorts by expiration date ascending and takes the last, so the result is the service that
    /// expires latest; a null service list yields null.
    /// </summary>
    private static SoftwareAddonsModel GetActiveService(SoftwaresAndServicesModel model)
    {
        return model.Services?
            .OrderBy(o => o.ExpirationDate)
            .LastOrDefault();
    }

    /// <summary>
    /// The next steps run in order. The bound model is set, the modal waits until it is closed, and
    /// the form is reset for the next use. Any result other than a ModalDataResult, such as the
    /// cancel button's bool result, shows nothing. A failure whose status code is not listed shows
    /// nothing.
    /// </summary>
    private async Task OnManageSoftwareAsync(SoftwaresAndServicesModel model)
    {
        // Set before Show so the content fragment, which reads this property when the modal
        // renders, binds the form to this model; SaveManageSoftwareAsync reads it too.
        SoftwaresAndServicesModel = model;

        var modalResult = await _manageSoftwareModal.Show();
        // Reset runs however the modal closed, including cancel.
        _manageSoftwareModalContent.Reset();
        if (modalResult is not ModalDataResult dataResult)
        {
            return;
        }

        // TypedState is the DataResult built at the end of SaveManageSoftwareAsync, carrying the
        // service's status code, success flag and message.
        var result = dataResult.TypedState;

        switch (result.IsSuccess)
        {
            case true:
                await ModalService.ShowSuccessModal(
                        LocModal["ManageSoftwareValidatedTitle"],
                        LocModal["ManageSoftwareValidatedText"]);
                break;
            case false:
                switch (result.StatusCode)
                {
                    // Only 422 shows the message returned by the service; the other handled codes
                    // show fixed localized texts.
                    case 422:
                        await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], result.MessageError);
                        break;
                    case 400:
                        await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage404"]);
                        break;
                    case 500:
                        await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage500"]);
                        break;
                    case 412:
                        await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage412"]);
                        break;
                }

                break;
        }
    }

    /// <summary>
    /// Builds the request from the form's view model (article, names, motive, phone, country) and
    /// from the bound model (customer, EC and RVD contact data, licence). The service result is
    /// read as a tuple: Item1 is the status code, Item2 the error message, Item3 the success flag.
    /// </summary>
    private async Task<IModalResult> SaveManageSoftwareAsync()
    {
        var viewmodel = _manageSoftwareModalContent.ViewModel;
        var model = new ManageSoftwareModel
        {
            ArticleLabel = viewmodel.ArticleLabel,
            CustomerPcfCode = SoftwaresAndServicesModel.CustomerPcfCode,
            PcfCode = viewmodel.PcfCode,
            FirstName = viewmodel.FirstName,
            LastName = viewmodel.LastName,
            EcEmail = SoftwaresAndServicesModel.EcEmail,
            EcPcfCode = SoftwaresAndServicesModel.EcPcfCode,
            EcRaisonSociale = SoftwaresAndServicesModel.EcCompanyName,
            RvdEmail = SoftwaresAndServicesModel.RvdEmail,
            RvdPcfCode = SoftwaresAndServicesModel.RvdPcfCode,
            RvdRaisonSociale = SoftwaresAndServicesModel.RvdCompanyName,
            RvdType = SoftwaresAndServicesModel.RvdType,
            License = SoftwaresAndServicesModel.License,
            Motif = viewmodel.Motif,
            PhoneNumber = viewmodel.PhoneNumber,
            ArticleCountryCode = viewmodel.ArticleCountryCode
        };

        var result = await ManageSoftwareService.ManageSoftwareRequest(model);

        if (result.Item3 == true)
        {
            // Clearing the motive after the request changes only this local request object.
            model.Motif = null;

            // On success, a phone number that differs from the signed-in user's professional
            // number is written to that user object and saved through LoginService.
            if (model.PhoneNumber != UserService.AuthentifiedUser.ProfessionalPhoneNumber)
            {
                var userModel = UserService.AuthentifiedUser;
                userModel.ProfessionalPhoneNumber = model.PhoneNumber;
                await LoginService.UpdateUser(userModel);
            }
        }

        // Wrapped in a ModalDataResult so OnManageSoftwareAsync can tell a saved outcome, success
        // or failure, from a cancel.
        return new ModalDataResult(new DataResult
        {
            StatusCode = result.Item1,
            IsSuccess = result.Item3,
            MessageError = result.Item2
        });
    }

    /// <summary>
    /// Passed to the confirm button as CloseModalFunction; it only forwards the form's own
    /// validation result.
    /// </summary>
    private async Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options)
    {
        return await _manageSoftwareModalContent.ValidateFormAsync();
    }

    /// <summary>
    /// The customer path flags the bound model as customer management before showing the modal,
    /// then resets the form whatever the outcome; success is shown only when the modal returns a
    /// ModalBoolResult that converts to true.
    /// </summary>
    private async Task OnCustomerManageSoftwareAsync(SoftwaresAndServicesModel model)
    {
        SoftwaresAndServicesModel = model;
        SoftwaresAndServicesModel.IsCustomerManagement = true;

        var dataResult = await _customerManageSoftwareModal.Show();
        _customerManageSoftwareModalContent.Reset();

        if (dataResult is ModalBoolResult dataSaved && (bool)dataSaved)
        {
            await ModalService.ShowSuccessModal(
                LocModal["ManageSoftwareValidatedTitle"],
                LocModal["CustomerManageSoftwareValidatedText"]);
        }
    }

    private async Task<bool> OnValidateCustomerManageSoftwareModalAsync(IModalOptions options)
    {
        return await _customerManageSoftwareModalContent.ValidateFormAsync();
    }

    /// <summary>
    /// Saving is delegated to the modal content component and its result is returned as is.
    /// </summary>
    private async Task<IModalResult> SaveCustomerManageSoftwareAsync()
    {
        var result = await _customerManageSoftwareModalContent?.SaveCustomerManageSoftwareAsync();

        return result;
    }

    /// <summary>
    /// Both branches act on the Model parameter; the choice follows IsCustomerManagement, the same
    /// flag that picks the ManageOffer text. Used by the desktop button and the mobile action.
    /// </summary>
    private Func<Task> GetManageOfferHandler()
        => IsCustomerManagement
            ? () => OnCustomerManageSoftwareAsync(Model)
            : () => OnManageSoftwareAsync(Model);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!MediaQueries.IsDesktop)
        {
            RenderMobile(builder);
            return;
        }

        if (Model.IsAutogeneratedLicence)
        {
            RenderAutogeneratedLicence(builder);
            return;
        }

        OpenScopedElement(builder, 0, "div", "software-and-service");
        RenderLeft(builder);
        RenderRight(builder);

        if (MediaQueries.IsMobile)
        {
            RenderMobileActions(builder);
        }

        RenderModals(builder);
        builder.CloseElement();
    }

    /// <summary>
    /// Each scoped element uses three sequence slots: the element at sequence, the class at +1
    /// (skipped when cssClass is null) and the scope attribute at +2. Callers space their calls so
    /// these slots never overlap.
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass = null)
    {
        builder.OpenElement(sequence, elementName);

        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }

        builder.AddAttribute(sequence + 2, CssScopeAttribute);
    }

    /// <summary>
    /// Takes four slots, sequence to sequence + 3, with the content in the last one.
    /// </summary>
    private static void RenderTextElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass, object content)
    {
        OpenScopedElement(builder, sequence, elementName, cssClass);
        builder.AddContent(sequence + 3, content);
        builder.CloseElement();
    }

    /// <summary>
    /// Takes eleven slots: the wrapper at sequence to +2, the label at +3 to +6 and the value at +7
    /// to +10. Example: at 190 the wrapper uses 190–192, the label 193–196 and the value 197–200,
    /// so the next detail starts at 210.
    /// </summary>
    private static void RenderDetail(RenderTreeBuilder builder, int sequence, string cssClass, string label, object value)
    {
        OpenScopedElement(builder, sequence, "div", cssClass);
        RenderTextElement(builder, sequence + 3, "div", "label", label);
        RenderTextElement(builder, sequence + 7, "div", "value", value);
        builder.CloseElement();
    }

    /// <summary>
    /// Reduced card with only the title, licence number, web key and purchase date; it has no
    /// buttons, chips, services or modals.
    /// </summary>
    private void RenderAutogeneratedLicence(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 10, "div", "software-and-service auto-generated");

        OpenScopedElement(builder, 20, "div", "left");
        RenderTextElement(builder, 30, "div", "title", Model.ArticleLabel);
        builder.CloseElement();

        OpenScopedElement(builder, 40, "div", "right auto-generated");
        RenderDetail(builder, 50, "detail one", Loc["LicenseNumberText"], Model.License);
        RenderDetail(builder, 70, "detail two", Loc["WebKey"], Model.WebKey);
        RenderDetail(builder, 90, "date", Loc["BuyDate"], SoftwaresAndServicesHelper.BuyDateToString(Model));
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderLeft(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 100, "div", "left");
        RenderTextElement(builder, 110, "div", "title", Model.ArticleLabel);

        // The hourglass alert with the helper's folder availability warning appears only when the
        // helper says expired folder information applies.
        if (SoftwaresAndServicesHelper.CanGetExpiredFolderInformation(Model))
        {
            OpenScopedElement(builder, 120, "div", "alert");
            OpenScopedElement(builder, 130, "div");
            builder.OpenComponent<IconComponent>(140);
            builder.AddAttribute(141, "DisabledHoverStyle", true);
            builder.AddAttribute(142, "Icon", Icons.Hourglass);
            builder.AddAttribute(143, "IconStyle", IconStyle.Red);
            builder.CloseComponent();
            builder.CloseElement();
            RenderTextElement(builder, 150, "div", null, SoftwaresAndServicesHelper.FolderAvailabilityWarningMessage(Loc, Model));
            builder.CloseElement();
        }

        if (CanDisplayRenewAutoLabel())
        {
            builder.OpenComponent<Chip.Chip>(160);
            builder.AddAttribute(161, "Text", Loc["Tacite"].Value);
            builder.AddAttribute(162, "ChipStyle", Style.Primary);
            builder.CloseComponent();
        }

        // The new-version chip is hidden once the helper reports the model as expired, even when a
        // download is available.
        if (Model.CanDownloadNewVersion && !SoftwaresAndServicesHelper.Expired(Model))
        {
            builder.OpenComponent<Chip.Chip>(170);
            builder.AddAttribute(171, "Text", Loc["NewVersionAvailable"].Value);
            builder.AddAttribute(172, "ChipStyle", Style.Success);
            builder.CloseComponent();
        }

        OpenScopedElement(builder, 180, "div", "details");
        RenderDetail(builder, 190, "detail one", Loc["LicenseNumberText"], Model.License);
        RenderDetail(builder, 210, "detail two", Loc["WebKey"], Model.WebKey);

        // SaaS and web products show user and company counts; others show the station count under
        // the same "Users" label.
        if (Model.IsSaas || Model.IsWeb)
        {
            RenderDetail(builder, 230, "detail three", Loc["Users"], Model.UserCount);
            RenderDetail(builder, 250, "detail four", Loc["Companies"], Model.CompanyOrSirenCount);
        }
        else
        {
            RenderDetail(builder, 270, "detail three", Loc["Users"], Model.StationCount);
        }

        builder.CloseElement();

        if (MediaQueries.IsDesktop)
        {
            OpenScopedElement(builder, 290, "div", "buttons");
            RenderButtons(builder);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// When the Activation code set is allowed for the current configuration and authentication
    /// state and the product is neither SaaS nor web, the activation module and a secondary manage
    /// button are grouped; otherwise the manage button is shown alone as primary.
    /// </summary>
    private void RenderButtons(RenderTreeBuilder builder)
    {
        var onManageOffer = GetManageOfferHandler();
        var manageOfferId = IsCustomerManagement
            ? "licensesServices_softwareAndServices_customerManageOffer"
            : "licensesServices_softwareAndServices_manageMyOffer";

        if (DeliveryHelper.CanDisplayCode(BatchSets.Activation, Configuration, _authenticationState)
            && !Model.IsSaas && !Model.IsWeb)
        {
            RenderFragment groupContent = groupBuilder =>
            {
                groupBuilder.OpenComponent<ActivationModule>(302);
                groupBuilder.AddAttribute(303, "Model", Model);
                groupBuilder.AddAttribute(304, "IsRetailer", IsCustomerManagement);
                groupBuilder.AddAttribute(305, "ButtonText", Loc["Activation"].Value);
                groupBuilder.AddAttribute(306, "ButtonStyle", CtaStyle.Primary);
                groupBuilder.AddAttribute(307, "ButtonSize", CtaSize.Medium);
                // Wraps the parent's OnActivation callback so the int raised by the activation
                // module is passed on to the parent.
                groupBuilder.AddAttribute(308, "OnActivation", EventCallback.Factory.Create<int>(this, OnActivation));
                groupBuilder.AddAttribute(309, "id", "licensesServices_softwareAndServices_activation");
                groupBuilder.AddAttribute(310, "class", "extended");
                groupBuilder.CloseComponent();

                RenderManageOfferButton(groupBuilder, 320, CtaStyle.Secondary, onManageOffer, manageOfferId);
            };

            builder.OpenComponent<ButtonGroup>(300);
            builder.AddAttribute(301, "ChildContent", groupContent);
            builder.CloseComponent();
        }
        else
        {
            RenderManageOfferButton(builder, 340, CtaStyle.Primary, onManageOffer, manageOfferId);
        }
    }

    /// <summary>
    /// Uses sequence to sequence + 6; the callers pass 320 and 340, leaving room between them.
    /// </summary>
    private void RenderManageOfferButton(RenderTreeBuilder builder, int sequence, CtaStyle style, Func<Task> onClick, string id)
    {
        builder.OpenComponent<CallToAction>(sequence);
        builder.AddAttribute(sequence + 1, "CtaText", Loc[ManageOffer].Value);
        builder.AddAttribute(sequence + 2, "CtaStyle", style);
        builder.AddAttribute(sequence + 3, "CtaSize", CtaSize.Medium);
        builder.AddAttribute(sequence + 4, "class", "extended");
        builder.AddAttribute(sequence + 5, "OnClick", EventCallback.Factory.Create(this, onClick));
        builder.AddAttribute(sequence + 6, "id", id);
        builder.CloseComponent();
    }

    private void RenderRight(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 400, "div", "right");

        OpenScopedElement(builder, 410, "div", "header");
        RenderDetail(builder, 420, "date", Loc["BuyDate"], SoftwaresAndServicesHelper.BuyDateToString(Model));
        builder.CloseElement();

        if (IsDownloadInfoIncluded)
        {
            OpenScopedElement(builder, 440, "div", "download");
            builder.OpenComponent<SoftwaresDownloadBlock>(443);
            builder.AddAttribute(444, "MySoftwareAndServicesModel", Model);
            builder.CloseComponent();
            builder.CloseElement();
        }

        OpenScopedElement(builder, 450, "div", "body");
        OpenScopedElement(builder, 460, "div", "main-content");
        RenderContract(builder);
        RenderComplementaryServices(builder);
        RenderModules(builder);
        builder.CloseElement();
        builder.CloseElement();

        if (MediaQueries.IsDesktop && !IsCustomerManagement && !Model.IsAutogeneratedLicence)
        {
            OpenScopedElement(builder, 470, "div", "footer");
            builder.OpenComponent<CallToAction>(473);
            builder.AddAttribute(474, "CtaText", Loc["ShowDetail"].Value);
            builder.AddAttribute(475, "CtaStyle", CtaStyle.Primary);
            builder.AddAttribute(476, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(477, "OnClick", EventCallback.Factory.Create(this, OnShowDetailAsync));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Uses seven slots: the li at sequence to +2 and the text span at +3 to +6.
    /// </summary>
    private static void RenderEmptyItem(RenderTreeBuilder builder, int sequence, string text)
    {
        OpenScopedElement(builder, sequence, "li");
        RenderTextElement(builder, sequence + 3, "span", "empty", text);
        builder.CloseElement();
    }

    /// <summary>
    /// Each item uses slots sequence to sequence + 22: the li, an icon span with its component, and
    /// a div holding the label span and an italic info text. The helper chooses the icon, its style
    /// and the info text per service.
    /// </summary>
    private void RenderServiceItem(RenderTreeBuilder builder, int sequence, SoftwareAddonsModel service)
    {
        OpenScopedElement(builder, sequence, "li");

        OpenScopedElement(builder, sequence + 3, "span", "icon");
        builder.OpenComponent<IconComponent>(sequence + 6);
        builder.AddAttribute(sequence + 7, "Icon", SoftwaresAndServicesHelper.GetServiceIcon(service));
        builder.AddAttribute(sequence + 8, "IconStyle", SoftwaresAndServicesHelper.GetServiceIconStyle(service));
        builder.CloseComponent();
        builder.CloseElement();

        OpenScopedElement(builder, sequence + 9, "div");
        RenderTextElement(builder, sequence + 12, "span", null, service?.Label);
        OpenScopedElement(builder, sequence + 16, "span");
        RenderTextElement(builder, sequence + 19, "i", null, SoftwaresAndServicesHelper.GetServiceInfoText(Loc, service));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows a single item for the latest-expiring service, or the "no contract" item when the
    /// helper reports no services.
    /// </summary>
    private void RenderContract(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 500, "div");
        RenderTextElement(builder, 503, "div", "category", Loc["Contract"]);
        OpenScopedElement(builder, 507, "ul");

        if (SoftwaresAndServicesHelper.NoServices(Model))
        {
            RenderEmptyItem(builder, 510, Loc["NoContract"]);
        }
        else
        {
            RenderServiceItem(builder, 520, GetActiveService(Model));
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A null or empty list shows the "no complementary services" item; otherwise one item is
    /// rendered per service.
    /// </summary>
    private void RenderComplementaryServices(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 550, "div");
        RenderTextElement(builder, 553, "div", "category", Loc["AddedServices"]);
        OpenScopedElement(builder, 557, "ul");

        if ((Model.ComplementaryServices?.Count ?? 0) == 0)
        {
            RenderEmptyItem(builder, 560, Loc["NoComplementaryServices"]);
        }
        else
        {
            foreach (var service in Model.ComplementaryServices.ToList())
            {
                RenderServiceItem(builder, 570, service);
            }
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Same empty rule as the complementary services; each module gets the default cup icon and its
    /// Value as text.
    /// </summary>
    private void RenderModules(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 600, "div");
        RenderTextElement(builder, 603, "div", "category", Loc["Modules"]);
        OpenScopedElement(builder, 607, "ul");

        if ((Model.Modules?.Count ?? 0) == 0)
        {
            RenderEmptyItem(builder, 610, Loc["NoModules"]);
        }
        else
        {
            foreach (var module in Model.Modules)
            {
                OpenScopedElement(builder, 620, "li");
                OpenScopedElement(builder, 623, "span", "icon");
                builder.OpenComponent<IconComponent>(626);
                builder.AddAttribute(627, "Icon", Icons.CupCrush);
                builder.AddAttribute(628, "IconStyle", IconStyle.Default);
                builder.CloseComponent();
                builder.CloseElement();
                RenderTextElement(builder, 629, "span", null, module.Value);
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The link text goes in a child fragment at sequence + 3, and the href is the licence's detail
    /// URL.
    /// </summary>
    private void RenderShowDetailLink(RenderTreeBuilder builder, int sequence)
    {
        RenderFragment linkContent = linkBuilder => linkBuilder.AddContent(sequence + 3, Loc["ShowDetail"].Value);

        builder.OpenComponent<TrackedNavLink>(sequence);
        builder.AddAttribute(sequence + 1, "href", MobileShowDetailUrl);
        builder.AddAttribute(sequence + 2, "ChildContent", linkContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// The manage-offer button is written out by hand instead of through OpenScopedElement because
    /// it also needs an onclick handler; it still gets the scope attribute at 709. The handler
    /// ignores the mouse event arguments.
    /// </summary>
    private void RenderMobileActions(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 700, "div", "item-actions-section");
        OpenScopedElement(builder, 703, "div", "item-actions");

        builder.OpenElement(706, "div");
        builder.AddAttribute(707, "class", "item-button first-button");
        builder.AddAttribute(708, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetManageOfferHandler()));
        builder.AddAttribute(709, CssScopeAttribute);
        builder.AddContent(710, Loc[ManageOffer].Value);
        builder.CloseElement();

        OpenScopedElement(builder, 711, "div", "item-button last-button");
        RenderShowDetailLink(builder, 714);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Cancel returns a false bool result; confirm carries the validation function and calls save,
    /// ignoring the options and modal passed to its callback. Numbering starts at 0 inside the
    /// Buttons fragment.
    /// </summary>
    private void RenderModalButtons(RenderTreeBuilder builder, Func<IModalOptions, Task<bool>> closeModalFunction, Func<Task<IModalResult>> save)
    {
        builder.OpenComponent<ModalSecondaryButton>(0);
        builder.AddAttribute(1, "Text", LocModal["Cancel"].Value);
        builder.AddAttribute(2, "Callback", ModalButton.BoolResult(false));
        builder.CloseComponent();

        builder.OpenComponent<ModalLoadingButton>(3);
        builder.AddAttribute(4, "Text", LocModal["Confirm"].Value);
        builder.AddAttribute(5, "LoadingText", LocModal["Saving"].Value);
        builder.AddAttribute(6, "CloseModalFunction", closeModalFunction);
        builder.AddAttribute(7, "Callback", new ModalButtonCallback((options, modal) => save()));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each modal gets content that binds the current SoftwaresAndServicesModel and captures its
    /// form component, plus a reference capture for the Modal itself; these references are what the
    /// manage handlers call Show and Reset on and what the save and validate methods read.
    /// </summary>
    private void RenderModals(RenderTreeBuilder builder)
    {
        RenderFragment<IModalOptions> manageContent = context => contentBuilder =>
        {
            contentBuilder.OpenComponent<ManageSoftwareModal>(802);
            contentBuilder.AddAttribute(803, "SoftwaresAndServicesModel", SoftwaresAndServicesModel);
            contentBuilder.AddComponentReferenceCapture(804, value => _manageSoftwareModalContent = (ManageSoftwareModal)value);
            contentBuilder.CloseComponent();
        };
        RenderFragment manageButtons = buttonsBuilder =>
            RenderModalButtons(buttonsBuilder, OnValidateManageSoftwareModalAsync, SaveManageSoftwareAsync);

        builder.OpenComponent<Modal>(800);
        builder.AddAttribute(801, "Options", _manageSoftwareModalOptions);
        builder.AddAttribute(805, "Content", manageContent);
        builder.AddAttribute(806, "Buttons", manageButtons);
        builder.AddComponentReferenceCapture(807, value => _manageSoftwareModal = (Modal)value);
        builder.CloseComponent();

        RenderFragment<IModalOptions> customerContent = context => contentBuilder =>
        {
            contentBuilder.OpenComponent<CustomerManageSoftwareModalContent>(812);
            contentBuilder.AddAttribute(813, "SoftwaresAndServicesModel", SoftwaresAndServicesModel);
            contentBuilder.AddComponentReferenceCapture(814, value => _customerManageSoftwareModalContent = (CustomerManageSoftwareModalContent)value);
            contentBuilder.CloseComponent();
        };
        RenderFragment customerButtons = buttonsBuilder =>
            RenderModalButtons(buttonsBuilder, OnValidateCustomerManageSoftwareModalAsync, SaveCustomerManageSoftwareAsync);

        builder.OpenComponent<Modal>(810);
        builder.AddAttribute(811, "Options", _customerManageSoftwareModalOptions);
        builder.AddAttribute(815, "Content", customerContent);
        builder.AddAttribute(816, "Buttons", customerButtons);
        builder.AddComponentReferenceCapture(817, value => _customerManageSoftwareModal = (Modal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses fifteen slots, sequence to sequence + 14, so calls 20 apart do not overlap. Example: at
    /// 910 the wrapper uses 910–912, the title 913–916, the value 917–920 and the detail 921–924.
    /// </summary>
    private static void RenderLineGroup(RenderTreeBuilder builder, int sequence, string title, object value, string detail)
    {
        OpenScopedElement(builder, sequence, "div", "line-group");
        RenderTextElement(builder, sequence + 3, "div", "line1", title);
        RenderTextElement(builder, sequence + 7, "div", "line2", value);
        RenderTextElement(builder, sequence + 11, "div", "line3", detail);
        builder.CloseElement();
    }

    /// <summary>
    /// Three lines: product and end-of-service date, licence and short version, and contract state
    /// whose class gets the color word appended, for example "line2 paid" for an active contract.
    /// </summary>
    private void RenderMobile(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 900, "div", "mobile");

        RenderLineGroup(builder, 910, Loc["ProductDueDate"], Model.ArticleLabel, MobileEndOfService(Model));
        RenderLineGroup(builder, 930, Loc["LicenceNumberVersion"], Model.License, MobileVersion(Model));

        OpenScopedElement(builder, 950, "div", "line-group");
        RenderTextElement(builder, 953, "div", "line1", Loc["ContractState"]);
        RenderTextElement(builder, 957, "div", "line2 " + GetContractStateColor(), GetContractStateLabel());
        builder.CloseElement();

        if (!IsCustomerManagement && !Model.IsAutogeneratedLicence)
        {
            OpenScopedElement(builder, 961, "div", "item-actions-section");
            OpenScopedElement(builder, 964, "div", "item-actions");
            OpenScopedElement(builder, 967, "div", "item-button last-button");
            RenderShowDetailLink(builder, 970);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
