/*
 * Renders the caller's ChildContent followed by a validation-message block. The block holds a
 * localized sentence and a small link-style call to action pointing to the customer management
 * page.
 */
using System.Linq.Expressions;

using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;

using Privivan.Blazor.Components.CallToAction;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

public class ValidationMessageForCustomerEmail : ComponentBase
{
    [Inject]
    private IStringLocalizer<CustomerManagementDetailTrialVersions> Loc { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [CascadingParameter]
    private EditContext EditContext { get; set; }

    [Parameter]
    public Expression<Func<object>> For { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Caller content comes first, so the localized sentence and link always follow it in the
        // same flow.
        __builder.AddContent(0, ChildContent);
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "validation-message");
        __builder.AddAttribute(3, "b-jvis0vdoj8");
        // The non-generic localizer indexer returns a LocalizedString, which renders as its Value
        // text.
        __builder.AddContent(4, ((Microsoft.Extensions.Localization.IStringLocalizer)Loc)["FieldEmailCustomerForbidenPart2"]);
        __builder.AddMarkupContent(5, "\n        ");
        __builder.OpenComponent<Privivan.Blazor.Components.CallToAction.CallToAction>(6);
        // A Link style with the Href type and XSmall size makes the call to action render as a
        // small link rather than a button.
        __builder.AddAttribute(7, "CtaStyle", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Nullable<Privivan.Blazor.Components.CallToAction.CtaStyle>>(new Nullable<Privivan.Blazor.Components.CallToAction.CtaStyle>(Privivan.Blazor.Components.CallToAction.CtaStyle.Link)));
        __builder.AddAttribute(8, "CtaType", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Privivan.Blazor.Components.CallToAction.CtaType>(Privivan.Blazor.Components.CallToAction.CtaType.Href));
        __builder.AddAttribute(9, "CtaSize", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Privivan.Blazor.Components.CallToAction.CtaSize>(Privivan.Blazor.Components.CallToAction.CtaSize.XSmall));
        // The target is the customer management page URL, the same destination the Softwares tab
        // uses when the detail cache is empty.
        __builder.AddAttribute(10, "href", Discovery.BusinessLogic.Services.PageUrls.CustomerManagement);
        __builder.AddAttribute(11, "CtaText", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((Microsoft.Extensions.Localization.IStringLocalizer)Loc)["FieldEmailCustomerForbidenPart3"]));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
