using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Models.TechnicalSupport;

namespace Discovery.BusinessLogic.Models.Activation;

public class ActivationWizardProductReferenceModel
{
    private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";
    /// <summary>
    /// Zero means no licence chosen yet, so the default value fails this rule.
    /// </summary>
    [LocalizedNotZero("FieldLicenceNumberMandatory", ClientResourceQualifiedName)]
    public int SelectedLicenceNumber { get; set; }

    public string? SelectedLicenceValue { get; set; }

    /// <summary>
    /// Null when no completion licence has the selected number, e.g. while it is still 0. Setting it
    /// selects its number.
    /// </summary>
    public CompletionLicenceModel? SelectedLicence
    {
        get => CompletionLicences?.FirstOrDefault(cl => cl.LicenceNumber == SelectedLicenceNumber);
        set => SelectedLicenceNumber = value?.LicenceNumber ?? 0;
    }

    [LocalizedRequired("FieldWebKeyMandatory", ClientResourceQualifiedName)]
    [LocalizedRegex("^CW[0-9]{4}$", "FieldWebKeyFormat", ClientResourceQualifiedName)]
    public string? WebKey { get; set; }

    /// <summary>
    /// The company number sent with the software activation (the wizard does not ask for it).
    /// </summary>
    public string? CompanyNumber { get; set; }

    public List<CompletionLicenceModel> CompletionLicences = new List<CompletionLicenceModel>();

    [LocalizedRequired("InvalidLicenceMessage", ClientResourceQualifiedName)]
    public bool IsValidLicence { get; set; }
    /// <summary>
    /// The error shows only when a value was entered and the licence is not valid; an empty value
    /// keeps it hidden.
    /// </summary>
    public string IsValidLicenceClass => !IsValidLicence && !string.IsNullOrEmpty(SelectedLicenceValue) ? "" : "hidden";
    public string? InvalidLicenceMessage { get; set; }
    public Dictionary<int, string> LicencesDataSource { get; set; } = new Dictionary<int, string>();
    [LocalizedRequired("InvalidWebKeyMessage", ClientResourceQualifiedName)]
    public bool IsValidWebKey { get; set; }
}
