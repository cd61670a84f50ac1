using Discovery.BusinessLogic.Enumerations;

namespace Discovery.Client.Components.Modals;

/// <summary>
/// Button used in the modal footer, mostly used for Ok and secondary action button.
/// </summary>
public class ModalPrimaryButton : ModalButton
{
    /// <summary>
    /// Initializes a primary button.
    /// <para>Has a return state of false.</para>
    /// </summary>
    public ModalPrimaryButton() : base("", true, BoolResult(false), "btn-2 cta")
    {
    }
}
