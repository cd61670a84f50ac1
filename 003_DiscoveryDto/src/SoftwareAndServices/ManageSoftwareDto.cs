namespace Discovery.Dto.SoftwareAndServices;

/// <summary>
/// A request about a licence (change of offer, update, call-back, termination…) mailed to the
/// partners on it. Nom/Prenom are the requester's last and first names; TierType is the
/// requester's tier kind as a number.
/// </summary>
public class ManageSoftwareDto
{
    public string? CustomerPcfCode { get; set; }
    public string? PcfCode { get; set; }
    public string? Nom { get; set; }
    public string? Prenom { get; set; }
    public string? PhoneNumber { get; set; }
    public string? RaisonSocial { get; set; }
    public string? ClientEmail { get; set; }
    public int TierType { get; set; }
    public string? ArticleLabel { get; set; }
    public string? ArticleCountryCode { get; set; }
    public int License { get; set; }
    public string? MotifZendesk { get; set; }
    public string? MotifMail { get; set; }
    public string? SubjectMail { get; set; }
    public string? RvdEmail { get; set; }
    public string? RvdPcfCode { get; set; }
    public string? RvdRaisonSociale { get; set; }
    public string? RvdTierType { get; set; }
    public string? EcEmail { get; set; }
    public string? EcPcfCode { get; set; }
    public string? EcRaisonSociale { get; set; }
    public string? PrivivanEmail { get; set; }
    public string? TerminateContractReason { get; set; }
    public string? TerminateContractComment { get; set; }
}
