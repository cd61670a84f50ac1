/*
 * A Blazor form component that collects a firm name, first name, last name and email for a
 * RevendeurModel and passes save and cancel work to its view model. The component subscribes to
 * view-model events and raises its own parameter callbacks or events from them. A first render
 * captures the EditForm, and OnAfterRender then hands that form's EditContext to the view model.
 * The render tree is built by hand with fixed sequence numbers. The Validate LoadingButton is
 * linked to this component through the class attribute and the shared button id.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components.CallToAction;

namespace Discovery.Client.Components.ConsoleSaas.ClientRvdAssociation;

/// <summary>
/// Links the loading button id, the AssociateRvd method name and the SaveStart/SaveEnd event names;
/// AssociateRvd is referenced only here, by name.
/// </summary>
[LoadingButtonEvents("afbf0a4a-f7e7-4268-86a5-cf35af0eb6df", "AssociateRvd", nameof(ClientRvdAssociation.SaveStart), nameof(ClientRvdAssociation.SaveEnd))]
public class ClientRvdAssociation : ViewBase<IClientRvdAssociationViewModel, RevendeurModel>
{
    /// <summary>
    /// Must stay equal to the first attribute argument above, because the rendered LoadingButton
    /// uses this constant as its Id.
    /// </summary>
    public const string SaveLoadingButtonId = "afbf0a4a-f7e7-4268-86a5-cf35af0eb6df";

    /// <summary>
    /// Raised only by relaying the view model's SaveStart, so listeners see save progress without
    /// holding the view model.
    /// </summary>
    public event Action? SaveStart;
    public event Action? SaveEnd;

    [Inject] private IStringLocalizer<ClientRvdAssociation> Loc { get; set; } = null!;
    [Parameter] public EventCallback<RevendeurModel> RvdAssociationSent { get; set; }
    [Parameter] public EventCallback<bool> CancelSent { get; set; }
    [CascadingParameter] public IModalOptions? ModalOptions { get; set; }

    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }

    protected override void OnInitialized()
    {
        // Subscriptions are made before base.OnInitialized, so the view model can raise these
        // events during its own initialization without them being lost.
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;

        ViewModel.RvdAssociationSent += OnClientAssociationSent;
        ViewModel.CancelAssociation += OnCancel;

        // Registers this instance with the loading button manager; DisposeManagedResources makes
        // the matching DisposeComponent call.
        LoadingButtonManager.SetupComponent(this);

        base.OnInitialized();

        // ModalOptions is only cascaded when the component sits inside a modal; it then exposes
        // the view model to that modal under the "ViewModel" key.
        if (ModalOptions != null)
        {
            ModalOptions.Properties["ViewModel"] = ViewModel;
        }
    }

    /// <summary>
    /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
    /// first render has run.
    /// </summary>
    private EditForm? _AssociateRvdEditForm;

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Runs on the first render only, because the reference is captured during rendering; a
            // null form gives the view model a null EditContext.
            ViewModel.EditContext = _AssociateRvdEditForm?.EditContext;
        }

        base.OnAfterRender(firstRender);
    }

    protected override void DisposeManagedResources()
    {
        LoadingButtonManager.DisposeComponent(this);
    }

    private async Task AssociateRvd()
    {
        // On failed validation, StateHasChanged re-renders so the ValidationMessage components
        // show errors, and no save is attempted.
        if (!await ViewModel.ValidateForm())
        {
            StateHasChanged();

            return;
        }

        // Success is not handled here; the view model reports it through RvdAssociationSent, which
        // reaches OnClientAssociationSent.
        await ViewModel.SaveAsync();
    }

    private async Task OnClientAssociationSent(RevendeurModel rvd)
    {
        // Reset runs only when a parent supplied a handler, so without one the entered values stay
        // in the view model.
        if (RvdAssociationSent.HasDelegate)
        {
            await RvdAssociationSent.InvokeAsync(rvd);

            // Clears the form after the parent has awaited the saved RevendeurModel.
            Reset();
        }
    }

    /// <summary>
    /// Handles the view model's CancelAssociation event and follows the same rule: notify the
    /// parent, then reset only if a handler exists.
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
    /// The Cancel button goes through the view model, which in turn raises CancelAssociation and
    /// leads back to OnCancel.
    /// </summary>
    private async Task ClickCancel()
    {
        await ViewModel.OnCancel();
    }

    public void Reset()
    {
        ViewModel.Reset();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "associate-header");
        builder.OpenElement(2, "div");
        builder.AddContent(3, Loc["RvdAssociationText1"].Value);
        builder.CloseElement();
        builder.OpenComponent<Spacer2>(4);
        builder.AddAttribute(5, "Vertical", true);
        builder.CloseComponent();
        builder.OpenElement(6, "div");
        builder.AddContent(7, Loc["RvdAssociationText2"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<Spacer4>(8);
        builder.AddAttribute(9, "Vertical", true);
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "create-user-modal-wrapper");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "create-user-modal page-1");
        // The view model itself is the form model, so the DataAnnotationsValidator inside checks
        // the view model's properties.
        builder.OpenComponent<EditForm>(14);
        builder.AddAttribute(15, "Model", ViewModel);
        // The supplied EditContext argument is ignored; the content reads values from the view
        // model directly.
        builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
        builder.AddComponentReferenceCapture(17, component => _AssociateRvdEditForm = (EditForm)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<Spacer3>(18);
        builder.AddAttribute(19, "Vertical", true);
        builder.CloseComponent();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "create-user-footer");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "modal-footer");
        builder.OpenComponent<CallToAction>(24);
        builder.AddAttribute(25, "CtaText", Loc["Cancel"].Value);
        builder.AddAttribute(26, "CtaSize", (CtaSize)8);
        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create(this, ClickCancel));
        builder.CloseComponent();
        // No OnClick is set here; the button is tied to AssociateRvd and the save events only
        // through the shared Id and the class attribute.
        builder.OpenComponent<LoadingButton>(28);
        builder.AddAttribute(29, "Text", Loc["Validate"].Value);
        builder.AddAttribute(30, "LoadingText", Loc["ValidateLoadingText"].Value);
        builder.AddAttribute(31, "Id", SaveLoadingButtonId);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "modal-page center-items");
        builder.OpenElement(3, "h3");
        builder.AddContent(4, Loc["RvdInformations"].Value);
        builder.CloseElement();
        builder.OpenComponent<Spacer3>(5);
        builder.AddAttribute(6, "Vertical", true);
        builder.CloseComponent();

        // Each call passes its own outer sequence number (7 to 10), and BuildTextField opens a
        // region with it, so the inner numbers 0 to 9 can repeat across the four fields.
        BuildTextField(builder, 7, "FirmName", ViewModel.FirmName, value => ViewModel.FirmName = value, () => ViewModel.FirmName);
        BuildTextField(builder, 8, "FirstName", ViewModel.FirstName, value => ViewModel.FirstName = value, () => ViewModel.FirstName);
        BuildTextField(builder, 9, "LastName", ViewModel.LastName, value => ViewModel.LastName = value, () => ViewModel.LastName);
        BuildTextField(builder, 10, "Email", ViewModel.Email, value => ViewModel.Email = value, () => ViewModel.Email);

        builder.OpenComponent<Spacer2>(11);
        builder.AddAttribute(12, "Vertical", true);
        builder.CloseComponent();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "mandatory-field align-mandatory");
        builder.AddContent(15, Loc["MandatoryFields"].Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders a labelled input and its validation message for one string property; the label is
    /// the localized name followed by " *" to mark the field as mandatory.
    /// </summary>
    private void BuildTextField(RenderTreeBuilder builder, int sequence, string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text");
        builder.OpenComponent<DiscoveryInputText>(2);
        builder.AddAttribute(3, "Id", InputHelper.CreateId(name, null));
        builder.AddAttribute(4, "Label", $"{Loc[name]} *");
        builder.AddAttribute(5, "Value", value);
        // Writes typed text back to the view model through setValue, for example "FirmName"
        // assigns ViewModel.FirmName.
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        // The same expression is passed to the input and to ValidationMessage, so both refer to
        // the same field in the EditContext.
        builder.AddAttribute(7, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(8);
        builder.AddAttribute(9, "For", valueExpression);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
