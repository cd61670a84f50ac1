using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// An online trial folder to create for a tier: the article to try and the folder's name.
/// </summary>
public class TrialVersionsOnLineCreateModel
{
    private const string ClientResourceQualifiedName = "Components.TrialVersions.TrialVersionsOnLineCreateModalContent";
    private const string ArticleSeparator = "___";

    public string? PcfCode { get; set; }
    public string? UserEmail { get; set; }

    /// <summary>
    /// The chosen article as one key, "code___shortName", so that one list value carries both.
    /// </summary>
    [LocalizedRequired("FieldSoftwareMandatory", ClientResourceQualifiedName)]
    public string? ArticleCodeAndShortName { get; set; }
    public string? ArticleCode { get; set; }
    public string? ArticleShortName { get; set; }
    public string? ApplicationName { get; set; }

    [LocalizedRequired("FieldFolderNameMandatory", ClientResourceQualifiedName)]
    public string? FolderName { get; set; }

    /// <summary>
    /// The name the folder field held before the form last changed it.
    /// </summary>
    public string? FolderNameOld { get; set; }

    /// <summary>
    /// Builds the ArticleCodeAndShortName key, e.g. ("1234", "ACC") gives "1234___ACC".
    /// </summary>
    public static string ArticleCodeAndShortNameToString(string? articleCode, string? shortName)
        => $"{articleCode}{ArticleSeparator}{shortName}";
}
