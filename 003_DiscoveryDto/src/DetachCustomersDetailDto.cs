namespace Discovery.Dto;

/// <summary>
/// One customer in a detachment request, with the licence numbers concerned.
/// </summary>
public class DetachCustomersDetailDto
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }
    public List<int> Licenses { get; set; } = new();
}
