using System.Collections;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Dto.Saas;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The contacts of the signed-in account, each with whether it holds a SaaS seat, and the number of
/// seats of the account: the view moves contacts in and out of the seats and sends the changes.
/// </summary>
public interface ISaasCollaboratorAssignViewModel : IViewModelList<DiscoverySaasCollabAccessDto>
{
    /// <summary>The number of SaaS seats of the account.</summary>
    int maxSaasCollab { get; }

    /// <summary>Raised when the management is over (changes sent, or nothing to send): the view closes.</summary>
    event Func<Task>? UserManaged;

    /// <summary>Closes without sending anything.</summary>
    Task CloseModal();

    /// <summary>Sends the seats given and taken back; raises <see cref="UserManaged"/> when accepted.</summary>
    Task AddRemovePreContactFromSaasCollab(DiscoveryAddRemoveSaasCollabContactsDto contacts);
}

public class SaasCollaboratorAssignViewModel : ViewModelBase<DiscoverySaasCollabAccessDto>, ISaasCollaboratorAssignViewModel
{
    private readonly ISaasUserService _saasUserService;
    private List<DiscoverySaasCollabAccessDto> _collaborators = new();
    private DiscoveryAddRemoveSaasCollabContactsDto? _pending;

    public SaasCollaboratorAssignViewModel(ISaasUserService saasUserService)
    {
        _saasUserService = saasUserService;
        Model = new DiscoverySaasCollabAccessDto();
    }

    public int maxSaasCollab { get; private set; }

    public event Func<Task>? UserManaged;

    protected override async Task InitializeCoreAsync()
    {
        var collaborators = _saasUserService.GetSaasCollabList();
        var maximum = _saasUserService.GetSaasCollabMaxNumbers();
        _collaborators = (await collaborators ?? Enumerable.Empty<DiscoverySaasCollabAccessDto>())
            .OrderBy(c => c.ContactEmail)
            .ToList();
        maxSaasCollab = await maximum;
    }

    /// <summary>True while changes were asked for and not accepted by the server.</summary>
    public bool CanSave() => _pending is not null;

    public Task CloseModal() => RaiseUserManagedAsync();

    public async Task AddRemovePreContactFromSaasCollab(DiscoveryAddRemoveSaasCollabContactsDto contacts)
    {
        _pending = contacts;
        if (!await SaveAsync())
        {
            return;
        }

        _pending = null;
        await RaiseUserManagedAsync();
    }

    protected override async Task<bool> SaveCoreAsync()
    {
        if (_pending is null)
        {
            return false;
        }
        if (!await _saasUserService.AddRemovePreContactFromSaasCollab(_pending))
        {
            return false;
        }

        // The seats now held, so that a reopened list starts from the saved state.
        var added = _pending.ContactsToAdd.Select(c => c.CctEmail).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var removed = _pending.ContactsToRemove.Select(c => c.CctEmail).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var collaborator in _collaborators)
        {
            if (added.Contains(collaborator.ContactEmail))
            {
                collaborator.IsSaasCollaborator = true;
            }
            else if (removed.Contains(collaborator.ContactEmail))
            {
                collaborator.IsSaasCollaborator = false;
            }
        }
        return true;
    }

    private async Task RaiseUserManagedAsync()
    {
        if (UserManaged is null)
        {
            return;
        }
        foreach (var handler in UserManaged.GetInvocationList().Cast<Func<Task>>())
        {
            await handler();
        }
    }

    public IEnumerator<DiscoverySaasCollabAccessDto> GetEnumerator() => _collaborators.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
