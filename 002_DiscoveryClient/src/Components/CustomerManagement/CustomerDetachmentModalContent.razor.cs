/*
 * Renders the body of a customer-detachment modal: an explanatory text, a collapsed list of
 * companies with their license numbers, and a form that collects a reason and a phone number into
 * a DetachCustomerModel. Reset fills the model from the authenticated user held by IUserService
 * and clears any validation state. Validate and Reset are public so hosting code can check the
 * form and restore the defaults. The render tree is built by hand, and it captures references to
 * the EditForm, the Collapsible and the phone input for later use.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Errors;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Discovery.Client.Components.CustomerManagement;

public partial class CustomerDetachmentModalContent : ComponentBase
{
    [Inject] private IStringLocalizer<CustomerDetachmentModalContent> Loc { get; set; } = default!;

    /// <summary>
    /// Maps a model field name to its phone input and is handed to PhoneValidator as
    /// PairedFieldsName. It stays empty until the first render, because the input reference only
    /// exists after rendering.
    /// </summary>
    private readonly Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields = new();
    private EditForm? _editForm;
    private DiscoveryInputPhone? _phoneInput;
    private Collapsible? _clientList;

    [Inject] private IUserService UserService { get; set; } = null!;
    public DetachCustomerModel Model { get; } = new();

    [Parameter] public Dictionary<(string, string), List<int>> CompanyNamesAndLicenses { get; set; } = null!;

    private string Reason => $"{Loc["Reason"]}*";
    private string Phone => $"{Loc["Phone"]}*";

    protected override void OnInitialized()
    {
        Reset();
    }

    protected override void OnParametersSet()
    {
        // Builds a new collection from the parameter each time parameters are set, so the model
        // follows the latest company list.
        Model.CompaniesLicenses = new(CompanyNamesAndLicenses);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // _phoneInput is assigned by the reference capture during rendering, so it is only
            // available here. The firstRender guard keeps Add from running twice, which would
            // throw on the duplicate key.
            _phoneValidatorFields.Add(nameof(Model.Phone), _phoneInput!);
        }
    }

    public bool Validate()
    {
        // _editForm is captured on the first render, so calling this earlier throws.
        // EditContext.Validate runs the validator components registered in the form and returns
        // false if any message exists.
        bool isValid = _editForm!.EditContext.Validate();

        // Re-renders so the ValidationMessage components show the messages just produced.
        StateHasChanged();

        return isValid;
    }

    public void Reset()
    {
        // The null-conditionals matter because OnInitialized calls Reset before the first render,
        // when neither reference has been captured yet.
        _editForm?.EditContext.ResetValidation();
        _clientList?.RefreshCollapsible();

        Model.Reason = null;
        Model.FirstName = UserService.AuthentifiedUser.FirstName;
        Model.LastName = UserService.AuthentifiedUser.LastName;
        Model.PcfCode = UserService.AuthentifiedUser.PcfCode;
        Model.Email = UserService.AuthentifiedUser.Email;
        Model.TierType = UserService.TierType;
        Model.SaasTierType = UserService.SaasTierType;
        // Falls back to the professional number when the cell number is null or empty. For
        // example, cell "" and professional "0102" gives "0102".
        Model.Phone = string.IsNullOrEmpty(UserService.AuthentifiedUser.CellPhoneNumber) ? UserService.AuthentifiedUser.ProfessionalPhoneNumber : UserService.AuthentifiedUser.CellPhoneNumber;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position, and the gaps line up with the nested
        // fragments. The header uses 10-11, the client list 13-21 and the form 30-64.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "detach-customer-modal-content");

        builder.OpenElement(2, "div");
        // MarkupString makes the localized text render as raw HTML instead of escaped text.
        builder.AddContent(3, new MarkupString(Loc["DetachCustomerModalText"]));
        builder.CloseElement();

        builder.OpenComponent<Collapsible>(5);
        builder.AddAttribute(6, "BtnSizeclass", "s");
        builder.AddAttribute(7, "Collapsed", true);
        builder.AddAttribute(8, "Underlined", false);
        builder.AddAttribute(9, "HeaderTemplate", new RenderFragment(BuildClientListHeader));
        builder.AddAttribute(12, "ChildContent", new RenderFragment(BuildClientList));
        // Reset calls RefreshCollapsible through this reference.
        builder.AddComponentReferenceCapture(22, component => _clientList = (Collapsible)component);
        builder.CloseComponent();

        builder.OpenComponent<Spacer2>(24);
        builder.AddAttribute(25, "Vertical", true);
        builder.CloseComponent();

        // The lambda ignores the EditContext argument and returns BuildForm, which reads Model
        // directly.
        RenderFragment<EditContext> formContent = context => BuildForm;

        builder.OpenComponent<EditForm>(27);
        builder.AddAttribute(28, "Model", Model);
        builder.AddAttribute(29, "ChildContent", formContent);
        // Both Validate and Reset reach the form's EditContext through this reference.
        builder.AddComponentReferenceCapture(65, component => _editForm = (EditForm)component);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildClientListHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "b");
        builder.AddContent(11, Loc["DetachCustomerList"]);
        builder.CloseElement();
    }

    private void BuildClientList(RenderTreeBuilder builder)
    {
        builder.OpenElement(13, "div");
        builder.OpenElement(14, "ul");
        // Each company becomes a list item labelled with Key.Item2 and a nested list of its
        // licenses; Item1 is not shown. For example, key ("A", "B") with [12, 34] renders "B"
        // followed by items 12 and 34.
        foreach (KeyValuePair<(string, string), List<int>> company in CompanyNamesAndLicenses)
        {
            builder.OpenElement(15, "li");
            builder.OpenElement(16, "span");
            builder.AddContent(17, company.Key.Item2);
            builder.CloseElement();
            builder.OpenElement(19, "ul");
            foreach (int license in company.Value)
            {
                builder.OpenElement(20, "li");
                builder.AddContent(21, license);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        // These expressions name the Model fields inside the edit context. That lets each input
        // and its ValidationMessage refer to the same field.
        Expression<Func<string>> reasonExpression = () => Model.Reason;
        Expression<Func<string>> phoneExpression = () => Model.Phone;

        builder.OpenComponent<DataAnnotationsValidator>(30);
        builder.CloseComponent();

        builder.OpenComponent<PhoneValidator>(32);
        builder.AddAttribute(33, "NewPhoneFieldName", nameof(Model.Phone));
        // The same dictionary instance is passed on every render. It is empty on the first render
        // and holds the phone input once OnAfterRender has run.
        builder.AddAttribute(34, "PairedFieldsName", _phoneValidatorFields);
        builder.CloseComponent();

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "dcmc-inputs");

        builder.OpenComponent<DiscoveryInputTextArea>(38);
        builder.AddAttribute(39, "Height", "10rem");
        builder.AddAttribute(40, "Label", Reason);
        builder.AddAttribute(41, "Value", Model.Reason);
        // Binding is written out by hand: ValueChanged writes the edited value back into
        // Model.Reason.
        builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Reason = value));
        builder.AddAttribute(43, "ValueExpression", reasonExpression);
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<string>>(45);
        builder.AddAttribute(46, "For", reasonExpression);
        builder.CloseComponent();

        builder.OpenComponent<Spacer2>(48);
        builder.AddAttribute(49, "Vertical", true);
        builder.CloseComponent();

        builder.OpenComponent<DiscoveryInputPhone>(51);
        builder.AddAttribute(52, "SkipCssOverflow", true);
        builder.AddAttribute(53, "Label", Phone);
        builder.AddAttribute(54, "Value", Model.Phone);
        builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Phone = value));
        builder.AddAttribute(56, "ValueExpression", phoneExpression);
        // OnAfterRender registers this captured input in _phoneValidatorFields.
        builder.AddComponentReferenceCapture(57, component => _phoneInput = (DiscoveryInputPhone)component);
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<string>>(59);
        builder.AddAttribute(60, "For", phoneExpression);
        builder.CloseComponent();

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "mandatory-field");
        builder.AddContent(64, Loc["MandatoryField"]);
        builder.CloseElement();

        builder.CloseElement();
    }
}
