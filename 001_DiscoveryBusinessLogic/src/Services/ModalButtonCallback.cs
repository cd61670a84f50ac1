/*
 * An async callback that a modal button can run with the modal's options and the modal itself,
 * yielding an IModalResult.
 */
using ZalnoMex.Blazor.MVVM;

namespace Discovery.BusinessLogic.Services;

public delegate Task<IModalResult> ModalButtonCallback(IModalOptions options, IModal modal);
