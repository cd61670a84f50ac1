namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A company of the user's account, with the details a software activation sends for it.
/// </summary>
public class UserCompanyModel
{
    public string? CompanyCode { get; set; }
    public string? CmpNom { get; set; }
    public string? CmpAdr { get; set; }
    public string? CmpTel { get; set; }
    public string? CmpEmail { get; set; }
}
