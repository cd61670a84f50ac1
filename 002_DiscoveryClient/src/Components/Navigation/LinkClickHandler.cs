/*
 * Lets link components register click tasks on a shared handle: each LinkClickHandler subclass
 * supplies a task through CreateTask. That task is added to the handle cascaded from a parent, or
 * to a private handle created on first read when none was cascaded.
 */
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Components.Navigation;

public class LinkClickHandle
{
    public List<Func<Task>> Handlers { get; } = new();

    public ElementReference DomElement { get; set; }
}

public abstract class LinkClickHandler : ComponentBase
{
    private LinkClickHandle _handle;

    protected abstract Func<Task> CreateTask();

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public Func<Task> Handler { get; set; }

    [CascadingParameter]
    public LinkClickHandle Handle
    {
        // Reading before any handle arrives creates a private one holding this component's task; a
        // later cascaded handle replaces it and receives the task again.
        get
        {
            if (_handle == null)
            {
                _handle = new();
                _handle.Handlers.Add(CreateTask());
            }

            return _handle;
        }

        set
        {
            if (ReferenceEquals(_handle, value))
            {
                return;
            }

            _handle = value;
            if (_handle != null)
            {
                // Assigning a different non-null handle adds this component's task; setting the
                // same handle again adds nothing.
                _handle.Handlers.Add(CreateTask());
            }
        }
    }
}
