using System.ComponentModel;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The signed-in user as the header, the menu and the user panel show it. It follows the changes of
/// the user service (e.g. a saved name or a loaded tier).
/// </summary>
public interface ICurrentUserViewModel : IViewModel<object>
{
    bool IsAuthenticated { get; }

    int ContactId { get; }

    string FullName { get; }

    string CompanyName { get; }

    /// <summary>The user's profile, translated for display.</summary>
    string PrintProfile { get; }

    string PersonalInformationsUrl { get; }
}

public class CurrentUserViewModel : ViewModelBase<object>, ICurrentUserViewModel
{
    /// <summary>The resource of the menu, which shows the profile.</summary>
    private const string ProfileResourceQualifiedName = "Discovery.Client.Shared.NavMenu";

    private readonly IUserService _userService;

    public CurrentUserViewModel(IUserService userService)
    {
        _userService = userService;
        _userService.PropertyChanged += UserService_PropertyChanged;
    }

    public bool IsAuthenticated => _userService.AuthentifiedUser is not null;

    public int ContactId => _userService.AuthentifiedUser?.ContactId ?? 0;

    public string FullName => _userService.AuthentifiedUser?.CompleteName ?? string.Empty;

    public string CompanyName => _userService.CompanyName ?? string.Empty;

    public string PrintProfile
    {
        get
        {
            var profile = _userService.AuthentifiedUser?.Profile;
            return string.IsNullOrEmpty(profile) ? string.Empty : StringLocalizerProvider.GetTranslation(profile, ProfileResourceQualifiedName);
        }
    }

    public string PersonalInformationsUrl => PageUrls.PersonalInformationsInfos;

    protected override Task InitializeCoreAsync() => _userService.WaitTiersLoadedTask;

    private void UserService_PropertyChanged(object? sender, PropertyChangedEventArgs e) => StateHasChanged();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _userService.PropertyChanged -= UserService_PropertyChanged;
        }
        base.Dispose(disposing);
    }
}
