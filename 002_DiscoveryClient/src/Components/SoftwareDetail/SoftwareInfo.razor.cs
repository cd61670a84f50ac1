/*
 * Renders the detail panel for one software or service record: licence number, web key, user and
 * company (or station) counts, management type and buy date, plus, on desktop only, access,
 * administration and activation buttons. It also keeps a manage-software modal in the tree at all
 * times and only shows it on demand. Clicking an Edit link stores the choice in _motif, shows the
 * modal and resets its content. The modal's confirm button first validates through the captured
 * content, then saves, closes and reports success. A media-query subscription made at
 * initialisation re-renders the panel when the layout changes, and Dispose removes it. External
 * sites are opened through a JavaScript function with URLs read from configuration.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Activation;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Threading.Tasks;

namespace Discovery.Client.Components.SoftwareDetail
{
    /// <summary>
    /// Implements IDisposable only to detach the media-query handler, and builds its markup by hand
    /// in BuildRenderTree instead of a markup template.
    /// </summary>
    public class SoftwareInfo : ComponentBase, IDisposable
    {
        /// <summary>
        /// Expected to be non-null: ManagementType and BuildRenderTree dereference it directly,
        /// while only IsCustomerManagement guards it with ?.
        /// </summary>
        [Parameter]
        public SoftwaresAndServicesModel Model { get; set; }

        /// <summary>
        /// Assigned by the reference capture on the Modal component during render, so it is null
        /// until the first render has completed.
        /// </summary>
        private Modal _manageSoftwareModal;
        private ModalOptions _manageSoftwareModalOptions;
        /// <summary>
        /// Assigned by the capture inside the modal's Content fragment, so it stays null until that
        /// content has rendered.
        /// </summary>
        private ManageSoftwareModal _manageSoftwareModalContent;
        /// <summary>
        /// Holds a ManageSoftwareChoiceEnum name (AddUsers or AddCompagny) passed to the modal
        /// content as ManageSoftwareChoice; it is null before the first Edit click.
        /// </summary>
        private string _motif;

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private IStringLocalizer<SoftwareInfo> SoftwareInfoLoc { get; set; }

        [Inject]
        private IStringLocalizer<SoftwareAndServices> SoftwareAndServicesLoc { get; set; }

        [Inject]
        private IStringLocalizer<ManageSoftwareModal> LocModal { get; set; }

        [Inject]
        private INavigationService NavigationService { get; set; }

        [Inject]
        public IConfiguration Configuration { get; set; }

        [Inject]
        public IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }

        [Inject]
        private IUserService UserService { get; set; }

        /// <summary>
        /// Read for IsDesktop in BuildRenderTree. OnInitializedAsync has no await, so it finishes
        /// before the first render and this value is already set by then.
        /// </summary>
        private MediaQueries MediaQueries { get; set; }

        /// <summary>
        /// A missing configuration key gives null here, and the IsNullOrEmpty checks before opening
        /// a window then skip the JavaScript call.
        /// </summary>
        private string SoftwareOnlineUrl => Configuration["ManageSaasUrl"];

        private string HorizonUrl => Configuration["ManageHorizonUrl"];

        private string HubbixUrl => Configuration["HubbixUrl"];

        /// <summary>
        /// A non-empty EcEmail gives the FromExpert label; null or empty gives FromCustomer.
        /// </summary>
        private string ManagementType => !string.IsNullOrEmpty(Model.EcEmail) ? SoftwareInfoLoc["FromExpert"] : SoftwareInfoLoc["FromCustomer"];

        /// <summary>
        /// True only when the record carries a non-empty RvdPcfCode and it equals the signed-in
        /// user's PcfCode. Example: "A" and "A" gives true, while an empty code gives false even if
        /// the user's code is also empty. The value is passed to ActivationModule as IsRetailer.
        /// </summary>
        private bool IsCustomerManagement => !string.IsNullOrEmpty(Model?.RvdPcfCode) && UserService.PcfCode == Model?.RvdPcfCode;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Built once per component instance, so the localised title is fixed for the
            // component's lifetime.
            _manageSoftwareModalOptions = new ModalOptions(ModalType.Standard, LocModal["ManageSoftwareModalTitle"]);
        }

        /// <summary>
        /// Permet d'afficher le bouton MySaas ou web Admin
        /// </summary>
        /// <returns></returns>
        private bool CanDisplayButtonSoftwareAccess()
        {
            // Gates both the administration and the access buttons. A SaaS or Horizon record
            // qualifies outright; otherwise ArticleProduit must be "36" and IsWeb must be set.
            return Model.IsSaas || Model.IsHorizon || (Model.ArticleProduit == "36" && Model.IsWeb);
        }

        /// <summary>
        /// Ouvre l'interface de gestion des softwaresAndservices
        /// Selon l'url retournée par API j'ouvre MySaas ou Web Admin (Networking)
        /// </summary>
        private async Task OnSoftwareAdministrationAsync()
        {
            // The SaaS navigation does not return early, so the URL checks below still run for a
            // SaaS record. The checks are independent ifs, so a record that is Horizon, web and
            // ArticleProduit "36" ends with HubbixUrl, because the later assignment wins.
            if (Model.IsSaas)
            {
                await NavigationService.NavigateTo(PageUrls.Myfolders);
            }

            string url = string.Empty;
            if (Model.IsHorizon)
            {
                url = HorizonUrl;
            }

            if (Model.ArticleProduit == "36" && Model.IsWeb)
            {
                url = HubbixUrl;
            }

            // The cast yields null when the runtime is not in-process, and the call is then
            // skipped without error; InvokeVoid needs the synchronous in-process runtime.
            if (!string.IsNullOrEmpty(url))
            {
                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("SaasLaunchOpenFolder", url);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The current value is read before subscribing, so the first render has a layout even
            // if no change event ever fires.
            MediaQueries = MediaQueriesService.GetMediaQueries();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        }

        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            // The event is raised by the service, not by a Blazor UI event, so a re-render is not
            // scheduled automatically.
            StateHasChanged();
        }

        public void Dispose()
        {
            // Removes the handler so the service no longer holds this component or calls
            // StateHasChanged on it after disposal.
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        /// <summary>
        /// Unlike the administration handler, SaaS opens SoftwareOnlineUrl in a window instead of
        /// navigating. Horizon and ArticleProduit "36" are considered only for non-SaaS web
        /// records, and "36" overrides Horizon when both apply. Despite its name, it runs
        /// synchronously.
        /// </summary>
        private void OnSaasSoftwareAccessAsync()
        {
            string url = string.Empty;
            if (Model.IsSaas)
            {
                url = SoftwareOnlineUrl;
            }
            else if (Model.IsWeb)
            {
                if (Model.IsHorizon)
                {
                    url = HorizonUrl;
                }

                if (Model.ArticleProduit == "36")
                {
                    url = HubbixUrl;
                }
            }

            if (!string.IsNullOrEmpty(url))
            {
                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("SaasLaunchOpenFolder", url);
            }
        }

        private async Task ManageSoftwareClickAsync(string motif)
        {
            // The motif is stored before showing the modal so the content fragment passes the
            // right choice (AddUsers or AddCompagny) as ManageSoftwareChoice.
            _motif = motif;
            // Reset runs only after Show is awaited, since _manageSoftwareModalContent is filled
            // by the content fragment.
            await _manageSoftwareModal.Show();
            _manageSoftwareModalContent.Reset();
        }

        private async Task<IModalResult> SaveManageSoftwareAsync()
        {
            // Delegates the actual save to the modal content component, which was validated just
            // before by OnValidateManageSoftwareModalAsync.
            IModalResult result = await _manageSoftwareModalContent?.SaveManageSoftwareAsync();

            // 2020-04-13 - Ferme la modale et applique les changements
            await _manageSoftwareModal.Close(new ModalResult<bool> { TypedState = true });
            // Re-renders this panel after the modal closes so it reflects the changes applied by
            // the save.
            StateHasChanged();

            // The success dialog follows the close and is shown only when the result, taken as a
            // ModalBoolResult, evaluates true.
            if (result as ModalBoolResult)
            {
                await ModalService.ShowSuccessModal(LocModal["ManageSoftwareValidatedTitle"], LocModal["ManageSoftwareValidatedText"]);
            }

            // Returned to the Callback lambda on the loading button, which awaits it and discards
            // the value.
            return result;
        }

        private async Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options)
        {
            // Used as the loading button's CloseModalFunction, so a false result keeps the modal
            // open; the options argument is not read.
            return await _manageSoftwareModalContent.ValidateFormAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals tied to source position and used by the render
            // diff. The two branches below use separate ranges (22–60 and 61–69), so they stay
            // distinguishable. Any edit must keep every number unique and constant.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "software-info");

            // Licence, web key, users and companies
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "software-info-line");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "software-info-bloc");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "label");
            builder.AddContent(8, SoftwareAndServicesLoc["LicenseNumberText"]);
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "value");
            builder.OpenElement(11, "span");
            builder.AddContent(12, Model.License);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "software-info-bloc");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "label");
            builder.AddContent(17, SoftwareAndServicesLoc["WebKey"]);
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "value");
            builder.OpenElement(20, "span");
            builder.AddContent(21, Model.WebKey);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // SaaS and web records get editable user and company counts plus the management type.
            // Any other record shows StationCount under the same Users label, with no Edit link.
            if (Model.IsSaas || Model.IsWeb)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "software-info-bloc");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "label");
                builder.AddContent(26, SoftwareAndServicesLoc["Users"]);
                builder.CloseElement();
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "value");
                builder.OpenElement(29, "span");
                builder.AddContent(30, Model.UserCount);
                builder.CloseElement();
                builder.OpenComponent<CallToAction>(31);
                builder.AddAttribute(32, "CtaType", CtaType.Link);
                builder.AddAttribute(33, "CtaText", SoftwareInfoLoc["EditLabel"].Value);
                builder.AddAttribute(34, "CtaStyle", (CtaStyle?)CtaStyle.Text);
                // The lambda passes the enum's name as a string, which ends up in _motif and then
                // in the modal content.
                builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create(this, () => ManageSoftwareClickAsync(ManageSoftwareChoiceEnum.AddUsers.ToString())));
                builder.AddAttribute(36, "id", "softwareDetail_softwareInfo_EditAddUser");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "software-info-bloc");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "label");
                builder.AddContent(41, SoftwareAndServicesLoc["Companies"]);
                builder.CloseElement();
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "value");
                builder.OpenElement(44, "span");
                builder.AddContent(45, Model.CompanyOrSirenCount);
                builder.CloseElement();
                builder.OpenComponent<CallToAction>(46);
                builder.AddAttribute(47, "CtaType", CtaType.Link);
                builder.AddAttribute(48, "CtaText", SoftwareInfoLoc["EditLabel"].Value);
                builder.AddAttribute(49, "CtaStyle", (CtaStyle?)CtaStyle.Text);
                // Same flow as the users link, with the AddCompagny choice.
                builder.AddAttribute(50, "OnClick", EventCallback.Factory.Create(this, () => ManageSoftwareClickAsync(ManageSoftwareChoiceEnum.AddCompagny.ToString())));
                builder.AddAttribute(51, "id", "softwareDetail_softwareInfo_EditAddCompagny");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "software-info-bloc");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "label");
                builder.AddContent(56, SoftwareInfoLoc["ManagementType"]);
                builder.CloseElement();
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "value");
                builder.OpenElement(59, "span");
                builder.AddContent(60, ManagementType);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "software-info-bloc");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "label");
                builder.AddContent(65, SoftwareAndServicesLoc["Users"]);
                builder.CloseElement();
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "value");
                builder.OpenElement(68, "span");
                builder.AddContent(69, Model.StationCount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the first information line opened at sequence 2.
            builder.CloseElement();

            // Buy date
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "software-info-line");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "software-info-bloc");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "label");
            builder.AddContent(76, SoftwareAndServicesLoc["BuyDate"]);
            builder.CloseElement();
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "value");
            builder.OpenElement(79, "span");
            // Formatting of the buy date, including any missing value, is left to
            // SoftwaresAndServicesHelper.
            builder.AddContent(80, SoftwaresAndServicesHelper.BuyDateToString(Model));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Access, administration and activation buttons
            if (Model.IsSaas || Model.IsWeb)
            {
                // On non-desktop layouts no button line is rendered at all, so access,
                // administration and activation are unavailable there from this panel.
                if (MediaQueries.IsDesktop)
                {
                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "software-info-line cta-spacer");

                    // Only the administration button sits inside AuthorizeView with the
                    // CheckUserIsAdmin policy. The access button below is rendered for every user
                    // when CanDisplayButtonSoftwareAccess holds.
                    builder.OpenComponent<AuthorizeView>(83);
                    builder.AddAttribute(84, "Policy", "CheckUserIsAdmin");
                    builder.AddAttribute(85, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
                    {
                        if (CanDisplayButtonSoftwareAccess())
                        {
                            authorizedBuilder.OpenComponent<CallToAction>(86);
                            authorizedBuilder.AddAttribute(87, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
                            authorizedBuilder.AddAttribute(88, "CtaSize", CtaSize.Large);
                            authorizedBuilder.AddAttribute(89, "OnClick", EventCallback.Factory.Create(this, OnSoftwareAdministrationAsync));
                            authorizedBuilder.AddAttribute(90, "CtaIcon", (Icons?)Icons.Settings);
                            authorizedBuilder.AddAttribute(91, "CtaIconColor", (IconStyle?)IconStyle.White);
                            authorizedBuilder.AddAttribute(92, "CtaText", SoftwareInfoLoc["SaasSoftwareAdministration"].Value);
                            authorizedBuilder.CloseComponent();
                        }
                    }));
                    builder.CloseComponent();

                    if (CanDisplayButtonSoftwareAccess())
                    {
                        builder.OpenComponent<CallToAction>(93);
                        builder.AddAttribute(94, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
                        builder.AddAttribute(95, "CtaSize", CtaSize.Large);
                        builder.AddAttribute(96, "OnClick", EventCallback.Factory.Create(this, OnSaasSoftwareAccessAsync));
                        builder.AddAttribute(97, "CtaIcon", (Icons?)Icons.OpenInNew);
                        builder.AddAttribute(98, "CtaIconColor", (IconStyle?)IconStyle.Default);
                        builder.AddAttribute(99, "CtaText", SoftwareInfoLoc["SaasSoftwareAccess"].Value);
                        builder.CloseComponent();
                    }

                    // The activation module appears only when DeliveryHelper allows the Activation
                    // batch for the current configuration, with null as its third argument.
                    if (DeliveryHelper.CanDisplayCode(BatchSets.Activation, Configuration, null))
                    {
                        builder.OpenComponent<ActivationModule>(100);
                        builder.AddAttribute(101, "Model", Model);
                        builder.AddAttribute(102, "IsRetailer", IsCustomerManagement);
                        builder.AddAttribute(103, "ButtonStyle", CtaStyle.Secondary);
                        builder.AddAttribute(104, "ButtonSize", CtaSize.Large);
                        builder.AddAttribute(105, "ButtonIcon", (Icons?)Icons.Key);
                        builder.AddAttribute(106, "ButtonIconStyle", IconStyle.Default);
                        // Restricts the activation module to its website activation path for this
                        // panel.
                        builder.AddAttribute(107, "ShowActivationWebsiteOnly", true);
                        builder.AddAttribute(108, "id", "softwareDetail_softwareInfo_activation");
                        builder.AddAttribute(109, "class", "light-blue-btn");
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                }
            }

            // Closes the outer software-info div, so the modal below is rendered as a sibling
            // outside it.
            builder.CloseElement();

            // Manage software modal
            builder.OpenComponent<Modal>(110);
            builder.AddAttribute(111, "Options", (IModalOptions)_manageSoftwareModalOptions);
            builder.AddAttribute(112, "Content", (RenderFragment<IModalOptions>)(context => contentBuilder =>
            {
                contentBuilder.OpenComponent<ManageSoftwareModal>(113);
                contentBuilder.AddAttribute(114, "SoftwaresAndServicesModel", Model);
                // _motif is read each time this fragment renders, which is why it is set before
                // Show.
                contentBuilder.AddAttribute(115, "ManageSoftwareChoice", _motif);
                contentBuilder.AddComponentReferenceCapture(116, component => _manageSoftwareModalContent = (ManageSoftwareModal)component);
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(117, "Buttons", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<ModalSecondaryButton>(118);
                buttonsBuilder.AddAttribute(119, "Text", LocModal["Cancel"].Value);
                buttonsBuilder.CloseComponent();

                buttonsBuilder.OpenComponent<ModalLoadingButton>(120);
                buttonsBuilder.AddAttribute(121, "Text", LocModal["Confirm"].Value);
                buttonsBuilder.AddAttribute(122, "LoadingText", LocModal["Saving"].Value);
                // The loading button calls this validation before it runs the Callback.
                buttonsBuilder.AddAttribute(123, "CloseModalFunction", (Func<IModalOptions, Task<bool>>)OnValidateManageSoftwareModalAsync);
                // The modal and options arguments are ignored; the save works only on the captured
                // content reference.
                buttonsBuilder.AddAttribute(124, "Callback", (ModalButtonCallback)(async (options, modal) => await SaveManageSoftwareAsync()));
                buttonsBuilder.CloseComponent();
            }));
            // Captures the Modal instance that ManageSoftwareClickAsync and
            // SaveManageSoftwareAsync later call Show and Close on.
            builder.AddComponentReferenceCapture(125, component => _manageSoftwareModal = (Modal)component);
            builder.CloseComponent();
        }
    }
}
