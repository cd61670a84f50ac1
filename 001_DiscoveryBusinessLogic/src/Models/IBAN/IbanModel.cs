using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.IBAN;

/// <summary>
/// Bank details (RIB) of the account. When they are changed, the new IBAN must differ from
/// CurrentIban and the user must give consent.
/// </summary>
public class IbanModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.IBAN.IbanModule";

    [LocalizedRequired("IbanRequired", ResourceQualifiedName)]
    [LocalizedIban("IbanInvalid", ResourceQualifiedName)]
    [LocalizedNotSameIban(nameof(CurrentIban), "IbanSameAsCurrent", ResourceQualifiedName)]
    public string? Iban { get; set; }

    [LocalizedRequired("BicRequired", ResourceQualifiedName)]
    [LocalizedBic("BicInvalid", ResourceQualifiedName)]
    public string? Bic { get; set; }

    /// <summary>
    /// The IBAN in use, shown to the user while a new one is typed.
    /// </summary>
    public string? CurrentIban { get; set; }

    /// <summary>
    /// Must be checked (true) to save.
    /// </summary>
    [LocalizedRequired("ConsentRequired", ResourceQualifiedName)]
    public bool Consent { get; set; }

    public DateTime? RibDateCreation { get; set; }
}
