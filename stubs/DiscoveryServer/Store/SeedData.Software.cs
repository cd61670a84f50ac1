// Stand-in for the web API's data: the licences of the tiers (software, services, options, modules), their setups and components, the requests made about them and the JeDeclare accounts.
using Discovery.Dto;
using Discovery.Dto.SoftwareAndServices;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredSoftware> MySoftwares { get; set; } = new();
    public List<StoredSoftwareRequest> SoftwareRequests { get; set; } = new();
    public List<JeDeclareAccountDto> JeDeclareAccounts { get; set; } = new();
}

/// <summary>
/// A licence of a tier as "my software and services" sends it, with the computers it is installed
/// on, its downloadable components and its DigiCompta use ("recurring;entry only").
/// </summary>
public class StoredSoftware
{
    public string PcfCode { get; set; } = "";
    public SoftwaresAndServicesDto Software { get; set; } = new();
    public List<MySoftwareSetupDto> Setups { get; set; } = new();
    public List<MySoftwareComponentDto> Components { get; set; } = new();
    public string? Digicompta { get; set; }
}

/// <summary>A request about a licence (manage the offer, terminate an add-on) as the mail to the partners carries it.</summary>
public class StoredSoftwareRequest
{
    public string Kind { get; set; } = "";
    public string? By { get; set; }
    public DateTime At { get; set; }
    public ManageSoftwareDto Request { get; set; } = new();
}
