using Discovery.BusinessLogic.Services.Modals;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for opening and closing modals through events that the modal host subscribes to.
/// </summary>
public interface IModalService
{
    /// <summary>
    /// Event modale demandée
    /// </summary>
    event Func<RenderFragment<IModalOptions>, IModalOptions, List<IModalResult>, Task> ModalRequested;

    /// <summary>
    /// Event modale fermée demandée
    /// </summary>
    event Func<IModalResult, Task> CloseModalRequested;

    /// <summary>
    /// La liste des modales
    /// </summary>
    IModalList ModalList { get; set; }

    /// <summary>
    /// Ouvrir une modale
    /// </summary>
    /// <param name="content">contenu de la modale</param>
    /// <param name="options"></param>
    /// <returns></returns>
    Task<IModalResult> ShowModal(RenderFragment<IModalOptions> content, IModalOptions options);

    /// <summary>
    /// Fermer une modale
    /// </summary>
    /// <param name="result"></param>
    /// <param name="skipResult"></param>
    /// <returns></returns>
    Task CloseModal(IModalResult result, bool skipResult = false);
}
