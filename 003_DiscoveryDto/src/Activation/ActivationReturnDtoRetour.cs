namespace Discovery.Dto.Activation;

/// <summary>
/// Result of a successful activation: the licence's activation code and one unlock code per
/// computer.
/// </summary>
public class ActivationReturnDtoRetour
{
    public int LicenceId { get; set; }
    public string? CleWeb { get; set; }
    public string? CodeActivation { get; set; }
    public string? RaisonSociale { get; set; }
    public List<MachCoRsDto> MachCoRsDtos { get; set; } = new();
}
