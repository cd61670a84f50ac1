using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The personal information page of a contact. Its sections (contact information, head office and
/// delivery addresses) are the child view models; on desktop one button saves or resets them all.
/// </summary>
public interface IPersonalInformationViewModel : IViewModel<PersonalInformationModel>
{
    int ContactId { get; set; }

    /// <summary>True when the signed-in user may only look (another contact, not an administrator).</summary>
    bool Readonly { get; }

    bool IsAdminAuthentifiedUser { get; }

    string? CompanyName { get; }

    IModalOptions? UnsavedModalOptions { get; set; }

    RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }

    IContactInformationsViewModel? ContactInformationsViewModel { get; }

    IAddressViewModel? CompanyAddressViewModel { get; }

    IAddressViewModel? DeliveryAddressViewModel { get; }

    /// <summary>True when a section holds changes.</summary>
    bool CanSave();

    /// <summary>Goes back to the saved values in every section.</summary>
    Task Reset();
}

public class PersonalInformationViewModel : ViewModelBase<PersonalInformationModel>, IPersonalInformationViewModel
{
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly UnsavedChangesGuard _unsavedChangesGuard;

    public PersonalInformationViewModel(IUserService userService, ILoginService loginService, INavigationService navigationService, IModalService modalService)
    {
        _userService = userService;
        _loginService = loginService;
        _unsavedChangesGuard = new UnsavedChangesGuard(navigationService, modalService, CanSave, Reset);
        Model = new PersonalInformationModel();
    }

    /// <summary>The page of a contact: /mon-compte/informations-personnelles/infos/{contactId}.</summary>
    public static string ViewUrl(int contactId) => $"{PageUrls.PersonalInformationsInfos}/{contactId}";

    /// <summary>The same page reached from the users list: /mon-compte/collaborateurs/infos/{contactId}.</summary>
    public static string ViewUrlCollaborateurs(int contactId) => $"{PageUrls.UsersPersonalInformationsInfos}/{contactId}";

    public int ContactId
    {
        get => Model.ContactId;
        set => Model.ContactId = value;
    }

    public bool Readonly => !UserRights.CanEditContact(_userService, ContactId);

    public bool IsAdminAuthentifiedUser => _userService.AuthentifiedUser?.IsAdmin == true;

    public string? CompanyName => Model.CompanyName ?? _userService.CompanyName;

    public IModalOptions? UnsavedModalOptions
    {
        get => _unsavedChangesGuard.Options;
        set => _unsavedChangesGuard.Options = value;
    }

    public RenderFragment<IModalOptions>? UnsavedModalContent
    {
        get => _unsavedChangesGuard.Content;
        set => _unsavedChangesGuard.Content = value;
    }

    public IContactInformationsViewModel? ContactInformationsViewModel
        => ChildrenViewModels.OfType<IContactInformationsViewModel>().FirstOrDefault();

    /// <summary>The address section that is not the delivery address (the head office).</summary>
    public IAddressViewModel? CompanyAddressViewModel
        => Addresses.FirstOrDefault(a => a.AdrType != DeliveryAddressType);

    public IAddressViewModel? DeliveryAddressViewModel
        => Addresses.FirstOrDefault(a => a.AdrType == DeliveryAddressType);

    private static string DeliveryAddressType => AddressService.AddressTypeToString(AddressTypes.Delivery);

    private IEnumerable<IAddressViewModel> Addresses => ChildrenViewModels.OfType<IAddressViewModel>();

    public bool CanSave()
        => ContactInformationsViewModel?.CanSave() == true
           || CompanyAddressViewModel?.CanSave() == true
           || DeliveryAddressViewModel?.CanSave() == true;

    public async Task Reset()
    {
        if (ContactInformationsViewModel is { } contactInformations)
        {
            await contactInformations.Reset();
        }

        foreach (var address in Addresses.ToList())
        {
            await address.Reset();
        }

        StateHasChanged();
    }

    /// <summary>
    /// The page has selected the contact (IUserService.SelectedContactId); the current user is read
    /// again from the server, which also gives the page its title.
    /// </summary>
    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;

        if (ContactId == 0)
        {
            ContactId = _userService.CurrentUser?.ContactId ?? _userService.AuthentifiedUser?.ContactId ?? 0;
        }

        if (_userService.CurrentUser is not null && _userService.CurrentUser.ContactId == ContactId)
        {
            await _loginService.LoadCurrentUser();
        }

        Model.CompanyName = _userService.CompanyName;
        if (!Readonly)
        {
            _unsavedChangesGuard.Register();
        }
    }

    /// <summary>Saves each section that holds changes; true when all of them were saved.</summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (Readonly)
        {
            return false;
        }

        var saved = true;
        if (ContactInformationsViewModel is { } contactInformations && contactInformations.CanSave())
        {
            saved &= await contactInformations.SaveAsync();
        }

        foreach (var address in new[] { CompanyAddressViewModel, DeliveryAddressViewModel })
        {
            if (address is not null && address.CanSave() && !address.ReadOnly)
            {
                saved &= await address.SaveAsync();
            }
        }

        StateHasChanged();
        return saved;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _unsavedChangesGuard.Dispose();
        }
        base.Dispose(disposing);
    }
}
