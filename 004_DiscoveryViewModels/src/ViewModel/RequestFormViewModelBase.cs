using Discovery.BusinessLogic.Extensions;
using Discovery.ViewModels.Forms;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// Base of the SaaS console forms that send a request about a <typeparamref name="TModel"/> (an
/// association request, a folder creation): the form edits a fresh model, <see cref="CanSave"/> tells
/// whether the user typed something since the last reset, a save sends the request and, when the
/// service accepts it, hands the sent model to the view (<see cref="OnSentAsync"/>); a cancel asks the
/// view to close the form.
/// </summary>
public abstract class RequestFormViewModelBase<TModel> : FormViewModelBase<TModel>
    where TModel : class, new()
{
    private ModelSnapshot _snapshot;

    protected RequestFormViewModelBase()
    {
        Model = new TModel();
        _snapshot = ModelSnapshot.Take(Model);
    }

    /// <summary>Raised by <see cref="OnCancel"/>: the view closes the form.</summary>
    public event Func<Task>? CancelAssociation;

    /// <summary>True when the form holds values typed since it was opened or reset.</summary>
    public virtual bool CanSave() => _snapshot.HasChanged(Model);

    /// <summary>Starts again from an empty form, without validation messages.</summary>
    public virtual void Reset()
    {
        Model = new TModel();
        _snapshot = ModelSnapshot.Take(Model);
        EditContext?.ResetValidation();
        StateHasChanged();
    }

    public Task OnCancel() => RaiseAsync(CancelAssociation);

    /// <summary>Sends the request; a 2xx status means accepted.</summary>
    protected abstract Task<int> SendAsync(TModel model);

    /// <summary>Tells the view that the request was accepted.</summary>
    protected abstract Task OnSentAsync(TModel model);

    protected override async Task<bool> SaveCoreAsync()
    {
        var model = Model;
        if (!(await SendAsync(model)).IsSuccess())
        {
            return false;
        }

        await OnSentAsync(model);
        return true;
    }

    protected static async Task RaiseAsync(Func<Task>? handlers)
    {
        if (handlers is null)
        {
            return;
        }
        foreach (var handler in handlers.GetInvocationList().Cast<Func<Task>>())
        {
            await handler();
        }
    }

    protected static async Task RaiseAsync<T>(Func<T, Task>? handlers, T value)
    {
        if (handlers is null)
        {
            return;
        }
        foreach (var handler in handlers.GetInvocationList().Cast<Func<T, Task>>())
        {
            await handler(value);
        }
    }
}
