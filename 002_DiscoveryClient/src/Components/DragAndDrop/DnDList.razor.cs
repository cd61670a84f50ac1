/*
 * Renders one list in a group of drag-and-drop lists coordinated by a cascaded DnDOrchestrateur,
 * which owns the shared drag payload and performs every move between lists. On initialization the
 * component registers itself with that parent and copies its initial items. A drop, an item click
 * or the move-all button first checks FilterPredicate locally and then asks the parent (DragMove,
 * ClickMove, MoveAll) to carry out the move. The parent in turn updates each list through AddItem,
 * RemoveItem, RefreshCountItemsText and HasErrorMessage. The render tree is built by hand: a
 * header with the title, count, error and search box, the item area filtered by the search text, a
 * footer with optional buttons, and arrow columns on both sides.
 */
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Discovery.Client.Components.DragAndDrop
{
    /// <summary>
    /// Generic over the item type; items are shown by reading a named property through reflection,
    /// so T needs no common interface.
    /// </summary>
    public class DnDList<T> : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute on every element so that isolated CSS rules scoped to
        /// this attribute match the markup.
        /// </summary>
        private const string CssScope = "b-a5o60qz0mb";

        /// <summary>
        /// Must be supplied by an enclosing orchestrator; OnInitialized, the drag handlers and the
        /// per-item state lookups all dereference it without a null check.
        /// </summary>
        [CascadingParameter]
        public DnDOrchestrateur<T>? ParentComponent { get; set; }
        [Parameter]
        public string? NameProperty { get; set; }
        [Parameter]
        public string? InputPlaceHolder { get; set; }
        /// <summary>
        /// Called with three flag combinations: (item, true, false) while re-homing history items
        /// in OnParametersSet, (item, false, true) on other lists to pick the target, and (payload,
        /// false, false) to decide whether a drag can land here.
        /// </summary>
        [Parameter]
        public Func<T, bool, bool, bool>? FilterPredicate { get; set; }
        /// <summary>
        /// Copied into Items once at initialization, so later changes to this parameter do not
        /// affect the displayed list.
        /// </summary>
        [Parameter]
        public List<T>? InitialValues { get; set; }
        /// <summary>
        /// Invoked with this list's Id when the collaborator button in the footer is clicked.
        /// </summary>
        [Parameter]
        public Action<string>? OnClickButtonFunc { get; set; }
        [Parameter]
        public string? Id { get; set; }
        [Parameter]
        public bool IsYellowBorder { get; set; }
        /// <summary>
        /// Appended to the class of both the list box and its content area.
        /// </summary>
        private string YellowBorder =>IsYellowBorder ? "yellowBorder" : string.Empty;
        [Parameter]
        public bool LeftArrowTo { get; set; }
        [Parameter]
        public bool LeftArrowFrom { get; set; }
        [Parameter]
        public bool RighttArrowTo { get; set; }
        [Parameter]
        public bool RightArrowFrom { get; set; }
        [Parameter]
        public string? ListDescription { get; set; }
        [Parameter]
        public string? CountItemsText { get; set; }
        [Parameter]
        public string? ErrorMessage { get; set; }
        [Parameter]
        public string? ListTitle { get; set; }
        [Parameter]
        public string? UserType { get; set; }
        [Parameter]
        #region feature #4929
        public bool AddCollabButton { get; set; }
        [Parameter]
        public string? CollabButtonText { get; set; }
        #endregion
        [Parameter]
        public bool Disabled { get; set; }
        [Parameter]
        public string? NoResultText { get; set; }
        [Parameter]
        public string? NoFilteredResultText { get; set; }
        #region feature #4955
        [Parameter]
        public bool AddMoveAllButton { get; set; }
        [Parameter]
        public string? AddMoveAllButtonText { get; set; }
        #endregion
        #region feature #4970
        [Parameter]
        public string? DisableItemPropertyName { get; set; }
        [Parameter]
        public bool DisableAllItems { get; set; }
        [Parameter]
        public bool CanDisableItem { get; set; }
        [Parameter]
        public string? InitialToolTip { get; set; }
        #endregion
        /// <summary>
        /// Seeded from InitialToolTip at initialization and handed unchanged to every rendered
        /// item.
        /// </summary>
        public string? ToolTipText { get; set; }
        private string _disabled => Disabled ? "disabled" : string.Empty;
        /// <summary>
        /// Set by the parent through HasErrorMessage; it shows the error block and adds the error
        /// class to the count text on the next render.
        /// </summary>
        private bool _hasError { get; set; } = false;
        private bool _noFilteredContent { get; set; } = false;
        private string _hasErrorCss => _hasError ? "errorClass" : string.Empty;
        /// <summary>
        /// The list's own contents, changed directly by AddItem, RemoveItem and ClearDatas and read
        /// whenever the search box is empty.
        /// </summary>
        public List<T> Items = new List<T>();
        public string SearchValue = "";
        /// <summary>
        /// Holds "can-drop", "no-drop" or an empty string and is appended to the content area's
        /// class.
        /// </summary>
        public string? dropClass { get; set; }
        /// <summary>
        /// Reported by child items so that HandleDragLeave keeps the drop styling while the pointer
        /// is over an item.
        /// </summary>
        private bool _childItemIsHover { get; set; }
        /// <summary>
        /// Recomputed on every access: reads the property named NameProperty, converts it to
        /// lower-case text and keeps items containing the lower-cased search text, e.g. Name
        /// "Alice" with search "LI" gives "alice" contains "li", so the item stays.
        /// </summary>
        private List<T> FilteredItems => Items.Where(x => x.GetType().GetProperty(NameProperty).GetValue(x).ToString().ToLower().Contains(SearchValue.ToLower())).ToList();

        /// <summary>
        /// Registration comes first so the parent knows this list before any state lookups are made
        /// during rendering.
        /// </summary>
        protected override void OnInitialized()
        {
            ParentComponent.AddChild(this);
            Items.AddRange(InitialValues);
            ToolTipText = InitialToolTip;
            base.OnInitialized();
        }

        /// <summary>
        /// On every parameter update, items here that the parent lists in its action history and
        /// that pass the (true, false) predicate are handed to another list.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // ToList takes a snapshot because RemoveItem changes Items during the loop.
            foreach (var item in Items.Select(s => s).Where(any => ParentComponent.IsItemOnActionHistoryList(any)).ToList())
            {
                if (FilterPredicate(item, true, false))
                {
                    // Picks the first registered list whose (false, true) predicate rejects the
                    // item; First throws InvalidOperationException if no list qualifies.
                    var c = ParentComponent.Childrens.Select(s => s).Where(w => !w.FilterPredicate(item, false, true)).First();
                    ParentComponent.AddItemToList(c.Id, item);
                    RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// Decides the drop styling from the parent's current payload; child items call this too,
        /// so the styling holds while entering them.
        /// </summary>
        private void HandleDragEnter()
        {
            if (FilterPredicate(ParentComponent.Payload, false, false))
            {
                dropClass = "can-drop";
            }
            else
            {
                dropClass = "no-drop";
            }
            StateHasChanged();
        }
        /// <summary>
        /// With DisableAllItems set this returns false for every item; otherwise the parent decides
        /// per item.
        /// </summary>
        private bool IsItemDisabled(T item)
        {
            if (DisableAllItems) return false;
            return ParentComponent.IsItemDisabled(item);
        }

        /// <summary>
        /// dragleave also fires when the pointer moves onto a child element, so the class is kept
        /// while an item reports hover.
        /// </summary>
        private void HandleDragLeave()
        {
            if (!_childItemIsHover)
                dropClass = "";
        }

        /// <summary>
        /// Clears the styling first so it is reset even when the drop is refused by the predicate
        /// or by the parent.
        /// </summary>
        private async Task HandleDrop()
        {
            dropClass = "";
            if (!FilterPredicate(ParentComponent.Payload, false, false)) return;
            // DragMove receives this list as the target and returns false when no move happened;
            // in that case no re-render is requested.
            if (!ParentComponent.DragMove(this)) return;

            var s = Items.Contains(ParentComponent.Payload);
            StateHasChanged();
        }

        /// <summary>
        /// Triggered from an item's click callback in RenderItem.
        /// </summary>
        public async Task JobMove(T item)
        {
            // The payload is set before ClickMove so the parent sees the clicked item exactly as
            // it would see a dragged one.
            this.ParentComponent.Payload = item;
            if (this.ParentComponent.ClickMove(item, this))
                StateHasChanged();
        }

        /// <summary>
        /// Hands the whole Items list to the parent, which returns whether anything moved.
        /// </summary>
        public void MoveAllJobs()
        {
            if (this.ParentComponent.MoveAll(this.Items, this))
                StateHasChanged();
        }

        /// <summary>
        /// Called by the parent when an item arrives; re-renders at once so the new item is
        /// visible.
        /// </summary>
        public void AddItem(T item)
        {
            this.Items.Add(item);
            this.StateHasChanged();
        }

        /// <summary>
        /// List.Remove drops only the first equal element and does nothing if the item is absent.
        /// </summary>
        public void RemoveItem(T item)
        {
            this.Items.Remove(item);
            this.StateHasChanged();
        }
        /// <summary>
        /// Lets the parent replace the count text, which is rendered as raw markup.
        /// </summary>
        public void RefreshCountItemsText(string updatedText)
        {
            this.CountItemsText = updatedText;
            this.StateHasChanged();
        }

        public bool IsItemOnActionList(T item)
        {
            return ParentComponent.IsItemOnActionList(item);
        }

        public bool IsItemOnActionHistoryList(T item)
        {
            return ParentComponent.IsItemOnActionHistoryList(item);
        }

        /// <summary>
        /// Does not re-render; the change appears on the next render.
        /// </summary>
        public void HasErrorMessage(bool hasError)
        {
            _hasError = hasError;
        }

        public void SetChildItemIsHover(bool value)
        {
            _childItemIsHover = value;
        }

        /// <summary>
        /// Empties the list and re-renders; the search text is kept.
        /// </summary>
        public void ClearDatas()
        {
            Items.Clear();
            FilteredItems.Clear();
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position so Blazor's diff can match
        /// frames between renders; gaps in the numbering are harmless.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "DnDropListExterne");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "DnDropListLeft");
            builder.AddAttribute(5, CssScope);
            // The left column holds two optional arrow icons; both use the same icon and differ
            // only by class.
            if (LeftArrowTo)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "arrowToAnother");
                builder.AddAttribute(8, CssScope);
                builder.AddContent(9, IconsManager.GetSvg(Icons.ArrowRight));
                builder.CloseElement();
            }
            if (LeftArrowFrom)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "arrowFromAnother");
                builder.AddAttribute(12, CssScope);
                builder.AddContent(13, IconsManager.GetSvg(Icons.ArrowRight));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "DnDropList " + YellowBorder);
            builder.AddAttribute(17, CssScope);

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "DnDropListHeader");
            builder.AddAttribute(20, CssScope);

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "userTypeTitle");
            builder.AddAttribute(23, CssScope);
            // An empty or null UserType renders as an empty string; otherwise it is upper-cased.
            builder.AddContent(24, string.IsNullOrEmpty(UserType) ? string.Empty : UserType.ToUpper());
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "ListName");
            builder.AddAttribute(28, CssScope);
            builder.AddContent(29, ListTitle);
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "headerListText");
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, ListDescription);
            builder.CloseElement();

            // The count text is hidden while the list is disabled.
            if (!Disabled)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "freeUserCountText " + _hasErrorCss);
                builder.AddAttribute(37, CssScope);
                // MarkupString makes the text render as HTML, so callers can include tags in the
                // count and error messages.
                builder.AddContent(38, new MarkupString(CountItemsText));
                builder.CloseElement();
            }
            if (_hasError)
            {
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", _hasErrorCss);
                builder.AddAttribute(41, CssScope);
                builder.AddContent(42, new MarkupString(ErrorMessage));
                builder.CloseElement();
            }

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "DnDropListHeaderInput");
            builder.AddAttribute(45, CssScope);
            builder.OpenElement(46, "input");
            builder.AddAttribute(47, "placeholder", InputPlaceHolder);
            builder.AddAttribute(48, "disabled", Disabled);
            // Together with the binder below this forms a two-way binding: each oninput event
            // writes the box's value into SearchValue, which triggers a re-render with the
            // filtered items.
            builder.AddAttribute(49, "value", BindConverter.FormatValue(SearchValue));
            builder.AddAttribute(50, "oninput", EventCallback.Factory.CreateBinder(this, value => SearchValue = value, SearchValue));
            // Tells the renderer that the oninput handler updates the value attribute, so the
            // box's value is not overwritten while the user types.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(51, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "DnDropListContent " + YellowBorder + " " + dropClass);
            builder.AddAttribute(55, CssScope);
            // When disabled, an extra element carrying the "disabled" class is placed over the
            // content and no items are rendered below.
            if (Disabled)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", _disabled);
                builder.AddAttribute(58, CssScope);
                builder.CloseElement();
            }

            builder.OpenElement(59, "ul");
            builder.AddAttribute(60, "class", "");
            // Browsers only fire drop on an element whose dragover default action was cancelled.
            builder.AddAttribute(61, "ondragover", "event.preventDefault();");
            // Sets the drag data to the dragged element's id when a drag starts inside the list.
            builder.AddAttribute(62, "ondragstart", "event.dataTransfer.setData('', event.target.id);");
            builder.AddAttribute(63, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, HandleDrop));
            builder.AddAttribute(64, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragEnter));
            builder.AddAttribute(65, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragLeave));
            builder.AddAttribute(66, CssScope);

            // An empty search shows Items in full; any search text switches to FilteredItems, each
            // with its own empty-state message.
            if (string.IsNullOrEmpty(SearchValue))
            {
                if (!Disabled)
                {
                    if (Items.Any())
                    {
                        foreach (var item in Items.ToList())
                        {
                            RenderItem(builder, item);
                        }
                    }
                    else
                    {
                        builder.OpenElement(89, "div");
                        builder.AddAttribute(90, "class", "no-result");
                        builder.AddAttribute(91, CssScope);
                        builder.AddContent(92, NoResultText);
                        builder.CloseElement();
                    }
                }
            }
            else if (!Disabled)
            {
                // FilteredItems is evaluated again for the loop, so reflection runs twice per
                // render while searching.
                if (FilteredItems.Any())
                {
                    foreach (var item in FilteredItems.ToList())
                    {
                        RenderItem(builder, item);
                    }
                }
                else
                {
                    builder.OpenElement(115, "div");
                    builder.AddAttribute(116, "class", "no-result");
                    builder.AddAttribute(117, CssScope);
                    builder.AddContent(118, NoFilteredResultText);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "DnDropListFooter");
            builder.AddAttribute(122, CssScope);
            // The collaborator button passes this list's Id to OnClickButtonFunc rather than
            // moving items itself.
            if (AddCollabButton)
            {
                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "collabBtn");
                builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickButtonFunc(Id)));
                builder.AddAttribute(126, CssScope);
                builder.OpenElement(127, "div");
                builder.AddAttribute(128, CssScope);
                builder.AddContent(129, IconsManager.GetSvg(Icons.Add));
                builder.CloseElement();
                builder.OpenElement(131, "div");
                builder.AddAttribute(132, CssScope);
                builder.AddContent(133, CollabButtonText);
                builder.CloseElement();
                builder.CloseElement();
            }
            // The vertical spacer appears only when both footer buttons are shown.
            if (AddCollabButton && AddMoveAllButton)
            {
                builder.OpenComponent<Spacer2>(134);
                builder.AddAttribute(135, "Vertical", true);
                builder.CloseComponent();
            }
            if (AddMoveAllButton)
            {
                builder.OpenElement(136, "div");
                builder.AddAttribute(137, "class", "collabBtn");
                builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveAllJobs));
                builder.AddAttribute(139, CssScope);
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, CssScope);
                builder.AddContent(142, IconsManager.GetSvg(Icons.Add));
                builder.CloseElement();
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, CssScope);
                builder.AddContent(146, AddMoveAllButtonText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            // Mirrors the left column using the RighttArrowTo and RightArrowFrom flags.
            builder.OpenElement(148, "div");
            builder.AddAttribute(149, "class", "DnDropListRight");
            builder.AddAttribute(150, CssScope);
            if (RighttArrowTo)
            {
                builder.OpenElement(151, "div");
                builder.AddAttribute(152, "class", "arrowToAnother");
                builder.AddAttribute(153, CssScope);
                builder.AddContent(154, IconsManager.GetSvg(Icons.ArrowRight));
                builder.CloseElement();
            }
            if (RightArrowFrom)
            {
                builder.OpenElement(155, "div");
                builder.AddAttribute(156, "class", "arrowFromAnother");
                builder.AddAttribute(157, CssScope);
                builder.AddContent(158, IconsManager.GetSvg(Icons.ArrowRight));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Each item component receives the callbacks that let it report hover, forward dragenter
        /// and request a click move, plus the parent's action and history state for that item.
        /// </summary>
        private void RenderItem(RenderTreeBuilder builder, T item)
        {
            builder.OpenComponent<DnDListItem<T>>(0);
            builder.AddAttribute(1, "DnDropListItem", item);
            builder.AddAttribute(2, "NameProperty", NameProperty);
            builder.AddAttribute(3, "SetChildItemIsHover", new Action<bool>(SetChildItemIsHover));
            builder.AddAttribute(4, "HandleDragEnter", new Action(HandleDragEnter));
            // The lambda captures this loop's item, so each rendered item moves itself.
            builder.AddAttribute(5, "OnJobMove", EventCallback.Factory.Create(this, () => JobMove(item)));
            builder.AddAttribute(6, "IsYellowBorder", IsYellowBorder);
            builder.AddAttribute(7, "IsInActionList", IsItemOnActionList(item));
            builder.AddAttribute(8, "IsInActionHistoryList", IsItemOnActionHistoryList(item));
            // When CanDisableItem is false every item is passed true; otherwise IsItemDisabled
            // decides, e.g. CanDisableItem and DisableAllItems both true pass false.
            builder.AddAttribute(9, "IsDesabledItem", CanDisableItem ? IsItemDisabled(item) : true);
            builder.AddAttribute(10, "ToolTipText", ToolTipText);
            builder.CloseComponent();
        }
    }
}
