namespace Discovery.Client.Components.Inputs;

/// <summary>
/// State of a checkbox that can also show a partial selection.
/// </summary>
public enum CheckboxState
{
    Unchecked,
    Checked,
    Partial
}
