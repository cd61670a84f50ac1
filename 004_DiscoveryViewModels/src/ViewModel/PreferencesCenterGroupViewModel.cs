using System.Collections;
using Discovery.BusinessLogic.Models;
using SubscriptionsDtos;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// One category of the preferences centre: the nodes of its parent (the preferences centre) that
/// belong to <see cref="Category"/>.
/// </summary>
public interface IPreferencesCenterGroupViewModel : IViewModelList<PreferencesCenterNodeModel>
{
    SubscriptionCategory Category { get; set; }

    bool IsAllNodeInactive { get; }

    /// <summary>True when the contact cannot subscribe to one of the nodes.</summary>
    bool HasUnsubscribable { get; }

    /// <summary>For each missing requirement, the resource key of its explanation and its format argument (or null).</summary>
    IEnumerable<(string Key, string? Format)> CannotSubscribeResxInfos { get; }

    string GetCategoryKeyLabel(SubscriptionCategory category);

    string GetCategoryKeyDescription(SubscriptionCategory category);

    string GetCategoryKeyId(SubscriptionCategory category);
}

public class PreferencesCenterGroupViewModel : ViewModelBase<PreferencesCenterNodeModel>, IPreferencesCenterGroupViewModel
{
    public SubscriptionCategory Category { get; set; }

    private IPreferencesCenterViewModel? PreferencesCenter => Parent as IPreferencesCenterViewModel;

    private IEnumerable<PreferencesCenterNodeModel> Nodes
        => (PreferencesCenter ?? Enumerable.Empty<PreferencesCenterNodeModel>()).Where(n => n.Category == Category);

    public bool IsAllNodeInactive => Nodes.All(n => !n.IsActive || PreferencesCenter?.CanSubscribe(n) == false);

    public bool HasUnsubscribable => UnsubscribableChannels.Any();

    public IEnumerable<(string Key, string? Format)> CannotSubscribeResxInfos
        => UnsubscribableChannels.Select(channel => ($"CannotSubscribe{channel}Text", (string?)null));

    private IEnumerable<ContactChannel> UnsubscribableChannels
        => PreferencesCenter is null
            ? Enumerable.Empty<ContactChannel>()
            : Nodes.Where(n => !PreferencesCenter.CanSubscribe(n)).Select(ContactChannels.Of).Distinct();

    public string GetCategoryKeyLabel(SubscriptionCategory category) => $"{category}Label";

    public string GetCategoryKeyDescription(SubscriptionCategory category) => $"{category}Description";

    public string GetCategoryKeyId(SubscriptionCategory category) => $"PreferencesCenter_{category}";

    public IEnumerator<PreferencesCenterNodeModel> GetEnumerator() => Nodes.ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
