using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The form in which an expert or a reseller asks to associate a client with its account (a ticket
/// is opened for the request).
/// </summary>
public interface IExpertClientAssociationViewModel : IViewModel<ClientModel>, IWithFormViewModel
{
    /// <summary>Raised with the sent request once it was accepted.</summary>
    event Func<ClientModel, Task>? ClientAssociationSent;

    event Func<Task>? CancelAssociation;

    void Reset();

    Task OnCancel();
}

public class ExpertClientAssociationViewModel : RequestFormViewModelBase<ClientModel>, IExpertClientAssociationViewModel
{
    private readonly IConsoleSaasService _consoleSaasService;

    public ExpertClientAssociationViewModel(IConsoleSaasService consoleSaasService)
    {
        _consoleSaasService = consoleSaasService;
    }

    public event Func<ClientModel, Task>? ClientAssociationSent;

    protected override Task<int> SendAsync(ClientModel model) => _consoleSaasService.AssociateClient(model);

    protected override Task OnSentAsync(ClientModel model) => RaiseAsync(ClientAssociationSent, model);
}
