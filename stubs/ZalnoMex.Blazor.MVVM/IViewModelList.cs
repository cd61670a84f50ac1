// Replaces IViewModelList<T> of the maker's MVVM library.
namespace ZalnoMex.Blazor.MVVM;

/// <summary>A view model that is also the list of the models its view shows.</summary>
public interface IViewModelList<out TModel> : IViewModel<TModel>, IEnumerable<TModel>
{
}
