using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Dto.Www;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The form that creates a SaaS folder on one of the licences of an account (the signed-in account,
/// or a client of the signed-in expert or reseller). The fields are those of
/// <see cref="CreateFolderModel"/>, with its validation.
/// </summary>
public interface ICreateFolderViewModel : IViewModel<CreateFolderModel>, IWithFormViewModel
{
    /// <summary>The account that will hold the folder; set by the view before loading and saving.</summary>
    string? PcfCode { get; set; }

    /// <summary>True when the folder is created for a client of the signed-in account.</summary>
    bool IsClientCreationFolder { get; set; }

    bool IsExpert { get; set; }

    bool IsRvd { get; set; }

    /// <summary>The licences a folder can be created on: licence number to its label.</summary>
    Dictionary<string, string> licences { get; }

    /// <summary>The article code of the chosen licence, "None" while no licence is chosen.</summary>
    string SelectedArtShortName { get; }

    /// <summary>Set by the licence validator when the chosen licence cannot take another folder.</summary>
    bool IsLicenceNotAvailable { get; set; }

    string? FolderName { get; set; }

    /// <summary>The folder name typed in the short-name input (20 characters).</summary>
    string? FolderNameOld { get; set; }

    string? LicenceNumber { get; set; }

    /// <summary>Takes the article of the licence whose number is given.</summary>
    void SetArtShortName(string? licenceNumber);

    event Func<CreateFolderModel, Task>? CreateFolderSent;

    event Func<Task>? CancelFolderCreation;

    void Reset();

    Task OnCancel();
}

public class CreateFolderViewModel : RequestFormViewModelBase<CreateFolderModel>, ICreateFolderViewModel
{
    public const string NoArticle = "None";

    private const string ClientResourceQualifiedName = "Components.ConsoleSaas.CreateFolder.CreateFolder";

    private readonly ISaasLicenceService _saasLicenceService;
    private readonly ISaasFolderService _saasFolderService;
    private List<DiscoveryWwwLicenceDto> _licences = new();
    private string? _folderNameOld;
    private string? _folderNameOldSnapshot;

    static CreateFolderViewModel()
    {
        UseValidationOf<CreateFolderViewModel, CreateFolderModel>();
    }

    public CreateFolderViewModel(ISaasLicenceService saasLicenceService, ISaasFolderService saasFolderService)
    {
        _saasLicenceService = saasLicenceService;
        _saasFolderService = saasFolderService;
    }

    public event Func<CreateFolderModel, Task>? CreateFolderSent;

    public event Func<Task>? CancelFolderCreation
    {
        add => CancelAssociation += value;
        remove => CancelAssociation -= value;
    }

    public string? PcfCode { get; set; }

    public bool IsClientCreationFolder { get; set; }

    public bool IsExpert { get; set; }

    public bool IsRvd { get; set; }

    public Dictionary<string, string> licences { get; private set; } = new();

    public string SelectedArtShortName { get; private set; } = NoArticle;

    public bool IsLicenceNotAvailable { get; set; }

    public string? FolderName { get => Model.FolderName; set => Model.FolderName = value; }

    [LocalizedRequired("FieldFolderNameMandatory", ClientResourceQualifiedName)]
    public string? FolderNameOld { get => _folderNameOld; set => _folderNameOld = value; }

    public string? LicenceNumber { get => Model.LicenceNumber; set => Model.LicenceNumber = value; }

    /// <summary>
    /// The licences of a client: those the expert manages ("P") or shares ("M"), or, for a reseller,
    /// the client's licences it sells. Own folders: every licence of the account.
    /// </summary>
    protected override async Task InitializeCoreAsync()
    {
        _licences = new List<DiscoveryWwwLicenceDto>();
        if (!string.IsNullOrEmpty(PcfCode))
        {
            if (IsClientCreationFolder && IsRvd)
            {
                _licences.AddRange(await _saasLicenceService.GetRvdClientLicencesByPcfCode(PcfCode));
            }
            else
            {
                var managementTypes = IsClientCreationFolder
                    ? new[] { FolderManagementType.Prescripteur.Value, FolderManagementType.Mixte.Value }
                    : new[] { FolderManagementType.Client.Value, FolderManagementType.Prescripteur.Value, FolderManagementType.Mixte.Value };
                foreach (var managementType in managementTypes)
                {
                    _licences.AddRange(await _saasLicenceService.GetLicencesByPcfCode(PcfCode, managementType));
                }
            }
        }

        // Only licences that have not ended take a new folder.
        _licences = LicenceChoices.Distinct(_licences.Where(l => !(l.ExpireDateLocal < DateTime.Now)));
        licences = LicenceChoices.ToChoices(_licences);
    }

    public void SetArtShortName(string? licenceNumber)
    {
        var licence = _licences.FirstOrDefault(l => l.LicenceNumero.ToString() == licenceNumber);
        SelectedArtShortName = string.IsNullOrEmpty(licence?.ArticleCode) ? NoArticle : licence.ArticleCode;
        StateHasChanged();
    }

    public override bool CanSave() => base.CanSave() || _folderNameOld != _folderNameOldSnapshot;

    public override void Reset()
    {
        _folderNameOld = null;
        _folderNameOldSnapshot = null;
        SelectedArtShortName = NoArticle;
        IsLicenceNotAvailable = false;
        base.Reset();
    }

    protected override Task<int> SendAsync(CreateFolderModel model)
        => _saasFolderService.CreateFolder(model, PcfCode!, SelectedArtShortName == NoArticle ? null! : SelectedArtShortName);

    protected override Task OnSentAsync(CreateFolderModel model) => RaiseAsync(CreateFolderSent, model);
}
