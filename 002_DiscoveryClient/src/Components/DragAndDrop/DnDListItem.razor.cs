/*
 * Renders one item of a drag-and-drop list that cascades from a DnDOrchestrateur container.
 * Dragging stores the item as the container's Payload. Clicking forwards the item through
 * OnJobMove unless it sits in the history list. Hover enter and leave are reported through
 * SetChildItemIsHover. The flags passed in choose the CSS classes and whether the item can be
 * dragged.
 */
using Microsoft.AspNetCore.Components;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Web;


namespace Discovery.Client.Components.DragAndDrop;

public partial class DnDListItem<T>
{
    [Parameter]
    public T DnDropListItem { get; set; }

    [Parameter]
    public string NameProperty { get; set; }

    [Parameter]
    public EventCallback OnJobMove { get; set; }

    [Parameter]
    public EventCallback OnJobDrag { get; set; }

    [Parameter]
    public Action HandleDragEnter { get; set; }

    [CascadingParameter]
    private DnDOrchestrateur<T> Container { get; set; }

    [Parameter]
    public bool IsInActionList { get; set; }

    public string ActionListClass => IsInActionList ? "actionListClass" : string.Empty;

    [Parameter]
    public bool IsInActionHistoryList { get; set; }

    [Parameter]
    public bool IsDesabledItem { get; set; }

    [Parameter]
    public string ToolTipText { get; set; }

    public string ActionHistoryListClass => IsInActionHistoryList ? "actionHistoryListClass" : string.Empty;

    [Parameter]
    public bool IsYellowBorder { get; set; }

    public string YellowBorder => IsYellowBorder ? "yellowBorder" : string.Empty;

    [Parameter]
    public Action<bool> SetChildItemIsHover { get; set; }


    public string disabled => IsDesabledItem ? string.Empty : "UnusableItemClass";

    /// <summary>
    /// Yields "True" or "False", so items in the history list cannot be dragged.
    /// </summary>
    private string _draggable => (!IsInActionHistoryList).ToString();

    private void HandleDragStart(T Item)
    {
        // DragMove on the container later moves this Payload into the list it is dropped on.
        Container.Payload = Item;
    }

    public string? GetItemName(T item)
    {
        if (item is null)
        {
            return null;
        }
        // Reads the property named by NameProperty through reflection; a null property value gives
        // null.
        return item.GetType().GetProperty(NameProperty).GetValue(item, null)?.ToString();
    }

    public async Task Move(T item)
    {
        if (!IsInActionHistoryList)
        {
            await this.OnJobMove.InvokeAsync(item);
        }
    }

    private void HandleDragEnterChildItem()
    {
        SetChildItemIsHover.Invoke(true);
    }

    private void HandleDragLeaveChildItem()
    {
        SetChildItemIsHover.Invoke(false);
    }
}
