using System.Linq;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;

namespace Discovery.Client.Components.Modals;

/// <summary>
///     <inheritdoc cref="IModalOptions"/> implementation.
/// </summary>
public class ModalOptions : IModalOptions
{
    private TaskCompletionSource _finishTaskCompletionSource;
    private IModal _modal;

    /// <inheritdoc />
    public global::System.Collections.Generic.Dictionary<string, object> Properties { get; } = new();

    /// <inheritdoc />
    public string HandleGuid { get; } = global::System.Guid.NewGuid().ToString();

    /// <summary>
    ///     Buttons contained in the modal's footer.
    /// </summary>
    public global::System.Collections.Generic.List<IModalButton> Buttons { get; } = new();

    /// <summary>
    ///     Close the current modal when the user clics on the background.
    /// </summary>
    public bool ClickBackgroundCloseModal { get; set; } = true;

    /// <summary>
    ///     Add the close button used to close the modal.
    /// </summary>
    public bool AddCloseButton { get; set; } = true;

    /// <summary>
    ///     Create new modal.
    /// </summary>
    /// <param name="modalType">Type of the modal.</param>
    /// <param name="title">Title of the modal.</param>
    /// <param name="closeButton">Close button used in modal's header.</param>
    /// <param name="buttons">Buttons contained in the modal's footer.</param>
    public ModalOptions(ModalType modalType, string title, IModalButton closeButton = null, params IModalButton[] buttons)
    {
        // The finish task must exist before any button is attached, because a button may finish
        // the modal as soon as it has its options.
        SetupFinishTask();
        ModalType = modalType;
        Title = title;
        CloseButton = closeButton;
        if (CloseButton is not null)
        {
            CloseButton.Options = this;
        }

        // A null or empty button list leaves the footer empty; the early return skips only the
        // footer loop.
        if (buttons is null || !buttons.Any())
        {
            return;
        }

        foreach (var button in buttons)
        {
            button.Options = this;
            Buttons.Add(button);
        }
    }

    /// <summary>
    ///     Type of the modal.
    /// </summary>
    public ModalType ModalType { get; }

    /// <summary>
    ///     Title of the modal.
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    ///     Close button used in modal's header.
    /// </summary>
    public IModalButton CloseButton { get; }

    /// <inheritdoc />
    public IModalResult Result { get; set; }

    /// <summary>
    ///     Reference to the modal component.
    /// </summary>
    public IModal Modal
    {
        get => _modal;
        set
        {
            // Setting the modal pushes the same reference to every footer button and the close
            // button, so buttons added to Buttons later do not receive it until Modal is set
            // again.
            _modal = value;
            foreach (var button in Buttons)
            {
                button.Modal = _modal;
            }

            // The close button is optional, so a null close button is skipped here as in the
            // constructor.
            if (CloseButton is not null)
            {
                CloseButton.Modal = _modal;
            }
        }
    }

    /// <inheritdoc />
    public string CssClass { get; set; }

    /// <inheritdoc />
    public Task FinishTask { get; private set; }

    /// <inheritdoc />
    public void Finish()
    {
        // TrySetResult does not throw if the task was already completed, so calling Finish twice
        // is harmless.
        _finishTaskCompletionSource.TrySetResult();
        // A fresh task is created after completing the old one, so each later wait sees a new
        // pending task while earlier waiters are already released.
        SetupFinishTask();
    }

    /// <summary>
    ///     Setup the finish task with its completion source.
    /// </summary>
    private void SetupFinishTask()
    {
        _finishTaskCompletionSource = new TaskCompletionSource();
        FinishTask = _finishTaskCompletionSource.Task;
    }
}
