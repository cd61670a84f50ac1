/*
 * Reads and saves a contact's subscription preferences through the subscriptions API, converting
 * between subscription DTOs and PreferencesCenterNodeModel. Both methods validate first and return
 * an empty array or false when PrepareAsync reports failure. Both wrap the HTTP call in RunAsync.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Privivan.Common;
using SubscriptionsDtos;
using System.Globalization;

namespace Discovery.BusinessLogic.Services;

public class PreferencesCenterService : DiscoveryServiceBase, IPreferencesCenterService
{
    private readonly IHttpService _httpService;

    public PreferencesCenterService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
    }

    public async Task<PreferencesCenterNodeModel[]> Get(int contactId)
    {
        if (!await PrepareAsync(delegate {
            // A contactId of 0 is treated as missing.
            if (contactId == default) { throw new ArgumentNullException(nameof(contactId)); }}))
        {
            return Array.Empty<PreferencesCenterNodeModel>();
        }

        // TwoLetterISOLanguageName gives a language code, for example "fr" under the fr-FR
        // culture, and that code is what the countryISO parameter receives.
        var countryISO = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        // The language parameter is left empty. Three category_code pairs, built from the enums,
        // are excluded inside a bracketed list.
        var url = $"api/v1/subscriptions?contactId={contactId}&countryISO={countryISO}&language=&" +
                  $"excludedCodes=[{SubscriptionCategory.Newsletter}_{NewsletterCode.Autre}," +
                                  $"{SubscriptionCategory.Newsletter}_{NewsletterCode.Supprime}," +
                                  $"{SubscriptionCategory.Formation}_{FormationCode.RegistrePaiementElectronique}]";

        var response = await RunAsync(async () => await _httpService.GetAsync<SubscriptionDto[]>(url));

        if (!response.IsSuccess)
        {
            return Array.Empty<PreferencesCenterNodeModel>();
        }

        return response.Content
            .ConvertToSubscriptionModels()
            .ToArray();
    }

    public async Task<bool> Save(PreferencesCenterNodeModel[] models, int contactId, string userId)
    {
        if (!await PrepareAsync(delegate
        {
            if (models is null) { throw new ArgumentNullException(nameof(models)); }
            if (contactId == default) { throw new ArgumentNullException(nameof(contactId)); }
            if (string.IsNullOrWhiteSpace(userId)) { throw new ArgumentNullException(nameof(userId)); }
        }))
        {
            return false;
        }

        // Each node model is converted together with the contact id and the user id, which become
        // part of the save DTOs.
        var dtos = models.ConvertToSubscriptionSaveDtos(contactId, userId).ToArray();
        var url = $"api/v1/subscriptions";
        var response = await RunAsync(async () => await _httpService.PostJsonAsync<SubscriptionSaveResultDto>(url, dtos));

        // Both conditions are required: the HTTP call must succeed and the returned
        // SubscriptionSaveResultDto must report Success.
        return response.IsSuccess && response.Content.Success;
    }
}
