namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Result of a modal, holding the state the user chose.
/// </summary>
public interface IModalResult
{
    /// <summary>
    /// Etat choisi par l'utilisateur dans la modale
    /// </summary>
    object State { get; }
}
