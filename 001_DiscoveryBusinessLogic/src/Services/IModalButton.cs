using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Bouton d'une modale
/// </summary>
public interface IModalButton
{
    /// <summary>
    /// Options de la modale
    /// </summary>
    IModalOptions Options { get; set; }

    /// <summary>
    /// Texte du bouton
    /// </summary>
    string? Text { get; }

    /// <summary>
    /// Fermer la modale après l'execution
    /// </summary>
    bool CloseModal { get; }

    /// <summary>
    /// CssClass du bouton
    /// </summary>
    string? CssClass { get; }

    /// <summary>
    /// Le bouton est visible
    /// </summary>
    bool Visible { get; }

    /// <summary>
    /// Le rendu du bouton
    /// </summary>
    RenderFragment? Template { get; }

    /// <summary>
    /// La modale à laquelle il est rattachée
    /// </summary>
    IModal Modal { get; set; }

    /// <summary>
    /// Execute l'action du bouton
    /// </summary>
    /// <returns></returns>
    Task Execute();

    /// <summary>
    /// Afficher le bouton
    /// </summary>
    void Show();

    /// <summary>
    /// Cacher le bouton
    /// </summary>
    void Hide();
}
