/*
 * Carries a customer's company name, postal address and primary contact as plain nullable strings.
 * The customer-management mapper fills them one to one from the matching DTO. No field is required
 * or checked, so any of them may be null when shown.
 */
namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Company address and primary contact of a customer, for its detail page.
/// </summary>
public class CustomerManagementDetailInformationsModel
{
    public string? CompanyName { get; set; }
    public string? AddressBuildingName { get; set; }
    public string? AddressAddition { get; set; }
    public string? Address { get; set; }
    public string? AddressPostalCode { get; set; }
    public string? AddressCity { get; set; }
    public string? AddressCountry { get; set; }
    public string? PrimaryContactCivility { get; set; }
    public string? PrimaryContactFirstName { get; set; }
    public string? PrimaryContactLastName { get; set; }
    public string? PrimaryContactEmail { get; set; }
    public string? PrimaryContactOfficePhone { get; set; }
    public string? PrimaryContactMobilePhone { get; set; }
}
