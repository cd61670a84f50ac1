/*
 * Renders the body of a download-link dialog: a paragraph that names the customer's primary
 * contact email, then a form where a required retailer message is typed into SendDownloadLinkData.
 * The form edits that parameter object in place, so whoever passed it in sees the typed text
 * directly. Validate and Reset are public so a holder of a reference to this component can check
 * or clear the form. Both go through _editForm, which is only set once the form has rendered, so
 * they must not be called before the first render.
 */
using System.Linq.Expressions;

using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;

using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;

public class SendDownloadLinkModalContent : ComponentBase
{
    /// <summary>
    /// Filled by the reference capture at the end of BuildRenderTree; null until the component has
    /// rendered once.
    /// </summary>
    private EditForm _editForm;

    [Inject]
    private IStringLocalizer<Softwares> Loc { get; set; }

    [Parameter]
    public Discovery.BusinessLogic.Models.CustomerManagementSendDownloadLinkModel SendDownloadLinkData { get; set; }

    /// <summary>
    /// Runs every validator registered on the form's EditContext, here the data-annotation rules on
    /// the model. It then requests a render so the ValidationMessage shows errors even when called
    /// from outside this component's own event handlers.
    /// </summary>
    public bool Validate()
    {
        bool isValid = _editForm.EditContext.Validate();
        StateHasChanged();
        return isValid;
    }

    public void Reset()
    {
        // Clears the typed message and then the validation state, so the next use of the form
        // starts with an empty field and no leftover error text.
        SendDownloadLinkData.RetailerMessage = null;
        _editForm.EditContext.ResetValidation();
    }

    private MarkupString Description
    {
        get
        {
            string str = string.Format((string)Loc["SendDownloadLinkModalText"], (object)System.Net.WebUtility.HtmlEncode(SendDownloadLinkData.PrimaryContactEmail));
            return new MarkupString(str);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "send-download-link-modal");
        __builder.AddAttribute(2, "b-xv0i6t7gp0");
        __builder.OpenElement(3, "p");
        __builder.AddAttribute(4, "b-xv0i6t7gp0");
        __builder.AddContent(5, Description);
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n    ");
        __builder.OpenComponent<Spacer2>(7);
        __builder.AddAttribute(8, "Vertical", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\n    ");
        __builder.OpenComponent<EditForm>(10);
        // EditForm builds its EditContext from this object, so every edit and validation targets
        // the caller's instance.
        __builder.AddAttribute(11, "Model", (object)SendDownloadLinkData);
        __builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(13);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(14, "\n        ");
            formBuilder.OpenComponent<DiscoveryInputTextArea>(15);
            formBuilder.AddAttribute(16, "Height", "10rem");
            // The trailing asterisk marks the field as mandatory and matches the note rendered at
            // the bottom of the form.
            formBuilder.AddAttribute(17, "Label", $"{Loc["SendDownloadLinkModalMessagePlaceholder"]}*");
            formBuilder.AddAttribute(18, "Value", SendDownloadLinkData.RetailerMessage);
            formBuilder.AddAttribute<string>(19, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SendDownloadLinkData.RetailerMessage = value));
            // ValueExpression and the ValidationMessage's For below both point at RetailerMessage,
            // so errors for that property appear under this text area.
            formBuilder.AddAttribute(20, "ValueExpression", (object)(Expression<Func<string>>)(() => SendDownloadLinkData.RetailerMessage));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(21, "\n        ");
            formBuilder.OpenComponent<ValidationMessage<string>>(22);
            formBuilder.AddAttribute(23, "For", (object)(Expression<Func<string>>)(() => SendDownloadLinkData.RetailerMessage));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(24, "\n        ");
            formBuilder.OpenComponent<Spacer2>(25);
            formBuilder.AddAttribute(26, "Vertical", true);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(27, "\n        ");
            formBuilder.OpenElement(28, "div");
            formBuilder.AddAttribute(29, "class", "mandatory-field align-mandatory");
            formBuilder.AddAttribute(30, "b-xv0i6t7gp0");
            formBuilder.AddContent(31, (string)Loc["MandatoryFields"]);
            formBuilder.CloseElement();
        }));
        // Stores the EditForm instance that Validate and Reset use.
        __builder.AddComponentReferenceCapture(32, value => _editForm = (EditForm)value);
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
