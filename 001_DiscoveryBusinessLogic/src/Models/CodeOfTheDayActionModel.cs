namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A reason for asking a code of the day, for one software and function.
/// </summary>
public class CodeOfTheDayActionModel
{
    public string? Code { get; set; }
    public string? Label { get; set; }
    public string? Function { get; set; }
    public string? Software { get; set; }
}
