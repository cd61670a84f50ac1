/*
 * Holds the client-association request form. Each property writes straight into a ClientModel held
 * as Model. The localized attributes require company name, first and last names and a valid
 * e-mail, while software and licence number stay optional. This class supplies only the send call
 * to the console service and the event raised with the sent model; the rest of the form's flow is
 * inherited.
 */
using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The form in which an expert or a reseller asks to associate a client with its account (a ticket
/// is opened for the request). The company name, contact and e-mail are required.
/// </summary>
public interface IExpertClientAssociationViewModel : IViewModel<ClientModel>, IWithFormViewModel
{
    string? CompanyName { get; set; }

    string? FirstName { get; set; }

    string? LastName { get; set; }

    string? Email { get; set; }

    string? Software { get; set; }

    string? ClientLicenceNumber { get; set; }

    /// <summary>Raised with the sent request once it was accepted.</summary>
    event Func<ClientModel, Task>? ClientAssociationSent;

    event Func<Task>? CancelAssociation;

    void Reset();

    Task OnCancel();
}

public class ExpertClientAssociationViewModel : RequestFormViewModelBase<ClientModel>, IExpertClientAssociationViewModel
{
    /// <summary>
    /// Keys the localized error messages of the attributes below, so it must match the component's
    /// resource name.
    /// </summary>
    private const string ClientResourceQualifiedName = "Components.ConsoleSaas.ExpertClientAssociation.ExpertClientAssociation";

    private readonly IConsoleSaasService _consoleSaasService;

    public ExpertClientAssociationViewModel(IConsoleSaasService consoleSaasService)
    {
        _consoleSaasService = consoleSaasService;
    }

    public event Func<ClientModel, Task>? ClientAssociationSent;

    [LocalizedRequired("FieldCompanyNameMandatory", ClientResourceQualifiedName)]
    public string? CompanyName { get => Model.CompanyName; set => Model.CompanyName = value; }

    [LocalizedRequired("FieldFirstNameMandatory", ClientResourceQualifiedName)]
    public string? FirstName { get => Model.FirstName; set => Model.FirstName = value; }

    [LocalizedRequired("FieldLastNameMandatory", ClientResourceQualifiedName)]
    public string? LastName { get => Model.LastName; set => Model.LastName = value; }

    [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
    public string? Email { get => Model.Email; set => Model.Email = value; }

    /// <summary>
    /// No validation attribute, so an empty software name never blocks sending.
    /// </summary>
    public string? Software { get => Model.Software; set => Model.Software = value; }

    public string? ClientLicenceNumber { get => Model.ClientLicenceNumber; set => Model.ClientLicenceNumber = value; }

    /// <summary>
    /// Sends the whole model, and the console service's int result is handed back unchanged.
    /// </summary>
    protected override Task<int> SendAsync(ClientModel model) => _consoleSaasService.AssociateClient(model);

    /// <summary>
    /// Forwards the sent model to ClientAssociationSent subscribers through the base RaiseAsync
    /// helper.
    /// </summary>
    protected override Task OnSentAsync(ClientModel model) => RaiseAsync(ClientAssociationSent, model);
}
