/*
 * Does not load anything itself. It awaits the user service's WaitTiersLoadedTask and reads
 * IsTiersLoaded to learn the outcome. What it draws depends on its own _loading flag and that
 * result.
 */
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Loads the signed-in user and their account, showing a loader meanwhile, then raises
    /// TierLoaded. If the load fails, a button tries again.
    /// </summary>
    public class TierLoader : ComponentBase
    {
        /// <summary>
        /// Starts true so the first render, which runs before OnInitializedAsync finishes, shows
        /// the loader.
        /// </summary>
        private bool _loading = true;

        [Inject]
        private IUserService UserService { get; set; } = null!;

        [Inject]
        private IStringLocalizer<TierLoader> Loc { get; set; } = null!;

        [Parameter]
        public EventCallback TierLoaded { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await LoadAsync();
        }

        private async Task LoadAsync()
        {
            _loading = true;
            // Control returns to the renderer here, so the loader stays visible while the task is
            // pending.
            await UserService.WaitTiersLoadedTask;
            _loading = false;

            // TierLoaded is raised only on success. A failed load falls through to the message and
            // retry button.
            if (UserService.IsTiersLoaded)
            {
                await TierLoaded.InvokeAsync();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-loading-area");
            // The loader stays up after a successful load as well. Only a finished, failed load
            // shows the retry UI.
            if (_loading || UserService.IsTiersLoaded)
            {
                builder.OpenComponent<Loader>(2);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(3, "p");
                builder.AddContent(4, Loc["TiersLoadingFailed"]);
                builder.CloseElement();
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "class", "btn-2 cta-2");
                // A click runs LoadAsync again. It re-awaits the service's task and re-checks
                // IsTiersLoaded. Because the callback is bound to this component, the component
                // re-renders once the handler completes.
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
                builder.AddContent(8, Loc["Retry"]);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
