namespace Discovery.BusinessLogic.Models.TechnicalSupport;

/// <summary>
/// One computer seat of a licence; IsActive tells whether a computer currently uses it.
/// </summary>
public class ActiveLicenceModel
{
    public bool IsActive { get; set; }
}
