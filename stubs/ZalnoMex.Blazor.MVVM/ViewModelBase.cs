// Replaces ViewModelBase<T> of the maker's MVVM library.
namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// Base of the view models. Derived classes load in <see cref="InitializeCoreAsync"/>, save in
/// <see cref="SaveCoreAsync"/> and set <see cref="IsLoading"/> around their own loads.
/// </summary>
public abstract class ViewModelBase<TModel> : IViewModel<TModel>
    where TModel : class
{
    private readonly List<IViewModel<object>> _children = new();
    private IViewModel<object>? _parent;
    private object? _key;
    private bool _isLoading;
    private bool _disposed;

    public TModel Model { get; protected set; } = default!;

    /// <summary>A key that is a <typeparamref name="TModel"/> becomes the model.</summary>
    public object? Key
    {
        get => _key;
        set
        {
            _key = value;
            if (value is TModel model)
            {
                Model = model;
            }
        }
    }

    public IViewModel<object>? Parent
    {
        get => _parent;
        set
        {
            if (ReferenceEquals(_parent, value))
            {
                return;
            }
            _parent?.ChildrenViewModels.Remove(this);
            _parent = value;
            _parent?.ChildrenViewModels.Add(this);
        }
    }

    public ICollection<IViewModel<object>> ChildrenViewModels => _children;

    /// <summary>Setting it re-renders this view and the views of the parents.</summary>
    public bool IsLoading
    {
        get => _isLoading;
        protected set
        {
            if (_isLoading == value)
            {
                return;
            }
            _isLoading = value;
            for (IViewModel<object>? viewModel = this; viewModel is not null; viewModel = viewModel.Parent)
            {
                viewModel.StateHasChanged();
            }
        }
    }

    public bool IsSelfOrChildrenLoading => IsLoading || _children.Any(child => child.IsSelfOrChildrenLoading);

    public Action StateHasChanged { get; set; } = () => { };

    public event Action? SaveStart;

    public event Action? SaveEnd;

    public async Task InitializeAsync()
    {
        IsLoading = true;
        try
        {
            await InitializeCoreAsync();
        }
        finally
        {
            IsLoading = false;
        }
    }

    public async Task<bool> SaveAsync()
    {
        SaveStart?.Invoke();
        try
        {
            return await SaveCoreAsync();
        }
        finally
        {
            SaveEnd?.Invoke();
        }
    }

    protected virtual Task InitializeCoreAsync() => Task.CompletedTask;

    /// <summary>Nothing to save by default, so nothing is reported as saved.</summary>
    protected virtual Task<bool> SaveCoreAsync() => Task.FromResult(false);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;
        if (disposing)
        {
            Parent = null;
            StateHasChanged = () => { };
        }
    }
}
