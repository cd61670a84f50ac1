/*
 * Renders a date-range picker as a Blazor component. The desktop CalendarInput sits inside a
 * tooltip, and beneath it is either a dropdown CalendarPanel (desktop) or a fullscreen
 * NavMenuMobile holding a second input and panel (other sizes). Incoming From/To values are stored
 * in private fields, mirrored into a two-slot Range array and pushed into the child input and
 * panel. Edits coming back from children pass through CurrentFrom/CurrentTo, which start a new
 * range and raise FromChanged/ToChanged. SetParametersAsync validates the date bounds and captures
 * the edit context; OnInitialized fetches media queries before the first render reads them, and
 * Dispose removes the event handlers added at initialization and first render.
 */
using Discovery.Client.JsInterop;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs;

public class DiscoveryInputCalendar : ComponentBase, IDisposable
{
    private const string BaseCssClass = "discovery-input-calendar";

    #region Fields
    private string _fromFormat;
    private string _toFormat;
    #endregion

    #region Properties
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private ZalnoMex.Blazor.MVVM.IMediaQueriesService MediaQueriesService { get; set; }

    [CascadingParameter]
    private EditContext CascadedEditContext { get; set; }

    [Parameter]
    public bool UseEditForm { get; set; }

    /// <summary>
    /// Slot 0 mirrors From and slot 1 mirrors To; the array instance is never replaced, so
    /// RangeChanged always passes this same instance.
    /// </summary>
    private readonly DateTime[] _range = new DateTime[2];
    [Parameter]
    public DateTime From
    {
        get => _from;
        set => SetFrom(value);
    }

    [Parameter]
    public EventCallback<DateTime> FromChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>> FromExpression { get; set; }

    [Parameter]
    public string FromFormat
    {
        // A null field falls back to "dd/MM/yyyy"; the setter hands the field by ref to
        // CalendarInput.AssignFormat.
        get => _fromFormat ?? "dd/MM/yyyy";
        set => CalendarInput.AssignFormat(value, ref _fromFormat);
    }

    [Parameter]
    public DateTime To
    {
        get => _to;
        set => SetTo(value);
    }

    [Parameter]
    public EventCallback<DateTime> ToChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>> ToExpression { get; set; }

    [Parameter]
    public string ToFormat
    {
        get => _toFormat ?? "dd/MM/yyyy";
        set => CalendarInput.AssignFormat(value, ref _toFormat);
    }

    [Parameter]
    public DateTime[] Range
    {
        get => _range;
        set
        {
            // A null Range leaves the previous values in place.
            if (value is null) return;

            // At most two elements are copied: a one-element array overwrites only slot 0, and
            // extra elements are ignored. Only the array changes here; _from and _to are not
            // updated.
            int rangeLength = Math.Min(2, value.Length);
            for (int i = 0; i < rangeLength; i++)
            {
                _range[i] = value[i];
            }
        }
    }

    [Parameter]
    public EventCallback<DateTime[]> RangeChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime[]>> RangeExpression { get; set; }

    /// <summary>
    /// These defaults are computed when the instance is built, so the default span is ten years
    /// back to today.
    /// </summary>
    [Parameter]
    public DateTime StartDate { get; set; } = DateTime.Today.AddYears(-10);

    [Parameter]
    public DateTime EndDate { get; set; } = DateTime.Today;

    [Parameter]
    public string Label { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; }

    /// <summary>
    /// Captured from the input rendered in the mobile header.
    /// </summary>
    public CalendarInput MobileInput { get; private set; }
    public DomRect BoundingRect { get; private set; }

    /// <summary>
    /// Set when CurrentFrom receives a value, and cleared once CurrentTo settles; it marks a range
    /// whose end has not been picked yet.
    /// </summary>
    private bool _rangeHasChanged;
    private bool _calendarPanelShown;
    private ElementReference _domElementRef;
    private CalendarInput _input;
    private CalendarPanel _panel;
    private NavMenuMobile _mobilePanel;
    private DateTime _from;
    private DateTime _to;

    private ZalnoMex.Blazor.MVVM.MediaQueries MediaQueries { get; set; }
    private EditContext EditContext { get; set; }

    private DateTime CurrentFrom
    {
        get => From;
        set
        {
            // The first From pick of a new selection clears To. For example, with a full range
            // shown, picking a new start first sets To to default (raising ToChanged), then sets
            // the flag and From; the next To pick stores the end and clears the flag. The
            // callbacks are started but not awaited.
            if (!_rangeHasChanged) CurrentTo = default;
            _rangeHasChanged = true;
            From = value;
            if (FromChanged.HasDelegate) FromChanged.InvokeAsync(From);
        }
    }

    private DateTime CurrentTo
    {
        get => To;
        set
        {
            // An unchanged To with no pending From pick does nothing; with a pending pick, only
            // the flag is reset, so the range counts as complete.
            if (value == To)
            {
                if (!_rangeHasChanged) return;
            }
            else
            {
                if (value != default)
                    To = value;
                else 
                    To = value; // default
                // ToChanged is raised for any real change, including a reset to default.
                if (ToChanged.HasDelegate) ToChanged.InvokeAsync(To);
            }
            _rangeHasChanged = false;
        }
    }

    private string StringDate
    {
        get
        {
            StringBuilder sb = new StringBuilder(32);
            // Each part is added only when set: with only From set the text is "dd/MM/yy", and
            // with both it is "dd/MM/yy - dd/MM/yy".
            if (!From.Equals(default))
            {
                sb.Append(From.ToString("dd/MM/yy"));
            }
            if (!To.Equals(default))
            {
                sb.Append(" - ");
                sb.Append(To.ToString("dd/MM/yy"));
            }
            return sb.ToString();
        }
    }

    private bool CalendarPanelShown
    {
        get => _calendarPanelShown;
        set
        {
            // Every open or close of the panel re-runs the desktop input's validation; before
            // _input is captured this is skipped.
            _calendarPanelShown = value;
            _input?.Validate();
        }
    }

    private string CssClass
    {
        // Merges a string "class" from the captured attributes after the base class.
        // BuildRenderTree adds this after splatting AdditionalAttributes, so the merged value
        // replaces the raw one.
        get => AdditionalAttributes?.TryGetValue("class", out object customClass) == true && customClass is string strCustomClass
            ? $"{BaseCssClass} {strCustomClass}"
            : BaseCssClass;
    }

    private bool CanShowTooltip
    {
        get
        {
            if (MediaQueries.IsDesktop)
            {
                // && binds before ||, so the tooltip shows when date text exists and the element
                // is under 160 wide, or when the input has errors. A null BoundingRect makes the
                // width test false. Outside desktop it never shows.
                if (!string.IsNullOrEmpty(StringDate) && BoundingRect?.Width < 160 ||
                    _input?.HasErrorMessages == true)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// _input is assigned only by the reference capture during rendering, so this works only after
    /// the first render.
    /// </summary>
    public ElementReference ElementReference => _input.ElementReference;
    #endregion

    #region Public methods
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are assigned here and not by the base; ParameterView.Empty is passed below so
        // the lifecycle still runs without reassigning anything.
        parameters.SetParameterProperties(this);

        // Only year and month are compared. A StartDate late in a month and an EndDate earlier in
        // the same month pass.
        if (StartDate.Year > EndDate.Year ||
            (StartDate.Year == EndDate.Year && StartDate.Month > EndDate.Month))
            throw new InvalidOperationException($"La date (mois et année) du paramètre 'StartDate' doit être antérieur ou égale à celle du paramètre 'EndDate'");

        // The cascaded EditContext is captured on the first call; a different cascade on a later
        // call throws.
        if (UseEditForm)
        {
            if (EditContext is null)
            {
                if (CascadedEditContext is null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                        $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                        $"an {nameof(EditForm)}.");
                }
                EditContext = CascadedEditContext;
            }
            else if (CascadedEditContext != EditContext)
            {
                throw new InvalidOperationException($"{GetType()} does not support changing the " +
                    $"{nameof(EditContext)} dynamically.");
            }
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnInitialized()
    {
        // Must run before the first render, because BuildRenderTree and CanShowTooltip read
        // MediaQueries.IsDesktop.
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        // _input is still null here, so only the field is set and no validation runs.
        CalendarPanelShown = true;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Measuring and the resize subscription happen only when the first render is on desktop.
        if (firstRender && MediaQueries.IsDesktop)
        {
            SetupBoundingRect();
            ResizeHandler.Resize += ResizeHandler_Resize;
        }
    }

    void IDisposable.Dispose()
    {
        // Removing a handler that was never added has no effect, so both removals run
        // unconditionally.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        ResizeHandler.Resize -= ResizeHandler_Resize;
    }

    internal void Refresh()
    {
        StateHasChanged();
    }

    internal void ValidateTo()
    {
        // A null _input gives null, not false, so no re-render happens.
        if (_input?.ValidateTo() == false)
        {
            StateHasChanged();
        }        
    }
    #endregion

    #region Internal methods
    private void SetFrom(DateTime from)
    {
        // The equality guard keeps repeated parameter sets from re-pushing the same value into the
        // children.
        if (EqualityComparer<DateTime>.Default.Equals(from, _from)) return;
        
        _from = from;
        _input?.SetFrom(from);
        _panel?.SetFrom(from);
        Range[0] = from;

        // Clearing From also clears validation messages when an edit context is in use. SetFrom
        // itself does not raise RangeChanged.
        if (from.Equals(default) && EditContext is not null)
        {
            EditContext.ResetValidation();
        }
    }

    private void SetTo(DateTime to)
    {
        if (EqualityComparer<DateTime>.Default.Equals(to, _to)) return;
        _to = to;
        _input?.SetTo(to);
        _panel?.SetTo(to);
        Range[1] = to;
        // RangeChanged is raised from here, after slot 1 is updated, with the shared _range array.
        if (RangeChanged.HasDelegate)
            RangeChanged.InvokeAsync(Range);

        if (MediaQueries.IsDesktop)
        {
            // On desktop, picking a real end date closes the panel, which also re-validates the
            // input.
            if (to != default)
            {
                CalendarPanelShown = false;
            }
        }
    }

    internal void SetupBoundingRect()
    {
        // The synchronous Invoke requires an in-process JS runtime; "getElementBoundingRect"
        // measures the outer div captured in BuildRenderTree.
        BoundingRect = (JSRuntime as IJSInProcessRuntime).Invoke<DomRect>("getElementBoundingRect", _domElementRef);
        // Re-renders because CanShowTooltip depends on the measured width.
        StateHasChanged();
    }
    #endregion

    #region Events methods
    private void ResizeHandler_Resize(DomRect a)
    {
        SetupBoundingRect();
    }

    private void MediaQueriesService_MediaQueriesChanged(ZalnoMex.Blazor.MVVM.MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }
    #endregion

    #region Events methods
    /// <summary>
    /// Both the icon click and input focus are routed here.
    /// </summary>
    private Task OnInputIconClicked()
    {
        if (MediaQueries.IsDesktop)
        {
            CalendarPanelShown = true;
        }
        else
        {
            _mobilePanel.OpenMenu();
        }
        return Task.CompletedTask;
    }

    public async Task OnCalendarPanelApply((DateTime from, DateTime to) values)
    {
        // The order matters: setting CurrentFrom first clears To and marks a pending range, then
        // CurrentTo stores the end and clears the flag.
        CurrentFrom = values.from;
        CurrentTo = values.to;
        await _mobilePanel.CloseMenu();
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Sequence numbers are literal constants, allotted in blocks per helper: AddRangeBindings uses
    /// six, AddIsShownBindings three and AddValidationMessage two. New attributes need numbers
    /// outside these blocks.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddElementReferenceCapture(3, reference => _domElementRef = reference);

        builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(4);
        builder.AddAttribute(5, "Mode", TooltipMode.Hover);
        builder.AddAttribute(6, "Position", TooltipPosition.Top);
        builder.AddAttribute(7, "CanShow", CanShowTooltip);
        // The anchor fragment ignores its bool argument and always renders the desktop input.
        builder.AddAttribute(8, "TooltipAnchor", (RenderFragment<bool>)(_ => RenderDesktopInput));
        builder.AddAttribute(24, "TooltipContent", (RenderFragment)RenderTooltipContent);
        builder.CloseComponent();

        // Cascading this instance lets components inside the panel subtree reach it.
        builder.OpenComponent<CascadingValue<DiscoveryInputCalendar>>(31);
        builder.AddAttribute(32, "Value", this);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)RenderCalendarPanel);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderDesktopInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CalendarInput>(9);
        builder.AddAttribute(10, "Label", Label);
        builder.AddAttribute(11, "FromFormat", FromFormat);
        builder.AddAttribute(12, "ToFormat", ToFormat);
        builder.AddAttribute(13, "ShowCalendarIcon", true);
        builder.AddAttribute(14, "IconClicked", EventCallback.Factory.Create(this, OnInputIconClicked));
        builder.AddAttribute(15, "InputFocused", EventCallback.Factory.Create(this, OnInputIconClicked));
        builder.AddAttribute(16, "UseEditForm", UseEditForm);
        AddRangeBindings(builder, 17);
        builder.AddComponentReferenceCapture(23, component => _input = (CalendarInput)component);
        builder.CloseComponent();
    }

    private void RenderTooltipContent(RenderTreeBuilder builder)
    {
        // A From error takes priority over a To error; with neither, the tooltip shows the date
        // text.
        if (_input.HasFromFieldDateError)
        {
            AddValidationMessage(builder, 25, _input.FromExpression);
        }
        else if (_input.HasToFieldDateError)
        {
            AddValidationMessage(builder, 27, _input.ToExpression);
        }
        else
        {
            builder.AddContent(29, StringDate);
        }
    }

    private void RenderCalendarPanel(RenderTreeBuilder builder)
    {
        // The desktop panel is bound two-way to both the range and its visibility, then the method
        // returns early.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenComponent<CalendarPanel>(34);
            builder.AddAttribute(35, "InputLabel", Label);
            builder.AddAttribute(36, "StartDate", StartDate);
            builder.AddAttribute(37, "EndDate", EndDate);
            AddIsShownBindings(builder, 38);
            AddRangeBindings(builder, 41);
            builder.AddComponentReferenceCapture(47, component => _panel = (CalendarPanel)component);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<NavMenuMobile>(48);
        builder.AddAttribute(49, "Display", NavMenuDisplay.Fullscreen);
        builder.AddAttribute(50, "class", "mobile-page-ctn input");
        builder.AddAttribute(51, "HeaderCssClass", "nav-item-top-with-error");
        builder.AddAttribute(52, "BodyCssClass", "mobile-page-with-error-header");
        builder.AddAttribute(53, "MenuCloseCssClass", "menu-close-btn-ctn-with-error");
        builder.AddAttribute(54, "HeaderTemplate", (RenderFragment)RenderMobileHeader);
        builder.AddAttribute(70, "BodyTemplate", (RenderFragment)RenderMobileBody);
        builder.AddComponentReferenceCapture(80, component => _mobilePanel = (NavMenuMobile)component);
        builder.CloseComponent();
    }

    private void RenderMobileHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CalendarInput>(55);
        builder.AddAttribute(56, "Label", Label);
        builder.AddAttribute(57, "ShowCalendarIcon", true);
        builder.AddAttribute(58, "FromFormat", FromFormat);
        builder.AddAttribute(59, "ToFormat", ToFormat);
        builder.AddAttribute(60, "UseEditForm", UseEditForm);
        // Reuses the expressions of the desktop _input, captured from the tooltip anchor, so the
        // messages below target the same fields.
        builder.AddAttribute(61, "FromExpression", _input.FromExpression);
        builder.AddAttribute(62, "ToExpression", _input.ToExpression);
        builder.AddComponentReferenceCapture(63, component => MobileInput = (CalendarInput)component);
        builder.CloseComponent();

        AddValidationMessage(builder, 65, _input.FromExpression);
        AddValidationMessage(builder, 68, _input.ToExpression);
    }

    private void RenderMobileBody(RenderTreeBuilder builder)
    {
        // This panel has no range bindings; its values arrive only through OnApply.
        builder.OpenComponent<CalendarPanel>(71);
        builder.AddAttribute(72, "InputLabel", Label);
        builder.AddAttribute(73, "OnApply", EventCallback.Factory.Create<(DateTime, DateTime)>(this, OnCalendarPanelApply));
        builder.AddAttribute(74, "StartDate", StartDate);
        builder.AddAttribute(75, "EndDate", EndDate);
        AddIsShownBindings(builder, 76);
        builder.AddComponentReferenceCapture(79, component => _panel = (CalendarPanel)component);
        builder.CloseComponent();
    }

    private void AddRangeBindings(RenderTreeBuilder builder, int sequence)
    {
        // Binding through CurrentFrom/CurrentTo means child edits get the reset-To logic and raise
        // the outward callbacks. The expressions point at this component's properties.
        builder.AddAttribute(sequence, "From", CurrentFrom);
        builder.AddAttribute(sequence + 1, "FromChanged", EventCallback.Factory.Create<DateTime>(this, value => CurrentFrom = value));
        builder.AddAttribute(sequence + 2, "FromExpression", (Expression<Func<DateTime>>)(() => CurrentFrom));
        builder.AddAttribute(sequence + 3, "To", CurrentTo);
        builder.AddAttribute(sequence + 4, "ToChanged", EventCallback.Factory.Create<DateTime>(this, value => CurrentTo = value));
        builder.AddAttribute(sequence + 5, "ToExpression", (Expression<Func<DateTime>>)(() => CurrentTo));
    }

    private void AddIsShownBindings(RenderTreeBuilder builder, int sequence)
    {
        builder.AddAttribute(sequence, "IsShown", CalendarPanelShown);
        builder.AddAttribute(sequence + 1, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => CalendarPanelShown = value));
        builder.AddAttribute(sequence + 2, "IsShownExpression", (Expression<Func<bool>>)(() => CalendarPanelShown));
    }

    private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<DateTime>> field)
    {
        // Uses two sequence numbers: the component and its "For" attribute.
        builder.OpenComponent<ValidationMessage<DateTime>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }
    #endregion
}
