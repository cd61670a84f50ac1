namespace Discovery.Dto;

/// <summary>
/// Placeholder for a substitution of bill information; nothing reads or writes its content yet.
/// </summary>
public class Substitution
{
}
