/*
 * Renders a search box whose form follows the current layout: a round search icon button on
 * mobile, and elsewhere a container with a search icon and a text input with a localized
 * placeholder. A configuration check read once through DeliveryHelper can mark it inactive, which
 * adds an "inactive" class and disables the input. Attributes the parent passes that match no
 * parameter are captured, and only their "class" entry is used, on the outer container. The
 * component re-renders on every media query change and unsubscribes from that event in Dispose.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.Icon;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.SearchBars
{
    public class SearchBar : ComponentBase, IDisposable
    {
        private string _cssClasses;
        private bool? _inactive;
        private MediaQueries _mediaQueries;

        [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

        [Inject] private IStringLocalizer<SearchBar> Loc { get; set; }

        [Inject] private IConfiguration Configuration { get; set; }

        /// <summary>
        /// Collects every attribute the parent sets that matches no other parameter, such as class.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AddtionalParameters { get; set; }

        /// <summary>
        /// Cached after the first read through ??=, so configuration is evaluated once per
        /// instance.
        /// </summary>
        private bool Inactive =>
            _inactive ??= !DeliveryHelper.CanDisplayCode(BatchSets.GroupeOrg, Configuration);

        private string InactiveClass => Inactive ? "inactive" : string.Empty;

        protected override void OnInitialized()
        {
            _mediaQueries = MediaQueriesService.GetMediaQueries();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // The captured value is cast to string, so a class given as a non-string value throws
            // here. When no class entry is present, _cssClasses keeps whatever an earlier
            // parameter set stored.
            if (AddtionalParameters != null && AddtionalParameters.TryGetValue("class", out object cssClasses))
                _cssClasses = (string)cssClasses;
        }

        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            _mediaQueries = mediaQueries;
            // Requests a render because the mobile or desktop choice in BuildRenderTree depends on
            // this value.
            StateHasChanged();
        }

        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_mediaQueries.IsMobile)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "btn-round m cta-2 material-icons " + InactiveClass);
                builder.AddContent(2, IconsManager.GetSvg(Icons.Search));
                builder.CloseElement();
                return;
            }

            builder.OpenElement(3, "div");
            // A null _cssClasses concatenates as empty, which leaves only a space and the inactive
            // class.
            builder.AddAttribute(4, "class", _cssClasses + " " + InactiveClass);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "search-icon material-icons");
            builder.AddContent(7, IconsManager.GetSvg(Icons.Search));
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n        ");
            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "type", "text");
            builder.AddAttribute(11, "placeholder", (string)Loc["Placeholder"]);
            builder.AddAttribute(12, "disabled", Inactive);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
