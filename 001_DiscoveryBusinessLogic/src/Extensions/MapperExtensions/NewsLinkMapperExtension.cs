/*
 * Maps news links between NewsLinkDto and NewsLink, which carry only Link. NewsMapperExtension
 * uses the sequence forms for a news item's Links. Every method is marked ExcludeFromCodeCoverage,
 * so coverage reports skip them.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class NewsLinkMapperExtension
{
    [ExcludeFromCodeCoverage]
    public static NewsLink? ConvertToNewsLinkModel(this NewsLinkDto dto)
    {
        return dto == null
            ? null
            : new NewsLink()
            {
                Link = dto.Link
            };
    }

    [ExcludeFromCodeCoverage]
    public static NewsLinkDto? ConvertToNewsLinkDto(this NewsLink model)
    {
        return model == null
            ? null
            : new NewsLinkDto()
            {
                Link = model.Link
            };
    }

    /// <summary>
    /// A null sequence yields an empty one, which lets NewsMapperExtension call ToList on a null
    /// Links value without failing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static IEnumerable<NewsLink> ConvertToNewsLinkModels(this IEnumerable<NewsLinkDto>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertToNewsLinkModel())
               ??
               Enumerable.Empty<NewsLink>();
    }

    [ExcludeFromCodeCoverage]
    public static IEnumerable<NewsLinkDto> MapToNewsLinkDtos(this IEnumerable<NewsLink>? models)
    {
        return models?
                   .Select(s => s.ConvertToNewsLinkDto())
               ??
               Enumerable.Empty<NewsLinkDto>();
    }
}
