/*
 * Handles a company-name change request in three ordered steps: it merges the model's old and new
 * attachments and uploads them under a fresh group key, opens a support ticket through
 * CreateZendeskTicket that carries the same key, then posts the authenticated user's identity to
 * the tier API. If a step does not return 200, the method returns that code at once, so a ticket
 * exists only after a successful upload. The result is an HTTP-style status code.
 */
using Privivan.Common;
using System.Text.Json;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services.ZendeskService;
using Discovery.Dto;

namespace Discovery.BusinessLogic.Services;

public class CompanyService : DiscoveryServiceBase, ICompanyService
{
    private readonly IZendeskService _zendeskService;
    private readonly IUploadeFileService _uploadeFileService;
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public CompanyService(IZendeskService zendeskService,
        IUploadeFileService uploadeFileService,
        ILoggerService loggerService,
        IUserService userService,
        IErrorsService errorsService,
        IHttpService httpService) : base(loggerService, errorsService)
    {
        _zendeskService = zendeskService;
        _uploadeFileService = uploadeFileService;
        _httpService = httpService;
        _userService = userService;
    }

    public async Task<int> UpdateCompanyName(CompanyNameModel companyNameModel)
    {
        // A null model returns 500 before anything is uploaded.
        if (companyNameModel is null)
        {
            return 500;
        }
        // A new GUID per request is passed to both Upload and CreateZendeskTicket, so the ticket
        // can refer to this batch of files.
        var groupKey = Guid.NewGuid().ToString();

        var files = GetFiles(companyNameModel);

        var response = await _uploadeFileService.Upload(files, groupKey);

        if (response != 200)
        {
            return response;
        }

        // ContactUpdateModel is read only when IsCustomerManagement is true. Otherwise the PcfCode
        // and the comment stay empty strings.
        var subject = companyNameModel.IsCustomerManagement ? "Clients | Informations - Changement de situation du client" : "Changement de Raison Sociale";
        var customerPcfCode = string.Empty;

        var comment = string.Empty;

        if (companyNameModel.IsCustomerManagement)
        {
            customerPcfCode = companyNameModel.ContactUpdateModel.CustomerPcfCode;
            comment = companyNameModel.ContactUpdateModel.RequestReason;
        }

        var createZendeskResponse = await _zendeskService.CreateZendeskTicket(ZendeskFrom.UpdateCompanyName, subject, comment,
            customerPcfCode, groupKey, "FR");
        if (createZendeskResponse != 200)
        {
            return createZendeskResponse;
        }

        // The body holds only the authenticated user's email and names, taken from
        // _userService.AuthentifiedUser.
        var dto = new UpdateCompanyNameDto
        {
            Email = _userService.AuthentifiedUser.Email,
            FirstName = _userService.AuthentifiedUser.FirstName,
            LastName = _userService.AuthentifiedUser.LastName
        };

        const string url = "api/v2/tier/updateCompanyName";

        var responseMessage = await RunAsync(async () => await _httpService.PostJsonAsync(url, dto));
        return (int)responseMessage.StatusCode;
    }

    /// <summary>
    /// OldFiles may be null and is then skipped. NewestFiles is read with no null check, so it must
    /// be set. A key found in both sets makes Dictionary.Add throw ArgumentException.
    /// </summary>
    private static Dictionary<string, (Microsoft.AspNetCore.Components.Forms.IBrowserFile, Downloader)> GetFiles(CompanyNameModel companyNameModel)
    {
        Dictionary<string, (Microsoft.AspNetCore.Components.Forms.IBrowserFile, Downloader)> files = new();
        var oldFiles = companyNameModel.OldFiles;
        oldFiles?.ToList().ForEach(o => files.Add(o.Key, o.Value));
        companyNameModel.NewestFiles.ToList().ForEach(o => files.Add(o.Key, o.Value));
        return files;
    }
}
