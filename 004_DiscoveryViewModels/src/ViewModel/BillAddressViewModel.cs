using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The billing address page: the address form is the child view model (through ParentViewModel);
/// the page saves or resets it and asks before leaving with unsaved changes.
/// </summary>
public interface IBillAddressViewModel : IViewModel<object>
{
    /// <summary>Only an administrator or an accounting user of the account may change the billing address.</summary>
    bool Readonly { get; }

    IModalOptions? UnsavedModalOptions { get; set; }

    RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }

    /// <summary>True when the address holds changes.</summary>
    bool CanSave();

    Task DiscardChangeAsync();
}

public class BillAddressViewModel : ViewModelBase<object>, IBillAddressViewModel
{
    private readonly IUserService _userService;
    private readonly UnsavedChangesGuard _unsavedChangesGuard;

    public BillAddressViewModel(IUserService userService, INavigationService navigationService, IModalService modalService)
    {
        _userService = userService;
        _unsavedChangesGuard = new UnsavedChangesGuard(navigationService, modalService, CanSave, DiscardChangeAsync);
    }

    public bool Readonly => _userService.AuthentifiedUser is not { } user || !(user.IsAdmin || user.IsAccounting);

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

    private IEnumerable<IAddressViewModel> Addresses => ChildrenViewModels.OfType<IAddressViewModel>().ToList();

    public bool CanSave() => !Readonly && Addresses.Any(a => a.CanSave());

    public async Task DiscardChangeAsync()
    {
        foreach (var address in Addresses)
        {
            await address.Reset();
        }

        StateHasChanged();
    }

    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;
        if (!Readonly)
        {
            _unsavedChangesGuard.Register();
        }
    }

    /// <summary>Saves the addresses holding changes; true when all were saved.</summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (Readonly)
        {
            return false;
        }

        var saved = true;
        foreach (var address in Addresses.Where(a => a.CanSave()))
        {
            saved &= await address.SaveAsync();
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
