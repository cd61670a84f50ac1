/*
 * Provides a text input where the user types a date range as "start - end" and keeps the bound
 * From and To DateTime values in step with that text. Each keystroke goes through the CurrentValue
 * setter, which splits the text on '-' and parses each half exactly. It then updates From and To,
 * raises FromChanged and ToChanged, notifies the EditContext, and pushes or clears localized
 * errors in a ValidationMessageStore. SetFrom and SetTo work the other way and rebuild the text
 * from dates chosen elsewhere; SetFrom sets the _rangeHasChange flag that SetTo reads. When
 * UseEditForm is set, SetParametersAsync wires the cascaded EditContext and both field identifiers
 * on the first run, and OnInitialized then builds the message store from that context.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Globalization;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs;

public class CalendarInput : ComponentBase, IDisposable
{
    /// <summary>
    /// Mask shown behind the typed text. It is two 10-character dates joined by " - ", so 23
    /// characters, and it lines up with the default format.
    /// </summary>
    const string FullMaskPlaceholder = "jj/mm/aaaa - jj/mm/aaaa";
    /// <summary>
    /// Used by FromFormat and ToFormat whenever no format, or an empty one, has been assigned.
    /// </summary>
    public const string DefaultFormat = "dd/MM/yyyy";

    /// <summary>
    /// Kept as a field so SetParametersAsync can pass it by ref to the helper that adds validation
    /// attributes.
    /// </summary>
    private Dictionary<string, object>? _additionalAttributes;
    /// <summary>
    /// Stays null unless UseEditForm is set. The Has*, Push and Clear members all check for null,
    /// so they do nothing without a store.
    /// </summary>
    private ValidationMessageStore? _validationMessageStore;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IStringLocalizer<DiscoveryInputCalendar> Loc { get; set; } = null!;

    [CascadingParameter]
    private EditContext? CascadedEditContext { get; set; }

    /// <summary>
    /// Used only to call Refresh after an error is added or cleared, and only when its MobileInput
    /// is not null.
    /// </summary>
    [CascadingParameter]
    private DiscoveryInputCalendar Parent { get; set; } = null!;

    /// <summary>
    /// Utiliser quand l'input est contenu dans un EditForm pour récupérer
    /// le DataAnotation et validations associées.
    /// </summary>
    [Parameter]
    public bool UseEditForm { get; set; }

    [Parameter]
    public DateTime From { get; set; }

    [Parameter]
    public EventCallback<DateTime> FromChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>>? FromExpression { get; set; }

    /// <summary>
    /// Null means DefaultFormat. AssignFormat ignores null or empty values, so binding an empty
    /// format keeps the previous one.
    /// </summary>
    private string? _fromFormat;
    [Parameter]
    public string FromFormat
    {
        get => _fromFormat ?? DefaultFormat;
        set => AssignFormat(value, ref _fromFormat);
    }

    [Parameter] 
    public DateTime To { get; set; }

    [Parameter]
    public EventCallback<DateTime> ToChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>>? ToExpression { get; set; }

    private string? _toFormat;
    [Parameter]
    public string ToFormat
    {
        get => _toFormat ?? DefaultFormat;
        set => AssignFormat(value, ref _toFormat);
    }

    [Parameter]
    public string? Label { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes
    {
        get => _additionalAttributes;
        set
        {
            _additionalAttributes = value;
        }
    }

    [Parameter]
    public bool ShowCalendarIcon { get; set; }

    [Parameter]
    public EventCallback IconClicked { get; set; }

    public ElementReference ElementReference { get; private set; }

    [Parameter]
    public EventCallback InputFocused { get; set; }

    public bool HasErrorMessages => HasFromFieldDateError || HasToFieldDateError;
    public bool HasFromFieldDateError => _validationMessageStore != null && _validationMessageStore[FromFieldIdentifier!].Any();
    /// <summary>
    /// Also true when only the From field has an error, so the end side is marked invalid whenever
    /// the start is.
    /// </summary>
    public bool HasToFieldDateError => _validationMessageStore != null && (_validationMessageStore[ToFieldIdentifier!].Any() || _validationMessageStore[FromFieldIdentifier!].Any());
    private EditContext? EditContext { get; set; }
    private FieldIdentifier FromFieldIdentifier { get; set; }
    private FieldIdentifier ToFieldIdentifier { get; set; }

    private string HasSelectionCssClass => !string.IsNullOrEmpty(CurrentValue) ? "has-selection" : string.Empty;

    private string VisibleMaskPlaceholder
    {
        get
        {
            var fullMaskPlaceholder = FullMaskPlaceholder;
            // Hides the part of the mask already covered by typed text. For example, "12/03/2024"
            // has 10 characters, so the mask shows " - jj/mm/aaaa".
            var currentValueLength = _currentValue?.Length ?? 0;
            var visibleMaskPlaceholder = fullMaskPlaceholder[currentValueLength..];
            return visibleMaskPlaceholder;
        }
    }

    private string? _currentValue;
    /// <summary>
    /// Set by the oninput binder on each keystroke. The body runs only when the text actually
    /// differs from the stored value.
    /// </summary>
    private string CurrentValue
    {
        get => _currentValue!;
        set
        {
            if (_currentValue != value)
            {
                _currentValue = value;

                // Cleared text resets both ends to default. It notifies and raises ToChanged
                // before doing the same for From.
                if (string.IsNullOrEmpty(_currentValue))
                {
                    To = default;
                    EditContext?.NotifyFieldChanged((FieldIdentifier)ToFieldIdentifier!);
                    
                    if (ToChanged.HasDelegate)
                    {
                        _ = ToChanged.InvokeAsync(To);
                    }

                    From = default;
                    EditContext?.NotifyFieldChanged((FieldIdentifier)FromFieldIdentifier!);

                    if (FromChanged.HasDelegate)
                    {
                        _ = FromChanged.InvokeAsync(From);
                    }
                }
                else
                {
                    bool fromChange = false;
                    // RemoveEmptyEntries drops empty pieces. For example, "01/02/2024 -
                    // 05/02/2024" gives "01/02/2024 " and " 05/02/2024", and each piece is trimmed
                    // before parsing.
                    var splittedDatesValues = _currentValue.Split('-', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
                    if (splittedDatesValues.Length == 0 || !DateTime.TryParseExact(splittedDatesValues[0].Trim(), FromFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fromValue))
                    {
                        
                        // Only a start of full format length that fails to parse counts as an
                        // error. "31/02/2024" resets From and pushes InvalidDate, while a partial
                        // "31/02" is treated as still being typed: it clears the error and leaves
                        // From as it was.
                        if (splittedDatesValues.Length > 0 && splittedDatesValues[0].Trim().Length == FromFormat.Length)
                        {
                            if (!From.Equals(default))
                            {
                                From = default;
                                fromChange = true;
                            }
                            PushErrorMessage("InvalidDate", FromFieldIdentifier!);
                        }
                        else
                        {
                            ClearErrorMessage(FromFieldIdentifier!);
                        }
                    }
                    else
                    {
                        if (!From.Equals(fromValue))
                        {
                            From = fromValue;
                            fromChange = true;
                        }
                        ClearErrorMessage(FromFieldIdentifier!);
                    }
                    // FromChanged and the EditContext are notified only when From actually took a
                    // new value.
                    if(fromChange)
                    {
                        EditContext?.NotifyFieldChanged((FieldIdentifier)FromFieldIdentifier!);

                        if (FromChanged.HasDelegate)
                        {
                            _ = FromChanged.InvokeAsync(From);
                        }
                    }

                    bool toChange = false;
                    // The end is examined only when there are exactly two pieces. A lone start
                    // leaves To untouched.
                    if (splittedDatesValues.Length == 2)
                    {
                        if (!DateTime.TryParseExact(splittedDatesValues[1].Trim(), ToFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var toValue))
                        {
                            // A full-length bad end date resets To and pushes InvalidDate. A
                            // shorter partial end instead resets To to default and counts as a
                            // change, so deleting characters of the end clears the bound value.
                            if (splittedDatesValues[1].Trim().Length == ToFormat.Length)
                            {
                                if (!To.Equals(default))
                                {
                                    To = default;
                                    toChange = true;
                                }

                                PushErrorMessage("InvalidDate", ToFieldIdentifier!);
                            }
                            else
                            {
                                To = default;
                                toChange = true;
                                ClearErrorMessage(ToFieldIdentifier!);
                            }
                        }
                        else
                        {
                            
                            // If the parsed end equals the current To, nothing happens here, and
                            // the error is not even cleared.
                            if (!To.Equals(toValue))
                            {
                                To = toValue;

                                // An end before From is still stored locally, but toChange stays
                                // false, so ToChanged fires only if From also changed. For
                                // example, with From 10/03/2024 and a typed end of 05/03/2024, To
                                // becomes 5 March, an error is pushed and no callback runs.
                                if (To < From)
                                {
                                    PushErrorMessage("ToMustBeGreaterOrEqualThanFrom", ToFieldIdentifier!);
                                }
                                else
                                {
                                    toChange = true;
                                    ClearErrorMessage(ToFieldIdentifier!);
                                }
                            }
                        }
                    }
                    // A change of From alone also re-notifies the To field and raises ToChanged
                    // with the current To.
                    if (toChange || fromChange)
                    {
                        EditContext?.NotifyFieldChanged((FieldIdentifier)ToFieldIdentifier!);

                        if (ToChanged.HasDelegate)
                        {
                            _ = ToChanged.InvokeAsync(To);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the "class" entry from the captured attributes. It is empty when that entry is missing
    /// or not a string.
    /// </summary>
    private string? CssClass => AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var value) && value is string val ? val : string.Empty;

    /// <summary>
    /// Needs EditContext to be set whenever UseEditForm is true. It joins the validation CSS
    /// classes of both fields.
    /// </summary>
    private string FieldIdentifierCssClass => UseEditForm ? $"{EditContext!.FieldCssClass((FieldIdentifier)FromFieldIdentifier!)} {EditContext!.FieldCssClass((FieldIdentifier)ToFieldIdentifier!)}" : string.Empty;

    /// <summary>
    /// A new Guid for each instance. It links the input, its label and the JavaScript registration.
    /// </summary>
    private readonly string _inputId = Guid.NewGuid().ToString();
    private string InputId => _inputId;

    /// <summary>
    /// Set by SetFrom and reset by SetTo. It forces SetTo to rebuild the end part even when To has
    /// not changed.
    /// </summary>
    private bool _rangeHasChange = false;

    /// <summary>
    /// Assigns values and callbacks directly instead of through parameters. Each callback is
    /// created against the given receiver, as EventCallback.Factory.Create does.
    /// </summary>
    public void CreateMobileBindings(object receiver, DateTime fromInitialValue, Action<DateTime> fromCallback, DateTime toInitialValue, Action<DateTime> toCallback)
    {
        From = fromInitialValue;
        FromChanged = EventCallback.Factory.Create(receiver, fromCallback);

        To = toInitialValue;
        ToChanged = EventCallback.Factory.Create(receiver, toCallback);
    }

    /// <summary>
    /// Assigns the incoming parameters itself and then calls the base with an empty ParameterView.
    /// The usual lifecycle still runs without assigning the values a second time.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            // A null EditContext marks the first run. The checks below throw unless a cascaded
            // context and both binding expressions are present.
            if (EditContext == null)
            {
                // This is the first run
                // Could put this logic in OnInit, but its nice to avoid forcing people who don't use the EditContext to call base.OnInit()

                if (CascadedEditContext == null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                        $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                        $"an {nameof(EditForm)}.");
                }

                if (FromExpression is null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'FromExpression' " +
                        $"parameter. Normally this is provided automatically when using 'bind-From'.");
                }
                if (ToExpression is null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'ToExpression' " +
                        $"parameter. Normally this is provided automatically when using 'bind-To'.");
                }

                EditContext = CascadedEditContext;
                FromFieldIdentifier = FieldIdentifier.Create(FromExpression);
                ToFieldIdentifier = FieldIdentifier.Create(ToExpression);
                // Lets the component wipe its own messages when the form requests validation.
                EditContext.OnValidationRequested += EditContext_OnValidationRequested;
            }
            else if (CascadedEditContext != EditContext)
            {
                // Not the first run

                // We don't support changing EditContext because it's messy to be clearing up State events
                // and it would only work to a limited extent anyway:
                // - For EditForm, the EditContext will never change once it's created
                // - For InputBase, although you can supply a different EditContext, it doesn't make sense to
                //   have two InputBase components it two different EditContexts bound to the same
                //   FieldIdentifier. This would mean you're editing the same model property in two ways,
                //   which could lead to unpredictable UI behaviors regarding which one "wins"
                throw new InvalidOperationException($"{GetType()} does not support changing the {nameof(EditContext)} dynamically.");
            }

            // Runs on every parameter update and adjusts the extra attributes for each field.
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext!, FromFieldIdentifier!, ref _additionalAttributes);
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext!, ToFieldIdentifier!, ref _additionalAttributes);
        }

        // For derived components, retain the usual lifecycle with OnInit/OnParametersSet/etc.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnInitialized()
    {
        if (UseEditForm)
        {
            // Runs after the first SetParametersAsync has stored EditContext, so the store is
            // bound to that same context.
            _validationMessageStore = new ValidationMessageStore(EditContext!);
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Registration waits for the first render so the element with this id already exists
            // in the DOM. The cast assumes an in-process JavaScript runtime.
            RegisterInput();
        }
    }

    /// <summary>
    /// Replaces the whole text with the start date alone, dropping any end part, or with empty text
    /// for a default date. It does not raise FromChanged.
    /// </summary>
    internal void SetFrom(DateTime from)
    {
        if (From == from)
        {
            return;
        }
        From = from;
        _rangeHasChange = true;
        _currentValue = From.Equals(default) ? string.Empty : from.ToString(FromFormat);

        StateHasChanged();
    }

    /// <summary>
    /// Skips the update only when To is unchanged and no SetFrom came first. For example, with the
    /// text "01/02/2024 - 03/02/2024", the first '-' is at 11, slice [0..10] keeps "01/02/2024",
    /// and the new end is appended after " - ".
    /// </summary>
    internal void SetTo(DateTime to)
    {
        if (To == to && !_rangeHasChange)
        {
            return;
        }
        To = to;

        // A default end removes everything from the space before the first '-', so only the start
        // text remains.
        if (To.Equals(default))
        {
            var endRangeIndex = _currentValue!.IndexOf('-');
            if (endRangeIndex != -1)
            {
                _currentValue = _currentValue[0..(endRangeIndex - 1)];
            }
        }
        else
        {
            var endRangeIndex = _currentValue!.IndexOf('-');
            if (endRangeIndex == -1)
            {
                _currentValue = $"{_currentValue} - {To.ToString(ToFormat)}";
            }
            else
            {
                _currentValue = $"{_currentValue[0..(endRangeIndex - 1)]} - {To.ToString(ToFormat)}";
            }
        }

        _rangeHasChange = false;

        // A default To is never reported as out of order here.
        if (To < From && !To.Equals(default))
        {
            PushErrorMessage("ToMustBeGreaterOrEqualThanFrom", ToFieldIdentifier!);
        }
        else
        {
            ClearErrorMessage(ToFieldIdentifier!);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Forwards icon clicks to the parent, if it handles them.
    /// </summary>
    private void OnCalendarClick(MouseEventArgs args)
    {
        if (IconClicked.HasDelegate)
        {
            _ = IconClicked.InvokeAsync();
        }
    }

    /// <summary>
    /// Forwards input focus to the parent, if it handles it.
    /// </summary>
    private void OnInputFocused(FocusEventArgs args)
    {
        if (InputFocused.HasDelegate)
        {
            _ = InputFocused.InvokeAsync();
        }
    }

    /// <summary>
    /// Tells the JavaScript side which input to handle, using the generated id.
    /// </summary>
    private void RegisterInput()
    {
        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("registerInputCalendar", InputId);
    }

    private void UnregisterInput()
    {
        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("unregisterInputCalendar", InputId);
    }

    /// <summary>
    /// Runs whenever the form validates. It clears every message this component pushed while the
    /// user typed; Validate and ValidateTo can push them again.
    /// </summary>
    private void EditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        // clear any previous validation errors that we had
        _validationMessageStore!.Clear();
    }

    /// <summary>
    /// Empty or null values are ignored, so the field keeps its previous format or stays null,
    /// which falls back to DefaultFormat.
    /// </summary>
    public static void AssignFormat(string format, ref string? field)
    {
        if (string.IsNullOrEmpty(format))
        {
            return;
        }
        field = format;
    }

    /// <summary>
    /// Empty text with no From counts as valid, so an unset range is allowed. Text without a parsed
    /// start is InvalidDate on From, and a start without an end is InvalidDate on To.
    /// </summary>
    internal bool Validate()
    {
        if (From.Equals(default))
        {
            if (string.IsNullOrEmpty(_currentValue))
            {
                return true;
            }
            PushErrorMessage("InvalidDate", FromFieldIdentifier!);
            EditContext?.NotifyFieldChanged((FieldIdentifier)FromFieldIdentifier!);
            return false;
        }
        if (To.Equals(default))
        {
            PushErrorMessage("InvalidDate", ToFieldIdentifier!);
            EditContext?.NotifyFieldChanged((FieldIdentifier)ToFieldIdentifier!);
            return false;
        }
        return true;
    }

    /// <summary>
    /// A missing end is reported with the ordering message key rather than InvalidDate.
    /// </summary>
    internal bool ValidateTo()
    {
        if (To.Equals(default))
        {
            PushErrorMessage("ToMustBeGreaterOrEqualThanFrom", ToFieldIdentifier!);
            EditContext?.NotifyFieldChanged((FieldIdentifier)ToFieldIdentifier!);
            return false;
        }
        return true;
    }

    private void PushErrorMessage(string messageResourceKey, FieldIdentifier fieldIdentifier)
    {
        // Skips a message whose localized text is already stored for that field. The parent
        // refresh happens only when a message is actually added.
        if (_validationMessageStore is not null && !_validationMessageStore[fieldIdentifier].Contains(Loc[messageResourceKey]))
        {
            _validationMessageStore.Add(fieldIdentifier, Loc[messageResourceKey]);
            if (Parent?.MobileInput is not null)
            {
                Parent?.Refresh();
            }
        }
    }

    private void ClearErrorMessage(FieldIdentifier fieldIdentifier)
    {
        // Unlike PushErrorMessage, this refreshes the parent even when nothing was cleared.
        _validationMessageStore?.Clear(fieldIdentifier);
        if (Parent?.MobileInput is not null)
        {
            Parent?.Refresh();
        }
    }

    #region IDisposable

    private bool _disposedValue;

    /// <summary>
    /// _disposedValue makes sure the JavaScript unregistration happens at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                UnregisterInput();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion

    /// <summary>
    /// Builds a wrapper div with a text input, its label, and a mask that layers the typed text
    /// over the rest of the placeholder. A calendar icon is added when ShowCalendarIcon is set. The
    /// sequence numbers are fixed per element, so they must stay stable between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "discovery-input " + CssClass);
        __builder.OpenElement(2, "input");
        __builder.AddAttribute(3, "type", "text");
        __builder.AddAttribute(4, "class", FieldIdentifierCssClass);
        __builder.AddAttribute(5, "id", InputId);
        __builder.AddAttribute(6, "placeholder", Label);
        __builder.AddAttribute(7, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnInputFocused));
        __builder.AddAttribute(8, "value", BindConverter.FormatValue(CurrentValue));
        // Binds to oninput rather than onchange, so the CurrentValue setter parses after every
        // keystroke.
        __builder.AddAttribute(9, "oninput", EventCallback.Factory.CreateBinder<string?>(this, __value => CurrentValue = __value!, CurrentValue));
        // Marks "value" as the attribute the event updates, so the renderer keeps the browser
        // value and CurrentValue in sync.
        __builder.SetUpdatesAttributeName("value");
        __builder.AddElementReferenceCapture(10, __value => ElementReference = __value);
        __builder.CloseElement();
        __builder.AddMarkupContent(11, "\n    ");
        __builder.OpenElement(12, "label");
        __builder.AddAttribute(13, "for", InputId);
        __builder.AddContent(14, Label);
        __builder.CloseElement();
        __builder.AddMarkupContent(15, "    \n    ");
        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "class", "mask");
        __builder.OpenElement(18, "div");
        __builder.AddAttribute(19, "class", "hidden-chars");
        // The typed text is drawn here so the visible mask starts right after it.
        __builder.AddContent(20, _currentValue!);
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\n        ");
        __builder.OpenElement(22, "div");
        __builder.AddAttribute(23, "class", "visible");
        __builder.AddContent(24, VisibleMaskPlaceholder);
        __builder.CloseElement();
        __builder.CloseElement();
        if (ShowCalendarIcon)
        {
            __builder.OpenElement(25, "div");
            __builder.AddAttribute(26, "class", "calendar-icon icon left " + HasSelectionCssClass);
            __builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCalendarClick));
            // Stops the icon's click from reaching enclosing elements.
            __builder.AddEventStopPropagationAttribute(28, "onclick", true);
            __builder.AddContent(29, IconsManager.GetSvg(Icons.CalendarRange));
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
