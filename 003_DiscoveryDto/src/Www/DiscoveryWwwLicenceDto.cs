namespace Discovery.Dto.Www;

/// <summary>
/// A licence of a tier with its article, its seat counts and its folders, as the web-side
/// listing sends it.
/// </summary>
public class DiscoveryWwwLicenceDto
{
    public int LicenceNumero { get; set; }
    public string? LicenceName { get; set; }
    public string? PcfCode { get; set; }
    public string? ArticleCode { get; set; }
    public string? ArticleLabel { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed); the licence lists filter on it.
    /// </summary>
    public string? ManagementType { get; set; }
    public DateTime? ExpireDateLocal { get; set; }
    public int LicenceFoldersCount { get; set; }
    public int LicenceUsersCount { get; set; }
    public List<DiscoveryWwwDossierDto> Dossiers { get; set; } = new();
}
