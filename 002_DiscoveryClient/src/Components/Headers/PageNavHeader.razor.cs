/*
 * Renders a navigation header as a div containing one TrackedNavLink per supplied link, each
 * showing an SVG icon from IconsManager and a title. On initialization it reads the current
 * media-query state and subscribes to change notifications. Each notification stores the new state
 * and re-renders, so links get click validation only on non-mobile layouts. Disposal removes the
 * subscription.
 */
using Discovery.Client.Components.Navigation;
using Discovery.Client.Services;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Rendering;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Headers
{
    public class PageNavHeader: Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        [Microsoft.AspNetCore.Components.Inject]
        private IMediaQueriesService MediaQueriesService {  get; set; }
        
        [Microsoft.AspNetCore.Components.Parameter]
        public IEnumerable<HeaderNavigationLink>? Links {  get; set; }

        /// <summary>
        /// MainTab defaults to true, which gives the "user-page-header-nav" class; setting it to
        /// false gives the sub-navigation class.
        /// </summary>
        private string CssClass => MainTab 
            ? "user-page-header-nav" : "user-page-header-subnav";



        [Microsoft.AspNetCore.Components.Parameter]
        public bool MainTab { get; set; } = true;

        #region Getter

        /// <summary>
        /// Holds the latest media-query snapshot; it is assigned in OnInitialized, before the first
        /// render reads IsMobile from it.
        /// </summary>
        private MediaQueries _mediaQueries;

        private bool _disposedValue;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            this._mediaQueries = this.MediaQueriesService.GetMediaQueries();
            // Dispose must remove this handler, or the service keeps calling StateHasChanged on a
            // component that is no longer rendered.
            this.MediaQueriesService.MediaQueriesChanged += this.MediaQueriesService_MediaQueriesChanged;
        }
        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", this.CssClass);

            // When Links is null, only the empty wrapper div is rendered.
            if (this.Links != null)
            {
                foreach (var link in this.Links)
                {
                    builder.OpenComponent<TrackedNavLink>(2);
                    builder.AddAttribute(3, "href", link.Href);
                    builder.AddAttribute(4, "ActiveClass", "selected");
                    // For example, IsMobile true passes false, so clicking a link on mobile does
                    // not launch validation.
                    builder.AddAttribute(5, "LaunchValidationOnClick", !this._mediaQueries.IsMobile);
                    builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(content =>
                    {
                        content.OpenElement(7, "div");
                        // Extra attributes from each link are spread onto the inner div, not onto
                        // the TrackedNavLink itself.
                        content.AddMultipleAttributes(8, link.AdditionalAttributes);

                        content.OpenElement(9, "div");
                        content.AddAttribute(10, "class", "material-icons");
                        content.AddContent(11, IconsManager.GetSvg(link.Icon));
                        content.CloseElement();

                        content.AddMarkupContent(12, "\n                    ");

                        content.OpenElement(13, "div");
                        content.AddContent(14, link.Title);
                        content.CloseElement();

                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        }

        #endregion

        #region Events methods

        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            this._mediaQueries = mediaQueries;

            // Re-rendering recomputes LaunchValidationOnClick for every link from the new
            // snapshot.
            this.StateHasChanged();
        }


        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!this._disposedValue)
            {
                if (disposing && this.MediaQueriesService != null)
                {
                    this.MediaQueriesService.MediaQueriesChanged -= this.MediaQueriesService_MediaQueriesChanged;
                }

                this._disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
