/*
 * Holds a country's code, name and numeric dialling prefix. The two read-only properties render
 * that prefix, so 33 becomes "+33" and "(+33)".
 */
namespace Discovery.BusinessLogic.Services.PhoneService;

public class CountryPhoneDto
{
    public string Code { get; set; }
    public string Name { get; set; }
    public int InternationalIdentifier { get; set; }

    public string InternationalIdentifierFormatted
    {
        get { return $"+{InternationalIdentifier}"; }
    }

    public string InternationalIdentifierToDisplay
    {
        get { return $"(+{InternationalIdentifier})"; }
    }
}
