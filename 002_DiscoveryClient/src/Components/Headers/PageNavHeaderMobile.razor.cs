/*
 * Renders a mobile header button that shows the icon and title of the link in Links whose Href
 * contains CurrentPage, followed by an expand-more icon. A click first asks the injected
 * navigation service whether navigation may go ahead, and only then calls the parent's Onclick
 * callback. Disposal only records a flag.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Services;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Headers
{
  public class PageNavHeaderMobile : ComponentBase
    {
        /// <summary>
        /// Set once by Dispose(bool) so repeated calls do nothing more; no other member reads it.
        /// </summary>
        private bool _disposedValue;

        #region Services
        [Inject]
        private INavigationService NavigationService { get; set; }
        #endregion Services

        #region Parameters
        /// <summary>
        /// ContactId
        /// </summary>
        [Parameter]
        public int ContactId { get; set; }

        /// <summary>
        /// CurrentPage
        /// </summary>
        [Parameter]
        public string CurrentPage { get; set; }

        /// <summary>
        /// Onclick
        /// </summary>
        [Parameter]
        public EventCallback Onclick { get; set; }

        /// <summary>
        /// Links
        /// </summary>
        [Parameter]
        public System.Collections.Generic.IEnumerable<HeaderNavigationLink> Links { get; set; }
        #endregion Parameters

        #region properties
        /// <summary>
        /// CurrentNavigationLink
        /// </summary>
        private HeaderNavigationLink CurrentNavigationLink => Links?.ToList().Find(x=> x.Href.Contains(CurrentPage));

        #endregion properties

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        #region Events
        /// <summary>
        /// OnClick
        /// </summary>
        /// <returns></returns>
        private async Task HeaderPageNave_OnClick()
        {
          // When CheckNavigation returns false, the click ends here and the parent's Onclick is
          // never raised.
          if (!await NavigationService.CheckNavigation())
            {
                return;
            }
            // Skips the call when the parent bound no handler.
            if(Onclick.HasDelegate)
            {
                await Onclick.InvokeAsync();
            }
        }

        #endregion Events

        /// <summary>
        ///  Rewrite to handle dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #region Render
        /// <summary>
        /// Sequence numbers are fixed per source position rather than counted at runtime, so the
        /// renderer can match elements between renders. The optional block uses 3–9 and the
        /// trailing icon 10–12, whether or not the block is emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user-page-header-nav-btn cta-2 btn-2");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderPageNave_OnClick));
            // CurrentNavigationLink rebuilds a list and searches it on every access, here up to
            // three times per render. It returns the first substring match: CurrentPage "profile"
            // matches Href "/contact/profile". With no match, or null Links, only the expand icon
            // is drawn.
            if (CurrentNavigationLink != null)
            {
                builder.OpenElement(3, "div");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "material-icons");
                builder.AddContent(6, IconsManager.GetSvg(CurrentNavigationLink.Icon));
                builder.CloseElement();
                builder.AddMarkupContent(7, "\n            ");
                builder.OpenElement(8, "div");
                builder.AddContent(9, CurrentNavigationLink.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "material-icons");
            builder.AddContent(12, IconsManager.GetSvg(Icons.ExpandMore));
            builder.CloseElement();
            // Closes the outer clickable div opened at sequence 0.
            builder.CloseElement();
        }
        #endregion Render
    }
}
