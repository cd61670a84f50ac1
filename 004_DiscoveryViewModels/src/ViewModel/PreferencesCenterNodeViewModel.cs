using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>One subscription of the preferences centre; its model comes through the view's Key.</summary>
public interface IPreferencesCenterNodeViewModel : IViewModel<PreferencesCenterNodeModel>
{
    string Id { get; }

    string? Label { get; }

    bool IsActive { get; set; }

    bool CanSubscribe { get; }
}

public class PreferencesCenterNodeViewModel : ViewModelBase<PreferencesCenterNodeModel>, IPreferencesCenterNodeViewModel
{
    /// <summary>The group's parent is the preferences centre, which knows what the contact can subscribe to.</summary>
    private IPreferencesCenterViewModel? PreferencesCenter
        => Parent as IPreferencesCenterViewModel ?? Parent?.Parent as IPreferencesCenterViewModel;

    public string Id => Model?.Id ?? string.Empty;

    public string? Label => Model?.Label;

    public bool IsActive
    {
        get => Model?.IsActive ?? false;
        set
        {
            if (Model is null || Model.IsActive == value)
            {
                return;
            }

            Model.IsActive = value;
            // The save and reset buttons of the page follow the change.
            this.RefreshWithParents();
        }
    }

    public bool CanSubscribe => Model is not null && PreferencesCenter?.CanSubscribe(Model) != false;
}
