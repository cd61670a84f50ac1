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

namespace Discovery.Client.Pages
{
    /// <summary>
    /// Page Telechargements de logiciels.
    /// </summary>
    [Route("/telechargements-logiciels")]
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
            return __builder3 =>
            {
                __builder3.OpenComponent<DiscoveryInputText>(66);
                __builder3.AddAttribute(67, "UseEditForm", false);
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
            return __builder3 =>
            {
                __builder3.OpenComponent<DiscoveryInputSelect>(87);
                __builder3.AddAttribute(88, "placeholder", (string)((IStringLocalizer)Loc)["TechnologiePlaceHolder"]);
                __builder3.AddAttribute(89, "Data", (IReadOnlyDictionary<string, string>)TechnologieDictionary);
                __builder3.AddAttribute(90, "Value", (string)this._filterContext.CreateValue<string>("Technologie", null));
                __builder3.AddAttribute<string>(91, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("Technologie", null)));
                __builder3.AddAttribute<ChangeEventArgs>(92, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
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
                __builder3.OpenComponent<DiscoveryInputSelect>(109);
                __builder3.AddAttribute(110, "placeholder", (string)((IStringLocalizer)Loc)["TypePlaceHolder"]);
                __builder3.AddAttribute(111, "Data", (IReadOnlyDictionary<string, string>)TypeDictionary);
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
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.LastDownloadSoftwareFiltre));
                    }));
                __builder3.AddAttribute(136, "Value", (string)this._filterContext.CreateValue<string>("LastDownloadSoftwareFiltre", null));
                __builder3.AddAttribute<string>(137, "ValueChanged", EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("LastDownloadSoftwareFiltre", null)));
                __builder3.AddAttribute<ChangeEventArgs>(138, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(
                    this, async delegate (ChangeEventArgs value)
                    {
                        // The change callback filters on LastDownloadSoftware while the input
                        // callback and the bound value use LastDownloadSoftwareFiltre, so typing
                        // and committing the same text go through two different property names.
                        await OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(SoftwareModel.LastDownloadSoftware));
                    }));
                __builder3.CloseComponent();
            };
        }

        private RenderFragment DownloadTemplate(SoftwareModel context)
        {
            return __builder3 =>
            {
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

        #endregion Datagrid columns
    }
}
