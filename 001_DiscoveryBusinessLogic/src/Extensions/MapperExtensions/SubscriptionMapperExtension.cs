/*
 * Converts between the subscription API's DTOs and the preferences-centre nodes. Reading copies
 * the category, code and label and turns IsSubscribed into IsActive. Saving does the reverse and
 * adds the contact and user ids. Null maps to null, and the sequence overloads project lazily, a
 * null sequence giving an empty one.
 */
using Discovery.BusinessLogic.Models;
using SubscriptionsDtos;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the preferences centre's subscriptions to and from the subscription API.
/// </summary>
public static class SubscriptionMapperExtension
{
    public static PreferencesCenterNodeModel? ConvertToSubscriptionModel(this SubscriptionDto? dto)
    {
        return dto is null
            ? null
            : new PreferencesCenterNodeModel
            {
                Category = dto.Category,
                Code = dto.Code,
                Label = dto.Label,
                IsActive = dto.IsSubscribed
            };
    }

    /// <summary>
    /// Each choice is saved for the given contact on behalf of the given user.
    /// </summary>
    public static SubscriptionSaveDto? ConvertToSubscriptionSaveDto(this PreferencesCenterNodeModel? model, int contactId, string userId)
    {
        return model is null
            ? null
            : new SubscriptionSaveDto
            {
                ContactId = contactId,
                UserId = userId,
                Category = model.Category,
                Code = model.Code,
                IsSubscribed = model.IsActive
            };
    }

    public static IEnumerable<PreferencesCenterNodeModel> ConvertToSubscriptionModels(this IEnumerable<SubscriptionDto?>? dtos)
    {
        return dtos?.Select(s => s.ConvertToSubscriptionModel()) ?? Enumerable.Empty<PreferencesCenterNodeModel>();
    }

    public static IEnumerable<SubscriptionSaveDto> ConvertToSubscriptionSaveDtos(this IEnumerable<PreferencesCenterNodeModel?>? models, int contactId, string userId)
    {
        // The same contactId and userId are stamped on every saved item. The projection runs only
        // when the result is enumerated, so each enumeration builds new DTOs.
        return models?.Select(s => s.ConvertToSubscriptionSaveDto(contactId, userId)) ?? Enumerable.Empty<SubscriptionSaveDto>();
    }
}
