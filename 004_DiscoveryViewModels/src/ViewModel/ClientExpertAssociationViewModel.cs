using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The form in which a SaaS client asks to associate an accounting firm with its account (a ticket is
/// opened for the request). The fields are those of <see cref="ExpertModel"/>, with its validation.
/// </summary>
public interface IClientExpertAssociationViewModel : IViewModel<ExpertModel>, IWithFormViewModel
{
    string? FirmName { get; set; }

    string? FirstName { get; set; }

    string? LastName { get; set; }

    string? Email { get; set; }

    /// <summary>Raised with the sent request once it was accepted.</summary>
    event Func<ExpertModel, Task>? ExpertAssociationSent;

    event Func<Task>? CancelAssociation;

    void Reset();

    Task OnCancel();
}

public class ClientExpertAssociationViewModel : RequestFormViewModelBase<ExpertModel>, IClientExpertAssociationViewModel
{
    private readonly IConsoleSaasService _consoleSaasService;

    static ClientExpertAssociationViewModel()
    {
        UseValidationOf<ClientExpertAssociationViewModel, ExpertModel>();
    }

    public ClientExpertAssociationViewModel(IConsoleSaasService consoleSaasService)
    {
        _consoleSaasService = consoleSaasService;
    }

    public event Func<ExpertModel, Task>? ExpertAssociationSent;

    public string? FirmName { get => Model.FirmName; set => Model.FirmName = value; }

    public string? FirstName { get => Model.FirstName; set => Model.FirstName = value; }

    public string? LastName { get => Model.LastName; set => Model.LastName = value; }

    public string? Email { get => Model.Email; set => Model.Email = value; }

    protected override Task<int> SendAsync(ExpertModel model) => _consoleSaasService.AssociateExpert(model);

    protected override Task OnSentAsync(ExpertModel model) => RaiseAsync(ExpertAssociationSent, model);
}
