namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A country: its code and its name.
/// </summary>
public class PaysModel
{
    public string? PayCode { get; set; }
    public string? PayNom { get; set; }
}
