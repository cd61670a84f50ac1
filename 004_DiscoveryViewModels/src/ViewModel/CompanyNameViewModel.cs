using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// A request to change the company name: the company type and the supporting documents, sent with
/// ICompanyService (files uploaded, ticket opened, request recorded). From customer management the
/// request is about a customer (<see cref="ContactUpdateModel"/>).
/// </summary>
public interface ICompanyNameViewModel : IViewModel<CompanyNameModel>, IWithFormViewModel
{
    CompanyType CompanyType { get; set; }

    /// <summary>The older registration document(s), keyed by file name.</summary>
    Dictionary<string, (IBrowserFile file, Downloader downloader)> OldFiles { get; set; }

    /// <summary>The newest registration document, keyed by file name.</summary>
    Dictionary<string, (IBrowserFile file, Downloader downloader)> NewestFiles { get; set; }

    bool IsCustomerManagement { get; set; }

    ContactUpdateModel? ContactUpdateModel { get; set; }
}

public class CompanyNameViewModel : FormViewModelBase<CompanyNameModel>, ICompanyNameViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.CompanyName";

    private readonly ICompanyService _companyService;

    public CompanyNameViewModel(ICompanyService companyService)
    {
        _companyService = companyService;
        Model = new CompanyNameModel();
    }

    public CompanyType CompanyType
    {
        get => Model.CompanyType;
        set => Model.CompanyType = value;
    }

    public Dictionary<string, (IBrowserFile file, Downloader downloader)> OldFiles
    {
        get => Model.OldFiles;
        set => Model.OldFiles = value ?? new();
    }

    public Dictionary<string, (IBrowserFile file, Downloader downloader)> NewestFiles
    {
        get => Model.NewestFiles;
        set => Model.NewestFiles = value ?? new();
    }

    public bool IsCustomerManagement
    {
        get => Model.IsCustomerManagement;
        set => Model.IsCustomerManagement = value;
    }

    public ContactUpdateModel? ContactUpdateModel
    {
        get => Model.ContactUpdateModel;
        set => Model.ContactUpdateModel = value;
    }

    /// <summary>A request needs a company type and at least the newest document.</summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (CompanyType == CompanyType.NotDefined || NewestFiles.Count == 0)
        {
            return false;
        }

        var status = await _companyService.UpdateCompanyName(Model);
        if (!status.IsSuccess())
        {
            return false;
        }

        EditContext?.MarkAsUnmodified();
        return true;
    }
}
