using Discovery.BusinessLogic.Models;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The way of being contacted that a subscription stands for, read from its code: these
/// subscriptions can only be taken when the contact has what they need (SubscriptionRules).
/// </summary>
internal enum ContactChannel
{
    None,
    Mail,
    Phone,
    Sms
}

internal static class ContactChannels
{
    private static readonly Dictionary<string, ContactChannel> Channels = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Courrier"] = ContactChannel.Mail,
        ["Mail"] = ContactChannel.Mail,
        ["Postal"] = ContactChannel.Mail,
        ["Telephone"] = ContactChannel.Phone,
        ["Phone"] = ContactChannel.Phone,
        ["Tel"] = ContactChannel.Phone,
        ["Sms"] = ContactChannel.Sms,
    };

    public static ContactChannel Of(PreferencesCenterNodeModel node)
        => node.Code is not null && Channels.TryGetValue(node.Code.Trim(), out var channel) ? channel : ContactChannel.None;
}
