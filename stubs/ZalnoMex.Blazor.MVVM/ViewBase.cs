// Replaces ViewBase<TViewModel, TModel> of the maker's MVVM library.
using Microsoft.AspNetCore.Components;

namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// Base of the views. The view model comes from DI (by <typeparamref name="TViewModel"/>); before
/// OnInitialized the view links it (parent, key, re-render) and reads the media queries, and
/// OnInitializedAsync awaits the view model's <see cref="IViewModel{TModel}.InitializeAsync"/>.
/// </summary>
public abstract class ViewBase<TViewModel, TModel> : ComponentBase, IDisposable
    where TViewModel : class, IViewModel<TModel>
    where TModel : class
{
    private bool _attached;
    private bool _disposed;
    private bool _initializing;
    private IViewModel<object>? _appliedParent;
    private object? _appliedKey;

    [Inject]
    public TViewModel ViewModel { get; set; } = default!;

    [Inject]
    protected IMediaQueriesService MediaQueriesService { get; set; } = default!;

    [CascadingParameter(Name = ParentViewModel.CascadingName)]
    private IViewModel<object>? CascadedParentViewModel { get; set; }

    /// <summary>Handed to the view model (see <see cref="IViewModel{TModel}.Key"/>).</summary>
    [Parameter]
    public object? Key { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    public MediaQueries MediaQueries { get; protected set; } = new(0);

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (!ReferenceEquals(_appliedParent, CascadedParentViewModel))
        {
            _appliedParent = CascadedParentViewModel;
            ViewModel.Parent = CascadedParentViewModel;
        }
        if (!Equals(_appliedKey, Key))
        {
            _appliedKey = Key;
            ViewModel.Key = Key;
        }
        if (!_attached)
        {
            _attached = true;
            ViewModel.StateHasChanged = () => { if (!_initializing) _ = InvokeAsync(StateHasChanged); };
            MediaQueries = MediaQueriesService.GetMediaQueries();
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            RegisterToEvents();
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The loaded view is drawn after OnParametersSet, as ComponentBase does, not from inside the load.
        _initializing = true;
        try
        {
            await ViewModel.InitializeAsync();
        }
        finally
        {
            _initializing = false;
        }
    }

    /// <summary>Called when the layout breakpoints change; <see cref="MediaQueries"/> is already updated.</summary>
    protected virtual void OnMediaQueriesChanged(MediaQueries mediaQueries)
    {
    }

    /// <summary>Subscribe here to outside events; called once, before OnInitialized.</summary>
    protected virtual void RegisterToEvents()
    {
    }

    /// <summary>Undo <see cref="RegisterToEvents"/>; called on dispose.</summary>
    protected virtual void UnregisterToEvents()
    {
    }

    /// <summary>Release what the view holds (the view model is not disposed by the base).</summary>
    protected virtual void DisposeManagedResources()
    {
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        OnMediaQueriesChanged(mediaQueries);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;

        if (_attached)
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
            UnregisterToEvents();
            ViewModel.StateHasChanged = () => { };
        }
        if (_appliedParent is not null && ReferenceEquals(ViewModel.Parent, _appliedParent))
        {
            ViewModel.Parent = null;
        }
        DisposeManagedResources();
        GC.SuppressFinalize(this);
    }
}
