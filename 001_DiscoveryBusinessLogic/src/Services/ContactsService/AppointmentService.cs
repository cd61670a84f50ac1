/*
 * Turns contact and callback requests from the signed-in user into calls to an appointments HTTP
 * API or into Zendesk tickets. Most public methods share one shape: PrepareAsync runs a validation
 * delegate that throws on bad input and yields a bool, and when that bool is false the method
 * returns false or null without making any call. Otherwise the remote call runs inside RunAsync,
 * and the result's IsSuccess picks between its Content and a default. The authenticated user from
 * IUserService supplies names, PcfCode and tier type at call time. The three ticket methods build
 * a French multi-line description and count a status of 200 as success.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Contacts;
using Discovery.BusinessLogic.Services.ZendeskService;
using Privivan.Authentification.Dtos;
using Privivan.Common;
using System.Text;
using static Discovery.BusinessLogic.Models.Contacts.CallBackModel;

namespace Discovery.BusinessLogic.Services.ContactsService;

/// <summary>
/// Class for the appointment service
/// </summary>
public class AppointmentService : DiscoveryServiceBase, IAppointmentService
{
    private readonly IHttpService _httpService;
    /// <summary>
    /// Read on each call rather than cached, so every request reflects whoever is authenticated at
    /// that moment.
    /// </summary>
    private readonly IUserService _userService;
    private readonly IAddressService _addressService;
    private readonly IZendeskService _zendeskService;

    /// <summary>
    /// Class constructor
    /// </summary>
    /// <param name="loggerService"></param>
    /// <param name="errorsService"></param>
    /// <param name="httpService"></param>
    /// <param name="userService"></param>
    /// <param name="addressService"></param>
    /// <param name="zendeskService"></param>
    public AppointmentService(ILoggerService loggerService, IErrorsService errorsService, IHttpService httpService, IUserService userService, IAddressService addressService, IZendeskService zendeskService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        _addressService = addressService;
        _zendeskService = zendeskService;
    }

    /// <summary>
    /// Create call back for all licences
    /// </summary>
    /// <param name="contacts"></param>
    /// <returns></returns>
    public async Task<bool> CreateCallBackAsync(ContactsModel contacts)
    {
        // A null contacts object is rejected. The licence number is optional here: "" or null
        // passes, but "12a" throws.
        var check = await PrepareAsync(delegate
        {
            if (contacts == null)
            {
                throw new ArgumentNullException(nameof(contacts));
            }

            if (!string.IsNullOrEmpty(contacts.LicenceNumber) && !int.TryParse(contacts.LicenceNumber, out _))
            {
                throw new ArgumentException("le type de LicenceNumber est invalide");
            }
        }, nameof(CreateCallBackAsync));
        if (!check) return false;

        // An empty or missing licence number falls through to 0. For example, "" fails TryParse
        // and sends 0, while "123" sends 123.
        int licNbr = 0;
        if(int.TryParse(contacts.LicenceNumber, out int probablyLic))
        {
            licNbr = probablyLic;
        }

        // First and last name come from the authenticated user, not from the contacts form. The
        // service code is derived from the user's tier type.
        var callback = new WebCallbackDto
        {
            Comment = contacts.Commentaries,
            LicenceNumber = licNbr,
            Email = contacts.Email,
            FirstName = _userService.AuthentifiedUser.FirstName,
            LastName = _userService.AuthentifiedUser.LastName,
            PhoneNumber = contacts.PhoneNumber,
            CreationDate = DateTime.Now,
            Service = GetUserService()
        };

        var url = "api/v1/appointments/callBack";

        // Only IsSuccess is used; whatever the post returns as content is ignored.
        var res = await RunAsync(async delegate 
        { 
            return await _httpService.PostJsonAsync(url, callback);
        });

        return res.IsSuccess;
    }

    /// <summary>
    /// Create premium callback
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public async Task<bool> CreatePremiumCallBackAsync(CallBackModel callback)
    {
        var check = await PrepareAsync(delegate
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // Unlike CreateCallBackAsync, a premium callback requires a licence number that parses
            // as an int, so "" throws here.
            if (!int.TryParse(callback.LicenceNumber, out var licNbr))
            {
                throw new ArgumentException("le type de LicenceNumber est invalide");
            }
        }, nameof(CreatePremiumCallBackAsync));

        if (!check) return false;

        // The int.Parse below cannot fail, because the same string already passed TryParse during
        // validation. AppointmentDate is read with .Value, so the caller must supply a date; a
        // null date throws InvalidOperationException. The service code is always TEC, whatever the
        // user's tier.
        var webCall = new WebCallbackDto
        {
            Comment = callback.Commentaries,
            LicenceNumber = int.Parse(callback.LicenceNumber),
            Email = callback.Email,
            FirstName = _userService.AuthentifiedUser.FirstName,
            LastName =  _userService.AuthentifiedUser.LastName,
            PhoneNumber = callback.PhoneNumber,
            CreationDate = DateTime.Now,
            Service = CallBackService.TEC.ToString(),
            ScheduledAppointmentDate = callback.AppointmentDate.Value,
            ScheduledAppointmentTimeSlot = callback.AppointementSchedule
        };

        var url = "api/v1/appointments/premiumCallBack";

        var res = await RunAsync(async delegate
        {
            return await _httpService.PostJsonAsync(url, webCall);  
        });

        return res.IsSuccess;
    }

    /// <summary>
    /// Get licences by pcfcode
    /// </summary>
    /// <returns></returns>
    public async Task<Dictionary<string, string>> GetLicencesByPcfcode()
    {
        // Requires the authenticated user to have a non-empty PcfCode.
        var check = await PrepareAsync(delegate 
        {
            if (string.IsNullOrEmpty(_userService.AuthentifiedUser.PcfCode))
            {
                throw new ArgumentNullException("PcfCode");
            }
        }, nameof(GetLicencesByPcfcode));

        if (!check) return null;
        // The PcfCode is inserted as a URL path segment as it stands, with no encoding.
        var url = $"api/v1/appointments/licences/{_userService.AuthentifiedUser.PcfCode}";

        var res = await RunAsync(async delegate
        {
            return await _httpService.GetAsync<Dictionary<string, string>>(url);
        });

        // Returns null both when validation fails and when the call fails. Callers must therefore
        // treat null differently from an empty dictionary, which means the call succeeded and
        // found no licences.
        if (!res.IsSuccess) return null;
        return res.Content;

    }

    /// <summary>
    /// Has assistance service days to confirm the call back
    /// </summary>
    /// <returns></returns>
    public async Task<bool> HasAssistanceService()
    {
        // Returns false for a missing PcfCode, a failed call, or a real "no" from the API, so
        // callers cannot tell these cases apart.
        var check = await PrepareAsync(delegate
        {
            if (string.IsNullOrEmpty(_userService.AuthentifiedUser.PcfCode))
            {
                throw new ArgumentNullException("PcfCode");
            }
        }, nameof(HasAssistanceService));

        if (!check) return false;
        var url = $"api/v1/appointments/hasAssistance/{_userService.AuthentifiedUser.PcfCode}";

        var res = await RunAsync(async delegate
        {
            return await _httpService.GetAsync<bool>(url);
        });


        if (!res.IsSuccess) return false;
        return res.Content;
    }

    /// <summary>
    /// Check if client tiers is premium
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    public async Task<bool> IsPremiumClient(string pcfCode)
    {
        // Unlike the other lookups, this checks the pcfCode passed in, not the authenticated
        // user's.
        var check = await PrepareAsync(delegate
        {
            if (string.IsNullOrEmpty(pcfCode))
            {
                throw new ArgumentNullException("pcfCode");
            }
        }, nameof(IsPremiumClient));

        if (!check) return false;

        var url = $"api/v1/appointments/isPremium/{pcfCode}";

        var res = await RunAsync(async delegate
        {
            return await _httpService.GetAsync<bool>(url);  
        });

        if (!res.IsSuccess) return false;
        return res.Content;
    }

    /// <summary>
    /// Create zendesk ticket for licences
    /// </summary>
    /// <param name="contacts"></param>
    /// <param name="licences"></param>
    /// <returns></returns>
    public async Task<bool> ZendeskCommercialPrivivanAppointmentTicket(ContactsModel contacts, List<string> licences)
    {
        // Only contacts is validated, so the licences list is read without a null check.
        var check = await PrepareAsync(delegate
        {
            if (contacts == null)
            {
                throw new ArgumentNullException(nameof(contacts));
            }
        }, nameof(ZendeskCommercialPrivivanAppointmentTicket));

        if (!check) return false;

        await _addressService.GetAddressByType(_userService.PcfCode, AddressService.AddressTypeToString(Enumerations.AddressTypes.Company));

        var subject = "Un client souhaite prendre contact avec le service commercial PRIVIVAN";

        var desc = new StringBuilder();
        desc.AppendLine($"Commentaires pour la demande : {contacts.Commentaries}");
        desc.AppendLine();
        desc.AppendLine("Veuillez me contacter au");
        desc.AppendLine($"Email : {contacts.Email}");
        desc.AppendLine($"Téléphone : {contacts.PhoneNumber}");
        desc.AppendLine();
        // An empty list is written as the placeholder "pas de licences connues". For example,
        // ["12","34"] gives "Licences : 12, 34".
        var licStr = licences.Count > 0 ? string.Join(", ", licences) : "pas de licences connues";
        desc.AppendLine($"Licences : {licStr}");


        // CreateZendeskTicket returns a numeric status, and only exactly 200 counts as success;
        // 201, for example, returns false.
        var resTicket = await _zendeskService.CreateZendeskTicket(Enumerations.ZendeskFrom.AppointmentTicketCommercialPrivivan, subject, desc.ToString(), null, null);

        return resTicket == 200;
    }

    /// <summary>
    /// Create zendesk expert ticket
    /// </summary>
    /// <param name="contacts"></param>
    /// <param name="licences"></param>
    /// <returns></returns>
    public async Task<bool> ZendeskExpertAppointmentTicket(ContactsModel contacts, List<string> licences)
    {
            var check = await PrepareAsync(delegate
            {
                if (contacts == null)
                {
                    throw new ArgumentNullException(nameof(contacts));
                }
            }, nameof(ZendeskExpertAppointmentTicket));

            if (!check) return false;

            // Looks up the company-type address for the user's PcfCode. The result is dereferenced
            // when the description is built, so GetAddressByType must return a non-null address.
            var address = await _addressService.GetAddressByType(_userService.PcfCode, AddressService.AddressTypeToString(Enumerations.AddressTypes.Company));

            var subject = "Un client souhaite être mis en contact avec un Expert-Comptable";

            var desc = new StringBuilder();
            desc.AppendLine($"Commentaires pour la demande : {contacts.Commentaries}");
            desc.AppendLine();
            desc.AppendLine("Veuillez me contacter au");
            desc.AppendLine($"Email : {contacts.Email}");
            desc.AppendLine($"Téléphone : {contacts.PhoneNumber}");
            desc.AppendLine();
            // Unlike the commercial ticket, the expert ticket includes the company address in its
            // description.
            desc.AppendLine($"Adresse : {address.CompleteAddress}");
            desc.AppendLine();
            var licStr = licences.Count > 0 ? string.Join(", ", licences) : "pas de licences connues";
            desc.AppendLine($"Licences : {licStr}");

            var resTicket = await _zendeskService.CreateZendeskTicket(Enumerations.ZendeskFrom.AppointmentTicketExpert, subject, desc.ToString(), null, null);

            return resTicket == 200;
    }

    /// <summary>
    /// Create zendesk RVD ticket for licences
    /// </summary>
    /// <param name="contacts"></param>
    /// <param name="licences"></param>
    /// <returns></returns>
    public async Task<bool> ZendeskRvdAppointmentTicket(ContactsModel contacts, List<string> licences)
    {
        var check = await PrepareAsync(delegate
        {
            if (contacts == null)
            {
                throw new ArgumentNullException(nameof(contacts));
            }
        }, nameof(ZendeskRvdAppointmentTicket));

        if (!check) return false;

        // Same company-address lookup as for the expert ticket; it is dereferenced below, so a
        // null result would throw.
        var address = await _addressService.GetAddressByType(_userService.PcfCode, AddressService.AddressTypeToString(Enumerations.AddressTypes.Company));

        var subject = "Un client souhaite être mis en contact avec un Revendeur";

        var desc = new StringBuilder();
        desc.AppendLine($"Commentaires pour la demande : {contacts.Commentaries}");
        desc.AppendLine();
        desc.AppendLine("Veuillez me contacter au");
        desc.AppendLine($"Email : {contacts.Email}");
        desc.AppendLine($"Téléphone : {contacts.PhoneNumber}");
        desc.AppendLine();
        desc.AppendLine($"Adresse : {address.CompleteAddress}");
        desc.AppendLine();
        var licStr = licences.Count > 0 ? string.Join(", ", licences) : "pas de licences connues";
        desc.AppendLine($"Licences : {licStr}");

        // Same success rule as the other tickets: only a status of exactly 200 returns true.
        var resTicket = await _zendeskService.CreateZendeskTicket(Enumerations.ZendeskFrom.AppointmentTicketRvd, subject, desc.ToString(), null, null);

        return resTicket == 200;
    }

    /// <summary>
    /// Method to get user service callback
    /// </summary>
    /// <returns></returns>
    private string GetUserService()
    {
        // Tier checks run in a fixed order (expert, revendeur, client, prospect) and the first
        // match wins. Prospects and any unrecognised tier both map to DIR.
        if(_userService.TierType.IsExpert())
        {
            return CallBackService.EXP.ToString();
        }
        else if(_userService.TierType.IsRevendeur())
        {
            return CallBackService.RVD.ToString();
        }
        else if(_userService.TierType.IsClient()) 
        {
            return CallBackService.ENT.ToString();
        }
        else if(_userService.TierType.IsProspect())
        {
            return CallBackService.DIR.ToString();
        }
        else return CallBackService.DIR.ToString();
        
    }

    /// <summary>
    /// Runs no PrepareAsync validation, so a null list throws from string.Join before any call. The
    /// licence numbers are joined with hyphens into a single path segment: ["12","34"] requests
    /// ".../countrybylicences/12-34", and an empty list requests ".../countrybylicences/".
    /// </summary>
    public async Task<string> GetCountryByLicences(List<string> licNumbers)
    {

        var url = $"api/v1/appointments/countrybylicences/{string.Join("-", licNumbers)}";

        var res = await RunAsync<string>(async delegate
        {
            return await _httpService.GetAsync<string>(url);
        });

        // A failed call yields null, just as a failed licence lookup does.
        if (!res.IsSuccess) return null;
        return res.Content;

    }
}
