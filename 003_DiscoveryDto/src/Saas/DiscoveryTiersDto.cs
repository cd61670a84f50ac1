using Discovery.Dto.Contacts;
using Discovery.Dto.Licences;

namespace Discovery.Dto.Saas;

/// <summary>
/// A tier as the back office sends it, with its contacts, its licences and the flags that tell
/// what kind of customer or partner it is.
/// </summary>
public class DiscoveryTiersDto
{
    public string? PcfCode { get; set; }

    /// <summary>
    /// Company name.
    /// </summary>
    public string? PcfRs { get; set; }
    public string? PcfType { get; set; }
    public bool EstRevendeur { get; set; }
    public List<DiscoveryContactDto> Contacts { get; set; } = new();
    public List<DiscoveryLicencesDto> Licences { get; set; } = new();
    public bool IsRvdG01 { get; set; }
    public bool IsRvdG04 { get; set; }
    public bool IsRvdG10 { get; set; }
    public bool IsRvdG11 { get; set; }
    public bool IsRvdF03 { get; set; }
    public bool IsRvdF04 { get; set; }
    public bool IsRvdF05 { get; set; }
    public bool IsPrePI { get; set; }
    public bool IsPrePXX { get; set; }
    public bool IsAccountant { get; set; }
    public bool IsExpert { get; set; }
    public bool IsEducation { get; set; }

    /// <summary>
    /// Major account.
    /// </summary>
    public bool IsGc { get; set; }
    public bool IsPrescripteur { get; set; }
    public bool IsVIP { get; set; }
}
