/*
 * Renders a modal body where the signed-in user writes a contact-update message and confirms a
 * phone number, and exposes methods that the hosting modal calls. The render tree builds an
 * EditForm over Model, validated by data annotations and by a PhoneValidator that receives a
 * dictionary holding the phone input. That input is only captured during rendering, so the
 * dictionary is filled after the first render. Reset prefills the phone, ValidateFormAsync checks
 * the form, and SaveClientUpdateRequestAsync saves a changed professional phone before sending the
 * request. The two form methods read the form reference, so they need the component to have
 * rendered.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Discovery.Client.Components.CustomerManagement;
namespace Discovery.Client.Components.CustomerManagement.DetailInformationsTab;

public partial class ContactUpdateRequestModalContent : ComponentBase
{
    [Inject] private IStringLocalizer<ContactUpdateRequestModalContent> Loc { get; set; } = default!;

    /// <summary>
    /// Added as a valueless attribute on each plain element so the component's scoped style rules
    /// match them.
    /// </summary>
    private const string CssScope = "b-yhmhlkxw3w";

    [Inject]
    public ICustomerManagementService CustomerManagementService { get; set; }

    [Inject]
    private IUserService UserService { get; set; }

    [Inject]
    private ILoginService LoginService { get; set; }

    [Parameter]
    public CustomerManagementDetailInformationsModel DetailInformations { get; set; }
    public ContactUpdateModel Model { get; }
    = new ContactUpdateModel();
    private EditForm _editForm;

    private DiscoveryInputPhone _discoveryInputPhone;
    /// <summary>
    /// The same instance is handed to PhoneValidator, so the entry added after the first render is
    /// visible to it on later validations. The key "Phone" matches NewPhoneFieldName.
    /// </summary>
    private Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields = new Dictionary<string, DiscoveryInputPhone>();
    /// <summary>
    /// The trailing asterisk marks the field as required in its label, next to the mandatory-fields
    /// note.
    /// </summary>
    private string ContactUpdateMessage => $"{Loc["ContactUpdatePlaceHolder"]}*";
    private string Phone => $"{Loc["Phone"]}*";
    private string _contentText { get; set; }
    private string _mandatoryField => Loc["MandatoryFields"];
    protected override Task OnParametersSetAsync()
    {
        // Recomputed on every parameter change. A null DetailInformations or company name yields
        // the text with an empty name.
        _contentText = string.Format(Loc["ClientUpdateRequestModalText"], DetailInformations?.CompanyName ?? string.Empty);
        return base.OnParametersSetAsync();
    }
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            // The input reference is only set once the tree has rendered, so it cannot be added
            // while building. Restricting this to the first render keeps Add from throwing on the
            // duplicate key.
            _phoneValidatorFields.Add("Phone", _discoveryInputPhone);
        }
    }
    public async Task<bool> ValidateFormAsync()
    {
        // Runs every registered validator over Model. StateHasChanged then re-renders so the
        // validation messages appear.
        var result = await _editForm.EditContext.ValidateAsync();
        StateHasChanged();
        return result;
    }

    public void Reset(string phone)
    {
        // The null check lets Reset run before the form has rendered; the message is cleared and
        // the phone is prefilled with the given value.
        _editForm?.EditContext.ResetValidation();
        Model.ContactUpdateMessage = null;
        Model.Phone = phone;
        StateHasChanged();
    }

    public async Task<IModalResult> SaveClientUpdateRequestAsync()
    {
        // The user is updated only when the entered phone differs from the stored one, which
        // avoids an update call when nothing changed.
        if (Model.Phone != UserService.AuthentifiedUser.ProfessionalPhoneNumber)
        {
            var userModel = UserService.AuthentifiedUser;
            userModel.ProfessionalPhoneNumber = Model.Phone;
            if (await LoginService.UpdateUser(userModel))
            {
                // Reapplied only when the update succeeds. The contact request below is sent
                // whether or not this update ran or succeeded.
                UserService.AuthentifiedUser.ProfessionalPhoneNumber = Model.Phone;
            }
        }
        // The service's boolean outcome is wrapped so the modal host receives a result.
        return new ModalBoolResult(await CustomerManagementService.ContactUpdateRequest(Model));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "client-information-update-modal");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "client-update-modal-content");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, _contentText);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n    ");

        builder.OpenComponent<Spacer2>(8);
        builder.AddAttribute(9, "Vertical", true);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n    ");

        builder.OpenElement(11, "h3");
        builder.AddAttribute(12, "class", "temporary-title");
        builder.AddAttribute(13, CssScope);
        builder.AddContent(14, (string)Loc["ContactUpdateLabel"]);
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n\n    ");

        builder.OpenComponent<EditForm>(16);
        builder.AddAttribute(17, "Model", (object)Model);
        // The EditContext argument is unused. BuildFormContent uses sequence numbers 19 to 46,
        // which fit between 18 and 47, so numbering keeps rising through the nested fragment as
        // the diffing requires.
        builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
        // Reassigned on each render; ValidateFormAsync and Reset read it.
        builder.AddComponentReferenceCapture(47, value => _editForm = (EditForm)value);
        builder.CloseComponent();
        builder.AddMarkupContent(48, "\n    ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "mandatory-field align-mandatory");
        builder.AddAttribute(51, CssScope);
        builder.AddContent(52, _mandatoryField);
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(19);
        builder.CloseComponent();
        builder.AddMarkupContent(20, "\n        ");

        builder.OpenComponent<PhoneValidator>(21);
        // Passes the dictionary by reference, so its contents can change after this attribute is
        // set.
        builder.AddAttribute(22, "PairedFieldsName", _phoneValidatorFields);
        builder.AddAttribute(23, "NewPhoneFieldName", "Phone");
        builder.CloseComponent();
        builder.AddMarkupContent(24, "\n\n        ");

        builder.OpenComponent<DiscoveryInputTextArea>(25);
        builder.AddAttribute(26, "class", "contact-update-textarea");
        builder.AddAttribute(27, "Resizable", false);
        builder.AddAttribute(28, "Height", "10rem");
        builder.AddAttribute(29, "Label", ContactUpdateMessage);
        builder.AddAttribute(30, "Value", Model.ContactUpdateMessage);
        // Writes edits back into Model. The matching ValueExpression names the field so validation
        // can attach messages to it.
        builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Model.ContactUpdateMessage = value; }));
        builder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => Model.ContactUpdateMessage));
        builder.CloseComponent();
        builder.AddMarkupContent(33, "\n        ");

        builder.OpenComponent<ValidationMessage<string>>(34);
        builder.AddAttribute(35, "For", (Expression<Func<string>>)(() => Model.ContactUpdateMessage));
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\n\n        ");

        builder.OpenComponent<DiscoveryInputPhone>(37);
        builder.AddAttribute(38, "Label", Phone);
        builder.AddAttribute(39, "SkipCssOverflow", true);
        builder.AddAttribute(40, "Value", Model.Phone);
        builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Model.Phone = value; }));
        builder.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => Model.Phone));
        // Provides the reference that OnAfterRender stores in the validator dictionary.
        builder.AddComponentReferenceCapture(43, value => _discoveryInputPhone = (DiscoveryInputPhone)value);
        builder.CloseComponent();
        builder.AddMarkupContent(44, "\n        ");

        builder.OpenComponent<ValidationMessage<string>>(45);
        // Shows any validation messages recorded against Model.Phone.
        builder.AddAttribute(46, "For", (Expression<Func<string>>)(() => Model.Phone));
        builder.CloseComponent();
    }
}
