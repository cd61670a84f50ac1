using System.ComponentModel;
using System.Runtime.CompilerServices;
using Discovery.BusinessLogic.Models;
using Microsoft.Extensions.DependencyInjection;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// State of the signed-in user and of their account, shared by the whole app (singleton).
/// IAuthenticationService fills the user from the sign-in claims and the web API; ITierService
/// fills the tier and calls TiersLoadingFinished. WaitTiersLoadedTask starts that loading when
/// nothing has loaded the tier yet.
/// </summary>
public class UserService : IUserService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly object _sync = new();

    private UserModel _authentifiedUser;
    private UserModel _currentUser;
    private string _pcfCode;
    private TierModel _tier;
    private TierType _tierType;
    private SaasTierType _saasTierType = SaasTierType.NotClient;
    private string _saasType;
    private bool _hasHubbixAccess;
    private bool _hasHorizonAccess;
    private bool _hasBackupService;
    private bool _isTiersLoaded;
    private Task? _loadingTask;

    /// <summary>
    /// The scope factory gives the loading its own scope: a singleton cannot hold the scoped
    /// services (authentication state, HttpClient) that the loading needs.
    /// </summary>
    public UserService(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public UserModel AuthentifiedUser { get => _authentifiedUser; set => Set(ref _authentifiedUser, value); }

    public UserModel CurrentUser { get => _currentUser; set => Set(ref _currentUser, value); }

    public string PcfCode { get => _pcfCode; set => Set(ref _pcfCode, value); }

    public TierModel Tier
    {
        get => _tier;
        set
        {
            if (Set(ref _tier, value))
            {
                OnPropertyChanged(nameof(CompanyName));
            }
        }
    }

    public string? CompanyName => Tier?.RaisonSociale;

    public TierType TierType { get => _tierType; set => Set(ref _tierType, value); }

    public SaasTierType SaasTierType { get => _saasTierType; set => Set(ref _saasTierType, value); }

    public string SaasType { get => _saasType; set => Set(ref _saasType, value); }

    public bool IsTiersLoaded => _isTiersLoaded;

    public bool HasHubbixAccess { get => _hasHubbixAccess; set => Set(ref _hasHubbixAccess, value); }

    public bool HasHorizonAccess { get => _hasHorizonAccess; set => Set(ref _hasHorizonAccess, value); }

    public bool HasBackupService { get => _hasBackupService; set => Set(ref _hasBackupService, value); }

    /// <summary>
    /// Completed once the tier is loaded. Otherwise it loads the user and the tier and completes
    /// when that attempt ends, loaded or not (a later call tries again).
    /// </summary>
    public Task WaitTiersLoadedTask
    {
        get
        {
            if (IsTiersLoaded)
            {
                return Task.CompletedTask;
            }

            lock (_sync)
            {
                if (_loadingTask is { IsCompleted: true })
                {
                    _loadingTask = null;
                }

                return _loadingTask ??= LoadTiersAsync();
            }
        }
    }

    public bool IsAuthentifiedUser(int contactId)
        => AuthentifiedUser is not null && AuthentifiedUser.ContactId == contactId;

    public bool IsAdminAuthentifiedUser(int contactId)
        => IsAuthentifiedUser(contactId) && AuthentifiedUser.IsAdmin;

    /// <summary>
    /// 0 or the signed-in user's own contact selects the signed-in user; another id selects that
    /// contact of the tier. A contact that the loaded tier doesn't list (not loaded yet, or added
    /// since) is known by its id alone until the web API gives it, which then raises the change.
    /// Returns the selected contact id.
    /// </summary>
    public int SelectedContactId(int contactID)
    {
        if (contactID == 0 || IsAuthentifiedUser(contactID))
        {
            CurrentUser = AuthentifiedUser;
            return AuthentifiedUser?.ContactId ?? contactID;
        }

        var contact = Tier?.Contacts?.FirstOrDefault(c => c.ContactId == contactID);
        if (contact is not null)
        {
            CurrentUser = contact;
        }
        else if (_currentUser?.ContactId != contactID)
        {
            _currentUser = new UserModel { ContactId = contactID };
            _ = LoadCurrentUserAsync();
        }

        return contactID;
    }

    public void ResetUser()
    {
        AuthentifiedUser = null!;
        CurrentUser = null!;
        PcfCode = null!;
        Tier = null!;
        TierType = TierType.None;
        SaasTierType = SaasTierType.NotClient;
        SaasType = null!;
        HasHubbixAccess = false;
        HasHorizonAccess = false;
        HasBackupService = false;

        if (_isTiersLoaded)
        {
            _isTiersLoaded = false;
            OnPropertyChanged(nameof(IsTiersLoaded));
        }
    }

    public void TiersLoadingFinished()
    {
        if (_isTiersLoaded)
        {
            return;
        }

        _isTiersLoaded = true;
        OnPropertyChanged(nameof(IsTiersLoaded));
    }

    private async Task LoadTiersAsync()
    {
        try
        {
            await using var scope = _scopeFactory.CreateAsyncScope();

            var authenticationService = scope.ServiceProvider.GetRequiredService<IAuthenticationService>();
            await authenticationService.SetupTask;

            if (!authenticationService.IsAuthenticated)
            {
                return;
            }

            await scope.ServiceProvider.GetRequiredService<ITierService>().Load();
        }
        finally
        {
            lock (_sync)
            {
                _loadingTask = null;
            }
        }
    }

    private async Task LoadCurrentUserAsync()
    {
        await using var scope = _scopeFactory.CreateAsyncScope();
        await scope.ServiceProvider.GetRequiredService<ILoginService>().LoadCurrentUser();
    }

    private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    private void OnPropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
