/*
 * Holds the account's users for a list page. InitializeCoreAsync waits for the user service's tier
 * task, then loads the logins of the current PcfCode and flags the primary contact. The loaded
 * list then feeds enumeration, the filter values and the selection checks. Add appends a user from
 * the form, and DeleteManyAsync removes matching users through the login service, never the
 * signed-in one, raising DeleteStart before and DeleteEnd after. Both changes call
 * StateHasChanged.
 */
using System.Collections;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The users (logins) of the account.</summary>
public interface IUsersListViewModel : IViewModelList<UserModel>
{
    /// <summary>
    /// Raised just before the service is called for a deletion; DeleteEnd follows it even when that
    /// call throws.
    /// </summary>
    event Action? DeleteStart;

    event Action? DeleteEnd;

    /// <summary>The profile of the signed-in user.</summary>
    string CurrentUserProfile { get; }

    /// <summary>The profiles the listed users have, for the profile filter.</summary>
    IEnumerable<string> AvailableProfiles { get; }

    /// <summary>The statuses the listed users have, for the status filter.</summary>
    IEnumerable<UserStatus> AvailableStatus { get; }

    /// <summary>
    /// True when the user's ContactId is the signed-in user's; always false for null.
    /// </summary>
    bool IsCurrentUser(UserModel user);

    /// <summary>True when the signed-in user is among the selected users.</summary>
    bool IsCurrentUserSelected();

    /// <summary>Deletes the matching users (never the signed-in user); true when all were deleted.</summary>
    Task<bool> DeleteManyAsync(Func<UserModel, bool> predicate);
}

public class UsersListViewModel : ViewModelBase<UserModel>, IUsersListViewModel
{
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly IContactService _contactService;
    /// <summary>
    /// The one list behind enumeration, filters and deletion; InitializeCoreAsync clears it before
    /// refilling.
    /// </summary>
    private readonly List<UserModel> _users = new();

    public UsersListViewModel(IUserService userService, ILoginService loginService, IContactService contactService)
    {
        _userService = userService;
        _loginService = loginService;
        _contactService = contactService;
    }

    public event Action? DeleteStart;

    public event Action? DeleteEnd;

    /// <summary>
    /// With no signed-in user or no profile, this falls back to nameof, which gives the text
    /// "Unknown".
    /// </summary>
    public string CurrentUserProfile => _userService.AuthentifiedUser?.Profile ?? nameof(Dto.Enumerations.Profile.Unknown);

    /// <summary>
    /// Each distinct profile appears once, sorted; the list is rebuilt on every read, so it follows
    /// users added or deleted since.
    /// </summary>
    public IEnumerable<string> AvailableProfiles => _users.Select(u => u.Profile).Distinct().OrderBy(p => p).ToList();

    public IEnumerable<UserStatus> AvailableStatus => _users.Select(u => u.Status).Distinct().OrderBy(s => s).ToList();

    public bool IsCurrentUser(UserModel user) => user is not null && _userService.IsAuthentifiedUser(user.ContactId);

    public bool IsCurrentUserSelected() => _users.Any(u => u.Selected && IsCurrentUser(u));

    /// <summary>Adds a user created by the add-user form.</summary>
    public void Add(UserModel user)
    {
        // Null, or a user the list already contains, is ignored, so a repeated submit adds
        // nothing.
        if (user is null || _users.Contains(user))
        {
            return;
        }

        _users.Add(user);
        StateHasChanged();
    }

    protected override async Task InitializeCoreAsync()
    {
        // PcfCode is read only after this wait; a blank code leaves the list empty.
        await _userService.WaitTiersLoadedTask;

        _users.Clear();
        var pcfCode = _userService.PcfCode;
        if (!string.IsNullOrWhiteSpace(pcfCode))
        {
            // A null result counts as no users.
            _users.AddRange(await _loginService.GetUsers(pcfCode) ?? Array.Empty<UserModel>());
            var primaryContactId = (await _contactService.GetPrimaryContactId(pcfCode)).Content;
            // A primary contact id of 0 marks nobody, even a user whose ContactId is also 0.
            _users.ForEach(u => u.IsPrimaryContact = primaryContactId != 0 && u.ContactId == primaryContactId);
        }
    }

    public async Task<bool> DeleteManyAsync(Func<UserModel, bool> predicate)
    {
        // The signed-in user and users without an Id are dropped first: selecting yourself and two
        // others deletes only the two.
        var users = _users.Where(predicate).Where(u => !IsCurrentUser(u) && !string.IsNullOrEmpty(u.Id)).ToList();
        var fromUserId = _userService.AuthentifiedUser?.Id;
        // Returns false without raising either event when nothing is left to delete or there is no
        // signed-in id to send as the deleter.
        if (users.Count == 0 || string.IsNullOrWhiteSpace(fromUserId))
        {
            return false;
        }

        DeleteStart?.Invoke();
        try
        {
            HashSet<string> deletedIds;
            // One user goes through DeleteUser (true or false), several through DeleteUsers (the
            // ids it deleted); both end as a set of deleted ids.
            if (users.Count == 1)
            {
                deletedIds = await _loginService.DeleteUser(users[0].Id!, fromUserId)
                    ? new HashSet<string> { users[0].Id! }
                    : new HashSet<string>();
            }
            else
            {
                deletedIds = (await _loginService.DeleteUsers(users.Select(u => u.Id!), fromUserId)).ToHashSet();
            }

            // Only the reported ids are removed, so a partial failure keeps the rest listed.
            _users.RemoveAll(u => u.Id is not null && deletedIds.Contains(u.Id));
            StateHasChanged();
            // If 3 users were asked for and 2 deleted, this gives false while the 2 are already
            // gone.
            return users.All(u => deletedIds.Contains(u.Id!));
        }
        finally
        {
            // Runs even when a service call throws, so DeleteEnd always follows DeleteStart.
            DeleteEnd?.Invoke();
        }
    }

    /// <summary>
    /// Enumerates the live list, so an Add or deletion during enumeration makes the enumerator
    /// throw.
    /// </summary>
    public IEnumerator<UserModel> GetEnumerator() => _users.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
