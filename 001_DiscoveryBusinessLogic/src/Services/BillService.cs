/*
 * Reads paged bill and credit lists, requests bill exports, posts contract terminations and
 * handles payment-mode change requests against the backend API. Each public method runs its input
 * checks through PrepareAsync before any HTTP call, wraps the backend call in RunAsync, and then
 * tests IsSuccess. Failed reads return an empty page or null, and failed writes return false. The
 * signed-in user's code, email and names come from IUserService and are copied into outgoing data.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Bill;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Exports;
using ExportType = Discovery.Dto.Exports.ExportType;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Discovery.BusinessLogic.Services.ZendeskService;
using Discovery.BusinessLogic.Models.Bills;
using Discovery.BusinessLogic.Enumerations;

namespace Discovery.BusinessLogic.Services
{
    public class BillService : DiscoveryServiceBase, IBillService
    {
        private readonly IHttpService _httpService;
        private readonly IUserService _userService;
        private readonly IZendeskService _zendeskService;
        private readonly HttpClient _httpClient;

        public BillService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService, IUserService userService, IZendeskService zendeskService, HttpClient httpClient)
        : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
            _httpClient = httpClient;
            _zendeskService = zendeskService;
        }

        public async Task<PaginatedResponse<BillModel>> GetBillsAsync(string pcfCode, PaginateQuery paginateQuery)
        {
            // One empty result, with zero items and a total of 0, serves both a failed check and a
            // failed call. Callers of this method therefore get an empty page rather than null.
            var emptyBillDtoList = new PaginatedResponse<BillModel>(Enumerable.Empty<BillModel>(), 0);
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
                if (paginateQuery == null) throw new ArgumentNullException(nameof(paginateQuery));
            }, nameof(GetBillsAsync)))
            {
                return emptyBillDtoList;
            }

            string url = $"api/v3/bills/{pcfCode}";
            // The paging query is appended after the code segment. The API answers with BillDto
            // items, which are mapped to BillModel below.
            url = url.AppendQueryToUrl(paginateQuery);
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            var response = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<BillDto>>(url, options));
            if (response == null || !response.IsSuccess)
            {
                return emptyBillDtoList;
            }
            var paginatedResponseBills = response.Content;
            // Only the items of the current page are converted, and TotalItems is carried over
            // from the response. For example, 10 items on this page can come with a TotalItems of
            // 57, which paging controls need.
            return new PaginatedResponse<BillModel>(response.Content.Datas.ConvertToBillModels(), paginatedResponseBills.TotalItems);
        }

        public async Task<PaginatedResponse<CreditModel>> GetCreditsAsync(string pcfCode, PaginateQuery paginateQuery)
        {
            var emptyCreditDtoList = new PaginatedResponse<CreditModel>(Enumerable.Empty<CreditModel>(), 0);
            if (!await PrepareAsync(() =>
            {
                // A blank code and a null query both make the check fail before any URL is built.
                if (string.IsNullOrWhiteSpace(pcfCode) || paginateQuery == null) throw new ArgumentNullException("pcfCode");
            }, nameof(GetCreditsAsync)))
            {
                return emptyCreditDtoList;
            }

            string url = $"api/v3/credits/{pcfCode}";
            url = url.AppendQueryToUrl(paginateQuery);
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            var response = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<CreditDto>>(url, options));
            if (response == null || !response.IsSuccess)
            {
                return emptyCreditDtoList;
            }
            var paginatedResponseBills = response.Content;
            // Same shape as GetBillsAsync: items become CreditModel through ConvertToCreditModel,
            // and the response's total count is kept.
            return new PaginatedResponse<CreditModel>(response.Content.Datas.ConvertToCreditModel(), paginatedResponseBills.TotalItems);
        }

        public async Task<bool> TerminateContractAsync(TerminateContractModel terminateContractModel)
        {
            var url = $"api/v1/bills/terminateContract/";
            if (!await PrepareAsync(() =>
            {
                // The model must exist and carry a non-blank phone number. No other field is
                // checked here.
                if (terminateContractModel == null ||
                   string.IsNullOrWhiteSpace(terminateContractModel.PhoneNumber))
                    throw new ArgumentNullException("PhoneNumber");
            }, nameof(TerminateContractAsync)))
            {
                return false;
            }

            TerminateContractDto terminateContractDto = GetTerminateContractDto(terminateContractModel);
            // The DTO mixes the model's data with the signed-in user's data and is posted as JSON.
            // A missing or unsuccessful response gives false.
            var response = await RunAsync(async () => await _httpService.PostJsonAsync(url, terminateContractDto, null));
            if (response == null || !response.IsSuccess)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The request data (article codes, bill number, licence numbers, phone) comes from the
        /// model. The code and the sender identity come from IUserService, not from the model.
        /// </summary>
        private TerminateContractDto GetTerminateContractDto(TerminateContractModel terminateContractModel)
        {
            // SendEmailToAdmin is true for any profile string other than the name of
            // Profile.Unknown, a null profile included. A profile equal to "Unknown" gives false.
            return new TerminateContractDto
            {
                ArticleCodes = terminateContractModel.ArticleCodes,
                BillNumber = terminateContractModel.BillNumber,
                LicenceNumbers = terminateContractModel.LicenceNumbers,
                PcfCode = _userService.PcfCode,
                PhoneNumber = terminateContractModel.PhoneNumber,
                SendEmailToAdmin= !(_userService.AuthentifiedUser.Profile == Profile.Unknown.ToString()),
                SenderEmail = _userService.AuthentifiedUser.Email,
                SenderFirstName = _userService.AuthentifiedUser.FirstName,
                SenderLastName = _userService.AuthentifiedUser.LastName
            };
        }

        public async Task<ExportDataDto> ExportBillsAsync(string pcfCode, ExportType exportType, PaginateQuery paginateQuery)
        {
            // Overwrites PageSize on the caller's query object with int.MaxValue before the query
            // is written into the URL, so the export requests the largest possible page. The
            // caller's object keeps this new size afterwards.
            paginateQuery.PageSize = int.MaxValue;
            string url = $"api/v2/bills/export/{pcfCode}";
            // The export format is added as the exportType query parameter, and the paging query
            // follows it.
            url = url.AppendQueryToUrl("exportType", exportType.ToString());
            url = url.AppendQueryToUrl(paginateQuery);

            // The URL is already built at this point. Only the code is validated, and a failed
            // check returns null without sending a request.
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(ExportBillsAsync)))
            {
                return null;
            }

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            var response = await RunAsync(async () => await _httpService.GetAsync<ExportDataDto>(url, options).ConfigureAwait(false)).ConfigureAwait(false);
            if (response == null || !response.IsSuccess)
            {
                return null;
            }

            return response.Content;
        }

        public async Task<bool> ChangePaymentModeAsync(ChangePaymentModeModel model)
        {
            if (!await PrepareAsync(() =>
            {
                if (model == null) throw new ArgumentNullException(nameof(model));
            }, nameof(ChangePaymentModeAsync)))
            {
                return false;
            }

            //Call Zendesk
            var zendeskSubject = $"Infos de facturation | Demande de changement de mode de paiement";
            var bodySb = new StringBuilder();
            bodySb.AppendLine($"Veuillez me contacter au {model.Phone}");
            // The Zendesk ticket, whose body carries the model's phone number, is created first.
            // Any status other than 200 returns false before the backend is called, and a ticket
            // can exist even when the later post fails.
            var zendeskStatusCode = await _zendeskService.CreateZendeskTicket(ZendeskFrom.ChangePaymentMode, zendeskSubject, bodySb.ToString());

            if (zendeskStatusCode != 200)
                return false;

            var url = $"api/v1/bills/changePaymentMode";

            // These assignments replace whatever the caller put in the model. The admin flag, code
            // and sender identity therefore always come from the signed-in user, and the caller's
            // object is changed as a side effect.
            model.IsAdmin = _userService.AuthentifiedUser.IsAdmin;
            model.PcfCode = _userService.PcfCode;
            model.UserEmail = _userService.AuthentifiedUser.Email;
            model.UserFirstName = _userService.AuthentifiedUser.FirstName;
            model.UserLastName = _userService.AuthentifiedUser.LastName;
            var response = await RunAsync(async () => await _httpService.PostJsonAsync(url, model.ToDto(), null));
            return response.IsSuccess;
        }
    }
}
