/*
 * Renders the software downloads page by writing its render tree by hand, with every value read
 * from ViewModel: an optional block for the latest download, a title, a filter panel, column
 * headings, versions grouped by year in collapsible sections, and a show more/less toggle. The
 * filter inputs are bound to named entries of _filterContext, and their events call handler
 * methods on the component. AddIconTooltip draws the download and news icons for both the latest
 * block and each version row. Anything past the first year group or the first three versions
 * carries ShowMoreVersionClass, and the toggle writes ShowMoreVersion back to the view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Discovery.Client.Components;
using Discovery.Client.Components.DataGridSlider;
using Discovery.Client.Components.Inputs;
using Ebp.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BlazorComponents = Ebp.Blazor.Components;

namespace Discovery.Client.Pages
{
    public partial class DownloadSoftware
    {
        /// <summary>
        /// Builds the page markup from the current ViewModel on each render. Sequence numbers are
        /// fixed per source position so Blazor's diff can match frames between renders, and loops
        /// reuse the same numbers on every iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The event lambdas below capture this local, so the toggle at the end writes to
            // whichever view model instance was current when this render ran.
            var context = ViewModel;

            // When there is no latest entry, the latest-download block is skipped entirely.
            // Otherwise its eight opened elements are closed again in reverse order before the
            // block ends.
            if (context.LastDownloadSoftware != null)
            {
                builder.OpenElement(0, "section");
                builder.AddAttribute(1, "class", "section section--discovery");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "section__box");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "last-download-software");
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "last-download-software__flex");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "sub-cell top-cell");
                builder.AddContent(10, context.LastDownloadSoftware.SoftwareLabel);
                builder.CloseElement();

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "sub-cell top-cell");
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "version");
                builder.AddContent(15, context.LastDownloadSoftware.ArticleVersion);
                builder.CloseElement();
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "version-row");
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "version-date");
                builder.AddContent(20, "(");
                // Format "dd/MM/yyyy" gives a zero-padded day, then the month, then a four-digit
                // year. The '/' is replaced by the current culture's date separator.
                builder.AddContent(21, context.LastDownloadSoftware.ArticleReleaseDate.ToString("dd/MM/yyyy"));
                builder.AddContent(22, ")");
                builder.CloseElement();
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "version-row-icons");
                AddIconTooltip(builder, 25, Icons.Download, async () => await GoDownload(context.LastDownloadSoftware), (string)Loc["Download"]);
                // The news icon appears only when ReadmeUrl is non-empty. Using sequence 26,
                // distinct from the download icon's 25, lets the diff tell the two icons apart.
                if (!string.IsNullOrEmpty(context.LastDownloadSoftware.ReadmeUrl))
                {
                    AddIconTooltip(builder, 26, Icons.Document, async () => await GoRedmine(context.LastDownloadSoftware), (string)Loc["ViewNews"]);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Closes span 6, div 4, div 2 and section 0, in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The main section opens here and stays open until the final CloseElement. The intro
            // box below is closed straight away, while the second box holds the filter, headings,
            // year groups and toggle.
            builder.OpenElement(30, "section");
            builder.AddAttribute(31, "class", "section section--discovery");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "section__box");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "section__intro");
            builder.OpenElement(36, "h1");
            builder.AddAttribute(37, "class", "section__title");
            builder.AddContent(38, (string)Loc["DownloadsInfos"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "section__box");

            // The filter panel is a DataGridSlider without pagination that contains a
            // DataGridFilter. Its Apply and Clean callbacks are created with this as receiver, so
            // the component re-renders after FilterDownloadSoftware or CleanFilterDownloadSoftware
            // runs.
            builder.OpenComponent<DataGridSlider>(42);
            builder.AddAttribute(43, "NoPagination", true);
            builder.AddAttribute(44, "IsVisible", true);
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(sliderBuilder =>
            {
                sliderBuilder.OpenComponent<DataGridFilter>(46);
                sliderBuilder.AddAttribute(47, "OnApply", EventCallback.Factory.Create(this, () => FilterDownloadSoftware()));
                sliderBuilder.AddAttribute(48, "OnClean", EventCallback.Factory.Create(this, () => CleanFilterDownloadSoftware()));
                sliderBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(filterBuilder =>
                {
                    filterBuilder.OpenElement(50, "div");
                    filterBuilder.AddAttribute(51, "class", "form-field form-field--dropdown");
                    // This text field is bound to the "DownloadSoftwareFiltre" entry of
                    // _filterContext. Typing calls OnRefreshDropDownList, and a committed change
                    // calls OnSelectDownloadSoftwareFiltre.
                    filterBuilder.OpenComponent<DiscoveryInputText>(52);
                    filterBuilder.AddAttribute(53, "UseEditForm", false);
                    filterBuilder.AddAttribute(54, "Label", (string)Loc["VersionFilter"]);
                    filterBuilder.AddAttribute(55, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, (value) => OnRefreshDropDownList(value)));
                    filterBuilder.AddAttribute(56, "Value", _filterContext.CreateValue<string>("DownloadSoftwareFiltre", null));
                    filterBuilder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("DownloadSoftwareFiltre", null)));
                    filterBuilder.AddAttribute(58, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, (value) => OnSelectDownloadSoftwareFiltre(value)));
                    filterBuilder.CloseComponent();
                    filterBuilder.CloseElement();

                    filterBuilder.OpenElement(60, "div");
                    filterBuilder.AddAttribute(61, "class", "form-field form-field--dropdown");
                    // This field follows the same pattern with the "SoftwareLabel" entry,
                    // forwarding to OnRefreshSoftwareLabelDropDownList and OnSelectSoftwareLabel.
                    filterBuilder.OpenComponent<DiscoveryInputText>(62);
                    filterBuilder.AddAttribute(63, "UseEditForm", false);
                    filterBuilder.AddAttribute(64, "Label", (string)Loc["DesignationFilter"]);
                    filterBuilder.AddAttribute(65, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, (value) => OnRefreshSoftwareLabelDropDownList(value)));
                    filterBuilder.AddAttribute(66, "Value", _filterContext.CreateValue<string>("SoftwareLabel", null));
                    filterBuilder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("SoftwareLabel", null)));
                    filterBuilder.AddAttribute(68, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, (value) => OnSelectSoftwareLabel(value)));
                    filterBuilder.CloseComponent();
                    filterBuilder.CloseElement();

                    filterBuilder.OpenElement(70, "div");
                    filterBuilder.AddAttribute(71, "class", "form-field form-field--dropdown");
                    // The technology dropdown lists TechnologieDictionary and binds to the
                    // "Technologie" entry in the same way. Its OnChange forwards to
                    // OnSelectTechnologie.
                    filterBuilder.OpenComponent<DiscoveryInputSelect>(72);
                    filterBuilder.AddAttribute(73, "placeholder", (string)Loc["TechnologiePlaceHolder"]);
                    filterBuilder.AddAttribute(74, "Data", TechnologieDictionary);
                    filterBuilder.AddAttribute(75, "Value", _filterContext.CreateValue<string>("Technologie", null));
                    filterBuilder.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("Technologie", null)));
                    filterBuilder.AddAttribute(77, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, (value) => OnSelectTechnologie(value)));
                    filterBuilder.AddAttribute(78, "focusClass", "list-selected-focus");
                    filterBuilder.CloseComponent();
                    filterBuilder.CloseElement();
                }));
                sliderBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Column headings: the second shows the Version label followed by the release-date
            // label in parentheses.
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "colonnes-list");
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "sub-cell");
            builder.OpenElement(84, "span");
            builder.AddAttribute(85, "class", "bloc-col__cell__heading");
            builder.AddContent(86, (string)Loc["Title"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "sub-cell");
            builder.OpenElement(89, "span");
            builder.AddAttribute(90, "class", "bloc-col__cell__heading");
            builder.AddContent(91, (string)Loc["Version"]);
            builder.AddContent(92, " (");
            builder.AddContent(93, (string)Loc["ReleaseDate"]);
            builder.AddContent(94, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "sub-cell");
            builder.OpenElement(102, "p");
            // Renders one Collapsible per year group, in the enumeration order of
            // DownloadSoftwareByYear.
            foreach (var downloadSoftwareByYear in context.DownloadSoftwareByYear)
            {
                // Only the group whose key equals the first group's key starts expanded and
                // without ShowMoreVersionClass. For example, with three groups, the first starts
                // open and the other two start collapsed and carry the class. The loop body runs
                // only when a group exists, so FirstOrDefault always yields a real entry here.
                var isFirstYear = context.DownloadSoftwareByYear.FirstOrDefault().Key.Equals(downloadSoftwareByYear.Key);
                builder.OpenComponent<Collapsible>(103);
                builder.AddAttribute(104, "Collapsed", !isFirstYear);
                builder.AddAttribute(105, "Underlined", false);
                builder.AddAttribute(106, "HeaderHoverActive", true);
                builder.AddAttribute(107, "class", !isFirstYear ? context.ShowMoreVersionClass : string.Empty);
                builder.AddAttribute(108, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(109, downloadSoftwareByYear.Key);
                }));
                // Each iteration gets a fresh foreach variable, so every fragment keeps its own
                // year group even though it runs later, when the Collapsible renders.
                builder.AddAttribute(110, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    foreach (var version in downloadSoftwareByYear.Value)
                    {
                        contentBuilder.OpenElement(111, "div");
                        // A row keeps the empty class only if it is among the first three items of
                        // DownloadSoftware. The count guard keeps GetRange inside the list: with 2
                        // items it takes GetRange(0, 2) rather than failing on (0, 3). With 5
                        // items, items 4 and 5 get ShowMoreVersionClass whichever year group they
                        // fall in. Contains compares using the item type's equality.
                        contentBuilder.AddAttribute(112, "class", !context.DownloadSoftware.GetRange(0, context.DownloadSoftware.Count() < 3 ? context.DownloadSoftware.Count() : 3).Contains(version) ? context.ShowMoreVersionClass : string.Empty);
                        contentBuilder.OpenElement(113, "span");
                        contentBuilder.AddAttribute(114, "class", "version-row");
                        contentBuilder.OpenElement(115, "span");
                        contentBuilder.AddAttribute(116, "class", "version-row-text");
                        contentBuilder.OpenElement(117, "span");
                        contentBuilder.AddAttribute(118, "class", "version");
                        contentBuilder.AddContent(119, version.ArticleVersion);
                        contentBuilder.CloseElement();
                        contentBuilder.OpenElement(120, "span");
                        contentBuilder.AddAttribute(121, "class", "version-date");
                        contentBuilder.AddContent(122, " (");
                        contentBuilder.AddContent(123, version.ArticleReleaseDate.ToString("dd/MM/yyyy"));
                        contentBuilder.AddContent(124, ")");
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                        contentBuilder.OpenElement(125, "span");
                        contentBuilder.AddAttribute(126, "class", "version-row-icons");
                        // Per-row icons reuse sequences 127 and 128. The lambdas capture this
                        // iteration's version, so each icon acts on its own row.
                        AddIconTooltip(contentBuilder, 127, Icons.Download, async () => await GoDownload(version), (string)Loc["Download"]);
                        if (!string.IsNullOrEmpty(version.ReadmeUrl))
                        {
                            AddIconTooltip(contentBuilder, 128, Icons.Document, async () => await GoRedmine(version), (string)Loc["ViewNews"]);
                        }
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
            // Closes the p that wraps all the year groups.
            builder.CloseElement();

            // The toggle appears only when something can be hidden: more than three versions, or
            // more than one year group. Four versions in one year shows it; two versions in one
            // year does not.
            if (context.DownloadSoftware.Count() > 3 || context.DownloadSoftwareByYear.Count() > 1)
            {
                builder.OpenComponent<BlazorComponents.CallToAction.CallToAction>(130);
                builder.AddAttribute(131, "ArrowCta", true);
                builder.AddAttribute(132, "CtaType", BlazorComponents.CallToAction.CtaType.Arrow);
                // The label and arrow state follow ShowMoreVersion. DisplayArrowChanged writes the
                // new value back to the view model, so the next render swaps the label.
                builder.AddAttribute(133, "CtaText", context.ShowMoreVersion ? (string)Loc["ShowLess"] : (string)Loc["ShowMore"]);
                builder.AddAttribute(134, "CtaArrowColor", BlazorComponents.Icon.IconStyle.Primary);
                builder.AddAttribute(135, "CtaSize", BlazorComponents.CallToAction.CtaSize.Medium);
                builder.AddAttribute(136, "AllowBlur", false);
                builder.AddAttribute(137, "DisplayArrow", context.ShowMoreVersion);
                builder.AddAttribute(138, "DisplayArrowChanged", EventCallback.Factory.Create<bool>(this, (value) => context.ShowMoreVersion = value));
                builder.CloseComponent();
            }
            // Closes div 100, then the second box (40) and the main section (30).
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws a clickable icon wrapped in a Tooltip whose ContainerId is DataGridId, with the
        /// given text as tooltip content.
        /// </summary>
        private void AddIconTooltip(RenderTreeBuilder builder, int sequence, Icons icon, Func<Task> onClick, string content)
        {
            // The region scopes the inner sequence numbers 0 to 7. Each caller therefore needs
            // only one outer sequence per icon, and the inner numbers can repeat on every call.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BlazorComponents.Tooltip>(0);
            builder.AddAttribute(1, "ContainerId", DataGridId);
            // The bool passed to the anchor template is ignored, so the anchor is always the icon.
            builder.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => anchorBuilder =>
            {
                anchorBuilder.OpenComponent<IconComponent>(3);
                anchorBuilder.AddAttribute(4, "Icon", icon);
                // Wrapping onClick with this as receiver makes the page re-render once the
                // returned task completes.
                anchorBuilder.AddAttribute(5, "OnClick", EventCallback.Factory.Create(this, onClick));
                anchorBuilder.CloseComponent();
            }));
            builder.AddAttribute(6, "TooltipContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(7, content);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
