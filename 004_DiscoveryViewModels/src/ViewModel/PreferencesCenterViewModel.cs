/*
 * Edits one contact's subscription nodes. Initialization resolves the contact (falling back to the
 * current, then the signed-in user) and loads its nodes. It then snapshots each node's IsActive by
 * Id. CanSave compares with that snapshot, DiscardChangeAsync restores it, and only a successful
 * save replaces it. The contact and company address are loaded too, because CanSubscribe checks
 * them per channel. An UnsavedChangesGuard built on CanSave and DiscardChangeAsync is registered
 * when initialization ends and disposed with the view model.
 */
using System.Collections;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The communication preferences of a contact: every subscription (node) with its state. Saving
/// sends them all; leaving the page with unsaved changes asks first.
/// </summary>
public interface IPreferencesCenterViewModel : IViewModelList<PreferencesCenterNodeModel>
{
    int ContactId { get; set; }

    /// <summary>True when the signed-in user may only look (another contact, not an administrator).</summary>
    bool Readonly { get; }

    IModalOptions? UnsavedModalOptions { get; set; }

    RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }

    /// <summary>True when a subscription differs from the saved state.</summary>
    bool CanSave();

    Task DiscardChangeAsync();

    /// <summary>Whether the contact can subscribe to that node (e.g. SMS needs a mobile number).</summary>
    bool CanSubscribe(PreferencesCenterNodeModel node);
}

public class PreferencesCenterViewModel : ViewModelBase<PreferencesCenterNodeModel>, IPreferencesCenterViewModel
{
    private readonly IPreferencesCenterService _preferencesCenterService;
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly IAddressService _addressService;
    private readonly UnsavedChangesGuard _unsavedChangesGuard;

    private List<PreferencesCenterNodeModel> _nodes = new();
    /// <summary>
    /// Saved IsActive per node Id. A node whose Id is missing here never counts as changed and is
    /// never restored.
    /// </summary>
    private Dictionary<string, bool> _savedStates = new();
    private UserModel? _contact;
    private AddressModel? _companyAddress;

    public PreferencesCenterViewModel(IPreferencesCenterService preferencesCenterService, IUserService userService,
        ILoginService loginService, IAddressService addressService, INavigationService navigationService, IModalService modalService)
    {
        _preferencesCenterService = preferencesCenterService;
        _userService = userService;
        _loginService = loginService;
        _addressService = addressService;
        _unsavedChangesGuard = new UnsavedChangesGuard(navigationService, modalService, CanSave, DiscardChangeAsync);
    }

    public int ContactId { get; set; }

    /// <summary>
    /// Recomputed on every read from the user service's rights for ContactId, so it follows later
    /// changes of ContactId.
    /// </summary>
    public bool Readonly => !UserRights.CanEditContact(_userService, ContactId);

    public IModalOptions? UnsavedModalOptions
    {
        get => _unsavedChangesGuard.Options;
        set => _unsavedChangesGuard.Options = value;
    }

    public RenderFragment<IModalOptions>? UnsavedModalContent
    {
        get => _unsavedChangesGuard.Content;
        set => _unsavedChangesGuard.Content = value;
    }

    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;

        // 0 means no contact was given. It becomes the current user's contact, else the signed-in
        // user's, else stays 0.
        if (ContactId == 0)
        {
            ContactId = _userService.CurrentUser?.ContactId ?? _userService.AuthentifiedUser?.ContactId ?? 0;
        }

        var nodes = await _preferencesCenterService.Get(ContactId);
        _nodes = nodes.ToList();
        // Grouping by Id keeps the first node's state when Ids repeat, so ToDictionary does not
        // throw on duplicates.
        _savedStates = _nodes.GroupBy(n => n.Id).ToDictionary(g => g.Key, g => g.First().IsActive);

        // Reuses CurrentUser when it is the same contact, instead of asking the login service.
        _contact = _userService.CurrentUser?.ContactId == ContactId
            ? _userService.CurrentUser
            : await _loginService.GetUserByContactId(ContactId);

        var pcfCode = _userService.PcfCode;
        // Without a PcfCode no company address is read, and the mail check receives null.
        if (!string.IsNullOrWhiteSpace(pcfCode))
        {
            _companyAddress = await _addressService.GetAddressByType(pcfCode, AddressService.AddressTypeToString(AddressTypes.Company));
        }

        // Registered last, so a failure in any load above leaves no guard registered.
        _unsavedChangesGuard.Register();
    }

    /// <summary>
    /// For example, a node saved active and now unticked makes this true, unless the user is
    /// Readonly.
    /// </summary>
    public bool CanSave() => !Readonly && _nodes.Any(n => _savedStates.TryGetValue(n.Id, out var saved) && saved != n.IsActive);

    /// <summary>
    /// The phone and SMS checks use _contact!, so CanSubscribe assumes initialization has run; the
    /// mail check uses the company address instead.
    /// </summary>
    public bool CanSubscribe(PreferencesCenterNodeModel node) => ContactChannels.Of(node) switch
    {
        ContactChannel.Mail => SubscriptionRules.CanSubscribeToMailContact(_companyAddress),
        ContactChannel.Phone => SubscriptionRules.CanSubscribeToPhoneContact(_contact!),
        ContactChannel.Sms => SubscriptionRules.CanSubscribeToSmsContact(_contact!),
        _ => true
    };

    public Task DiscardChangeAsync()
    {
        foreach (var node in _nodes)
        {
            if (_savedStates.TryGetValue(node.Id, out var saved))
            {
                node.IsActive = saved;
            }
        }

        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sends every subscription; a node the contact cannot subscribe to is sent unsubscribed.
    /// </summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (Readonly)
        {
            return false;
        }

        // Runs before sending, so a ticked node the contact cannot use goes out unsubscribed and
        // also shows unticked afterwards.
        foreach (var node in _nodes.Where(n => n.IsActive && !CanSubscribe(n)))
        {
            node.IsActive = false;
        }

        // Uses the edited contact's login id, else the signed-in user's, else an empty string.
        var userId = _contact?.Id ?? _userService.AuthentifiedUser?.Id ?? string.Empty;
        var saved = await _preferencesCenterService.Save(_nodes.ToArray(), ContactId, userId);
        if (saved)
        {
            // Renewed only on success. After a failed save, CanSave still reports the edits,
            // including nodes switched off above.
            _savedStates = _nodes.GroupBy(n => n.Id).ToDictionary(g => g.Key, g => g.First().IsActive);
        }

        StateHasChanged();
        return saved;
    }

    public IEnumerator<PreferencesCenterNodeModel> GetEnumerator() => _nodes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _unsavedChangesGuard.Dispose();
        }
        base.Dispose(disposing);
    }
}
