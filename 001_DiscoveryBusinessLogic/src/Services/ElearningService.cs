/*
 * Reads and writes e-learning data through IHttpService: it fetches a paginated course list for a
 * pcf code, enrolls the current user in a learning plan, and saves an assignment. Argument checks
 * run inside PrepareAsync, so invalid input shows the generic error and is logged instead of
 * throwing. HTTP calls run through RunAsync. Enrollment draws on IUserService for the current user
 * and IAddressService for the company address, and a configuration check chooses the assignment
 * endpoint version.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Elearning;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public class ElearningService : DiscoveryServiceBase, IElearningService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;
    private readonly IAddressService _addressService;
    private readonly IConfiguration _configuration;

    readonly JsonSerializerOptions jsonSerializerOptions = new()
    {
        PropertyNameCaseInsensitive = true,
    };

    public ElearningService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService, IUserService userService, IConfiguration configuration, IAddressService addressService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        _addressService = addressService;
        _configuration = configuration;
    }

    /// <summary>
    /// Validation failure and request failure both return the same model with an empty
    /// TrainingCourses list.
    /// </summary>
    public async Task<ElearningModel> GetElearningAsync(string pcfCode, PaginateQuery paginateQuery, CancellationToken cancellationToken)
    {
        //handled exceptions
        ElearningModel emptyDto= new()
        {
            TrainingCourses = new List<TrainingCourseModel>(),
        };

        if (!await PrepareAsync(() =>
        {
            // A blank code such as "  " is rejected just like null.
            if (string.IsNullOrWhiteSpace(pcfCode))
            {
                throw new ArgumentNullException(nameof(pcfCode));
            }

            if (paginateQuery is null)
            {
                throw new ArgumentNullException(nameof(paginateQuery));
            }
        }))
        {
            return emptyDto;
        }

		var url = $"api/v1/Elearning/{pcfCode}";

		url = url.AppendQueryToUrl(paginateQuery, true);

		ResponseMessage<ElearningDto> response =
			await RunAsync(
			async () =>
							await _httpService.GetAsync<ElearningDto>(url, jsonSerializerOptions));

		// Covers both an unsuccessful status and any failure that RunAsync turned into a 500
		// response.
		if (response is null || !response.IsSuccess)
        {
			return emptyDto;
        }

		return response.Content.ToModel();
	}

	public async Task<string> SaveEnrollmentAsync(string learningPlanId)
	{
		// The addresses are fetched first because the enrollment needs the PayCode of the company
		// address.
		var addresses = await _addressService.GetAddresses(_userService.PcfCode);

		// Built from the current user and the current culture. With culture fr-BE, LanguageCode is
		// "fr" and CountryCode is "FR", both taken from the two-letter language name. A
		// non-numeric learningPlanId becomes 0. CountryCodeTier is the PayCode of the first
		// address whose AdrType matches the Company type string, or null when there is none.
		ElearningEnrollmentDto enrollment = new ElearningEnrollmentDto()
		{

			FirstName = _userService.CurrentUser.FirstName,
			LastName = _userService.CurrentUser.LastName,
			Email = _userService.CurrentUser.Email,
			ReferenceId = _userService.CurrentUser.ContactId.ToString(),
			LanguageCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower(),
			LearningPlanId = int.TryParse(learningPlanId, out int result) ? result: default,
			AdditionalFields = new List<AdditionalFieldsDto>(),
			BranchId = 0,
			CountryCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper(),
			UserName = _userService.CurrentUser.FirstName, // useless but still needed
			CountryCodeTier = addresses.Where(a => a.AdrType.Equals(AddressService.AddressTypeToString(AddressTypes.Company))).FirstOrDefault()?.PayCode

        };

		var url = $"api/v1/Elearning/enrollment";

		var response =
			await RunAsync(
			async () =>
							await _httpService.PostJsonAsync<string>(url, enrollment));

		// There is no status check here: on failure the caller gets whatever Content the fallback
		// response from RunAsync holds, and this code never sets it.
		return response.Content;
	}

	public async Task<bool> SaveAssignementAsync(ElearningAssignementModel model)
    {
        // A null model shows the generic error, is logged, and returns false without calling the
        // API.
        if (!await PrepareAsync(() =>
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
        }))
        {
            return false;
        }

        string url;

        // The v2 endpoint is used when DeliveryHelper.CanDisplayCode allows the batch set named
        // here under the current configuration; otherwise v1 is used.
        if(DeliveryHelper.CanDisplayCode(BatchSets.DoceboElearning, _configuration))
        {
            url = "api/v2/Elearning";
        }
        else
        {
            url = "api/v1/Elearning";
        }

        // These handlers are joined over the defaults and, once ordered, come before the 4xx|5xx
        // category handler, so each listed code raises its own message instead of the generic one.
        // 400 and 404 both show article-not-found, 409 already-assigned, 410 expired and 501
        // no-template. None of them throws, so RunAsync still returns the response.
        HttpStatusCode statusCode = (await RunAsync(
          async () => await _httpService.PostJsonAsync(url, model.ToDto()),
            new DiscoveryServiceBaseOptions(
				new StatusCodeHandler
				{
                    StatusCode = (int)HttpStatusCode.BadRequest,
					ErrorTitleResourceKey = "Elearning_ArticleNotFoundErrorTitle",
					ErrorMessageResourceKey = "Elearning_ArticleNotFoundErrorMessage"
				},
                new StatusCodeHandler
				{
                    StatusCode = (int)HttpStatusCode.NotFound,
                    ErrorTitleResourceKey = "Elearning_ArticleNotFoundErrorTitle",
                    ErrorMessageResourceKey = "Elearning_ArticleNotFoundErrorMessage"
                },
                new StatusCodeHandler
				{
                    StatusCode = (int)HttpStatusCode.Conflict,
                    ErrorTitleResourceKey = "Elearning_SessionAlreadyAssignedErrorTitle",
                    ErrorMessageResourceKey = "Elearning_SessionAlreadyAssignedErrorMessage"
                },
                new StatusCodeHandler
				{
                    StatusCode = (int)HttpStatusCode.Gone,
                    ErrorTitleResourceKey = "Elearning_ExpiredErrorTitle",
                    ErrorMessageResourceKey = "Elearning_ExpiredErrorMessage"
                },
                new StatusCodeHandler
				{
                    StatusCode = (int)HttpStatusCode.NotImplemented,
                    ErrorTitleResourceKey = "Elearning_NoELearningTemplateErrorTitle",
                    ErrorMessageResourceKey = "Elearning_NoELearningTemplateErrorMessage"
                })))
                .StatusCode;

        // Only exactly 200 counts as saved; a 201 response or any error status returns false.
        return statusCode == HttpStatusCode.OK;
    }
}
