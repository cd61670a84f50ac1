namespace Discovery.BusinessLogic.Models.DragAndDrop;

/// <summary>
/// A pending drag-and-drop move: the item moved and the action it stands for, "Association" or
/// "Dissociation".
/// </summary>
public class DnDAction<T>
{
    public T Item { get; set; } = default!;
    public string? Action { get; set; }
}
