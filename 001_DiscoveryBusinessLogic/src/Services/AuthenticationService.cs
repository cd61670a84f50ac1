using System.Security.Claims;
using Discovery.BusinessLogic.Models;
using Microsoft.AspNetCore.Components.Authorization;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Reads the signed-in user from the sign-in claims and puts it in IUserService: the claims give
/// the account (pcf code, tier type, SaaS type, accesses), the web API gives the user's details
/// (ILoginService.GetUserByEmail). Setup starts on construction; await SetupTask (or
/// WaitUserTokenInfo) before reading.
/// </summary>
public class AuthenticationService : IAuthenticationService
{
    // Claim names of the sign-in service (id_token / userinfo).
    public const string SubjectClaim = "sub";
    public const string EmailClaim = "email";
    public const string NameClaim = "name";
    public const string GivenNameClaim = "given_name";
    public const string FamilyNameClaim = "family_name";
    public const string RoleClaim = "role";
    public const string PcfCodeClaim = "pcfCode";
    public const string ContactIdClaim = "contactId";
    public const string TierTypeClaim = "tierType";
    public const string SaasTierTypeClaim = "saasTierType";
    public const string HasHubbixAccessClaim = "hasHubbixAccess";
    public const string HasHorizonAccessClaim = "hasHorizonAccess";
    public const string HasBackupServiceClaim = "hasBackupService";
    public const string PhoneNumberClaim = "phone_number";
    public const string DeskPhoneNumberClaim = "deskPhoneNumber";

    /// <summary>
    /// One load of the user at a time, so that services created together fetch it once.
    /// </summary>
    private static readonly SemaphoreSlim _userLoading = new(1, 1);

    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;

    public AuthenticationService(AuthenticationStateProvider authenticationStateProvider, IUserService userService, ILoginService loginService)
    {
        _authenticationStateProvider = authenticationStateProvider;
        _userService = userService;
        _loginService = loginService;
        SetupTask = SetupAsync();
    }

    public event Func<Task> AuthenticationChanged;

    public Task SetupTask { get; private set; }
    public bool IsAuthenticated { get; private set; }
    public string PcfCode { get; private set; }
    public string Email { get; private set; }
    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public int ContactId { get; private set; }
    public string Profile { get; private set; }
    public string[] AllProfiles { get; private set; } = Array.Empty<string>();
    public string UserId { get; private set; }
    public Task WaitUserTokenInfo => SetupTask;

    /// <summary>
    /// Reads the claims again. AuthenticationChanged is raised when the user differs from the one
    /// read before (signed in, signed out or another user).
    /// </summary>
    public async Task SetupAsync()
    {
        var previous = (IsAuthenticated, UserId);
        var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;

        IsAuthenticated = user.Identity?.IsAuthenticated == true;

        if (IsAuthenticated)
        {
            ReadClaims(user);
            await FillUserServiceAsync(user);
        }
        else
        {
            UserId = PcfCode = Email = FirstName = LastName = Profile = null!;
            ContactId = 0;
            AllProfiles = Array.Empty<string>();

            if (_userService.AuthentifiedUser is not null)
            {
                _userService.ResetUser();
            }
        }

        if (previous != (IsAuthenticated, UserId) && AuthenticationChanged is not null)
        {
            foreach (Func<Task> handler in AuthenticationChanged.GetInvocationList())
            {
                await handler();
            }
        }
    }

    private void ReadClaims(ClaimsPrincipal user)
    {
        UserId = Claim(user, SubjectClaim);
        Email = Claim(user, EmailClaim);
        FirstName = Claim(user, GivenNameClaim);
        LastName = Claim(user, FamilyNameClaim);

        // Without given and family names, "name" is split on its first space.
        if (FirstName is null && LastName is null && Claim(user, NameClaim) is { } name)
        {
            var space = name.IndexOf(' ');
            FirstName = space < 0 ? name : name[..space];
            LastName = space < 0 ? null! : name[(space + 1)..];
        }

        PcfCode = Claim(user, PcfCodeClaim);
        ContactId = int.TryParse(Claim(user, ContactIdClaim), out var contactId) ? contactId : 0;

        var roleClaimType = (user.Identity as ClaimsIdentity)?.RoleClaimType;
        AllProfiles = user.Claims
            .Where(c => c.Type == RoleClaim || c.Type == roleClaimType || c.Type == ClaimTypes.Role)
            .Select(c => c.Value)
            .Distinct()
            .ToArray();
        Profile = new UserModel { AllProfiles = AllProfiles.ToList() }.Profile;
    }

    /// <summary>
    /// The account comes from the claims on every setup; the user's details are fetched only when
    /// IUserService does not hold this user yet.
    /// </summary>
    private async Task FillUserServiceAsync(ClaimsPrincipal user)
    {
        await _userLoading.WaitAsync();
        try
        {
            _userService.PcfCode = PcfCode;
            _userService.TierType = Enum.TryParse(Claim(user, TierTypeClaim), true, out TierType tierType) ? tierType : TierType.None;
            _userService.SaasType = Claim(user, SaasTierTypeClaim);
            _userService.HasHubbixAccess = IsTrue(Claim(user, HasHubbixAccessClaim));
            _userService.HasHorizonAccess = IsTrue(Claim(user, HasHorizonAccessClaim));

            var current = _userService.AuthentifiedUser;
            if (current is not null && string.Equals(current.Email, Email, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var userModel = (string.IsNullOrWhiteSpace(Email) ? null : await _loginService.GetUserByEmail(Email)) ?? new UserModel();

            // What the web API left empty is taken from the claims.
            userModel.Id ??= UserId;
            userModel.Email ??= Email;
            userModel.FirstName ??= FirstName;
            userModel.LastName ??= LastName;
            userModel.PcfCode ??= PcfCode;
            userModel.CellPhoneNumber ??= Claim(user, PhoneNumberClaim);
            userModel.ProfessionalPhoneNumber ??= Claim(user, DeskPhoneNumberClaim);
            if (userModel.ContactId == 0)
            {
                userModel.ContactId = ContactId;
            }
            if (userModel.AllProfiles is null || userModel.AllProfiles.Count == 0)
            {
                userModel.AllProfiles = AllProfiles.ToList();
            }

            _userService.AuthentifiedUser = userModel;
            _userService.CurrentUser = userModel;
            _userService.HasBackupService = IsTrue(Claim(user, HasBackupServiceClaim)) || userModel.BackupSubscriptionCount > 0;
        }
        finally
        {
            _userLoading.Release();
        }
    }

    private static string Claim(ClaimsPrincipal user, string type)
        => user.FindFirst(type)?.Value is { Length: > 0 } value ? value : null!;

    private static bool IsTrue(string value) => bool.TryParse(value, out var result) && result;
}
