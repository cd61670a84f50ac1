using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

internal static class ViewModelExtensions
{
    /// <summary>Re-renders the view of the view model and the views of all its parents.</summary>
    public static void RefreshWithParents(this IViewModel<object> viewModel)
    {
        for (IViewModel<object>? current = viewModel; current is not null; current = current.Parent)
        {
            current.StateHasChanged();
        }
    }
}
