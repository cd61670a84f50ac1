/*
 * Client-side service for customer-management screens that calls backend endpoints through the
 * HTTP service, maps the returned DTOs to models and files some requests as support tickets. Most
 * calls are wrapped in the base class's RunAsync, and most URLs are built from the signed-in
 * user's PcfCode plus whether the current tier is an expert tier. Failed calls are turned into
 * neutral results instead of exceptions: empty pages or lists, default models, false, or a status
 * code as an int. Export is the exception to this pattern: it uses its own HttpClient and reads
 * the response body as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services.ZendeskService;
using Discovery.Dto;
using Discovery.Dto.CustomerManagement;
using Privivan.Authentification.Dtos;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;

namespace Discovery.BusinessLogic.Services;

public class CustomerManagementService : DiscoveryServiceBase, ICustomerManagementService
{
    private readonly IZendeskService _zendeskService;
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;
    private readonly ITierService _tierService;
    /// <summary>
    /// Used only by ExportCustomersAsync, which calls it directly instead of going through
    /// RunAsync.
    /// </summary>
    private readonly HttpClient _exportHttpClient;
    /// <summary>
    /// Shared case-insensitive options used by the POST calls and some GETs; several other methods
    /// build an identical instance of their own.
    /// </summary>
    readonly JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

    public CustomerManagementService(IHttpService httpService,
        IUserService userService,
        ITierService tierService,
        ILoggerService loggerService,
        IErrorsService errorsService,
        HttpClient exportHttpClient,
        IZendeskService zendeskService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        _tierService = tierService;
        _exportHttpClient = exportHttpClient;
        _zendeskService = zendeskService;
    }

    /// <summary>
    /// Wraps the single sort column and the field filters in a PaginateQuery and posts it. The
    /// server returns one page of DTOs plus the overall item count, and the count is passed through
    /// unchanged so paging controls stay correct.
    /// </summary>
    public async Task<PaginatedResponse<CustomerManagementModel>> GetAsync(int skip,
                                                                           int take,
                                                                           SortParameter sortedColumn,
                                                                           List<Field> fields,
                                                                           CancellationToken cancellationToken)
    {
        var allianceCode = _userService.AuthentifiedUser.PcfCode;
        var isExpert = _tierService.TierType.IsExpert();

        var paginateQuery = new PaginateQuery(skip, take, new List<SortParameter> { sortedColumn }, fields);

        // The bool interpolates as "True" or "False", so the backend receives the expert flag as a
        // path segment.
        var url = $"/api/v1/customerManagement/{allianceCode}/{isExpert}";

        var response =
            await RunAsync(() => _httpService.PostJsonAsync<PaginatedResponse<CustomerManagementDto>>(url, paginateQuery, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));

        // Only an exact 200 counts as success; any other status gives an empty page with a total
        // of 0.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            return new PaginatedResponse<CustomerManagementModel>(Enumerable.Empty<CustomerManagementModel>(), 0);
        }

        return new PaginatedResponse<CustomerManagementModel>(response.Content.Datas.ToModels(), response.Content.TotalItems);
    }

    public async Task<CustomerManagementQuickAccessCardModel> GetQuickAccessCardAsync()
    {
        var allianceCode = _userService.AuthentifiedUser.PcfCode;
        var isExpert = _tierService.TierType.IsExpert();
        var url = $"/api/v1/customerManagement/quickAccessCards/{allianceCode}/{isExpert}";
        var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var response = await RunAsync(() => _httpService.GetAsync<CustomerManagementQuickAccessCardDto>(url, serializerOptions));
        // A null response or a non-success result gives a default model, so the caller always has
        // an object to bind.
        if (response == null || !response.IsSuccess)
        {
            return new CustomerManagementQuickAccessCardModel();
        }

        return response.Content.ToModel();
    }

    /// <summary>
    /// Passing null exports all customers; otherwise the list is sent as one comma-joined query
    /// value, so ["A1","B2"] becomes pcfCodes=A1,B2.
    /// </summary>
    public async Task<byte[]> ExportCustomersAsync(List<string> pcfCodes = null)
    {
        var allianceCode = _userService.AuthentifiedUser.PcfCode;
        var isExpert = _tierService.TierType.IsExpert();
        var url = $"/api/v1/customerManagement/{allianceCode}/{isExpert}/export";

        if (pcfCodes != null)
        {
            url = url.AppendQueryToUrl("pcfCodes", string.Join(",", pcfCodes));
        }

        try
        {
            // The stream is disposed when the method returns, including when an exception is
            // caught below.
            using var contentStream = await _exportHttpClient.GetStreamAsync(url);

            if (contentStream is null) return null;

            var fileMemoryStream = new List<byte>(32768);

            int b;
            // Bytes are copied one at a time until ReadByte returns -1 at the end of the stream;
            // the list starts with 32768 slots of capacity.
            while ((b = contentStream.ReadByte()) is not -1)
            {
                fileMemoryStream.Add((byte)b);
            }

            return fileMemoryStream.ToArray();
        }
        catch
        {
            // Any failure while fetching or reading returns null, so callers cannot tell an empty
            // export from an error.
            return null;
        }
    }

    public async Task<IEnumerable<ContractTypeModel>> GetContractTypeListAsync()
    {
        const string url = $"/api/v1/customerManagement/contract-types";
        var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<ContractTypeDTO>>(url));

        // Any non-200 status gives an empty sequence rather than null.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            return Enumerable.Empty<ContractTypeModel>();
        }

        return response.Content.ToModels();
    }

    public async Task<IEnumerable<FunctionalLevelModel>> GetFunctionalLevelListAsync()
    {
        const string url = $"/api/v1/customerManagement/functional-levels";
        var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<FunctionalLevelDto>>(url));

        if (response.StatusCode != HttpStatusCode.OK)
        {
            return Enumerable.Empty<FunctionalLevelModel>();
        }

        return response.Content.ToModels();
    }

    public async Task<int> AddSoftwareDownloadProhibition(List<int> licenceProhibitions)
    {
        const string url = "api/v1/customerManagement/addSoftwareDownloadProhibition";
        var response = await RunAsync(() => _httpService.PostJsonAsync(url, licenceProhibitions, jsonSerializerOptions));
        // Returns the raw status code, for example 200 or 400; if RunAsync yields no response, it
        // returns 500.
        return (int)(response?.StatusCode ?? HttpStatusCode.InternalServerError);
    }

    public async Task<bool> DetachCustomersAsync(DetachCustomerModel model)
    {
        // Each dictionary key is a (PcfCode, company name) pair and its value is that company's
        // licence numbers. The entries are sorted by PcfCode so the ticket lists customers in a
        // stable order.
        var customersToDetach = model.CompaniesLicenses.Select(s => new DetachCustomersDetailDto
        {
            PcfCode = s.Key.Item1,
            CompanyName = s.Key.Item2,
            Licenses = new List<int>(s.Value)
        }).OrderBy(x => x.PcfCode).ToList();

        var subject = "Liste Clients - Demande de détachement client";
        var bodyBuilder = new StringBuilder();
        // Each customer gets three lines: "code - name", its licences joined with ", ", and a
        // blank separator line.
        customersToDetach.ForEach(c =>
        {
            bodyBuilder.AppendLine($"{c.PcfCode} - {c.CompanyName}");
            bodyBuilder.AppendLine($"{string.Join(", ", c.Licenses.Select(s => $"{s}"))}");
            bodyBuilder.AppendLine();
        });
        bodyBuilder.AppendLine();
        bodyBuilder.AppendLine($"Commentaire sur la demande de détachement : {model.Reason}");

        var result = await _zendeskService.CreateZendeskTicket(ZendeskFrom.CustomerManagementDetachCustomers, subject, bodyBuilder.ToString());

        // Succeeds only when the ticket service reports exactly 200.
        return result == (int)HttpStatusCode.OK; 
    }

    public async Task<bool> SendDownloadLinkToCustomer(CustomerManagementSendDownloadLinkModel sendDownloadLink)
    {
        // DownloadLatest is appended to the path as its string form.
        var url = "api/v1/customerManagement/sendDownloadLinkToCustomer/" + sendDownloadLink.DownloadLatest;
        var response = await RunAsync(() => _httpService.PostJsonAsync(url, sendDownloadLink.ToDto(), jsonSerializerOptions));
        return (response?.StatusCode ?? HttpStatusCode.InternalServerError) == HttpStatusCode.OK;
    }

    public async Task<int> RemoveSoftwareDownloadProhibition(List<int> licenceProhibitions)
    {
        const string url = "api/v1/customerManagement/removeSoftwareDownloadProhibition";
        var response = await RunAsync(() => _httpService.PostJsonAsync(url, licenceProhibitions, jsonSerializerOptions));
        // Mirrors AddSoftwareDownloadProhibition, including the 500 result when no response is
        // returned.
        return (int)(response?.StatusCode ?? HttpStatusCode.InternalServerError);
    }

    public async Task<CustomerManagementDetailInformationsModel> GetCustomerInformations(string customerPcfCode)
    {
        // The PcfCode is concatenated into the path without URL encoding.
        var url = "/api/v1/customerManagement/getCustomerInformations/" + customerPcfCode;
        var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var response = await RunAsync(() => _httpService.GetAsync<CustomerManagementDetailInformationsDto>(url, serializerOptions));
        if (response == null || !response.IsSuccess)
        {
            return new CustomerManagementDetailInformationsModel();
        }

        return response.Content.ToModel();
    }

    public async Task<CustomerWithSoftwareLicenseInformationsModel> GetCustomerWithSoftwareLicenseInformations(string customerPcfCode)
    {
        var url = "/api/v1/customerManagement/getCustomerWithSoftwareLicenseInfos/" + customerPcfCode;
        var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var response = await RunAsync(() => _httpService.GetAsync<CustomerWithSoftwareLicenseInformationsDto>(url, serializerOptions));
        if (response == null || !response.IsSuccess)
        {
            return new CustomerWithSoftwareLicenseInformationsModel();
        }

        return response.Content.ToModel();
    }

    public async Task<bool> ContactUpdateRequest(ContactUpdateModel model)
    {
        var subject = "Clients | Informations - Changement de situation du client";
        var bodyBuilder = new StringBuilder();

        bodyBuilder.AppendLine("Commentaire du demandeur :");
        bodyBuilder.AppendLine($"{model.ContactUpdateMessage}");
        var body = bodyBuilder.ToString();

        // The customer's PcfCode is passed along so the ticket is tied to that customer; the body
        // holds only the requester's message.
        var result = await _zendeskService.CreateZendeskTicket(ZendeskFrom.CustomerManagementUpdateContact, subject, body, model.CustomerPcfCode);

        return result == (int)HttpStatusCode.OK;
    }

    public async Task<PaginatedResponse<CustomerManagementDetailTrialVersionModel>> GetTrialVersionsAsync(bool IsProspect,
        string customerPcfCode,
        bool isSaas,
        PaginateQuery paginateQuery)
    {
        // The code comes from the user's tier, not from AuthentifiedUser as in the other methods.
        var pcfCode = _userService.Tier.PcfCode;

        // Prospects have no customer code, so their URL omits that segment; otherwise the customer
        // code sits between "trialVersions" and the SaaS flag.
        var url = IsProspect ?
            $"api/v1/customerManagement/{pcfCode}/trialVersions/{isSaas}" :
            $"api/v1/customerManagement/{pcfCode}/trialVersions/{customerPcfCode}/{isSaas}";

        // Paging and sorting go in the query string because this call is a GET, unlike GetAsync,
        // which posts its query.
        url = url.AppendQueryToUrl(paginateQuery);

        var response =
            await RunAsync(() => _httpService.GetAsync<PaginatedResponse<CustomerManagementDetailTrialVersionDto>>(url, jsonSerializerOptions));

        // A null response is treated as a 500, so both a missing response and a non-200 status
        // give an empty page.
        if ((response?.StatusCode ?? HttpStatusCode.InternalServerError) != HttpStatusCode.OK)
        {
            return new PaginatedResponse<CustomerManagementDetailTrialVersionModel>(Enumerable.Empty<CustomerManagementDetailTrialVersionModel>(), 0);
        }

        return new PaginatedResponse<CustomerManagementDetailTrialVersionModel>(response.Content.Datas.ToModels(), response.Content.TotalItems);
    }

    public async Task<bool> SaveTrialVersionAsync(CustomerManagementDetailCreateTrialVersionModel model)
    {
        // Without a SaaS/on-premise choice, the request is never sent.
        if (model.IsSaas == null)
        {
            return false;
        }

        // The caller's model is modified in place with the retailer's identity before it is
        // converted to a DTO.
        model.RetailerPcfCode = _userService.AuthentifiedUser.PcfCode;
        // A cell phone number is preferred; the professional number is used only when no cell
        // number is set.
        model.RetailerPhone = _userService.AuthentifiedUser.CellPhoneNumber ?? _userService.AuthentifiedUser.ProfessionalPhoneNumber;
        model.RetailerEmail = _userService.AuthentifiedUser.Email;
        model.RetailerCompanyName = _userService.Tier.RaisonSociale;
        model.IsExpert = _userService.TierType.IsExpert();

        var url = "api/v1/customerManagement/trialVersions/create";

        var response = await RunAsync(() => _httpService.PostJsonAsync(url, model.ToDto(), jsonSerializerOptions));
        // The result depends on IsSuccess, not on a 200 status as in most other methods.
        return response.IsSuccess;
    }

    public async Task<bool> NotifyCustomerEmailClickedAsync(string demoHash)
    {
        // Both the user's email and the hash are URL-encoded because they are placed inside path
        // segments.
        var url = "api/v1/customerManagement/trialVersions/notifyDemoCustomerEmailClicked/" + System.Net.WebUtility.UrlEncode(_userService.AuthentifiedUser.Email) + "/" + System.Net.WebUtility.UrlEncode(demoHash);
        // A 410 response is set to raise the expired-link error message through the base class's
        // status handling, and the POST body is an empty string.
        var response = await RunAsync(() => _httpService.PostJsonAsync(url, string.Empty, jsonSerializerOptions), new DiscoveryServiceBaseOptions(new List<StatusCodeHandler>
        {
            new StatusCodeHandler()
            {
                StatusCode = 410,
                RaiseErrorMessage = true,
                ErrorTitleResourceKey = "ExpiredLink_Title",
                ErrorMessageResourceKey = "ExpiredLink_Message"
            }
        }));

        // Any status other than 200, including the handled 410, returns false.
        return response.StatusCode == HttpStatusCode.OK;
    }

    public async Task<List<Tuple<string, string>>> GetCustomerEmailAndCompanyNamesAsync()
    {
        var allianceCode = _userService.AuthentifiedUser.PcfCode;
        var isExpert = _tierService.TierType.IsExpert();
        // Uses the same alliance-code and expert-flag path scheme as GetAsync.
        var url = $"/api/v1/customerManagement/customerEmails/{allianceCode}/{isExpert}";

        var response = await RunAsync(() => _httpService.GetAsync<List<Tuple<string, string>>>(url, jsonSerializerOptions));

        // Content is returned without any status check or mapping, so the caller receives whatever
        // the response holds.
        return response.Content;
    }
}
