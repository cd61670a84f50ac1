namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Asks for the code of the day of a licence, for a reason and until a date.
/// </summary>
public class CodeOfTheDayRequestModel
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }

    /// <summary>
    /// PCF code of the licence's reseller.
    /// </summary>
    public string? PcfRvd { get; set; }
    public DateTime RequestDate { get; set; }
    public int LicenseNumber { get; set; }

    /// <summary>
    /// Code of the chosen reason; "_" for a plain code with no reason.
    /// </summary>
    public string? ActionCode { get; set; }

    /// <summary>
    /// Day the code must be valid for.
    /// </summary>
    public DateTime CodeOfTheDayDate { get; set; }
    public string? ArtCode { get; set; }
    public string? ArtProduct { get; set; }
    public string? FunctionalLevelCode { get; set; }
    public string? Function { get; set; }
    public string? ReasonLabel { get; set; }
    public string? Software { get; set; }
}
