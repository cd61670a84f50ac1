using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// Keeps the user on a page that holds unsaved changes: registered on the page's URL with the
/// navigation service, it shows the page's "unsaved changes" modal before the page is left. The exit
/// button (result true) discards the changes and lets the navigation go on; any other answer stops it.
/// </summary>
internal sealed class UnsavedChangesGuard : IDisposable
{
    private readonly INavigationService _navigationService;
    private readonly IModalService _modalService;
    private readonly Func<bool> _hasChanges;
    private readonly Func<Task> _discard;
    private string? _pageUrl;

    public UnsavedChangesGuard(INavigationService navigationService, IModalService modalService, Func<bool> hasChanges, Func<Task> discard)
    {
        _navigationService = navigationService;
        _modalService = modalService;
        _hasChanges = hasChanges;
        _discard = discard;
    }

    public IModalOptions? Options { get; set; }

    public RenderFragment<IModalOptions>? Content { get; set; }

    /// <summary>Registers on the page shown now (the page whose view model is being loaded).</summary>
    public void Register()
    {
        _pageUrl = _navigationService.Uri;
        _navigationService.RegisterToLocationChanging(_pageUrl, OnLocationChangingAsync);
    }

    private async Task OnLocationChangingAsync(LocationChangingEventArgs args)
    {
        if (!_hasChanges())
        {
            return;
        }

        // Without a modal to ask with, the user is not trapped on the page.
        if (Options is null || Content is null)
        {
            return;
        }

        var result = await _modalService.ShowModal(Content, Options);
        if (result?.State is true)
        {
            await _discard();
        }
        else
        {
            args.StopPropagation = true;
        }
    }

    public void Dispose()
    {
        if (_pageUrl is not null)
        {
            _navigationService.UnregisterToLocationChanging(_pageUrl);
            _pageUrl = null;
        }
    }
}
