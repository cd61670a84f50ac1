/*
 * Renders the body of a delete confirmation, choosing by item count. With more than one item it
 * shows the multiple-items text, then a CollapsibleList of those items, passing on its header, id,
 * size class, grouping and collapsed state. With zero or one item it shows only the single-item
 * text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Discovery.Client.Components;
using Discovery.BusinessLogic.Models;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace Discovery.Client.Components.Modals;
public class ModalContentlDeleteList : ComponentBase
{


	[Parameter]
	public List<CollapsibleListItem> CollapsibleListItems { get; set; } = null!;

    [Parameter]
    public string StringDeleteOneItem { get; set; } = null!;

	[Parameter]
	public string StringDeleteMultipleItems { get; set; }= null!;

    [Parameter]
    public string Header { get; set; } = null!;

    [Parameter]
    public string BtnSizeclass { get; set; } = null!;

    [Parameter]
	public bool GroupByGroupName { get; set; }

    [Parameter]
    public bool Collapsed { get; set; }

    [Parameter]
    public string Id { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // CollapsibleListItems must be set before rendering, since Count is read with no null
        // check. A list of 1 or 0 items takes the else branch.
        if (CollapsibleListItems.Count > 1)
        {
            // The MarkupString cast inserts the text as raw HTML, not escaped text, so it may
            // carry markup.
            __builder.AddContent(0, (MarkupString)StringDeleteMultipleItems);
            __builder.OpenComponent<CollapsibleList>(1);
            __builder.AddAttribute(2, "Collapsed", RuntimeHelpers.TypeCheck<bool>(Collapsed));
            __builder.AddAttribute(3, "Header", RuntimeHelpers.TypeCheck<string>(Header));
            __builder.AddAttribute(4, "HeaderHoverActive", RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddAttribute(5, "SmallArrowSVG", RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddAttribute(6, "Id", RuntimeHelpers.TypeCheck<string>(Id));
            __builder.AddAttribute(7, "BtnSizeclass", RuntimeHelpers.TypeCheck<string>(BtnSizeclass));
            __builder.AddAttribute(8, "CollapsibleListItems", RuntimeHelpers.TypeCheck<List<CollapsibleListItem>>(CollapsibleListItems));
            __builder.AddAttribute(9, "GroupByGroupName", RuntimeHelpers.TypeCheck<bool>(GroupByGroupName));
            __builder.CloseComponent();
        }
        else
        {
            // Sequence number 10 stays distinct from the other branch's 0 to 9, so the diff treats
            // the two branches as different content.
            __builder.AddContent(10, (MarkupString)StringDeleteOneItem);
        }
    }
}
