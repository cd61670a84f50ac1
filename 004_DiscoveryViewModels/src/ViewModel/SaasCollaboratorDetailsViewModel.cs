using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// One collaborator of the signed-in account (detail-collaborateur): who they are, whether their
/// account is validated and holds a SaaS seat, and the folders they can open.
/// </summary>
public interface ISaasCollaboratorDetailsViewModel : IViewModel<SaasCollaboratorDetailsModel>
{
    /// <summary>The collaborator's email; set by the view before <see cref="LoadUserInfo"/>.</summary>
    string? Email { get; set; }

    string? Firstname { get; }

    string? Lastname { get; }

    bool AccountValidated { get; }

    bool IsSaasCollaborator { get; }

    SaasTierType UserSaasTiersType { get; }

    string? MyOwnPcfCode { get; }

    /// <summary>Reads the collaborator's account and SaaS seat (the page shows meanwhile).</summary>
    Task LoadUserInfo();

    /// <summary>One page of the collaborator's folders: those of the account when <paramref name="isOwnFolder"/>, its clients' ones otherwise.</summary>
    Task<PaginatedResponse<SaasFolderModel>> GetFoldersByContact(bool isOwnFolder, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);
}

public class SaasCollaboratorDetailsViewModel : ViewModelBase<SaasCollaboratorDetailsModel>, ISaasCollaboratorDetailsViewModel
{
    private readonly ILoginService _loginService;
    private readonly IContactService _contactService;
    private readonly ISaasFolderService _saasFolderService;
    private readonly IUserService _userService;

    public SaasCollaboratorDetailsViewModel(ILoginService loginService, IContactService contactService,
        ISaasFolderService saasFolderService, IUserService userService)
    {
        _loginService = loginService;
        _contactService = contactService;
        _saasFolderService = saasFolderService;
        _userService = userService;
        Model = new SaasCollaboratorDetailsModel();
    }

    public string? Email { get => Model.Email; set => Model.Email = value; }

    public string? Firstname => Model.Firstname;

    public string? Lastname => Model.Lastname;

    public bool AccountValidated => Model.AccountValidated;

    public bool IsSaasCollaborator => Model.IsSaasCollaborator;

    public SaasTierType UserSaasTiersType => _userService.SaasTierType;

    public string? MyOwnPcfCode => _userService.PcfCode;

    public async Task LoadUserInfo()
    {
        if (string.IsNullOrWhiteSpace(Email))
        {
            return;
        }

        var user = _loginService.GetUserByEmail(Email);
        var saasCollaborator = _contactService.IsSaasCollaborator(Email);
        var userModel = await user;
        Model.Firstname = userModel?.FirstName;
        Model.Lastname = userModel?.LastName;
        Model.AccountValidated = userModel?.Status == UserStatus.Valid;
        Model.IsSaasCollaborator = (await saasCollaborator).Item2;
        StateHasChanged();
    }

    public Task<PaginatedResponse<SaasFolderModel>> GetFoldersByContact(bool isOwnFolder, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _saasFolderService.GetFoldersByContact(Email!, isOwnFolder, paginateQuery, cancellationToken);
}
