namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The personal information page of a contact.
/// </summary>
public class PersonalInformationModel
{
    public int ContactId { get; set; }
    public string? CompanyName { get; set; }
}
