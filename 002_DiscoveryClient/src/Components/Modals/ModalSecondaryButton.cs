using Discovery.BusinessLogic.Enumerations;

namespace Discovery.Client.Components.Modals;

/// <summary>
/// Button used within a modal footer for cancel and closing actions.
/// </summary>
public class ModalSecondaryButton : ModalButton
{
    /// <summary>
    /// Initializes a button with a <see cref="ModalResult{T}"/> type of bool to true.
    /// </summary>
    public ModalSecondaryButton() : base("", true, BoolResult(true), "btn-2 cta-2")
    {
    }
}
