namespace Discovery.BusinessLogic.Models.TechnicalSupport;

/// <summary>
/// A licence offered while the user types in the activation wizard's licence search, with what
/// the wizard needs to activate its computers.
/// </summary>
public class CompletionLicenceModel
{
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? CompanyName { get; set; }
    public string? ArtCode { get; set; }
    public string? Code { get; set; }
    public string? SerialNumber { get; set; }
    public DateTime? LicExpires { get; set; }

    /// <summary>
    /// Number of computers the licence may activate; null or 0 means no limit.
    /// </summary>
    public int? LicNbPoste { get; set; }
    public List<ActiveLicenceModel> ActiveLicences { get; set; } = new();
    public bool IsSaas { get; set; }
    public string? PhoenixKey { get; set; }
    public string? ComputerKey { get; set; }
    public string? LicenceLock { get; set; }
}
