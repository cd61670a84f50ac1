namespace Discovery.BusinessLogic.Services.Modals;

/// <summary>
/// The stack of modal components that IModalService shows modals in.
/// </summary>
public interface IModalList
{
    /// <summary>
    /// Makes a modal component ready for the next modal request.
    /// </summary>
    Task ShowModal();

    /// <summary>
    /// Releases the modal component on top of the stack.
    /// </summary>
    void HideModal();

    bool IsCurrentModal(IModal modal);
}
