/*
 * Builds the columns of the software download grid and the fragments they use.
 * BuildColumnsTemplate declares six columns in order; each filterable one gets a filter fragment
 * that keeps its typed or chosen value in _filterContext under a property name and passes that
 * same name to OnDataGridValueChangedWithFilterContext to refilter. Row templates read the
 * SoftwareModel directly, and the version cells open files through DownloadFile from icons wrapped
 * in Tooltip components placed in the DataGridId container. The older-versions cell groups
 * releases by year and keeps its show-more state on each row's model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Discovery.BusinessLogic.Models;
using Privivan.Blazor.Components;
using Discovery.Dto;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.BusinessLogic.Extensions;
using Discovery.Client.Components;
using Privivan.Blazor.Components.Icon;
using Discovery.Client.Shared;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Pages
{
    /// <summary>
    /// Page Telechargements de logiciels.
    /// </summary>
    public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage
    {
        #region Datagrid columns

        /// <summary>
        /// Builds the name filter cell; both the input and the change callback filter on
        /// SoftwareLabel, so the grid refilters on each keystroke as well as when the field loses
        /// focus.
        /// </summary>
        private RenderFragment NameFilter(DataGridColumn<SoftwareModel> filterContext)
        {
            // The fragment is built whenever the grid draws the header; filterContext is the
            // column passed in, and both callbacks capture it.
            return __builder3 =>
            {
                // Sequence numbers only need to stay constant within this fragment; they do not
                // clash with those in BuildColumnsTemplate.
                __builder3.OpenComponent<DiscoveryInputText>(66);
                __builder3.AddAttribute(67, "UseEditForm", false);
                // The label is looked up on each render, so it follows the current culture.
                __builder3.AddAttribute(68, "Label", (string)((IStringLocalizer)Loc)["DesignationFilter"]);
                __builder3.AddAttribute<ChangeEventArgs>(69, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.SoftwareLabel));
                    }));
                // The value and its change callback share the SoftwareLabel key in _filterContext,
                // which keeps the typed text across re-renders of the header; the key must match
                // the one passed to the filter call.
                __builder3.AddAttribute(70, "Value", (string)this._filterContext.CreateValue<string>("SoftwareLabel", null));
                __builder3.AddAttribute<string>(71, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("SoftwareLabel", null)));
                __builder3.AddAttribute<ChangeEventArgs>(72, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.SoftwareLabel));
                    }));
                __builder3.CloseComponent();
            };
        }

        /// <summary>
        /// Builds the technology drop-down whose entries come from TechnologieDictionary; its value
        /// is stored under the Technologie key.
        /// </summary>
        private RenderFragment TechnologyFilter(DataGridColumn<SoftwareModel> filterContext)
        {
            // This drop-down has no input callback, so filtering happens only on OnChange, once
            // per selection.
            return __builder3 =>
            {
                __builder3.OpenComponent<DiscoveryInputSelect>(87);
                __builder3.AddAttribute(88, "placeholder", (string)((IStringLocalizer)Loc)["TechnologiePlaceHolder"]);
                // The entries come from TechnologieDictionary as a read-only dictionary; this
                // fragment neither adds to nor sorts them.
                __builder3.AddAttribute(89, "Data", (IReadOnlyDictionary<string, string>)TechnologieDictionary);
                // The Technologie key ties the chosen value to _filterContext, so the selection
                // stays shown when the header re-renders.
                __builder3.AddAttribute(90, "Value", (string)this._filterContext.CreateValue<string>("Technologie", null));
                __builder3.AddAttribute<string>(91, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("Technologie", null)));
                __builder3.AddAttribute<ChangeEventArgs>(92, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        // The filter name comes from nameof(SoftwareModel.Technologie), which
                        // equals the Technologie literal used for the stored value; renaming the
                        // property changes only the nameof side.
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.Technologie));
                    }));
                __builder3.AddAttribute(93, "focusClass", "list-selected-focus");
                __builder3.CloseComponent();
            };
        }

        /// <summary>
        /// Shows the localized technology of a grid row; an empty or null Technologie falls back to
        /// the AUT resource instead of looking up an empty key.
        /// </summary>
        private RenderFragment TechnologyTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
                __builder3.OpenElement(95, "div");
                __builder3.AddAttribute(96, "class", "sub-cell top-cell");
                // The b-ydv5h6sswl attribute is what this component's isolated CSS rules match;
                // the divs built in BuildColumnsTemplate and VersionsByYearTemplate do not carry
                // it.
                __builder3.AddAttribute(97, "b-ydv5h6sswl");
                // The technology code itself is the resource key, so every code that can reach
                // this page needs an entry in the localizer or the raw key is displayed.
                __builder3.AddContent(98, (string)(string.IsNullOrEmpty(context.Technologie) ? ((IStringLocalizer)Loc)["AUT"] : ((IStringLocalizer)Loc)[context.Technologie]));
                __builder3.CloseElement();
            };
        }

        /// <summary>
        /// Card layout variant of the technology cell, with the same AUT fallback but no wrapping
        /// div.
        /// </summary>
        private RenderFragment TechnologyCardTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
                // Serves as the technology column's tooltip text, so it gives bare text with no
                // element around it.
                __builder3.AddContent(100, (string)(string.IsNullOrEmpty(context.Technologie) ? ((IStringLocalizer)Loc)["AUT"] : ((IStringLocalizer)Loc)[context.Technologie]));
            };
        }

        /// <summary>
        /// Builds the type drop-down; it filters on IsAddonAsString, the text form of IsAddon, so
        /// the keys of TypeDictionary must match that text.
        /// </summary>
        private RenderFragment TypeFilter(DataGridColumn<SoftwareModel> filterContext)
        {
            return __builder3 =>
            {
                // Like the technology filter, this one filters on OnChange only, once per
                // selection.
                __builder3.OpenComponent<DiscoveryInputSelect>(109);
                __builder3.AddAttribute(110, "placeholder", (string)((IStringLocalizer)Loc)["TypePlaceHolder"]);
                __builder3.AddAttribute(111, "Data", (IReadOnlyDictionary<string, string>)TypeDictionary);
                // Stored under the IsAddonAsString literal, which matches
                // nameof(SoftwareModel.IsAddonAsString) in the filter call below.
                __builder3.AddAttribute(112, "Value", (string)this._filterContext.CreateValue<string>("IsAddonAsString", null));
                __builder3.AddAttribute<string>(113, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("IsAddonAsString", null)));
                __builder3.AddAttribute<ChangeEventArgs>(114, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.IsAddonAsString));
                    }));
                __builder3.AddAttribute(115, "focusClass", "list-selected-focus");
                __builder3.CloseComponent();
            };
        }

        /// <summary>
        /// Shows "Addon" or "Software" from the localizer depending on IsAddon.
        /// </summary>
        private RenderFragment TypeTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
                __builder3.OpenElement(117, "div");
                __builder3.AddAttribute(118, "class", "sub-cell top-cell");
                __builder3.AddAttribute(119, "b-ydv5h6sswl");
                __builder3.AddContent(120, (string)(context.IsAddon ? ((IStringLocalizer)Loc)["Addon"] : ((IStringLocalizer)Loc)["Software"]));
                __builder3.CloseElement();
            };
        }

        /// <summary>
        /// Card layout variant of the type cell, reading the localized string's Value directly.
        /// </summary>
        private RenderFragment TypeCardTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
                // LocalizedString converts to its Value implicitly, so reading .Value here gives
                // the same text as the cast in TypeTemplate.
                __builder3.AddContent(122, (string)(context.IsAddon ? ((IStringLocalizer)Loc)["Addon"]!.Value : ((IStringLocalizer)Loc)["Software"]!.Value));
            };
        }

        /// <summary>
        /// Version filter for the latest-download column; the text typed is matched against
        /// LastDownloadSoftwareFiltre.
        /// </summary>
        private RenderFragment DownloadFilter(DataGridColumn<SoftwareModel> filterContext)
        {
            return __builder3 =>
            {
                __builder3.OpenComponent<DiscoveryInputText>(132);
                __builder3.AddAttribute(133, "UseEditForm", false);
                __builder3.AddAttribute(134, "Label", (string)((IStringLocalizer)Loc)["VersionFilter"]);
                __builder3.AddAttribute<ChangeEventArgs>(135, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        // Each keystroke refilters on LastDownloadSoftwareFiltre, which the
                        // Version column also uses as its property, with a StartsWith condition.
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.LastDownloadSoftwareFiltre));
                    }));
                __builder3.AddAttribute(136, "Value", (string)this._filterContext.CreateValue<string>("LastDownloadSoftwareFiltre", null));
                __builder3.AddAttribute<string>(137, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("LastDownloadSoftwareFiltre", null)));
                __builder3.AddAttribute<ChangeEventArgs>(138, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        // The change callback, the input callback and the bound value all use
                        // LastDownloadSoftwareFiltre, so typing and committing the same text go
                        // through the same property name.
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.LastDownloadSoftwareFiltre));
                    }));
                __builder3.CloseComponent();
            };
        }

        /// <summary>
        /// Latest-version cell: the version number, the release date in brackets, a download icon
        /// and, when there is one, a release-notes icon, each icon in its own Tooltip.
        /// </summary>
        private RenderFragment DownloadTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
                // The outer div, the version-row span and the icons span are closed in reverse
                // order at the end, after the optional readme tooltip.
                __builder3.OpenElement(140, "div");
                __builder3.AddAttribute(141, "class", "sub-cell top-cell");
                __builder3.AddAttribute(142, "b-ydv5h6sswl");
                __builder3.OpenElement(143, "span");
                __builder3.AddAttribute(144, "class", "version");
                __builder3.AddAttribute(145, "b-ydv5h6sswl");
                // LastDownloadSoftware is read without a null test here and below, so every row
                // handed to the grid must carry a latest version or rendering the row throws.
                __builder3.AddContent(146, context.LastDownloadSoftware.ArticleVersion);
                __builder3.CloseElement();
                // These markup strings put line breaks and spaces between the spans; in normal
                // inline layout they show as a single space between the version and the date.
                __builder3.AddMarkupContent(147, "\n                            ");
                __builder3.OpenElement(148, "span");
                __builder3.AddAttribute(149, "class", "version-row");
                __builder3.AddAttribute(150, "b-ydv5h6sswl");
                __builder3.OpenElement(151, "span");
                __builder3.AddAttribute(152, "class", "version-date");
                __builder3.AddAttribute(153, "b-ydv5h6sswl");
                __builder3.AddMarkupContent(154, "\n                                    (");
                // The release date is always shown day first with slashes, whatever the current
                // culture, because the format string is fixed: a date of 7 March 2023 reads
                // "(07/03/2023)".
                __builder3.AddContent(155, context.LastDownloadSoftware.ArticleReleaseDate.ToString("dd/MM/yyyy"));
                __builder3.AddMarkupContent(156, ")\n                                ");
                __builder3.CloseElement();
                __builder3.AddMarkupContent(157, "\n                                ");
                __builder3.OpenElement(158, "span");
                __builder3.AddAttribute(159, "class", "version-row-icons");
                __builder3.AddAttribute(160, "b-ydv5h6sswl");
                __builder3.OpenComponent<Tooltip>(161);
                // Every tooltip in the grid names the same DataGridId container.
                __builder3.AddAttribute(162, "ContainerId", (string)DataGridId);
                // The anchor fragment ignores its bool argument; the click handler captures
                // context, so each row's icon downloads that row's own installer rather than the
                // last row rendered.
                __builder3.AddAttribute(163, "TooltipAnchor", (RenderFragment<bool>)((bool Download) => (__builder4) =>
                {
                    __builder4.OpenComponent<IconComponent>(164);
                    __builder4.AddAttribute(165, "Icon", Icons.Download);
                    __builder4.AddAttribute(166, "OnClick", EventCallback.Factory.Create((object)this, new Func<Task>(async () =>
                    {
                        await DownloadFile(context.LastDownloadSoftware.InstallerUrl);
                    })));
                    __builder4.CloseComponent();
                }));
                // The tooltip text is the localized Download resource, looked up when the tooltip
                // renders.
                __builder3.AddAttribute(167, "TooltipContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(168, (string)((IStringLocalizer)Loc)["Download"]);
                }));
                __builder3.CloseComponent();
                // The release-notes icon renders only when ReadmeUrl is non-empty; without this
                // test an eye icon would appear that calls DownloadFile with a null or empty
                // address.
                if (!string.IsNullOrEmpty(context.LastDownloadSoftware.ReadmeUrl))
                {
                    // The readme tooltip keeps its own sequence numbers, 169 to 176, so Blazor can
                    // tell when this optional block appears or goes between renders without mixing
                    // it up with the download tooltip.
                    __builder3.OpenComponent<Tooltip>(169);
                    __builder3.AddAttribute(170, "ContainerId", (string)DataGridId);
                    __builder3.AddAttribute(171, "TooltipAnchor", (RenderFragment<bool>)((bool Readme) => (__builder4) =>
                    {
                        __builder4.OpenComponent<IconComponent>(172);
                        __builder4.AddAttribute(173, "Icon", Icons.Eye);
                        __builder4.AddAttribute(174, "OnClick", EventCallback.Factory.Create((object)this, new Func<Task>(async () =>
                        {
                            await DownloadFile(context.LastDownloadSoftware.ReadmeUrl);
                        })));
                        __builder4.CloseComponent();
                    }));
                    __builder3.AddAttribute(175, "TooltipContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(176, (string)((IStringLocalizer)Loc)["ViewNews"]);
                    }));
                    __builder3.CloseComponent();
                }
                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.CloseElement();
            };
        }

        /// <summary>
        /// Version filter whose input and change callbacks, bound value and change callback all use
        /// DownloadSoftwareFiltre, and whose label is the same VersionFilter resource as the
        /// latest-download filter.
        /// </summary>
        private RenderFragment LastDownloadFilter(DataGridColumn<SoftwareModel> filterContext)
        {
            // Used by the older-versions column, whose property is DownloadSoftwareFiltre, also
            // with a StartsWith condition.
            return __builder3 =>
            {
                __builder3.OpenComponent<DiscoveryInputText>(188);
                __builder3.AddAttribute(189, "UseEditForm", false);
                __builder3.AddAttribute(190, "Label", (string)((IStringLocalizer)Loc)["VersionFilter"]);
                __builder3.AddAttribute<ChangeEventArgs>(191, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.DownloadSoftwareFiltre));
                    }));
                __builder3.AddAttribute(192, "Value", (string)this._filterContext.CreateValue<string>("DownloadSoftwareFiltre", null));
                __builder3.AddAttribute<string>(193, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("DownloadSoftwareFiltre", null)));
                __builder3.AddAttribute<ChangeEventArgs>(194, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.DownloadSoftwareFiltre));
                    }));
                __builder3.CloseComponent();
            };
        }

        /// <summary>
        /// Declares the six columns in display order: name, technology, type, latest version, older
        /// versions and a reset column. Each column has its own block of sequence numbers by tens,
        /// which must stay fixed so Blazor can match the columns between renders.
        /// </summary>
        private void BuildColumnsTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridColumn<SoftwareModel>>(0);
            // Column names are read through .Value on each build, so they follow the current
            // culture.
            builder.AddAttribute(1, "Name", Loc["Designation"].Value);
            builder.AddAttribute(2, "IsOrderable", true);
            builder.AddAttribute(3, "IsFilterable", true);
            // PropertyExpression names the model property bound to this column.
            builder.AddAttribute(4, "PropertyExpression", (Expression<Func<SoftwareModel, object>>)(model => model.SoftwareLabel));
            builder.AddAttribute(5, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)NameFilter);
            // Only the name column sets DefaultSortDirection, here ascending on SoftwareLabel.
            builder.AddAttribute(6, "DefaultSortDirection", SortDirection.Ascending);
            // The name cell is built inline, with its own numbering from 0, separate from the
            // surrounding column's numbers.
            builder.AddAttribute(7, "Template", (RenderFragment<SoftwareModel>)(context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "sub-cell top-cell");
                cell.AddContent(2, context.SoftwareLabel);
                cell.CloseElement();
            }));
            // The tooltip shows the bare label, without the cell's div.
            builder.AddAttribute(8, "TooltipTextContent", (RenderFragment<SoftwareModel>)(context => cell => cell.AddContent(0, context.SoftwareLabel)));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareModel>>(10);
            builder.AddAttribute(11, "Name", Loc["Technologie"].Value);
            builder.AddAttribute(12, "IsOrderable", true);
            builder.AddAttribute(13, "IsFilterable", true);
            builder.AddAttribute(14, "PropertyExpression", (Expression<Func<SoftwareModel, object>>)(model => model.Technologie));
            builder.AddAttribute(15, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)TechnologyFilter);
            builder.AddAttribute(16, "Template", (RenderFragment<SoftwareModel>)TechnologyTemplate);
            // The card template doubles as tooltip text, giving the same localized text as the
            // cell without its div.
            builder.AddAttribute(17, "TooltipTextContent", (RenderFragment<SoftwareModel>)TechnologyCardTemplate);
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareModel>>(20);
            builder.AddAttribute(21, "Name", Loc["Type"].Value);
            builder.AddAttribute(22, "IsOrderable", true);
            builder.AddAttribute(23, "IsFilterable", true);
            builder.AddAttribute(24, "PropertyExpression", (Expression<Func<SoftwareModel, object>>)(model => model.IsAddonAsString));
            // Contains matches anywhere in IsAddonAsString, so a filter value that is part of
            // another value matches both.
            builder.AddAttribute(25, "FilterCondition", (Condition?)Condition.Contains);
            builder.AddAttribute(26, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)TypeFilter);
            builder.AddAttribute(27, "Template", (RenderFragment<SoftwareModel>)TypeTemplate);
            builder.AddAttribute(28, "TooltipTextContent", (RenderFragment<SoftwareModel>)TypeCardTemplate);
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareModel>>(30);
            builder.AddAttribute(31, "Name", Loc["Version"].Value);
            builder.AddAttribute(32, "IsOrderable", true);
            builder.AddAttribute(33, "IsFilterable", true);
            // The version columns draw their own Tooltip icons inside their cells and turn off the
            // grid's default tooltip.
            builder.AddAttribute(34, "DisabledDefaultTooltip", true);
            builder.AddAttribute(35, "PropertyExpression", (Expression<Func<SoftwareModel, object>>)(model => model.LastDownloadSoftwareFiltre));
            // StartsWith matches from the first character: a filter of 12 matches a value
            // beginning 12, such as 12.1, but not 3.12.
            builder.AddAttribute(36, "FilterCondition", (Condition?)Condition.StartsWith);
            builder.AddAttribute(37, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)DownloadFilter);
            builder.AddAttribute(38, "Template", (RenderFragment<SoftwareModel>)DownloadTemplate);
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<SoftwareModel>>(40);
            builder.AddAttribute(41, "Name", Loc["VersionOld"].Value);
            builder.AddAttribute(42, "IsOrderable", true);
            builder.AddAttribute(43, "IsFilterable", true);
            builder.AddAttribute(44, "DisabledDefaultTooltip", true);
            // The older-versions column filters on DownloadSoftwareFiltre but draws its cells with
            // VersionsByYearTemplate, and it has no tooltip text.
            builder.AddAttribute(45, "PropertyExpression", (Expression<Func<SoftwareModel, object>>)(model => model.DownloadSoftwareFiltre));
            builder.AddAttribute(46, "FilterCondition", (Condition?)Condition.StartsWith);
            builder.AddAttribute(47, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)LastDownloadFilter);
            builder.AddAttribute(48, "Template", (RenderFragment<SoftwareModel>)VersionsByYearTemplate);
            builder.CloseComponent();

            // The last column binds no property, cannot be ordered and is 5rem wide; its filter
            // cell holds only the reset icon.
            builder.OpenComponent<DataGridColumn<SoftwareModel>>(50);
            builder.AddAttribute(51, "DisabledDefaultTooltip", true);
            builder.AddAttribute(52, "IsOrderable", false);
            builder.AddAttribute(53, "IsFilterable", true);
            builder.AddAttribute(54, "Width", "5rem");
            builder.AddAttribute(55, "Filter", (RenderFragment<DataGridColumn<SoftwareModel>>)(column => filter =>
            {
                filter.OpenComponent<Tooltip>(0);
                filter.AddAttribute(1, "ContainerId", DataGridId);
                filter.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(visible => anchor =>
                {
                    anchor.OpenComponent<IconComponent>(0);
                    // A click always calls ResetFilterAsync; the style below changes only how the
                    // icon looks.
                    anchor.AddAttribute(1, "OnClick", EventCallback.Factory.Create(this, ResetFilterAsync));
                    anchor.AddAttribute(2, "Icon", Icons.Cancel);
                    // The icon is themed when _filterContext.CanReset() is true or
                    // AdditionnalFields holds at least one entry, and drawn as deactivated
                    // otherwise.
                    anchor.AddAttribute(3, "IconStyle", _filterContext.CanReset() || AdditionnalFields.Any() ? IconStyle.Themed : IconStyle.Desactivate);
                    anchor.CloseComponent();
                }));
                filter.AddAttribute(3, "TooltipContent", (RenderFragment)(content => content.AddContent(0, Loc["ResetFilter"].Value)));
                filter.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The versions grouped by year: only the first year is open, and rows past the first three
        /// versions carry ShowMoreVersionClass until the "show more" toggle is on.
        /// </summary>
        private RenderFragment VersionsByYearTemplate(SoftwareModel context) => builder =>
        {
            // A p element wraps all the year sections; the show-more toggle comes after it, still
            // inside the sub-cell div.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sub-cell");
            builder.OpenElement(2, "p");
            // firstYear is the key of the first group in enumeration order; with no groups it is
            // the key type's default and the loop below draws nothing.
            var firstYear = context.DownloadSoftwareByYear.FirstOrDefault().Key;
            // The first three versions of DownloadSoftware in that list's order, or all of them
            // when there are fewer. Rows are tested with Contains, so the grouped versions must be
            // the same items as, or equal to, those in DownloadSoftware.
            var firstVersions = context.DownloadSoftware.Take(3).ToList();
            // The sequence numbers repeat on every pass of the loop, so Blazor matches the year
            // sections by position; no key is set.
            foreach (var byYear in context.DownloadSoftwareByYear)
            {
                builder.OpenComponent<Collapsible>(3);
                // Only the first group starts open: with three groups, the second and the third
                // start collapsed.
                builder.AddAttribute(4, "Collapsed", byYear.Key != firstYear);
                builder.AddAttribute(5, "Underlined", false);
                builder.AddAttribute(6, "HeaderHoverActive", true);
                // ShowMoreVersionClass goes on the whole Collapsible for every later year, so a
                // year past the first is marked even if it holds one of the first three versions.
                builder.AddAttribute(7, "class", byYear.Key != firstYear ? context.ShowMoreVersionClass : string.Empty);
                // The header shows the group key as it is, with no formatting.
                builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header => header.AddContent(0, byYear.Key)));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    // The child content closes over byYear, so each section renders its own year's
                    // versions.
                    foreach (var version in byYear.Value)
                    {
                        content.OpenElement(0, "div");
                        // With five versions, three in the first year and two in the second,
                        // listed in that order in DownloadSoftware, the three first-year rows get
                        // no class and both second-year rows carry ShowMoreVersionClass.
                        content.AddAttribute(1, "class", firstVersions.Contains(version) ? string.Empty : context.ShowMoreVersionClass);
                        content.OpenElement(2, "span");
                        content.AddAttribute(3, "class", "version-row");
                        content.OpenElement(4, "span");
                        content.AddAttribute(5, "class", "version-row-text");
                        content.OpenElement(6, "span");
                        content.AddAttribute(7, "class", "version");
                        content.AddContent(8, version.ArticleVersion);
                        content.CloseElement();
                        content.OpenElement(9, "span");
                        content.AddAttribute(10, "class", "version-date");
                        // The date uses the same fixed dd/MM/yyyy form as the latest-version cell,
                        // after a leading space.
                        content.AddContent(11, $" ({version.ArticleReleaseDate:dd/MM/yyyy})");
                        content.CloseElement();
                        content.CloseElement();
                        content.OpenElement(12, "span");
                        content.AddAttribute(13, "class", "version-row-icons");
                        // The installer icon is drawn for every version; the book icon appears
                        // only when the version has a ReadmeUrl.
                        content.AddContent(14, FileIcon(Icons.Download, version.InstallerUrl, "Download"));
                        if (!string.IsNullOrEmpty(version.ReadmeUrl))
                            content.AddContent(15, FileIcon(Icons.OpenBook, version.ReadmeUrl, "ViewNews"));
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            // The toggle appears when there is more than one year or more than three versions:
            // three versions in one year show none, while four in one year or two spread over two
            // years show it.
            if (context.DownloadSoftware.Count > 3 || context.DownloadSoftwareByYear.Count > 1)
            {
                builder.OpenComponent<Privivan.Blazor.Components.CallToAction.CallToAction>(16);
                builder.AddAttribute(17, "ArrowCta", true);
                builder.AddAttribute(18, "CtaType", Privivan.Blazor.Components.CallToAction.CtaType.InText);
                // The text follows ShowMoreVersion: ShowLess while it is on, ShowMore while it is
                // off.
                builder.AddAttribute(19, "CtaText", context.ShowMoreVersion ? Loc["ShowLess"].Value : Loc["ShowMore"].Value);
                builder.AddAttribute(20, "CtaArrowColor", IconStyle.Themed);
                builder.AddAttribute(21, "CtaSize", Privivan.Blazor.Components.CallToAction.CtaSize.SemiSmall);
                builder.AddAttribute(22, "AllowBlur", false);
                // DisplayArrow mirrors ShowMoreVersion, so the arrow's state and the label change
                // together.
                builder.AddAttribute(23, "DisplayArrow", context.ShowMoreVersion);
                // The new state is written onto the row's model, so each row keeps its own toggle
                // for as long as the grid keeps that model instance.
                builder.AddAttribute(24, "DisplayArrowChanged", EventCallback.Factory.Create<bool>(this, value => context.ShowMoreVersion = value));
                builder.CloseComponent();
            }
            builder.CloseElement();
        };

        /// <summary>
        /// Builds one icon with a tooltip from a file address and a resource key; file may be null
        /// and is handed to DownloadFile as it is.
        /// </summary>
        private RenderFragment FileIcon(Icons icon, string? file, string textKey) => builder =>
        {
            // Sequence numbers restart at 0 because each FileIcon call is a fragment of its own.
            builder.OpenComponent<Tooltip>(0);
            builder.AddAttribute(1, "ContainerId", DataGridId);
            builder.AddAttribute(2, "TooltipAnchor", (RenderFragment<bool>)(visible => anchor =>
            {
                anchor.OpenComponent<IconComponent>(0);
                anchor.AddAttribute(1, "Icon", icon);
                // The callback's receiver is this page, so once DownloadFile completes the page is
                // asked to re-render.
                anchor.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => DownloadFile(file)));
                anchor.CloseComponent();
            }));
            // The tooltip text is looked up by textKey, which is Download or ViewNews in the calls
            // above.
            builder.AddAttribute(3, "TooltipContent", (RenderFragment)(content => content.AddContent(0, Loc[textKey].Value)));
            builder.CloseComponent();
        };

        #endregion Datagrid columns
    }
}
