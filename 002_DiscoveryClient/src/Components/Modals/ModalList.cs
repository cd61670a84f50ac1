/*
 * Keeps a stack of Modal components that are created only when needed and reused afterwards.
 * ShowModal renders a new Modal only when every existing one is already shown, waits for it to
 * report through ModalCreated, and then counts it as shown. HideModal only lowers the shown count,
 * so the next ShowModal reuses the hidden modal instead of rendering another.
 */
using System.Collections;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Modals;

public class ModalList : ComponentBase, IModalList, IEnumerable<IModal>
{
    private readonly List<Modal> _modals = new();
    private TaskCompletionSource _createTcs = new();
    private Modal? _currentModal;
    private int _modalCount = 0;
    private int _modalShown = 0;

    [Inject]
    public IModalService ModalService { get; set; }

    public Task CreateTask => _createTcs.Task;

    public bool IsCurrentModal(IModal modal)
    {
        // The current modal is the top of the stack, at index shown-1. With nothing shown it is
        // false.
        return _modalShown > 0 && _modals[_modalShown - 1] == modal;
    }

    public async Task ShowModal()
    {
        // Example: count 2, shown 1 reuses _modals[1]; count 2, shown 2 creates a third.
        if (MustCreate())
        {
            await Create();
        }
        _modalShown++;
    }

    public void HideModal()
    {
        _modalShown--;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var index = 0;
        for (var i = 0; i < _modalCount; i++)
        {
            builder.OpenComponent(index++, typeof(Modal));
            // Each Modal gets a reference to this list.
            builder.AddAttribute(index++, nameof(Modal.ModalList), this);
            builder.CloseComponent();
        }
    }

    protected override void OnInitialized()
    {

        ModalService.ModalList = this;
        base.OnInitialized();
    }
    internal void ModalCreated(Modal modal)
    {
        _currentModal = modal;
        _createTcs.TrySetResult();
    }

    private bool MustCreate()
    {
        return _modalCount == _modalShown;
    }

    private async Task Create()
    {
        // A fresh source is needed because the previous one has already completed. Awaiting it
        // again would return before the new modal exists.
        _createTcs = new TaskCompletionSource();
        _modalCount++;
        StateHasChanged();

        await CreateTask;

        // The modal stored by ModalCreated is appended, so list order matches show order.
        _modals.Add(_currentModal);
    }

    #region IEnumerable<IModal>

    public IEnumerator<IModal> GetEnumerator() => _modals.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _modals.GetEnumerator();

    #endregion

}
