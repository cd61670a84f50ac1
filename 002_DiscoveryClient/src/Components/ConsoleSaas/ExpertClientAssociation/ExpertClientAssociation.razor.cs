/*
 * Shows a modal form for associating a client with an expert, passes user edits into the view
 * model and relays the view model's outcomes to the parent component. On initialization the
 * component subscribes to the view model's save, sent and cancel events, registers itself with
 * LoadingButtonManager and, when a modal cascade exists, stores the view model in the modal's
 * properties. After the first render it hands the captured EditForm's EditContext to the view
 * model. Saving goes through AssociateClient, which validates before calling SaveAsync. Sent and
 * cancel notifications are forwarded to the parent callbacks and then reset the view model.
 */
using System;
using System.Threading.Tasks;

using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.ConsoleSaas.ExpertClientAssociation;

[LoadingButtonEvents("f75038c0-7c13-444c-b803-da61c553ece9", "AssociateClient", "SaveStart", "SaveEnd")]
public partial class ExpertClientAssociation : ViewBase<IExpertClientAssociationViewModel, ClientModel>
{
    /// <summary>
    /// These are re-raised from the view model's events of the same names, which are also the names
    /// listed in the LoadingButtonEvents attribute.
    /// </summary>
    public event Action? SaveStart;
    public event Action? SaveEnd;

    /// <summary>
    /// Must stay equal to the id in the LoadingButtonEvents attribute, because the same value is
    /// given as the LoadingButton's Id in the footer.
    /// </summary>
    public const string SaveLoadingButtonId = "f75038c0-7c13-444c-b803-da61c553ece9";
    /// <summary>
    /// Set by the component reference capture in BuildRenderTree, so it only holds the form once
    /// the first render has happened.
    /// </summary>
    private EditForm _AssociateClientEditForm = null!;

    [Parameter]
    public EventCallback<ClientModel> ClientAssociationSent { get; set; }

    [Parameter]
    public EventCallback<bool> CancelSent { get; set; }

    /// <summary>
    /// Null when the component is rendered outside a cascade that supplies modal options, which is
    /// why OnInitialized checks it before use.
    /// </summary>
    [CascadingParameter]
    public IModalOptions ModalOptions { get; set; } = null!;

    [Inject]
    private IStringLocalizer<ExpertClientAssociation> Loc { get; set; } = null!;

    public void Reset()
    {
        ViewModel.Reset();
    }

    protected override void OnInitialized()
    {
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;
        ViewModel.ClientAssociationSent += OnClientAssociationSent;
        ViewModel.CancelAssociation += OnCancel;

        // Paired with LoadingButtonManager.DisposeComponent in DisposeManagedResources.
        LoadingButtonManager.SetupComponent(this);

        base.OnInitialized();

        if (ModalOptions != null)
        {
            // Puts the view model under the "ViewModel" key, so any code holding the same modal
            // options can reach it.
            ModalOptions.Properties["ViewModel"] = ViewModel;
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // The EditContext exists only after EditForm has rendered, so it cannot be assigned in
            // OnInitialized. The null-conditional leaves it null if the reference was never
            // captured.
            ViewModel.EditContext = _AssociateClientEditForm?.EditContext;
        }

        base.OnAfterRender(firstRender);
    }

    protected override void DisposeManagedResources()
    {
        LoadingButtonManager.DisposeComponent(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Header with the two explanation texts
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "associate-header");
        builder.OpenElement(2, "div");
        builder.AddContent(3, Loc["ClientAssociationText1"].Value);
        builder.CloseElement();
        builder.OpenComponent<Spacer2>(4);
        builder.AddAttribute(5, "Vertical", true);
        builder.CloseComponent();
        builder.OpenElement(6, "div");
        builder.AddContent(7, Loc["ClientAssociationText2"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<Spacer4>(8);
        builder.AddAttribute(9, "Vertical", true);
        builder.CloseComponent();

        // Association form
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "create-user-modal-wrapper");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "create-user-modal flex-col modal-expert-client-association");
        builder.OpenComponent<EditForm>(14);
        builder.AddAttribute(15, "Model", (object)ViewModel);
        // The EditContext argument is ignored, and the lambda returns RenderAssociationForm as the
        // fragment.
        builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => RenderAssociationForm));
        builder.AddComponentReferenceCapture(17, form => _AssociateClientEditForm = (EditForm)form);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<Spacer3>(18);
        builder.AddAttribute(19, "Vertical", true);
        builder.CloseComponent();

        // Footer with cancel and validate buttons
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "create-user-footer");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "modal-footer");
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "btn-2 cta-2");
        builder.AddAttribute<MouseEventArgs>(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickCancel));
        builder.AddContent(27, Loc["Cancel"].Value);
        builder.CloseElement();
        builder.OpenComponent<LoadingButton>(28);
        builder.AddAttribute(29, "Text", Loc["Validate"].Value);
        builder.AddAttribute(30, "LoadingText", Loc["ValidateLoadingText"].Value);
        builder.AddAttribute(31, "Id", SaveLoadingButtonId);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderAssociationForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "modal-page");
        builder.OpenElement(3, "h3");
        builder.AddContent(4, Loc["ClientInformations"].Value);
        builder.CloseElement();
        builder.OpenComponent<Spacer3>(5);
        builder.AddAttribute(6, "Vertical", true);
        builder.CloseComponent();
        // Base sequences rise by ten and stay below the 70 used afterwards. RenderField opens a
        // region, so the numbers inside it restart at 0 without clashing across fields.
        RenderField(builder, 10, "CompanyName", () => ViewModel.CompanyName, v => ViewModel.CompanyName = v, true);
        RenderField(builder, 20, "FirstName", () => ViewModel.FirstName, v => ViewModel.FirstName = v, true);
        RenderField(builder, 30, "LastName", () => ViewModel.LastName, v => ViewModel.LastName = v, true);
        RenderField(builder, 40, "Email", () => ViewModel.Email, v => ViewModel.Email = v, true);
        RenderField(builder, 50, "Software", () => ViewModel.Software, v => ViewModel.Software = v);
        RenderField(builder, 60, "ClientLicenceNumber", () => ViewModel.ClientLicenceNumber, v => ViewModel.ClientLicenceNumber = v);
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "mandatory-field align-mandatory");
        builder.AddContent(72, Loc["MandatoryFields"].Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The same expression supplies the current value (compiled and invoked on every render), the
    /// ValueExpression that binds the input to the property, and the For of the validation message.
    /// For example, "Email" with required true gets the label "&lt;localized Email&gt; *", while
    /// "Software" gets only its localized text.
    /// </summary>
    private void RenderField(RenderTreeBuilder builder, int sequence, string name, System.Linq.Expressions.Expression<Func<string>> field, Action<string?> setValue, bool required = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text");
        builder.OpenComponent<DiscoveryInputText>(2);
        builder.AddAttribute(3, "Id", InputHelper.CreateId(name, null));
        builder.AddAttribute(4, "Label", required ? $"{Loc[name]} *" : Loc[name].Value);
        builder.AddAttribute(5, "Value", field.Compile()());
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
        builder.AddAttribute(7, "ValueExpression", field);
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(8);
        builder.AddAttribute(9, "For", field);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private async Task AssociateClient()
    {
        // When validation fails, SaveAsync is skipped and StateHasChanged is called so the
        // validation messages appear.
        if (!await ViewModel.ValidateForm())
        {
            StateHasChanged();
            return;
        }

        await ViewModel.SaveAsync();
    }

    private async Task ClickCancel()
    {
        await ViewModel.OnCancel();
    }

    /// <summary>
    /// Resets only when the parent supplied a callback, and only after that callback completes.
    /// Without a listener the form keeps the entered values.
    /// </summary>
    private async Task OnClientAssociationSent(ClientModel client)
    {
        if (ClientAssociationSent.HasDelegate)
        {
            await ClientAssociationSent.InvokeAsync(client);
            Reset();
        }
    }

    /// <summary>
    /// Follows the same rule as OnClientAssociationSent: no parent callback means no reset.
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
    /// Forwards the view model's event to listeners of this component's SaveStart; nothing happens
    /// when there are no subscribers.
    /// </summary>
    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }
}
