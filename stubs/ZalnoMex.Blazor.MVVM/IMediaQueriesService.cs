// Replaces IMediaQueriesService of the maker's MVVM library.
namespace ZalnoMex.Blazor.MVVM;

/// <summary>Gives the current layout breakpoints and tells when the browser crosses one.</summary>
public interface IMediaQueriesService
{
    /// <summary>Raised with the new breakpoints each time the layout changes (not on every resize).</summary>
    event Action<MediaQueries> MediaQueriesChanged;

    MediaQueries GetMediaQueries();
}
