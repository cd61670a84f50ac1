using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The form in which a SaaS client asks to associate a reseller with its account (a ticket is opened
/// for the request). The fields are those of <see cref="RevendeurModel"/>, with its validation.
/// </summary>
public interface IClientRvdAssociationViewModel : IViewModel<RevendeurModel>, IWithFormViewModel
{
    string? FirmName { get; set; }

    string? FirstName { get; set; }

    string? LastName { get; set; }

    string? Email { get; set; }

    /// <summary>Raised with the sent request once it was accepted.</summary>
    event Func<RevendeurModel, Task>? RvdAssociationSent;

    event Func<Task>? CancelAssociation;

    void Reset();

    Task OnCancel();
}

public class ClientRvdAssociationViewModel : RequestFormViewModelBase<RevendeurModel>, IClientRvdAssociationViewModel
{
    private readonly IConsoleSaasService _consoleSaasService;

    static ClientRvdAssociationViewModel()
    {
        UseValidationOf<ClientRvdAssociationViewModel, RevendeurModel>();
    }

    public ClientRvdAssociationViewModel(IConsoleSaasService consoleSaasService)
    {
        _consoleSaasService = consoleSaasService;
    }

    public event Func<RevendeurModel, Task>? RvdAssociationSent;

    public string? FirmName { get => Model.FirmName; set => Model.FirmName = value; }

    public string? FirstName { get => Model.FirstName; set => Model.FirstName = value; }

    public string? LastName { get => Model.LastName; set => Model.LastName = value; }

    public string? Email { get => Model.Email; set => Model.Email = value; }

    protected override Task<int> SendAsync(RevendeurModel model) => _consoleSaasService.AssociateRvd(model);

    protected override Task OnSentAsync(RevendeurModel model) => RaiseAsync(RvdAssociationSent, model);
}
