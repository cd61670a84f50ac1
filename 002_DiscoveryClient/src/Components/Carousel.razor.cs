/*
 * A Blazor carousel that renders each item of a list view model through ItemTemplate and scrolls
 * the row horizontally with left and right arrows. After the first render it asks JavaScript for
 * the container width and each item's size. Those measurements decide whether arrows show and how
 * far each click shifts the row. ItemIndex counts the items scrolled past on the left, and each
 * click sends the new pixel offset to changeCarouselPosition. MaxRightReached hides the right
 * arrow after the final partial step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components;

public class Carousel<TViewModel, TModel> : ViewBase<TViewModel, TModel>
    where TViewModel : class, IViewModelList<TModel>
    where TModel : class
{
    /// <summary>
    /// Holds one entry of the array returned by getCarouselItemDimensions.
    /// </summary>
    private class ItemDimension
    {

        public double Width { get; set; }
        public double Height { get; set; }
    }
    private string _id;

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public RenderFragment<TModel> ItemTemplate { get; set; }

    [Parameter]
    public double? Height { get; set; }

    /// <summary>
    /// Prefers an "id" from AdditionalAttributes, otherwise a new GUID, and caches it so the markup
    /// and every JavaScript call use the same value.
    /// </summary>
    private string Id
    {
        get
        {
            if (!string.IsNullOrEmpty(_id))
                return _id;

            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("id", out var id))
                _id = (string)id;
            else
                _id = Guid.NewGuid().ToString();

            return _id;
        }
    }

    private int _itemIndex;
    private int ItemIndex
    {
        get => _itemIndex;
        set
        {
            // Skipping unchanged values avoids needless re-renders; a real change re-renders so
            // the arrow visibility updates.
            if (_itemIndex == value)
                return;

            _itemIndex = value;
            StateHasChanged();
        }
    }

    /// <summary>
    /// False until measurements arrive, because TotalItemsWidth is 0 while ItemDimensions is null,
    /// so no arrows show on the first render.
    /// </summary>
    private bool CanScroll => TotalItemsWidth() > CarouselWidth;

    private double CarouselWidth { get; set; }
    private ItemDimension[] ItemDimensions { get; set; }

    private bool MaxRightReached { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Measuring happens only once, and the explicit StateHasChanged is needed because the
        // values arrive after the first render has finished.
        if (firstRender)
        {
            CarouselWidth = await JSRuntime.InvokeAsync<double>("getCarouselWidth", Id);
            ItemDimensions = await JSRuntime.InvokeAsync<ItemDimension[]>("getCarouselItemDimensions", Id);
            StateHasChanged();
        }
    }

    private double TotalItemsWidth() => ItemDimensions?.Sum(s => s.Width) ?? 0;

    /// <summary>
    /// Negative sum of the widths of items before ItemIndex; for example, widths 100, 120, 80 at
    /// index 2 give -220.
    /// </summary>
    private double GetLeftOffset() => -ItemDimensions[..ItemIndex].Sum(s => s.Width);

    private bool TryGetRemainingRightOffset(out double remaining)
    {
        // This is the width of the content from the current item onward; returns false when
        // nothing is hidden on the right.
        var offset = TotalItemsWidth() + GetLeftOffset();
        if (offset > CarouselWidth)
        {
            var currentWidth = ItemDimensions[ItemIndex].Width;
            var remainingOffset = offset - CarouselWidth;

            // If more than the current item's width is hidden, a full one-item step is possible and 0
            // is returned; otherwise the exact shortfall is returned so the final slide stops
            // flush with the right edge. Example: widths 100, 120, 80, CarouselWidth 250, index 0:
            // hidden 50 is at most 100, so remaining is 50.
            if (remainingOffset > currentWidth)
                remaining = 0;
            else
                remaining = remainingOffset;

            return true;
        }
        remaining = 0;
        return false;
    }

    private void OnLeftArrowClicked(MouseEventArgs args)
    {
        if (ItemIndex == 0)
            return;

        // Any step left leaves room on the right again, so the right arrow must reappear.
        MaxRightReached = false;

        ItemIndex--;

        JSRuntime.InvokeVoidAsync("changeCarouselPosition", Id, GetLeftOffset());
    }

    private void OnRightArrowClicked(MouseEventArgs args)
    {
        if (!TryGetRemainingRightOffset(out var offset))
            return;

        // Zero means a full one-item step. Otherwise the row moves only by the shortfall from the
        // pre-increment offset. With widths 100, 120, 80, width 250 and index 0, it moves to -50
        // and ItemIndex becomes 1.
        if (offset == 0)
        {
            ItemIndex++;

            JSRuntime.InvokeVoidAsync("changeCarouselPosition", Id, GetLeftOffset());
        }
        else
        {
            MaxRightReached = true;

            var left = GetLeftOffset();

            ItemIndex++;

            JSRuntime.InvokeVoidAsync("changeCarouselPosition", Id, left - offset);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "carousel");
        __builder.AddAttribute(2, "id", Id);
        // Invariant formatting keeps a dot decimal in CSS whatever the culture; Height 12.5 gives
        // "height: 12.50rem;".
        __builder.AddAttribute(3, "style", Height != null ? FormattableString.Invariant($"height: {Height.Value:F2}rem;") : string.Empty);

        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "carousel-wrapper");
        var index = 0;
        foreach (var item in ViewModel)
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "carousel-item");
            __builder.AddAttribute(8, "data-carouselitem", $"{Id}-{index}");
            __builder.AddContent(9, ItemTemplate(item));
            __builder.CloseElement();
            index++;
        }
        __builder.CloseElement();

        // The left arrow appears only after scrolling right and only when the items overflow.
        if (ItemIndex > 0 && CanScroll)
        {
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "carousel-arrow left");
            // This centres the arrow vertically, assuming it is about 4rem tall; Height 10 gives
            // top 3.00rem.
            __builder.AddAttribute(12, "style", Height != null ? FormattableString.Invariant($"top: {(Height.Value / 2 - 2):F2}rem;") : string.Empty);
            __builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLeftArrowClicked));
            __builder.AddContent(14, IconsManager.GetSvg(Icons.LeftAngle));
            __builder.CloseElement();
        }

        // Hidden once the final flush step has been taken, or while nothing overflows.
        if (!MaxRightReached && CanScroll)
        {
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "carousel-arrow right");
            __builder.AddAttribute(17, "style", Height != null ? FormattableString.Invariant($"top: {(Height.Value / 2 - 2):F2}rem;") : string.Empty);
            __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRightArrowClicked));
            __builder.AddContent(19, IconsManager.GetSvg(Icons.RightAngle));
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
