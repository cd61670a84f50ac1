using Discovery.Dto.Www;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The licences offered in a licence select: each licence once, by article then number.</summary>
internal static class LicenceChoices
{
    public static List<DiscoveryWwwLicenceDto> Distinct(IEnumerable<DiscoveryWwwLicenceDto> licences)
        => licences
            .GroupBy(l => l.LicenceNumero)
            .Select(g => g.First())
            .OrderBy(l => l.ArticleLabel)
            .ThenBy(l => l.LicenceNumero)
            .ToList();

    /// <summary>Licence number to "article - number".</summary>
    public static Dictionary<string, string> ToChoices(IEnumerable<DiscoveryWwwLicenceDto> licences)
        => licences.ToDictionary(
            l => l.LicenceNumero.ToString(),
            l => string.IsNullOrEmpty(l.ArticleLabel) ? l.LicenceNumero.ToString() : $"{l.ArticleLabel} - {l.LicenceNumero}");
}
