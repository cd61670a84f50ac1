namespace Discovery.Dto.Saas;

/// <summary>
/// A contact of the tier and whether they hold one of its SaaS collaborator seats.
/// </summary>
public class DiscoverySaasCollabAccessDto
{
    public string? ContactEmail { get; set; }
    public string? PcfCode { get; set; }
    public bool IsSaasCollaborator { get; set; }
    public bool HasValidAccount { get; set; }
}
