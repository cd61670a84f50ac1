namespace Discovery.Client.Components.Inputs;

/// <summary>
/// The fields of a compare validator that show its error message.
/// </summary>
[Flags]
public enum CompareFieldMessageDisplay
{
    OnFieldA = 1,
    OnFieldB = 2
}
