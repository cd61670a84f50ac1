// Replaces IViewModel<T> of the maker's MVVM library.
namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// What every view model offers its view. Covariant, so any view model can be seen as
/// <c>IViewModel&lt;object&gt;</c> (validators, <see cref="ParentViewModel"/>).
/// </summary>
public interface IViewModel<out TModel> : IDisposable
{
    TModel Model { get; }

    /// <summary>Set by the view from its <c>Key</c> parameter (e.g. the model of one item of the parent).</summary>
    object? Key { get; set; }

    /// <summary>The view model cascaded by the nearest <see cref="ParentViewModel"/>, if any.</summary>
    IViewModel<object>? Parent { get; set; }

    /// <summary>The view models whose views sit inside this one's <see cref="ParentViewModel"/>.</summary>
    ICollection<IViewModel<object>> ChildrenViewModels { get; }

    bool IsLoading { get; }

    bool IsSelfOrChildrenLoading { get; }

    /// <summary>Re-renders the view; set by the view, a no-op when there is none.</summary>
    Action StateHasChanged { get; set; }

    event Action? SaveStart;

    event Action? SaveEnd;

    /// <summary>Loads the view model; the view awaits it in OnInitializedAsync.</summary>
    Task InitializeAsync();

    /// <summary>Saves, raising SaveStart before and SaveEnd after; true when saved.</summary>
    Task<bool> SaveAsync();
}
