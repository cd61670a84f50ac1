using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.ConsoleSaas.CollabDetails;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel.ConsoleSaas.CollabFolderAssignViewModel;

/// <summary>
/// The folder assignment page of one collaborator of the signed-in account (the collaborator is the
/// model): pick a company (the account itself, or one of its clients) and one of its licences, then
/// give the collaborator the licence's folders or take them back. Holds the free seats of the
/// licence, which the view updates as folders move.
/// </summary>
public interface ICollabFolderAssignViewModel : IViewModel<CollabDetailsModel>
{
    /// <summary>The collaborator's email; set by the view before loading.</summary>
    string? Email { get; set; }

    /// <summary>True for the account's own folders, false for its clients' folders; set before loading.</summary>
    bool IsOwnCollabs { get; set; }

    bool IsExpertSaas { get; }

    /// <summary>The clients to pick from (PCF code to company name); empty for own folders.</summary>
    Dictionary<string, string> CompaniesNames { get; }

    /// <summary>The PCF code of the company picked.</summary>
    string? RsPcfCode { get; set; }

    /// <summary>The licences of the company picked (licence number to label).</summary>
    Dictionary<string, string> CompanyLicenses { get; }

    string? LicenseNumber { get; set; }

    bool SelectDisabledForLicences { get; }

    /// <summary>True while no licence is picked: the folder lists cannot be used.</summary>
    bool ListDisabled { get; }

    /// <summary>The folders of the licence picked, each with whether the collaborator has it.</summary>
    List<DiscoverySaasFolderAssignDto> Folders { get; }

    /// <summary>The seats of the licence picked; 0 means no limit.</summary>
    int LicenseMaxUsers { get; }

    /// <summary>The seats of the licence still free.</summary>
    int NumberFreeLicencePlaces { get; set; }

    /// <summary>Loads the collaborator, then the companies or (own folders) the account's licences.</summary>
    Task Initialize();

    /// <summary>Picks a company and loads its licences.</summary>
    Task GetLicensesByPcfCode(string? pcfCode);

    /// <summary>Picks a licence and loads its folders and free seats.</summary>
    Task GetFoldersByLicenseNumber(string? licenseNumber);

    /// <summary>Takes the first folders back from the collaborator and gives the others; returns the status code.</summary>
    Task<int> CollabsFoldersAssignments(int[] dissociations, int[] associations);
}

public class CollabFolderAssignViewModel : ViewModelBase<CollabDetailsModel>, ICollabFolderAssignViewModel
{
    private readonly ISaasUserService _saasUserService;
    private readonly ISaasLicenceService _saasLicenceService;
    private readonly ISaasFolderService _saasFolderService;
    private readonly IContactService _contactService;
    private readonly IUserService _userService;
    private List<DiscoveryWwwLicenceDto> _licences = new();

    public CollabFolderAssignViewModel(ISaasUserService saasUserService, ISaasLicenceService saasLicenceService,
        ISaasFolderService saasFolderService, IContactService contactService, IUserService userService)
    {
        _saasUserService = saasUserService;
        _saasLicenceService = saasLicenceService;
        _saasFolderService = saasFolderService;
        _contactService = contactService;
        _userService = userService;
        Model = new CollabDetailsModel();
    }

    public string? Email { get; set; }

    public bool IsOwnCollabs { get; set; }

    public bool IsExpertSaas => _userService.SaasTierType.IsExpertSaas();

    public Dictionary<string, string> CompaniesNames { get; private set; } = new();

    public string? RsPcfCode { get; set; }

    public Dictionary<string, string> CompanyLicenses { get; private set; } = new();

    public string? LicenseNumber { get; set; }

    public bool SelectDisabledForLicences => CompanyLicenses.Count == 0;

    public bool ListDisabled => string.IsNullOrEmpty(LicenseNumber);

    public List<DiscoverySaasFolderAssignDto> Folders { get; private set; } = new();

    public int LicenseMaxUsers { get; private set; }

    public int NumberFreeLicencePlaces { get; set; }

    public async Task Initialize()
    {
        IsLoading = true;
        try
        {
            Model = string.IsNullOrEmpty(Email)
                ? new CollabDetailsModel()
                : await _saasUserService.GetCollabDetailsModelByEmail(Email) ?? new CollabDetailsModel();

            ClearLicences();
            if (IsOwnCollabs)
            {
                CompaniesNames = new Dictionary<string, string>();
                await LoadLicencesAsync(_userService.PcfCode);
            }
            else
            {
                RsPcfCode = null;
                var clients = await _saasUserService.GetExpertClientsListAsync() ?? Enumerable.Empty<DiscoveryWwwTiersDto>();
                CompaniesNames = clients
                    .Where(c => !string.IsNullOrEmpty(c.PcfCode))
                    .GroupBy(c => c.PcfCode!)
                    .OrderBy(g => g.First().RaisonSociale)
                    .ToDictionary(g => g.Key, g => g.First().RaisonSociale ?? g.Key);
            }
        }
        finally
        {
            IsLoading = false;
        }
    }

    public async Task GetLicensesByPcfCode(string? pcfCode)
    {
        ClearLicences();
        await LoadLicencesAsync(pcfCode);
        StateHasChanged();
    }

    public async Task GetFoldersByLicenseNumber(string? licenseNumber)
    {
        LicenseNumber = licenseNumber;
        Folders = new List<DiscoverySaasFolderAssignDto>();
        LicenseMaxUsers = 0;
        NumberFreeLicencePlaces = 0;

        var licence = _licences.FirstOrDefault(l => l.LicenceNumero.ToString() == licenseNumber);
        if (licence is null || string.IsNullOrEmpty(Email))
        {
            StateHasChanged();
            return;
        }

        Folders = (await _saasFolderService.GetFoldersByLicenceNumberAssociateToCollabByEmail(licenseNumber!, Email)
                   ?? Enumerable.Empty<DiscoverySaasFolderAssignDto>())
            .OrderBy(f => f.DosLibelle)
            .ToList();

        LicenseMaxUsers = licence.LicenceUsersCount;
        if (LicenseMaxUsers > 0)
        {
            // The seats taken: the collaborators that hold the licence, read from one of its folders.
            var usedSeats = 0;
            if (Folders.Count > 0)
            {
                var collabs = await _saasUserService.GetAccessCollabsByFolder(Folders[0].DosId, RsPcfCode ?? string.Empty);
                usedSeats = collabs?.Count(c => c.HasLicenceAccess) ?? 0;
            }
            NumberFreeLicencePlaces = LicenseMaxUsers - usedSeats;
        }
        StateHasChanged();
    }

    public Task<int> CollabsFoldersAssignments(int[] dissociations, int[] associations)
    {
        var dto = new DiscoveryAssociateDissociateDto { PcfCode = RsPcfCode ?? _userService.PcfCode };
        if (!string.IsNullOrEmpty(Email))
        {
            if (associations is { Length: > 0 })
            {
                dto.RattachContactToFoldersList[Email] = associations.ToList();
            }
            if (dissociations is { Length: > 0 })
            {
                dto.DetachContactFromFoldersList[Email] = dissociations.ToList();
            }
        }
        return _contactService.AssociateDissociate(dto);
    }

    private void ClearLicences()
    {
        _licences = new List<DiscoveryWwwLicenceDto>();
        CompanyLicenses = new Dictionary<string, string>();
        LicenseNumber = null;
        Folders = new List<DiscoverySaasFolderAssignDto>();
        LicenseMaxUsers = 0;
        NumberFreeLicencePlaces = 0;
    }

    /// <summary>
    /// The account's own licences are all of its licences; a client's licences are those the
    /// reseller sells it, or those its accounting firm manages ("P") or shares ("M").
    /// </summary>
    private async Task LoadLicencesAsync(string? pcfCode)
    {
        RsPcfCode = pcfCode;
        if (string.IsNullOrEmpty(pcfCode))
        {
            return;
        }

        var licences = new List<DiscoveryWwwLicenceDto>();
        if (IsOwnCollabs)
        {
            foreach (var managementType in new[] { FolderManagementType.Client.Value, FolderManagementType.Prescripteur.Value, FolderManagementType.Mixte.Value })
            {
                licences.AddRange(await _saasLicenceService.GetLicencesByPcfCode(pcfCode, managementType));
            }
        }
        else if (_userService.SaasTierType.IsRvdSaas())
        {
            licences.AddRange(await _saasLicenceService.GetRvdClientLicencesByPcfCode(pcfCode));
        }
        else
        {
            foreach (var managementType in new[] { FolderManagementType.Prescripteur.Value, FolderManagementType.Mixte.Value })
            {
                licences.AddRange(await _saasLicenceService.GetLicencesByPcfCode(pcfCode, managementType));
            }
        }

        _licences = LicenceChoices.Distinct(licences);
        CompanyLicenses = LicenceChoices.ToChoices(_licences);
    }
}
