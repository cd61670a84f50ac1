/*
 * Renders a modal form for creating a folder under a chosen licence, and leaves form state,
 * validation and saving to a view model. On init it subscribes to the view model's save, success
 * and cancel events and registers itself with LoadingButtonManager. The class attribute ties the
 * Validate button's id to CreateFolderAsync and the SaveStart/SaveEnd events. It then copies
 * PcfCode, the client flag and two authorization-policy results into the view model. After the
 * first render it hands the EditForm's EditContext to the view model, which CreateFolderAsync's
 * validation relies on. A configuration flag selects the folder-name field (FolderName or
 * FolderNameOld), and the inputs, the existence validator and the save path all follow that flag.
 */
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.DropDownList;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using ZalnoMex.Blazor.MVVM;
using Discovery.Dto.Www;


namespace Discovery.Client.Components.ConsoleSaas.CreateFolder
{
    /// <summary>
    /// Pairs the button id with the save method and the start/end events by name, so renaming
    /// CreateFolderAsync, SaveStart or SaveEnd without updating these nameof references breaks the
    /// link.
    /// </summary>
    [LoadingButtonEvents(
        SaveLoadingButtonId,
        nameof(CreateFolderAsync),
        nameof(SaveStart),
        nameof(SaveEnd))]
    public class CreateFolder
        : ViewBase<ICreateFolderViewModel, CreateFolderModel>
    {
        /// <summary>
        /// Must equal the Id given to the LoadingButton in BuildRenderTree; that shared value is
        /// the only thing connecting the rendered button to the attribute above.
        /// </summary>
        public const string SaveLoadingButtonId = "28598b0c-b869-425b-b64e-0295a3b694e2";

        /// <summary>
        /// Added as a valueless attribute on each element this component emits, so the component's
        /// scoped CSS rules match them.
        /// </summary>
        private const string CssScope = "b-tchjwwjt66";

        [Inject]
        private IStringLocalizer<CreateFolder> Loc { get; set; }

        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [CascadingParameter]
        public IModalOptions ModalOptions { get; set; }

        /// <summary>
        /// Awaited in ApplyPolicy, so an ancestor must cascade the authentication state; if it is
        /// absent the property stays null and awaiting it throws.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        public bool CanCreateFolders;

        [Parameter] public string PcfCode { get; set; }
        [Parameter] public bool IsClientCreationFolder { get; set; }
        [Parameter] public EventCallback<CreateFolderModel> CreateFolderSent { get; set; }
        [Parameter] public EventCallback<bool> CancelSent { get; set; }

        [Parameter] public IEnumerable<DiscoveryWwwLicenceDto> Licences { get; set; }

        /// <summary>
        /// Reads the view model's licence list, not the Licences parameter; it drives the dropdown
        /// placeholder and the disabled state of both the dropdown and the Validate button.
        /// </summary>
        private bool _isLoadedLicences => ViewModel.licences.Any();

        /// <summary>
        /// With no licences the placeholder tells the user none is available; otherwise it repeats
        /// the "Software *" label, the asterisk marking a mandatory field.
        /// </summary>
        private string _selectPlaceHolder
        {
            get
            {
                if (!_isLoadedLicences)
                    return Loc["NoLicence"];
                else
                    return $"{Loc["Software"]} *";
            }
        }

        public string DisabledClass => Disabled ? "disabled" : string.Empty;

        /// <summary>
        /// True when the view model reports no available licence or the selected short name is
        /// exactly "None"; it disables and styles the folder-name input.
        /// </summary>
        private bool Disabled
        {
            get
            {
                if (ViewModel.IsLicenceNotAvailable || ViewModel.SelectedArtShortName == "None")
                    return true;

                else
                    return false;
            }
        }

        private string LicenceFilterValue { get; set; }

        /// <summary>
        /// Filled by the component reference capture during rendering, so it is null until the
        /// first render completes.
        /// </summary>
        private Microsoft.AspNetCore.Components.Forms.EditForm _CreateFolderEditForm;

        private FolderAvailableLicenceValidator _folderAvailableLicenceValidator;

        private FolderAlreadyExistValidator _folderAlreadyExistValidator;

        public event System.Action SaveStart;
        public event System.Action SaveEnd;

        /// <summary>
        /// Uses the same configuration flag as CreateFolderAsync and BuildFormContent, so the input
        /// id and the existence validator target the same property that is bound and saved.
        /// </summary>
        private string FolderFieldName
        {
            get => DeliveryHelper.CanDisplayCode(BatchSets.SaasFolderNameUpdate, Configuration) ? "FolderName" : "FolderNameOld";
        }

        /// <summary>
        /// Handlers are attached before base initialization and before any render, so events raised
        /// during later saves or cancels already reach this component.
        /// </summary>
        protected override void OnInitialized()
        {
            ((IViewModel<CreateFolderModel>)ViewModel).SaveStart += ViewModel_SaveStart;
            ((IViewModel<CreateFolderModel>)ViewModel).SaveEnd += ViewModel_SaveEnd;
            // A successful save in the view model arrives here and is forwarded to the parent
            // through CreateFolderSent.
            ViewModel.CreateFolderSent += OnCreateFolderSent;
            ViewModel.CancelFolderCreation += OnCancel;

            // Paired with DisposeComponent in DisposeManagedResources; the registration uses this
            // instance, so both calls must receive the same object.
            LoadingButtonManager.SetupComponent(this);
            base.OnInitialized();

            // When shown inside a modal, the view model is exposed to the modal host through its
            // property bag under the "ViewModel" key.
            if (ModalOptions is not null)
            {
                ModalOptions.Properties["ViewModel"] = ViewModel;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Parameters are copied into the view model once here; later PcfCode changes only reach it
        /// through the copy CreateFolderAsync makes before saving.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ViewModel.PcfCode = PcfCode;
            ViewModel.IsClientCreationFolder = IsClientCreationFolder;
            ViewModel.IsExpert = await IsSaasExpert();
            ViewModel.IsRvd = await IsSaasRvd();

            await base.OnInitializedAsync();
        }

        protected override void DisposeManagedResources()
        {
            LoadingButtonManager.DisposeComponent(this);
        }

        /// <summary>
        /// The EditForm creates its EditContext while rendering, so it can only be read after the
        /// first render; later renders reuse the same form.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
                ((IWithFormViewModel)ViewModel).EditContext = _CreateFolderEditForm?.EditContext;

            base.OnAfterRender(firstRender);
        }

        private async Task<bool> IsSaasRvd()
        {
            return await ApplyPolicy("CheckTiersIsSaasRvd");
        }

        private async Task<bool> IsSaasExpert()
        {
            return await ApplyPolicy("CheckTiersIsSaasExpert");
        }

        /// <summary>
        /// Awaits the cascaded authentication state, evaluates the named policy against that user
        /// and returns only whether it succeeded, discarding failure details.
        /// </summary>
        private async Task<bool> ApplyPolicy(string policyName)
        {
            ClaimsPrincipal currentUser = (await authenticationStateTask).User;
            return (await AuthorizationService.AuthorizeAsync(currentUser, policyName)).Succeeded;
        }
        /// <summary>
        /// Whichever folder-name field is not bound still gets a value before whole-form
        /// validation. With the flag on, FolderNameOld is set to the literal "NAME". With it off,
        /// the typed value is copied, e.g. FolderNameOld "Alpha" makes FolderName "Alpha", so
        /// FolderName always holds the name when SaveAsync runs.
        /// </summary>
        private async Task CreateFolderAsync()
        {
            if (DeliveryHelper.CanDisplayCode(BatchSets.SaasFolderNameUpdate, Configuration))
                ViewModel.FolderNameOld = "NAME";
            else
                ViewModel.FolderName = ViewModel.FolderNameOld;

            // Validation goes through the EditContext captured in OnAfterRender; on failure the
            // component re-renders to show the messages and returns without saving.
            if (!await ((IWithFormViewModel)ViewModel).ValidateForm())
            {
                StateHasChanged();
                return;
            }
            // Re-copied so a PcfCode parameter that changed after initialization is the one saved.
            ViewModel.PcfCode = PcfCode;
            await ((IViewModel<CreateFolderModel>)ViewModel).SaveAsync();
        }

        /// <summary>
        /// The view model is reset only when the parent supplied a handler; without one the entered
        /// values stay in the form.
        /// </summary>
        private async Task OnCreateFolderSent(CreateFolderModel createFolderModel)
        {
            if (CreateFolderSent.HasDelegate)
            {
                await CreateFolderSent.InvokeAsync(createFolderModel);
                Reset();
            }
        }

        /// <summary>
        /// Cancel is routed through the view model, which raises CancelFolderCreation and so
        /// reaches OnCancel, subscribed during initialization.
        /// </summary>
        private async Task ClickCancel()
        {
            await ViewModel.OnCancel();
        }

        /// <summary>
        /// As with a successful save, the reset happens only after a parent handler has run.
        /// </summary>
        private async Task OnCancel()
        {
            if (CancelSent.HasDelegate)
            {
                await CancelSent.InvokeAsync();
                Reset();
            }
        }

        /// <summary>
        /// Re-raises the view model's events through this component's own, which the class
        /// attribute names for the loading button.
        /// </summary>
        private void ViewModel_SaveStart()
        {
            SaveStart?.Invoke();
        }

        private void ViewModel_SaveEnd()
        {
            SaveEnd?.Invoke();
        }

        public void Reset()
        {
            ViewModel.Reset();
        }

        /// <summary>
        /// Wired to the dropdown's OnChange, so each licence selection updates
        /// SelectedArtShortName, which the existence validator and the Disabled check read.
        /// </summary>
        public void SetArtShortName(string value)
        {
            ViewModel.SetArtShortName(value);
        }

        /// <summary>
        /// Handed to FolderAvailableLicenceValidator as RefreshComponent, letting the validator ask
        /// this component to re-render.
        /// </summary>
        public void Refresh()
        {
            base.StateHasChanged();
        }

        /// <summary>
        /// The EditForm holds only the form body; the footer with Cancel and Validate sits after
        /// it, outside the form, so the buttons do not submit it and saving goes through the
        /// loading-button wiring.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "create-user-modal-wrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "create-user-modal page-1");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<EditForm>(6);
            builder.AddAttribute(7, "Model", (object)ViewModel);
            // The form context is ignored; BuildFormContent reads the view model directly.
            builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.AddComponentReferenceCapture(9, value => _CreateFolderEditForm = (EditForm)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "create-folder-footer");
            builder.AddAttribute(12, CssScope);

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "btn-ctn");
            builder.AddAttribute(15, CssScope);

            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "class", "btn-2 cta-2");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickCancel));
            builder.AddAttribute(19, CssScope);
            builder.AddContent(20, (string)Loc["Cancel"]);
            builder.CloseElement();

            builder.OpenComponent<LoadingButton>(21);
            builder.AddAttribute(22, "Text", (string)Loc["Validate"]);
            builder.AddAttribute(23, "LoadingText", (string)Loc["ValidateLoadingText"]);
            builder.AddAttribute(24, "Id", SaveLoadingButtonId);
            // Validate stays disabled until the view model has at least one licence, the same
            // condition that enables the dropdown.
            builder.AddAttribute(25, "disabled", !_isLoadedLicences);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers here belong to this fragment, separate from BuildRenderTree's. While
        /// the view model is loading only the loader is emitted and the method returns, so no
        /// validators or inputs exist in that state.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            if (((IViewModel<CreateFolderModel>)ViewModel).IsLoading)
            {
                builder.OpenComponent<Loader>(0);
                builder.CloseComponent();
                return;
            }

            // The data-annotations validator and the two custom validators below all attach to the
            // EditContext that ValidateForm checks.
            builder.OpenComponent<DataAnnotationsValidator>(1);
            builder.CloseComponent();

            builder.OpenComponent<FolderAvailableLicenceValidator>(2);
            // The explicit cast requires the view model to implement IViewModel<object>; otherwise
            // it throws at render time.
            builder.AddAttribute(3, "ViewModel", (object)(IViewModel<object>)ViewModel);
            builder.AddAttribute(4, "LicenceFieldName", "LicenceNumber");
            builder.AddAttribute(5, "ErrorMessage", (string)Loc["MaxFileMessage"]);
            builder.AddAttribute(6, "PcfCode", PcfCode);
            builder.AddAttribute(7, "SelectLicenceError", (string)Loc["ChooseLicenceErrorMessage"]);
            builder.AddAttribute(8, "RefreshComponent", (Action)Refresh);
            builder.AddComponentReferenceCapture(9, value => _folderAvailableLicenceValidator = (FolderAvailableLicenceValidator)value);
            builder.CloseComponent();

            builder.OpenComponent<FolderAlreadyExistValidator>(10);
            builder.AddAttribute(11, "Model", (object)ViewModel);
            builder.AddAttribute(12, "PcfCode", PcfCode);
            // Receives the currently selected short name, so the folder-existence check follows
            // the licence chosen in the dropdown.
            builder.AddAttribute(13, "ArtShortName", ViewModel.SelectedArtShortName);
            builder.AddAttribute(14, "ErrorMessage", (string)Loc["FolderAlreadyExist"]);
            builder.AddAttribute(15, "FolderFieldName", FolderFieldName);
            builder.AddComponentReferenceCapture(16, value => _folderAlreadyExistValidator = (FolderAlreadyExistValidator)value);
            builder.CloseComponent();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "modal-page");
            builder.AddAttribute(19, CssScope);

            AddVerticalSpacer(builder, 20);

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "text");
            builder.AddAttribute(23, CssScope);

            builder.OpenComponent<DiscoveryDropDownList>(24);
            // Value, ValueChanged and ValueExpression give two-way binding on LicenceNumber; the
            // expression also lets the validation message below find that field.
            builder.AddAttribute(25, "Id", InputHelper.CreateId("LicenceNumber", null));
            builder.AddAttribute(26, "Choices", (object)ViewModel.licences);
            builder.AddAttribute(27, "OnChange", EventCallback.Factory.Create<string>(this, SetArtShortName));
            builder.AddAttribute(28, "Label", $"{Loc["Software"]} *");
            builder.AddAttribute(29, "PlaceHolder", _selectPlaceHolder);
            builder.AddAttribute(30, "Disabled", !_isLoadedLicences);
            builder.AddAttribute(31, "Value", ViewModel.LicenceNumber);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ViewModel.LicenceNumber = value; }));
            builder.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.LicenceNumber));
            builder.CloseComponent();

            AddValidationMessage(builder, 34, () => ViewModel.LicenceNumber);

            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "text-input");
            builder.AddAttribute(37, CssScope);

            // Read once per render so the input branch and the explanation branch below always
            // agree.
            bool canDisplayCode = DeliveryHelper.CanDisplayCode(BatchSets.SaasFolderNameUpdate, Configuration);

            // With the flag on, the input binds FolderName and allows 60 characters; otherwise it
            // binds FolderNameOld and allows 20. Each branch shows validation for the property it
            // binds.
            if (canDisplayCode)
            {
                builder.OpenComponent<DiscoveryInputText>(38);
                builder.AddAttribute(39, "MaxLengthInput", (object)(int?)60);
                builder.AddAttribute(40, "Id", InputHelper.CreateId(FolderFieldName, null));
                builder.AddAttribute(41, "Label", $"{Loc["FolderName"]} *");
                builder.AddAttribute(42, "disabled", Disabled);
                builder.AddAttribute(43, "class", DisabledClass);
                builder.AddAttribute(44, "Value", ViewModel.FolderName);
                builder.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ViewModel.FolderName = value; }));
                builder.AddAttribute(46, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.FolderName));
                builder.CloseComponent();

                AddValidationMessage(builder, 47, () => ViewModel.FolderName);
            }
            else
            {
                builder.OpenComponent<DiscoveryInputText>(48);
                builder.AddAttribute(49, "MaxLengthInput", (object)(int?)20);
                builder.AddAttribute(50, "Id", InputHelper.CreateId(FolderFieldName, null));
                builder.AddAttribute(51, "Label", $"{Loc["FolderName"]} *");
                builder.AddAttribute(52, "disabled", Disabled);
                builder.AddAttribute(53, "class", DisabledClass);
                builder.AddAttribute(54, "Value", ViewModel.FolderNameOld);
                builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ViewModel.FolderNameOld = value; }));
                builder.AddAttribute(56, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.FolderNameOld));
                builder.CloseComponent();

                AddValidationMessage(builder, 57, () => ViewModel.FolderNameOld);
            }

            AddVerticalSpacer(builder, 58);

            // The newer naming rules get an introduction and two bulleted conditions in reduced
            // style; otherwise a single bulleted line lists the conditions.
            if (canDisplayCode)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "mandatory-field-reduced");
                builder.AddAttribute(61, CssScope);
                builder.AddContent(62, (string)Loc["FolderNameConditionExplanation"]);
                builder.CloseElement();

                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "mandatory-field-reduced");
                builder.AddAttribute(65, CssScope);
                builder.AddMarkupContent(66, "• ");
                builder.AddContent(67, (string)Loc["FolderNameConditionOne"]);
                builder.CloseElement();

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "mandatory-field-reduced");
                builder.AddAttribute(70, CssScope);
                builder.AddMarkupContent(71, "• ");
                builder.AddContent(72, (string)Loc["FolderNameConditionTwo"]);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "mandatory-field");
                builder.AddAttribute(75, CssScope);
                builder.AddMarkupContent(76, "• ");
                builder.AddContent(77, (string)Loc["FolderNameConditions"]);
                builder.CloseElement();
            }

            builder.CloseElement();

            AddVerticalSpacer(builder, 78);

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "mandatory-field");
            builder.AddAttribute(81, CssScope);
            builder.AddContent(82, (string)Loc["MandatoryFields"]);
            builder.CloseElement();

            AddVerticalSpacer(builder, 83);

            builder.CloseElement();
        }

        /// <summary>
        /// Consumes two sequence numbers, sequence for the spacer and sequence + 1 for its Vertical
        /// flag.
        /// </summary>
        private static void AddVerticalSpacer(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<Spacer3>(sequence);
            builder.AddAttribute(sequence + 1, "Vertical", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Also consumes sequence and sequence + 1; the expression must point at a bound property
        /// for the message to match that field's errors.
        /// </summary>
        private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
        {
            builder.OpenComponent<ValidationMessage<string>>(sequence);
            builder.AddAttribute(sequence + 1, "For", field);
            builder.CloseComponent();
        }
    }
}
