using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Contacts;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.ContactsService;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The contact page: the account's licences, what assistance it is entitled to, and the requests
/// (contact forms, call-backs) sent through IAppointmentService.
/// </summary>
public interface IContactsViewModel : IViewModel<ContactsModel>
{
    /// <summary>The account's licences: licence number → label.</summary>
    Task<Dictionary<string, string>> GetUserLicences();

    Task<bool> HasAssistanceService();

    Task<bool> IsContactPremium();

    bool IsTiersVip();

    /// <summary>True for an expert or a reseller account.</summary>
    bool IsUserExpertOrRvd();

    /// <summary>Sends a contact request to the sales team, a reseller or an expert.</summary>
    Task<bool> CreateContactFormAsync(ContactsModel model, ContactType contactType, List<string> licences);

    Task<bool> CreateCallBackAsync(ContactsModel model);

    Task<bool> CreatePremiumCallBack(CallBackModel model);
}

public class ContactsViewModel : ViewModelBase<ContactsModel>, IContactsViewModel
{
    private readonly IAppointmentService _appointmentService;
    private readonly IUserService _userService;

    public ContactsViewModel(IAppointmentService appointmentService, IUserService userService)
    {
        _appointmentService = appointmentService;
        _userService = userService;
        Model = new ContactsModel();
    }

    public async Task<Dictionary<string, string>> GetUserLicences()
    {
        await _userService.WaitTiersLoadedTask;
        return await _appointmentService.GetLicencesByPcfcode() ?? new Dictionary<string, string>();
    }

    public async Task<bool> HasAssistanceService()
    {
        await _userService.WaitTiersLoadedTask;
        return await _appointmentService.HasAssistanceService();
    }

    public async Task<bool> IsContactPremium()
    {
        await _userService.WaitTiersLoadedTask;
        var pcfCode = _userService.PcfCode;
        return !string.IsNullOrWhiteSpace(pcfCode) && await _appointmentService.IsPremiumClient(pcfCode);
    }

    public bool IsTiersVip() => _userService.Tier?.IsVip == true;

    public bool IsUserExpertOrRvd()
        => _userService.TierType.IsExpert(withAffiliates: false) || _userService.TierType.IsRevendeur(withAffiliates: false);

    /// <summary>
    /// Reseller and expert requests go to their own ticket; any other kind is a request to the sales
    /// team. The kind is read by name, as the contact page names it (Rvd, Expert, Commercial).
    /// </summary>
    public Task<bool> CreateContactFormAsync(ContactsModel model, ContactType contactType, List<string> licences)
    {
        licences ??= new List<string>();
        return contactType.ToString() switch
        {
            "Rvd" or "RvdContact" => _appointmentService.ZendeskRvdAppointmentTicket(model, licences),
            "Expert" or "ExpertContact" => _appointmentService.ZendeskExpertAppointmentTicket(model, licences),
            _ => _appointmentService.ZendeskCommercialPrivivanAppointmentTicket(model, licences),
        };
    }

    public Task<bool> CreateCallBackAsync(ContactsModel model) => _appointmentService.CreateCallBackAsync(model);

    public Task<bool> CreatePremiumCallBack(CallBackModel model) => _appointmentService.CreatePremiumCallBackAsync(model);
}
