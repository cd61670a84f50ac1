/*
 * Renders a page that walks a signed-in user through two steps, built by hand in BuildRenderTree
 * rather than from markup. On initialization it resets the shared ViewBag with a title and CSS
 * classes for the surrounding layout. Step 1 offers two buttons: one scrolls to the Step 2 block
 * through synchronous JavaScript interop, and the other shows a confirmation modal and then asks
 * IJeDeclareService to send an account-created email. Private helpers each open their own render
 * region, so their internal sequence numbers restart at zero and cannot collide with the page's
 * numbers.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.WebApi.Si.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using static Discovery.Client.Extensions.ModalServiceExtensions;

namespace Discovery.Client.Components.JeDeclare;

public partial class JeDeclareHasAccount : ComponentBase
{
    /// <summary>
    /// Scope attribute put on every element so that isolated CSS rules apply; it must stay
    /// identical to the attribute written inside the literal img markup strings below.
    /// </summary>
    private const string ScopeAttribute = "b-c3p3rdh45d";

    [Inject]
    IUserService UserService { get; set; }

    [Inject]
    IModalService ModalService { get; set; }

    [Inject]
    IJeDeclareService JeDeclareService { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IStringLocalizer<JeDeclareHasAccount> Loc { get; set; }

    [Parameter]
    public string JdcLogin { get; set; }

    /// <summary>
    /// Every ViewBag value is cleared first, so nothing set by the previous page leaks into this
    /// one, and Refresh runs only after all four values are set.
    /// </summary>
    protected override void OnInitialized()
    {
        ViewBag.Clear();
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-bg");
        ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Refresh();
    }

    private void ScrollToStep2()
    {
        // The in-process interface is needed because InvokeVoid is synchronous. The argument
        // "second-part" must match the id given to the Step 2 container in BuildRenderTree.
        IJSInProcessRuntime? jsInProcessRuntime = JSRuntime as IJSInProcessRuntime;
        jsInProcessRuntime.InvokeVoid("scrollToY", "second-part");
    }

    /// <summary>
    /// The modal text is EmailSendText, a space, the authenticated user's email and a full stop.
    /// The modal call is awaited before the send request starts.
    /// </summary>
    private async Task SendEmail()
    {
        await ModalService.ShowSuccessModal(Loc["EmailSendTitle"], $"{Loc["EmailSendText"]} {UserService.AuthentifiedUser.Email}.");

        await JeDeclareService.SendAccountCreatedEmailAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals in source order, as render tree diffing requires.
    /// Literal whitespace nodes keep the spacing between inline elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "content home");
        builder.AddAttribute(2, ScopeAttribute);

        // Header
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "header");
        builder.AddAttribute(5, ScopeAttribute);
        builder.AddMarkupContent(6, "<img src=\"/images/logo-jedeclare.png\" b-c3p3rdh45d>\n        ");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, ScopeAttribute);
        // Text1 is a format string with {0} replaced by the HTML-encoded JdcLogin, and the result is
        // rendered as raw HTML, so markup in the resource text reaches the page unescaped.
        builder.AddContent(9, new MarkupString(string.Format(Loc["Text1"].Value, System.Net.WebUtility.HtmlEncode(JdcLogin))));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(10, "\n    ");
        AddSpacer<Spacer6>(builder, 11);
        builder.AddMarkupContent(12, "\n    ");

        // Step 1
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "part-ctn second");
        builder.AddAttribute(15, ScopeAttribute);
        builder.AddMarkupContent(16, "<img src=\"/images/jedeclare-1.jpg\" b-c3p3rdh45d>\n        ");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "text");
        builder.AddAttribute(19, ScopeAttribute);
        AddTextElement(builder, 20, "h2", "black", Loc["Step1"].Value);
        builder.AddMarkupContent(21, "\n            ");
        AddTextElement(builder, 22, "h3", "black", Loc["Step1Text1"].Value);
        builder.AddMarkupContent(23, "\n            ");
        // Each check line pairs an icon, a raw-markup sentence and a call-to-action button that
        // invokes the given callback on this component.
        AddCheckLine(builder, 24, Icons.ArrowDown, IconStyle.Regular, "Step1Text2", "Step1Text3",
            EventCallback.Factory.Create(this, ScrollToStep2));
        builder.AddMarkupContent(25, "\n            ");
        // Only this line passes a trailing key, so Step1Text6 is rendered after the email button.
        AddCheckLine(builder, 26, Icons.Envelope, IconStyle.Solid, "Step1Text4", "Step1Text5",
            EventCallback.Factory.Create(this, SendEmail), "Step1Text6");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(27, "\n    ");
        AddSpacer<Spacer6>(builder, 28);
        builder.AddMarkupContent(29, "\n    ");

        // Step 2
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "part-ctn first");
        builder.AddAttribute(32, "id", "second-part");
        builder.AddAttribute(33, ScopeAttribute);
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "text");
        builder.AddAttribute(36, ScopeAttribute);
        AddTextElement(builder, 37, "h2", "black", Loc["Step2"].Value);
        builder.AddMarkupContent(38, "\n            ");
        AddTextElement(builder, 39, "h3", "black", Loc["Step2Text1"].Value);
        builder.AddMarkupContent(40, "\n            ");
        AddTextElement(builder, 41, "p", "wrap", Loc["Step2Text2"].Value);
        builder.AddMarkupContent(42, "\n            ");
        builder.OpenElement(43, "ol");
        builder.AddAttribute(44, ScopeAttribute);
        // The loop reuses sequences 45 and 46 on each pass. Keys and images are offset by two:
        // imageNumber 1 reads Step2Text3 with jedeclare-info-1.png, and 5 reads Step2Text7 with
        // jedeclare-info-5.png.
        for (int imageNumber = 1; imageNumber <= 5; imageNumber++)
        {
            // A separator node is added only between items, so five items get four separators.
            if (imageNumber > 1)
            {
                builder.AddMarkupContent(45, "\n                ");
            }
            AddInstruction(builder, 46, $"Step2Text{imageNumber + 2}", imageNumber);
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(47, "\n        <img src=\"/images/jedeclare-2.jpg\" b-c3p3rdh45d>");
        builder.CloseElement();

        builder.AddMarkupContent(48, "\n    ");
        AddSpacer<Spacer3>(builder, 49);
        builder.AddMarkupContent(50, "\n    ");

        // Help
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "bottom-part");
        builder.AddAttribute(53, ScopeAttribute);
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "part-title");
        builder.AddAttribute(56, ScopeAttribute);
        AddTextElement(builder, 57, "h2", "black", Loc["NeedHelp"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(58, "\n    ");

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "bottom-part light-gray-bg");
        builder.AddAttribute(61, ScopeAttribute);
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "part-title");
        builder.AddAttribute(64, ScopeAttribute);
        // A null class tells AddTextElement to leave out the class attribute entirely.
        AddTextElement(builder, 65, "h3", null, Loc["NeedHelpText1"].Value);
        builder.AddMarkupContent(66, "\n            ");
        AddTextElement(builder, 67, "div", "phone", Loc["NeedHelpPhone"].Value);
        builder.AddMarkupContent(68, "\n            ");
        AddTextElement(builder, 69, "p", null, Loc["NeedHelpHours1"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Wrapping the component in a region lets each call site use one outer sequence while the
    /// inner sequences start at 0. The Vertical parameter is always set to true.
    /// </summary>
    private static void AddSpacer<TSpacer>(RenderTreeBuilder builder, int sequence) where TSpacer : IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TSpacer>(0);
        builder.AddAttribute(1, "Vertical", true);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Text is added as plain content, so the renderer escapes it. This differs from AddCheckLine
    /// and AddInstruction, which render their resource strings as raw markup.
    /// </summary>
    private static void AddTextElement(RenderTreeBuilder builder, int sequence, string tag, string? cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, tag);
        // With no class, sequence 1 is simply skipped, which is allowed because sequences only
        // need to increase.
        if (cssClass != null)
        {
            builder.AddAttribute(1, "class", cssClass);
        }
        builder.AddAttribute(2, ScopeAttribute);
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one div: a large icon in a span, then a paragraph holding the resource text, the
    /// button and the optional trailing text.
    /// </summary>
    private void AddCheckLine(RenderTreeBuilder builder, int sequence, Icons icon, IconStyle iconStyle,
        string textKey, string ctaTextKey, EventCallback onClick, string? trailingTextKey = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "check-line");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "span");
        builder.AddAttribute(4, ScopeAttribute);
        builder.OpenComponent<IconComponent>(5);
        builder.AddAttribute(6, "Icon", icon);
        builder.AddAttribute(7, "IconStyle", iconStyle);
        builder.AddAttribute(8, "Size", IconSize.Large);
        builder.AddAttribute(9, "class", "no-cursor");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(10, "\n                ");
        builder.OpenElement(11, "p");
        builder.AddAttribute(12, ScopeAttribute);
        // The resource text is wrapped in MarkupString, so any HTML it contains is rendered as
        // markup.
        builder.AddContent(13, new MarkupString(Loc[textKey].Value));
        builder.AddMarkupContent(14, "\n                    ");
        builder.OpenComponent<CallToAction>(15);
        builder.AddAttribute(16, "CtaText", Loc[ctaTextKey].Value);
        builder.AddAttribute(17, "CtaType", CtaType.Secondary);
        builder.AddAttribute(18, "Reversed", true);
        builder.AddAttribute(19, "OnClick", onClick);
        builder.CloseComponent();
        // When trailingTextKey is null, sequences 20 and 21 are never emitted.
        if (trailingTextKey != null)
        {
            builder.AddMarkupContent(20, "\n                    ");
            builder.AddContent(21, new MarkupString(Loc[trailingTextKey].Value));
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits one list item with a raw-markup paragraph and the numbered illustration whose file
    /// name comes from imageNumber.
    /// </summary>
    private void AddInstruction(RenderTreeBuilder builder, int sequence, string textKey, int imageNumber)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, ScopeAttribute);
        builder.OpenElement(2, "p");
        builder.AddAttribute(3, ScopeAttribute);
        builder.AddContent(4, new MarkupString(Loc[textKey].Value));
        builder.CloseElement();
        builder.AddMarkupContent(5, $"\n                    <img src=\"/images/jedeclare-info-{imageNumber}.png\" b-c3p3rdh45d>");
        builder.CloseElement();
        builder.CloseRegion();
    }
}
