/*
 * Renders a help card for a software product: a heading, a fixed getting-started link and, when
 * one exists for the product, a knowledge-base link. During initialization the component uses
 * reflection to find a private constant named KnowledgeDatabaseLink, an underscore and the product
 * code from Model, then stores that constant's value. BuildRenderTree builds the markup by hand
 * and adds the second link only when the stored value is non-empty.
 */
using Discovery.BusinessLogic.Models;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.SoftwareDetail;

public partial class SoftwareHelpCard : ComponentBase
{
    /// <summary>
    /// Must be set by the parent before initialization, because its ArticleProduit value selects
    /// the knowledge-base link. A null Model throws during that lookup.
    /// </summary>
    [Parameter] public SoftwaresAndServicesModel Model { get; set; } = null!;

    [Inject] private IStringLocalizer<SoftwareHelpCard> Loc { get; set; } = null!;

    /// <summary>
    /// Empty when no constant matches the product code, which hides the second link row. It is set
    /// once at initialization, so a later change to Model does not update it.
    /// </summary>
    private string KnowledgeDatabaseLink { get; set; } = null!;

    #region LINKS

    /// <summary>
    /// Each constant here is reached only through its name at runtime. A new product therefore
    /// needs a private const named KnowledgeDatabaseLink_ followed by its exact code. Several codes
    /// share the same target.
    /// </summary>
    private const string KnowledgeDatabaseLink_36 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_66 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_65 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_15 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_55 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_63 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";
    private const string KnowledgeDatabaseLink_33 = "https://help.software-vendor.example/hc/fr/categories/360000072885-Comptabilit%C3%A9-Fiscalit%C3%A9";

    private const string KnowledgeDatabaseLink_29 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    private const string KnowledgeDatabaseLink_19 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    private const string KnowledgeDatabaseLink_28 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    private const string KnowledgeDatabaseLink_37 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    private const string KnowledgeDatabaseLink_32 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    private const string KnowledgeDatabaseLink_08 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";

    private const string KnowledgeDatabaseLink_25 = "https://help.software-vendor.example/hc/fr/categories/360000072409-Paie";

    private const string KnowledgeDatabaseLink_39 = "https://help.software-vendor.example/hc/fr/categories/360000009918-B%C3%A2timent";
    private const string KnowledgeDatabaseLink_69 = "https://help.software-vendor.example/hc/fr/categories/360000009918-B%C3%A2timent";
    
    private const string KnowledgeDatabaseLink_57 = "https://help.software-vendor.example/hc/fr/categories/4757123433117-Automobile";

    private const string KnowledgeDatabaseLink_24 = "https://help.software-vendor.example/hc/fr/categories/360000016758-Horizon";

    private const string KnowledgeDatabaseLink_96 = "https://help.software-vendor.example/hc/fr/sections/360000012378-Compta-Mac";
    
    private const string KnowledgeDatabaseLink_97 = "https://help.software-vendor.example/hc/fr/categories/360000072389-Gestion-Commerciale";
    #endregion LINKS

    protected override async Task OnInitializedAsync()
    {
        // Const fields are static literal fields, so the Static and NonPublic search returns them.
        // The auto-property's backing field is an instance field and never matches. The name
        // comparison is exact: a code of 36 yields KnowledgeDatabaseLink_36 and its value, while
        // an unknown code yields null, which the as and ?? chain turns into an empty string.
        KnowledgeDatabaseLink = GetType()
            .GetFields(
                System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.NonPublic)
            .FirstOrDefault(w => w.Name == nameof(KnowledgeDatabaseLink) + "_" + Model.ArticleProduit)
            ?.GetValue(this) as string ?? string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can diff frames. The conditional
        // block keeps its own range, 18 to 30, whether or not it is emitted.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "help-card");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "title");
        builder.AddContent(4, Loc["DownloadHelpTitle"].Value);
        builder.CloseElement();

        // This row is always present: a link icon and a small tertiary link that opens the general
        // getting-started page in a new tab.
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "picto-link");
        builder.OpenComponent<IconComponent>(7);
        builder.AddAttribute(8, "Icon", Icons.Link);
        builder.AddAttribute(9, "Size", IconSize.Medium);
        builder.AddAttribute(10, "DisabledHoverStyle", true);
        builder.CloseComponent();
        builder.OpenComponent<CallToAction>(11);
        builder.AddAttribute(12, "CtaType", CtaType.Link);
        builder.AddAttribute(13, "CtaSize", CtaSize.Small);
        builder.AddAttribute(14, "CtaStyle", (CtaStyle?)CtaStyle.Tertiary);
        builder.AddAttribute(15, "CtaText", Loc["FirstStep"].Value);
        builder.AddAttribute(16, "target", "_blank");
        builder.AddAttribute(17, "href", "https://help.software-vendor.example/hc/fr/categories/360000072965-Premiers-pas-avec-votre-solution");
        builder.CloseComponent();
        builder.CloseElement();

        // Rendered only when the reflection lookup found a constant; otherwise the card shows just
        // the title and the first row.
        if (!string.IsNullOrEmpty(KnowledgeDatabaseLink))
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "picto-link");
            builder.OpenComponent<IconComponent>(20);
            builder.AddAttribute(21, "Icon", Icons.Link);
            builder.AddAttribute(22, "Size", IconSize.Medium);
            builder.AddAttribute(23, "DisabledHoverStyle", true);
            builder.CloseComponent();
            builder.OpenComponent<CallToAction>(24);
            builder.AddAttribute(25, "CtaType", CtaType.Link);
            builder.AddAttribute(26, "CtaSize", CtaSize.Small);
            builder.AddAttribute(27, "CtaStyle", (CtaStyle?)CtaStyle.Tertiary);
            builder.AddAttribute(28, "CtaText", Loc["KnowledgeDatabaseLabel"].Value);
            builder.AddAttribute(29, "target", "_blank");
            builder.AddAttribute(30, "href", KnowledgeDatabaseLink);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Closes the outer help-card div. Each Open call above has a matching Close in reverse
        // order.
        builder.CloseElement();
    }
}
