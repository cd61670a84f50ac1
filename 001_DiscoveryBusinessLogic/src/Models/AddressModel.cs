using Discovery.Dto.Address;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// An address of a tier. AdrType tells which one it is (company, bill, delivery…).
/// </summary>
public class AddressModel
{
    public string? PcfCode { get; set; }
    public string? AdrType { get; set; }
    public string? AdrNom { get; set; }
    public string? AdrBatiment { get; set; }
    public string? AdrRue { get; set; }
    public string? AdrComp { get; set; }
    public string? AdrCp { get; set; }
    public string? AdrVille { get; set; }

    /// <summary>
    /// Country code; Country holds the country's name.
    /// </summary>
    public string? PayCode { get; set; }
    public string? Country { get; set; }

    public string? AdrModificator { get; set; }
    public DateTime? DtMaj { get; set; }

    /// <summary>
    /// The place picked from the address suggestions, if any.
    /// </summary>
    public Feature? Feature { get; set; }

    /// <summary>
    /// The address on one line, e.g. "Bât. A, 12 rue Haute, 2e étage, 75001 Paris, France"; empty
    /// parts are left out.
    /// </summary>
    public string CompleteAddress => string.Join(", ", new[]
    {
        AdrBatiment,
        AdrRue,
        AdrComp,
        string.Join(" ", new[] { AdrCp, AdrVille }.Where(p => !string.IsNullOrWhiteSpace(p))),
        Country
    }.Where(p => !string.IsNullOrWhiteSpace(p)));
}
