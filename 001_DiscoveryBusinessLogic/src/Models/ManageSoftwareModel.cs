namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A request about a licence (Motif: a ManageSoftwareChoiceEnum name such as ChangeOffer or
/// RequestUpdate) with the number to call back, the partners on the licence to inform and, for a
/// termination, its reason and comment. CustomerPcfCode differs from PcfCode when a partner asks
/// for its customer.
/// </summary>
public class ManageSoftwareModel
{
    public string? PcfCode { get; set; }
    public string? CustomerPcfCode { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PhoneNumber { get; set; }
    public int License { get; set; }
    public string? ArticleLabel { get; set; }
    public string? ArticleCountryCode { get; set; }
    public string? Motif { get; set; }
    public string? RvdEmail { get; set; }
    public string? RvdPcfCode { get; set; }
    public string? RvdRaisonSociale { get; set; }
    public string? RvdType { get; set; }
    public string? EcEmail { get; set; }
    public string? EcPcfCode { get; set; }
    public string? EcRaisonSociale { get; set; }
    public string? TerminateContractReason { get; set; }
    public string? TerminateContractComment { get; set; }
}
