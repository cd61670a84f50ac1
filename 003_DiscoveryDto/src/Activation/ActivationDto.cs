namespace Discovery.Dto.Activation;

/// <summary>
/// Asks to activate a licence, proved by its web key, on the given computer keys. MachineKeys is
/// null for a SaaS licence, which has no computers.
/// </summary>
public class ActivationDto
{
    public string? PcfCode { get; set; }
    public int LicNumero { get; set; }
    public string? CleWeb { get; set; }
    public List<string>? MachineKeys { get; set; }
}
