using System.ComponentModel;

namespace Discovery.BusinessLogic.Enumerations;

/// <summary>
/// The attribute marks Pending as the default. It is also 0.
/// </summary>
[DefaultValue(Pending)]
public enum UserStatus
{
    Pending,
    Valid,

    // The mapper and the views name the same two states otherwise.
    NotChosen = Pending,
    Created = Valid,
    Actif = Valid
}
