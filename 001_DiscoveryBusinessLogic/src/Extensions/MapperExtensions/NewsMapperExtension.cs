/*
 * Maps whole news items between NewsDto and NewsModel. It copies title, content, short content,
 * publication date and category, and hands the Links collection to NewsLinkMapperExtension. As in
 * the link mapper, every method is excluded from code coverage, and single conversions return null
 * for null input.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions
{
    public static class NewsMapperExtension
    {
        [ExcludeFromCodeCoverage]
        public static NewsModel? ConvertToNewsModel(this NewsDto dto)
        {
            // Links becomes a List on the model; a null Links on the DTO gives an empty list
            // because the link sequence converter falls back to an empty sequence.
            return dto == null
                ? null
                : new NewsModel()
                {
                    Title = dto.Title,
                    Content = dto.Content,
                    PublicationDate = dto.PublicationDate,
                    ShortContent = dto.ShortContent,
                    Category = dto.Category,
                    Links = dto.Links.ConvertToNewsLinkModels().ToList()
                };
        }

        [ExcludeFromCodeCoverage]
        public static NewsDto? ConvertToNewsDto(this NewsModel model)
        {
            // On the way out, Links is materialised as an array instead of a list.
            return model == null
                ? null
                : new NewsDto()
                {
                    Title = model.Title,
                    Content = model.Content,
                    PublicationDate = model.PublicationDate,
                    ShortContent = model.ShortContent,
                    Category = model.Category,
                    Links = model.Links.MapToNewsLinkDtos().ToArray()
                };
        }

        [ExcludeFromCodeCoverage]
        public static IEnumerable<NewsModel> ConvertToNewsModels(this IEnumerable<NewsDto?>? dtos)
        {
            // Null sequences give empty ones, and each item is converted only when the result is
            // enumerated.
            return dtos?
                       .Select(s => s.ConvertToNewsModel())
                   ??
                   Enumerable.Empty<NewsModel>();
        }

        [ExcludeFromCodeCoverage]
        public static IEnumerable<NewsDto> ConvertToNewsDtos(this IEnumerable<NewsModel?>? models)
        {
            return models?
                       .Select(s => s.ConvertToNewsDto())
                   ??
                   Enumerable.Empty<NewsDto>();
        }
    }
}
