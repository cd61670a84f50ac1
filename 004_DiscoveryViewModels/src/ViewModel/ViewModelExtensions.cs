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

    /// <summary>True for the 2xx status codes that the services return for a done request.</summary>
    public static bool IsSuccessStatusCode(this int statusCode) => statusCode is >= 200 and < 300;
}
