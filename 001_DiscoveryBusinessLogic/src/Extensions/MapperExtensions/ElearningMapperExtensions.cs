/*
 * Converts e-learning DTOs into models, and an assignment model back into its DTO. The e-learning
 * summary maps each of its courses through the course overload. Every conversion returns null for
 * null input.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Elearning;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class ElearningMapperExtensions
{
    /// <summary>
    /// Copies the course, contact and validity fields unchanged.
    /// </summary>
    public static TrainingCourseModel? ToModel(this TrainingCourseDto? dto)
    {
        if (dto is null) return null;

        return new TrainingCourseModel
        {
            TierServiceId = dto.TierServiceId,
            ArtFormParcoursId = dto.ArtFormParcoursId,
            ArticleLabel = dto.ArticleLabel,
            ValidityStartDate = dto.ValidityStartDate,
            ValidityEndDate = dto.ValidityEndDate,
            ContactId = dto.ContactId,
            ContactFullName = dto.ContactFullName
        };
    }

    /// <summary>
    /// A null course list becomes an empty one.
    /// </summary>
    public static ElearningModel? ToModel(this ElearningDto? dto)
    {
        // A null course inside the list becomes a null entry, not skipped; totals are copied, not
        // counted from the list.
        if (dto is null) return null;

        return new ElearningModel
        {
            TotalItems = dto.TotalItems,
            AvailablePremiumCourse = dto.AvailablePremiumCourse,
            WithoutContact = dto.WithoutContact,
            TrainingCourses = dto.TrainingCourses?.Select(ToModel).ToList() ?? new List<TrainingCourseModel>()
        };
    }

    /// <summary>
    /// Builds the assignment request from the model's five fields.
    /// </summary>
    public static ElearningAssignementDto? ToDto(this ElearningAssignementModel? model)
    {
        if (model is null) return null;

        return new ElearningAssignementDto
        {
            PcfCode = model.PcfCode,
            TierServiceId = model.TierServiceId,
            ArtFormParcoursId = model.ArtFormParcoursId,
            ContactId = model.ContactId,
            EmailAppCall = model.EmailAppCall
        };
    }
}
