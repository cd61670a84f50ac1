/*
 * Renders a clickable header with an arrow button, and below it a body section that opens and
 * closes. When collapsed, the body stays in the render tree and only gets a "hidden" class. The
 * body's children receive this component as a cascading value. OnInitialized subscribes to
 * media-query changes and records the starting collapsed state, and Dispose removes that
 * subscription; each breakpoint change triggers a re-render. On mobile with MobileOverlay set, a
 * header click leaves the state unchanged and raises OnMobileShow instead.
 */
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components
{
    public class Collapsible : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set by the first assignment to Collapsed; once true, later parameter updates to
        /// Collapsed are ignored, so a parent re-render does not undo the user's toggling.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Starting state copied in OnInitialized; RefreshCollapsible restores it.
        /// </summary>
        private bool _collapsedDefault;
        private bool _collapsed;
        private string _btnSizeclass;

        [Inject]
        IMediaQueriesService MediaQueriesService { get; set; }

        [Parameter]
        public RenderFragment HeaderTemplate { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Only the first value assigned is kept: a parent that passes true and later false leaves
        /// the section collapsed. If the parent never sets it, the body starts open.
        /// </summary>
        [Parameter]
        public bool Collapsed
        {
            get
            {
                return _collapsed;
            }
            set
            {
                if (_initialized == true)
                    return;
                _collapsed = value;
                _initialized = true;
            }
        }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Header { get; set; }

        /// <summary>
        /// header hover active
        /// </summary>
        [Parameter]
        public bool HeaderHoverActive { get; set; }

        /// <summary>
        /// Collects every attribute the parent sets that matches no parameter; only its "class"
        /// entry is read, by CssClass.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalParameters { get; set; }

        /// <summary>
        /// Raised in place of toggling when the viewport is mobile and MobileOverlay is true.
        /// </summary>
        [Parameter]
        public EventCallback OnMobileShow { get; set; }

        /// <summary>
        /// Raised after the state flips and before the re-render, with this instance so the handler
        /// can read Collapsed.
        /// </summary>
        [Parameter]
        public EventCallback<Collapsible> OnToggle { get; set; }

        /// <summary>
        /// Mobile overlay
        /// </summary>
        [Parameter]
        public bool MobileOverlay { get; set; } = true;

        [Parameter]
        public IconSize IconSize { get; set; } = IconSize.I20X20;

        [Parameter]
        public IconStyle ArrowStyle { get; set; }


        /// <summary>
        /// Icon presente en dehors de collapsible dans le header
        /// </summary>
        [Parameter]
        public Icons Icon { get; set; } = Icons.ARROW_NEXT;
        
        /// <summary>
        /// presence d'un cadre autour quand la souris passe dessus ?
        /// </summary>
        [Parameter]
        public bool DisabledHoverStyle { get; set; }
        
        /// <summary>
        /// presence d'un cadre autour quand l'element est actif ?
        /// </summary>
        [Parameter]
        public bool DisabledAtiveStyle { get; set; }

        /// <summary>
        /// Underline header section
        /// </summary>
        [Parameter]
        public bool Underlined { get; set; } = true;

        private string Hidden => _collapsed ? "hidden" : string.Empty;

        private string CollapsedClass => _collapsed ? "closed" : MediaQueries.IsMobile && MobileOverlay ? "opened-mobile-overlay" : "opened";

        private string CssIndicatorCollapsed => _collapsed ? "collapsed" : string.Empty;

        private string UnderlinedClass => Underlined ? "underlined" : string.Empty;

        private string HeaderHoverClass => HeaderHoverActive ? "labeled-cta" : string.Empty;

        /// <summary>
        /// Yields the parent's "class" attribute, or empty when no attributes were captured, the
        /// key is absent or its value is not a string.
        /// </summary>
        private string CssClass => AdditionalParameters != null && AdditionalParameters.TryGetValue("class", out object computedCss) ? computedCss as string ?? string.Empty : string.Empty;

        public MediaQueries MediaQueries { get; set; }

        /// <summary>
        /// Parameters are already assigned by this point, so Collapsed holds the parent's starting
        /// value when it is copied. Toggle reads MediaQueries, so it is filled here before any
        /// click can arrive.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();
            _collapsedDefault = Collapsed;
        }

        /// <summary>
        /// With forceClosed false, a closed section opens but an open one stays open; with true, as
        /// from the header click, it flips either way. Example on desktop: an open section ignores
        /// Toggle(false), while Toggle(true) closes it, raises OnToggle and re-renders. On mobile
        /// with MobileOverlay, only OnMobileShow fires and nothing re-renders.
        /// </summary>
        public async Task Toggle(bool forceClosed = true)
        {
            if (!MediaQueries.IsMobile || !MobileOverlay)
            {
                if (_collapsed)
                {
                    _collapsed = !_collapsed;
                    if (OnToggle.HasDelegate)
                    {
                      await OnToggle.InvokeAsync(this);
                    }
                    StateHasChanged();
                }
                else if (_collapsed == false && forceClosed == true)
                {
                    _collapsed = !_collapsed;
                    if (OnToggle.HasDelegate)
                    {
                      await OnToggle.InvokeAsync(this);
                    }
                    StateHasChanged();
                }
            }
            else
            {
                if (OnMobileShow.HasDelegate)
                {
                    await OnMobileShow.InvokeAsync();
                }
            }
        }

        /// <summary>
        /// Stores the new breakpoint state from the service and re-renders so layout-dependent
        /// output follows it.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        /// <summary>
        /// Resets to the starting state without calling StateHasChanged, so the change shows on the
        /// next render.
        /// </summary>
        public void RefreshCollapsible()
        {
            _collapsed = _collapsedDefault;
        }

        /// <summary>
        /// Removes the handler so the service no longer calls StateHasChanged on this component
        /// after it leaves the page.
        /// </summary>
        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match the same frames between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"collapsible {CssClass} {UnderlinedClass}");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", Id);
            builder.AddAttribute(4, "class", $"collapseHeader {HeaderHoverClass} {CssIndicatorCollapsed}");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(true)));

            builder.OpenElement(6, "div");
            if (HeaderTemplate != null)
            {
                builder.AddContent(7, HeaderTemplate);
            }
            else
            {
                // MarkupString inserts Header as raw HTML rather than escaped text.
                builder.AddContent(8, new MarkupString(Header));
            }
            builder.CloseElement();

            builder.OpenComponent<ArrowButton>(10);
            // The arrow only reflects the open state; clicks are handled by the surrounding header
            // div.
            builder.AddAttribute(11, "IsOpen", !_collapsed);
            builder.AddAttribute(12, "ArrowButtonStyle", ArrowStyle);
            builder.AddAttribute(13, "IconSize", IconSize);
            builder.AddAttribute(14, "Icon", Icon);
            builder.AddAttribute(15, "DisabledAtiveStyle", DisabledAtiveStyle);
            builder.AddAttribute(16, "DisabledHoverStyle", DisabledHoverStyle);
            builder.AddAttribute(17, "IsClicked", true);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(19, "div");
            // Collapsing only adds the "hidden" class, so child content stays rendered and keeps
            // its state.
            builder.AddAttribute(20, "class", Hidden);
            // IsFixed true makes descendants read the value once without tracking changes, which
            // holds because the value is always this same instance.
            builder.OpenComponent<CascadingValue<Collapsible>>(21);
            builder.AddAttribute(22, "Value", this);
            builder.AddAttribute(23, "IsFixed", true);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, ChildContent)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
