namespace Discovery.Client.Components.Inputs;

/// <summary>
/// How an autocomplete matches the typed text against its data source values.
/// </summary>
public enum FilterCondition
{
    StartsWith,
    Contains,
    EndsWith
}
