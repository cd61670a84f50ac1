using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The counter of the header's notification button.</summary>
public interface INotificationWidgetViewModel : IViewModel<object>
{
    int NotificationCount { get; set; }

    /// <summary>The count as the badge shows it: empty for none, "99+" above 99.</summary>
    string NotificationCountDisplay { get; }
}

/// <summary>
/// No service of the portal gives notifications yet: the count stays 0 until something sets it.
/// </summary>
public class NotificationWidgetViewModel : ViewModelBase<object>, INotificationWidgetViewModel
{
    private const int MaxDisplayedCount = 99;
    private int _notificationCount;

    public int NotificationCount
    {
        get => _notificationCount;
        set
        {
            _notificationCount = Math.Max(0, value);
            StateHasChanged();
        }
    }

    public string NotificationCountDisplay => _notificationCount switch
    {
        0 => string.Empty,
        > MaxDisplayedCount => $"{MaxDisplayedCount}+",
        _ => _notificationCount.ToString()
    };
}
