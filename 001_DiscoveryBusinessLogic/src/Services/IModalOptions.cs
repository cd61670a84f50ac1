using Discovery.BusinessLogic.Enumerations;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Options that describe one modal: its identity, buttons, result and the task that completes when
/// it closes.
/// </summary>
public interface IModalOptions
{
    /// <summary>
    /// Id de la modale
    /// </summary>
    string HandleGuid { get; }

    /// <summary>
    /// Type de popup
    /// </summary>
    ModalType ModalType { get; }

    /// <summary>
    /// Titre de la modale
    /// </summary>
    string? Title { get; }

    /// <summary>
    /// Le bouton de fermeture
    /// </summary>
    IModalButton CloseButton { get; }

    /// <summary>
    /// Les boutons de la modale
    /// </summary>
    List<IModalButton> Buttons { get; }

    /// <summary>
    /// Le resultat retourné par la modale à la fermeture
    /// </summary>
    IModalResult Result { get; set; }

    /// <summary>
    /// La modale
    /// </summary>
    IModal Modal { get; set; }

    /// <summary>
    /// CssClass du conteneur de la modale
    /// </summary>
    string? CssClass { get; set; }

    /// <summary>
    /// Task finit, déclenche la Task qui récupère le résultat de la modale
    /// </summary>
    Task FinishTask { get; }

    /// <summary>
    /// Propriétés passés à la modale
    /// </summary>
    Dictionary<string, dynamic> Properties { get; }

    /// <summary>
    /// Terminer la Task de résultat de la modale
    /// </summary>
    void Finish();

    /// <summary>
    /// Fermer la modale au click sur le background
    /// </summary>
    bool ClickBackgroundCloseModal { get; set; }

    /// <summary>
    /// Ajouter le bouton de fermeture
    /// </summary>
    bool AddCloseButton { get; set; }
}
