/*
 * Renders a right-hand panel of tutorial links: a localized title, then call-to-action links whose
 * click handlers each await one TutorialLauncher method. The personal-information link is shown
 * whenever the panel renders, while the billing group and the console link each sit inside an
 * AuthorizeView and appear only when their named policy succeeds. The tree is built by hand with
 * RenderTreeBuilder, and the nested fragments continue the parent's literal sequence numbering.
 */
using Discovery.Client.Components.Tutorials;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.RightPanels
{
    public class TutorialMenu : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component opens, and typed
        /// literally into the spacer markup string, so any style rule selecting on this attribute
        /// reaches all of them; changing it means changing both places.
        /// </summary>
        private const string CssScope = "b-f7tzb06lt3";

        [Inject] private IStringLocalizer<TutorialMenu> Loc { get; set; } = default!;
        /// <summary>
        /// Supplies the three tutorial entry points; each click handler below awaits exactly one of
        /// its methods.
        /// </summary>
        [Inject] private TutorialLauncher TutorialLauncher { get; set; } = default!;


        /// <summary>
        /// Bound through EventCallback.Factory.Create with this component as receiver, so Blazor
        /// re-renders the menu once the returned task completes; exceptions from the launcher are
        /// not caught here.
        /// </summary>
        private async Task OnPersonalInformation_UsersClick()
        {
            await TutorialLauncher.PersonalInformationTutorial();
        }
        /// <summary>
        /// Reached only through the Bill_Address link, which exists only when BillInformationPolicy
        /// succeeds.
        /// </summary>
        private async Task OnBill_AddressClick()
        {
            await TutorialLauncher.BillTutorial();
        }
        /// <summary>
        /// Reached only when CheckTiersCanAccessSaasConsole succeeds, since its link is rendered
        /// nowhere else.
        /// </summary>
        private async Task OnConsole_Click()
        {
            await TutorialLauncher.ConsoleTutorial();
        }

        /// <summary>
        /// Sequence numbers 0 through 71 are literals that Blazor's diff uses to match frames
        /// between renders; keep them constant and unique instead of computing them, or updates may
        /// mismatch elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "right-panel tutorial-menu");
            builder.AddAttribute(2, CssScope);
            // Raw markup is emitted verbatim, so the scope attribute has to be written into the
            // string by hand rather than added with AddAttribute.
            builder.AddMarkupContent(3, "<div class=\"null-spacer\" b-f7tzb06lt3></div>\n    ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "right-panel-ctn");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "right-panel-header");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, Loc["Title"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n        ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "right-panel-content");
            builder.AddAttribute(16, CssScope);

            // Not wrapped in an AuthorizeView, so this link appears for anyone who sees the panel;
            // its id gives it a stable DOM identifier.
            builder.OpenComponent<CallToAction>(17);
            builder.AddAttribute(18, "CtaIcon", (Icons?)Icons.Users);
            builder.AddAttribute(19, "CtaType", CtaType.Link);
            builder.AddAttribute(20, "CtaText", Loc["PersonalInformations_Users"].Value);
            builder.AddAttribute(21, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(22, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(23, "CtaIconColor", (IconStyle?)IconStyle.Primary);
            builder.AddAttribute(24, "CtaIconSize", IconSize.Large);
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, OnPersonalInformation_UsersClick));
            builder.AddAttribute(26, "id", "RightPanels_TutorialMenu_PersonalInformations_Users");
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\n            ");

            // AuthorizeView checks BillInformationPolicy against the current authentication state
            // and renders the Authorized fragment only on success; with no NotAuthorized content
            // given, failing users get nothing for this section.
            builder.OpenComponent<AuthorizeView>(28);
            builder.AddAttribute(29, "Policy", "BillInformationPolicy");
            builder.AddAttribute(30, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                // The group is passed Collapsed true, and its header link carries no click
                // handler, so only the Bill_Address link inside starts a tutorial.
                authorizedBuilder.OpenComponent<Collapsible>(31);
                authorizedBuilder.AddAttribute(32, "Collapsed", true);
                authorizedBuilder.AddAttribute(33, "Underlined", false);
                authorizedBuilder.AddAttribute(34, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<CallToAction>(35);
                    headerBuilder.AddAttribute(36, "CtaIcon", (Icons?)Icons.Bill);
                    headerBuilder.AddAttribute(37, "CtaType", CtaType.Link);
                    headerBuilder.AddAttribute(38, "CtaText", Loc["BillInformations"].Value);
                    headerBuilder.AddAttribute(39, "CtaSize", CtaSize.Medium);
                    headerBuilder.AddAttribute(40, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
                    headerBuilder.AddAttribute(41, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                    headerBuilder.AddAttribute(42, "CtaIconSize", IconSize.Large);
                    headerBuilder.CloseComponent();
                }));
                authorizedBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(44, "div");
                    contentBuilder.AddAttribute(45, "class", "sub-menu");
                    contentBuilder.AddAttribute(46, CssScope);

                    contentBuilder.OpenComponent<CallToAction>(47);
                    contentBuilder.AddAttribute(48, "CtaType", CtaType.Link);
                    contentBuilder.AddAttribute(49, "CtaText", Loc["Bill_Address"].Value);
                    contentBuilder.AddAttribute(50, "CtaSize", CtaSize.Medium);
                    contentBuilder.AddAttribute(51, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
                    contentBuilder.AddAttribute(52, "OnClick", EventCallback.Factory.Create(this, OnBill_AddressClick));
                    contentBuilder.AddAttribute(53, "id", "RightPanels_TutorialMenu_Bill_Address");
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(54, "\n                                ");

                    // Plain localized text in a div classed disabled, with no handler, so it
                    // starts nothing.
                    contentBuilder.OpenElement(55, "div");
                    contentBuilder.AddAttribute(56, "class", "disabled");
                    contentBuilder.AddAttribute(57, CssScope);
                    contentBuilder.AddContent(58, Loc["Credits_Disabled"].Value);
                    contentBuilder.CloseElement();

                    contentBuilder.CloseElement();
                }));
                authorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(59, "\n            ");

            // Same pattern as the billing section, gated by CheckTiersCanAccessSaasConsole, with a
            // single link instead of a collapsible group.
            builder.OpenComponent<AuthorizeView>(60);
            builder.AddAttribute(61, "Policy", "CheckTiersCanAccessSaasConsole");
            builder.AddAttribute(62, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<CallToAction>(63);
                authorizedBuilder.AddAttribute(64, "CtaIcon", (Icons?)Icons.Console);
                authorizedBuilder.AddAttribute(65, "CtaType", CtaType.Link);
                authorizedBuilder.AddAttribute(66, "CtaText", Loc["Console"].Value);
                authorizedBuilder.AddAttribute(67, "CtaSize", CtaSize.Medium);
                authorizedBuilder.AddAttribute(68, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
                authorizedBuilder.AddAttribute(69, "CtaIconColor", (IconStyle?)IconStyle.Primary);
                authorizedBuilder.AddAttribute(70, "CtaIconSize", IconSize.Large);
                authorizedBuilder.AddAttribute(71, "OnClick", EventCallback.Factory.Create(this, OnConsole_Click));
                authorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Closes the content div, the container div and the outer panel div, innermost first;
            // each OpenElement needs its CloseElement in this order or the frame tree is
            // malformed.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
