namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The tier (company account) of the signed-in user: its identity, its contacts, its licences and
/// the flags that tell what kind of account it is.
/// </summary>
public class TierModel
{
    public string? PcfCode { get; set; }

    /// <summary>
    /// Company name.
    /// </summary>
    public string? RaisonSociale { get; set; }

    /// <summary>
    /// Tier type code (e.g. "C" for client).
    /// </summary>
    public string? PcfType { get; set; }

    public UserModel[] Contacts { get; set; } = Array.Empty<UserModel>();
    public LicenceModel[] Licences { get; set; } = Array.Empty<LicenceModel>();

    public bool IsRetailer { get; set; }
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
    public bool IsMajorAccount { get; set; }
    public bool IsPrescripteur { get; set; }
    public bool IsVip { get; set; }
}
