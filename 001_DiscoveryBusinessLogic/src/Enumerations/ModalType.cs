namespace Discovery.BusinessLogic.Enumerations;

/// <summary>
/// None is 0, so it is the default for a modal that has no type.
/// </summary>
public enum ModalType
{
    None,
    Ok,
    Informations,
    Warning,
    Error,
    Security
}
