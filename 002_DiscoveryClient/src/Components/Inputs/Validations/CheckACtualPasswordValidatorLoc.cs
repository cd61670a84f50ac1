namespace Discovery.Client.Components.Inputs.Validations;

/// <summary>
/// Resource name of the CheckActualPasswordValidator localizer; it holds no members.
/// </summary>
public class CheckACtualPasswordValidatorLoc { }
