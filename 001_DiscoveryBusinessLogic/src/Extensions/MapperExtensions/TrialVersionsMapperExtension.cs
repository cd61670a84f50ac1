/*
 * Maps trial-version data between DTOs and models. Online trial entries go both ways, a creation
 * request becomes a demo article DTO, and demo articles become their available-article form. The
 * collection methods use a deferred Select, so each element is converted when the result is
 * enumerated, and a null element becomes a null entry.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;
using Discovery.Dto.TrialVersions;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class TrialVersionsMapperExtension
{
    /// <summary>
    /// Dto => Model
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    public static TrialVersionsOnLineModel? ToModel(this TrialVersionsOnLineDto? dto)
    {
        // The DTO's FolderId becomes the model Id.
        return dto is null
            ? null
            : new TrialVersionsOnLineModel
            {
                Id = dto.FolderId,
                ApplicationName = dto.ApplicationName,
                FolderName = dto.FolderName,
                StartDateUtc = dto.StartDateUtc,
                EndDateUtc = dto.EndDateUtc,
                ArticleCode = dto.ArticleCode,
                ArticleShortName = dto.ArticleShortName,
                AttachedContactEmail = dto.AttachedContactEmail
            };
    }

    /// <summary>
    /// IEnumerable Dto => IEnumerable model
    /// </summary>
    /// <param name="dtos"></param>
    /// <returns></returns>
    public static IEnumerable<TrialVersionsOnLineModel> ToModels(this IEnumerable<TrialVersionsOnLineDto>? dtos)
    {
        // Each ToModel call keeps its own null check, so [dto, null] gives [model, null].
        return dtos?.Select(s => s.ToModel()) ?? Enumerable.Empty<TrialVersionsOnLineModel>();
    }

    /// <summary>
    /// Model => Dto
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static TrialVersionsOnLineDto? ToDto(this TrialVersionsOnLineModel model)
    {
        // Id and AttachedContactEmail are not copied, so a Model => Dto => Model trip loses them.
        return new TrialVersionsOnLineDto
        {
            ApplicationName = model.ApplicationName,
            FolderName = model.FolderName,
            StartDateUtc = model.StartDateUtc,
            EndDateUtc = model.EndDateUtc,
            ArticleCode = model.ArticleCode,
            ArticleShortName = model.ArticleShortName
        };
    }

    /// <summary>
    /// Enumerator Model => Enumerator Dto
    /// </summary>
    /// <param name="models"></param>
    /// <returns></returns>
    public static IEnumerable<TrialVersionsOnLineDto> ToDtos(this IEnumerable<TrialVersionsOnLineModel>? models)
    {
        return models?.Select(s => s.ToDto()) ?? Enumerable.Empty<TrialVersionsOnLineDto>();
    }


    public static SaasDemoCreateArticleDto? ToDto(this TrialVersionsOnLineCreateModel model)
    {
        // PcfCode is written twice: once as the connected tiers inside UserConnected and once as
        // the article's own PcfCode. The user email becomes the connected contact.
        return new SaasDemoCreateArticleDto
        {
            ArticleCode = model.ArticleCode,
            UserConnected = new DiscoverySaasUserDto
            {
                TiersConnected = model.PcfCode,
                ContactConnected = model.UserEmail
            },
            FolderName = model.FolderName,
            PcfCode = model.PcfCode
        };
    }


    public static SaasDemoArticleAvailableDto? ToAvailable(this SaasDemoArticleDto? dto)
    {
        // Only ArtCode, Label and ShortName are carried over.
        return dto is null ? null : new SaasDemoArticleAvailableDto { ArtCode = dto.ArtCode, Label = dto.Label, ShortName = dto.ShortName };
    }

    public static IEnumerable<SaasDemoArticleAvailableDto> ToAvailable(this IEnumerable<SaasDemoArticleDto>? dtos)
    {
        // The method group binds to the single-item ToAvailable above, so null elements give null
        // entries.
        return dtos?.Select(ToAvailable) ?? Enumerable.Empty<SaasDemoArticleAvailableDto>();
    }
}
