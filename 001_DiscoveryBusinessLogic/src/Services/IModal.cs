using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Modal
/// </summary>
public interface IModal : IDisposable
{
    /// <summary>
    /// Les options de la modale
    /// </summary>
    IModalOptions Options { get; set; }

    /// <summary>
    /// Le template de la modale
    /// </summary>
    RenderFragment<IModalOptions> Content { get; set; }

    /// <summary>
    /// Le composant de la modale
    /// </summary>
    ComponentBase RenderedContent { get; set; }

    /// <summary>
    /// La modale est visible
    /// </summary>
    bool Visible { get; set; }

    /// <inheritdoc cref="MediaQueries"/>
    MediaQueries MediaQueries { get; }

    /// <inheritdoc cref="MediaQueries.IsMobile"/>
    bool IsMobile { get; }

    /// <summary>
    /// Afficher la modale
    /// </summary>
    /// <param name="options"></param>
    /// <returns></returns>
    Task<IModalResult> Show(IModalOptions? options = null);


    /// <summary>
    /// Fermer la modale
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    Task Close(IModalResult result);

    /// <summary>
    /// Montrer le footer de la modale
    /// </summary>
    /// <returns></returns>
    void ShowFooter();

    /// <summary>
    /// Cacher le footer de la modale
    /// </summary>
    /// <returns></returns>
    void HideFooter();

    /// <summary>
    /// Rafraichir la modale
    /// </summary>
    void Refresh();
}
