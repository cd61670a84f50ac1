namespace Discovery.Client.Components.Inputs.Validations;

/// <summary>
/// Async callback run during error scrolling. It stays null until assigned.
/// </summary>
public class ErrorScrollerAction
{
    public Func<Task> Action { get; set; }

    /// <summary>
    /// Selector of the element that scrolls for this action (the mobile panel body).
    /// </summary>
    public string? AttributeToScroll { get; set; }
}
