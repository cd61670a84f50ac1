namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Company name and phone of the customer, as checked before an activation.
/// </summary>
public class CustomerInformationsModel
{
    public string? RaisonSociale { get; set; }
    public string? Phone { get; set; }
}
