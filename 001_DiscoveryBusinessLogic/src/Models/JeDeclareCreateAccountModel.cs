using Discovery.BusinessLogic.Attributes;
using Discovery.Dto.Address;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// What is needed to open a JeDeclare account: the company (SIREN + NIC make its SIRET), its
/// address and the contact who will use the account.
/// </summary>
public class JeDeclareCreateAccountModel
{
    private const string ClientResourceQualifiedName = "Components.JeDeclare.JeDeclareCreateAccount";

    private Feature? _feature;

    [LocalizedRequired("FieldCompanyNameMandatory", ClientResourceQualifiedName)]
    public string? CompanyName { get; set; }
    [LocalizedRequired("FieldSirenMandatory", ClientResourceQualifiedName)]
    [LocalizedRegex("^[0-9]{9}$", "FieldSirenInvalid", ClientResourceQualifiedName)]
    public string? Siren { get; set; }
    [LocalizedRequired("FieldNicMandatory", ClientResourceQualifiedName)]
    [LocalizedRegex("^[0-9]{5}$", "FieldNicInvalid", ClientResourceQualifiedName)]
    public string? Nic { get; set; }
    [LocalizedRequired("FieldCivilityMandatory", ClientResourceQualifiedName)]
    public string? Civility { get; set; }
    [LocalizedRequired("FieldFirstNameMandatory", ClientResourceQualifiedName)]
    public string? FirstName { get; set; }
    [LocalizedRequired("FieldLastNameMandatory", ClientResourceQualifiedName)]
    public string? LastName { get; set; }
    [LocalizedRequired("FieldContactEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldContactEmailInvalid", ClientResourceQualifiedName)]
    public string? ContactEmail { get; set; }
    [LocalizedRequired("FieldPhoneMandatory", ClientResourceQualifiedName)]
    [LocalizedPhone("FieldPhoneInvalid", ClientResourceQualifiedName)]
    public string? Phone { get; set; }
    [LocalizedRequired("FieldJdcLoginMandatory", ClientResourceQualifiedName)]
    public string? JdcLogin { get; set; }
    [LocalizedRequired("FieldAddressStreetMandatory", ClientResourceQualifiedName)]
    public string? AddressStreet { get; set; }
    public string? AddressComplementary { get; set; }
    [LocalizedRequired("FieldAddressZipCodeMandatory", ClientResourceQualifiedName)]
    public string? AddressZipCode { get; set; }
    [LocalizedRequired("FieldAddressCityMandatory", ClientResourceQualifiedName)]
    public string? AddressCity { get; set; }
    [LocalizedRequired("FieldAddressCountryMandatory", ClientResourceQualifiedName)]
    public string? AddressCountry { get; set; }
    public string? AddressCountryCode { get; set; }

    /// <summary>
    /// Called after the address fields were changed from a found place; the argument tells
    /// whether the street changed too.
    /// </summary>
    public Action<bool>? RefreshForm { get; set; }

    /// <summary>
    /// The place chosen in the address search. Choosing one fills the zip code and the city from
    /// it, then asks the form to refresh them.
    /// </summary>
    public Feature? Feature
    {
        get => _feature;
        set
        {
            _feature = value;
            if (value?.Properties is not { } place)
            {
                return;
            }

            if (!string.IsNullOrEmpty(place.Postcode))
            {
                AddressZipCode = place.Postcode;
            }

            if (!string.IsNullOrEmpty(place.City))
            {
                AddressCity = place.City;
            }

            RefreshForm?.Invoke(!string.IsNullOrEmpty(place.Street));
        }
    }
}
