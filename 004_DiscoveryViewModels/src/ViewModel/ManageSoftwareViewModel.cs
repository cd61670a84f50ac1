using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// A request about one licence (change of offer, update, termination…): the reason and the number to
/// call back are typed; the licence, its partners and the requester come from the licence shown and
/// the signed-in user. Saving sends the request (ticket and mail).
/// </summary>
public interface IManageSoftwareViewModel : IViewModel<ManageSoftwareModel>
{
    /// <summary>The licence the request is about; set by the view.</summary>
    SoftwaresAndServicesModel? SoftwaresAndServicesModel { get; set; }

    /// <summary>The reason: a ManageSoftwareChoiceEnum member name.</summary>
    string? Motif { get; set; }

    string? PhoneNumber { get; set; }

    /// <summary>For a termination: a TerminateContractReason member name, and a free comment.</summary>
    string? TerminateContractReason { get; set; }

    string? TerminateContractComment { get; set; }

    /// <summary>The requester (signed-in account and user) and the licence's article.</summary>
    string? PcfCode { get; }

    string? FirstName { get; }

    string? LastName { get; }

    string? ArticleLabel { get; }

    string? ArticleCountryCode { get; }

    /// <summary>Clears what was typed.</summary>
    void Reset();
}

public class ManageSoftwareViewModel : ViewModelBase<ManageSoftwareModel>, IManageSoftwareViewModel
{
    private readonly IManageSoftwareService _manageSoftwareService;
    private readonly IUserService _userService;
    private SoftwaresAndServicesModel? _softwaresAndServicesModel;

    public ManageSoftwareViewModel(IManageSoftwareService manageSoftwareService, IUserService userService)
    {
        _manageSoftwareService = manageSoftwareService;
        _userService = userService;
        Model = NewModel();
    }

    public SoftwaresAndServicesModel? SoftwaresAndServicesModel
    {
        get => _softwaresAndServicesModel;
        set
        {
            if (ReferenceEquals(_softwaresAndServicesModel, value))
            {
                return;
            }
            _softwaresAndServicesModel = value;
            Model = NewModel();
        }
    }

    [LocalizedRequired("FieldMotifMandatory", "Discovery.Client.Components.LicensesServices.ManageSoftwareModal")]
    public string? Motif { get => Model.Motif; set => Model.Motif = value; }

    public string? PhoneNumber { get => Model.PhoneNumber; set => Model.PhoneNumber = value; }

    public string? TerminateContractReason { get => Model.TerminateContractReason; set => Model.TerminateContractReason = value; }

    public string? TerminateContractComment { get => Model.TerminateContractComment; set => Model.TerminateContractComment = value; }

    public string? PcfCode => Model.PcfCode;

    public string? FirstName => Model.FirstName;

    public string? LastName => Model.LastName;

    public string? ArticleLabel => Model.ArticleLabel;

    public string? ArticleCountryCode => Model.ArticleCountryCode;

    public void Reset()
    {
        Model = NewModel();
        StateHasChanged();
    }

    /// <summary>Saved when the request was recorded (or, without task information, accepted).</summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (_softwaresAndServicesModel is null)
        {
            return false;
        }

        var (status, _, taskCreated) = await _manageSoftwareService.ManageSoftwareRequest(Model);
        return taskCreated ?? status.IsSuccess();
    }

    /// <summary>The request as it starts: the licence and its partners, the user and the user's phone.</summary>
    private ManageSoftwareModel NewModel()
    {
        var user = _userService.CurrentUser ?? _userService.AuthentifiedUser;
        var licence = _softwaresAndServicesModel;
        return new ManageSoftwareModel
        {
            PcfCode = _userService.PcfCode,
            CustomerPcfCode = string.IsNullOrEmpty(licence?.CustomerPcfCode) ? _userService.PcfCode : licence.CustomerPcfCode,
            FirstName = _userService.AuthentifiedUser?.FirstName,
            LastName = _userService.AuthentifiedUser?.LastName,
            PhoneNumber = string.IsNullOrEmpty(user?.CellPhoneNumber) ? user?.ProfessionalPhoneNumber : user.CellPhoneNumber,
            License = licence?.License ?? 0,
            ArticleLabel = licence?.ArticleLabel,
            ArticleCountryCode = licence?.ArticleCountryCode,
            RvdEmail = licence?.RvdEmail,
            RvdPcfCode = licence?.RvdPcfCode,
            RvdRaisonSociale = licence?.RvdCompanyName,
            RvdType = licence?.RvdType,
            EcEmail = licence?.EcEmail,
            EcPcfCode = licence?.EcPcfCode,
            EcRaisonSociale = licence?.EcCompanyName,
        };
    }
}
