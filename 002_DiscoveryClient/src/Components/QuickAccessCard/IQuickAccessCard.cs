namespace Discovery.Client.Components.QuickAccessCard
{
    /// <summary>
    /// A card of a QuickAccessGroup; the group keeps at most one selected.
    /// </summary>
    public interface IQuickAccessCard
    {
        bool IsSelected { get; set; }
    }
}
