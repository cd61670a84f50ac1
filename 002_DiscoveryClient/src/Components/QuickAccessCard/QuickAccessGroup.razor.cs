/*
 * Lets at most one child card be selected at a time and keeps the current media query state for
 * rendering. OnInitialized subscribes to MediaQueriesChanged, and Dispose must unsubscribe so the
 * service does not keep this component alive. SetActiveCard moves IsSelected from the old card to
 * the new one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.QuickAccessCard
{
    public partial class QuickAccessGroup : ComponentBase, IDisposable
    {
        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        public IQuickAccessCard ActiveCard { get; private set; }

        private MediaQueries MediaQueries { get; set; }

        protected override void OnInitialized()
        {
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

            MediaQueries = MediaQueriesService.GetMediaQueries();
        }

        private void MediaQueriesService_MediaQueriesChanged(MediaQueries obj)
        {
            MediaQueries = obj;

            // InvokeAsync runs the rerender on the renderer's synchronization context, since the
            // event may be raised outside it.
            InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        public void SetActiveCard(IQuickAccessCard card)
        {
            // A null card or the card that is already active falls through to Reset.
            if (card != null && card != ActiveCard)
            {
                card.IsSelected = true;

                if (ActiveCard != null)
                {
                    ActiveCard.IsSelected = false;
                }

                ActiveCard = card;

                StateHasChanged();
            }
            else
            {
                Reset();
            }
        }

        public void Reset()
        {
            // Reset only clears the flag and does not call StateHasChanged.
            if (ActiveCard != null)
            {
                ActiveCard.IsSelected = false;

                ActiveCard = null;
            }
        }
    }
}
