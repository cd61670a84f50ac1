/*
 * Implements a generic autocomplete text input for Blazor that shows a drop-down list of key/text
 * pairs fetched through a caller-supplied DataProvider. Typing restarts a one-shot debounce timer.
 * When the timer fires, the search runs on the renderer's dispatcher, stores its result in
 * _dataSource and re-renders the list. Picking an option either sets the bound Key and Value
 * (single choice) or toggles the pair in SelectedItems (multiple choice); selected pairs are shown
 * as removable tiles. The markup is built by hand in one of two layouts chosen from
 * MediaQueriesService: a full-screen mobile menu with its own input, or an inline list under the
 * input. JavaScript functions, addressed by a per-instance id, handle focus, item highlighting and
 * Enter key selection.
 */
using System.Linq.Expressions;
using System.Net;
using System.Text;
using Blazored.SessionStorage;
using Discovery.BusinessLogic.Helper;
using Discovery.Client.Components.Filter;
using Discovery.Client.JsInterop;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.Icon;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;


#pragma warning disable 1591
namespace Discovery.Client.Components.Inputs;

public class DiscoveryInputAutocomplete<TKey> : AsyncValidatedInputBase
{
    /// <summary>
    /// Drives the "hidden" class of the option list; set by OnFocus, cleared by HideDatalist.
    /// </summary>
    private bool _displayDatalist;
    private Dictionary<string, object>? _additionalAttributes;
    /// <summary>
    /// Current option list, enumerated in the same order for rendering and for index lookups; null
    /// until the first focus or search assigns it.
    /// </summary>
    private IReadOnlyDictionary<TKey, string> _dataSource;
    /// <summary>
    /// One-shot debounce timer; non-null from StartSearchTimer until StopSearchTimer, even after it
    /// has fired.
    /// </summary>
    private Timer? _searchTimer;
    /// <summary>
    /// Cancels an in-flight DataProvider call when a newer search replaces it or the component is
    /// disposed.
    /// </summary>
    private CancellationTokenSource? _searchTimerCanceller;
    /// <summary>
    /// Handle passed to JavaScript in OnFocus so script can call OnDataListEnterKey; created on
    /// first render and disposed in Dispose.
    /// </summary>
    private DotNetObjectReference<DiscoveryInputAutocomplete<TKey>>? _objRef;
    private NavMenuMobile? _navMenuMobile;
    private ElementReference _mobileInputRef;
    private string? _value;
    /// <summary>
    /// Mirrors the keyboard handler's Ctrl events; while true, a multiple-choice list stays open on
    /// blur.
    /// </summary>
    private bool _ctrlKeyPressed;
    /// <summary>
    /// True between mouse down on an option checkbox and shortly after mouse up, so the blur that
    /// the click causes does not reset or close the list.
    /// </summary>
    private bool _duringMultipleChoiceCheckBoxClick;
    /// <summary>
    /// Set when an option is picked and cleared on release; OnBlur reads it to refocus the input
    /// instead of resetting in multiple-choice mode.
    /// </summary>
    private bool _duringMultipleChoiceItemClick;
    private bool _disposedValue;
    /// <summary>
    /// Shared empty list assigned when the input is shorter than MinChar, so the list renders no
    /// options.
    /// </summary>
    private static readonly IReadOnlyDictionary<TKey, string> EmptySource = new Dictionary<TKey, string>();
    /// <summary>
    /// Guards creation and teardown of the search timer and its cancellation source.
    /// </summary>
    private readonly object _syncRoot = new();
    /// <summary>
    /// Ids for the inline input and for the mobile menu input; JavaScript calls use whichever
    /// matches the current layout.
    /// </summary>
    private readonly string _randomId = Guid.NewGuid().ToString();
    private readonly string _mobileRandomId = Guid.NewGuid().ToString();

    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; }
    [CascadingParameter] private EditContext? CascadedEditContext { get; set; }
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes
    {
        get => _additionalAttributes;
        set => _additionalAttributes = value;
    }
    [Parameter] public string? Label { get; set; }
    [Parameter] public bool CaseSensitive { get; set; }
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public int MinChar { get; set; } = 2;
    [Parameter] public int ResultCount { get; set; } = 20;
    [Parameter] public Func<string, int, CancellationToken, Task<IReadOnlyDictionary<TKey, string>>>? DataProvider { get; set; }
    [Parameter] public Func<KeyValuePair<TKey, string>, string>? DataValueFormatter { get; set; }
    [Parameter] public bool FilterValue { get; set; }
    [Parameter] public int SearchMillisSpan { get; set; }
    [Parameter] public bool SkipCssOverflow { get; set; }
    [Parameter] public FilterCondition FilterCondition { get; set; }
    [Parameter] public bool EnableMultipleChoices { get; set; }
    /// <summary>
    /// The setter also runs when the parent passes a new Value through SetParameterProperties, so
    /// OnChange fires for parent-driven changes as well as for user edits; equal values are
    /// ignored.
    /// </summary>
    [Parameter]
    public string? Value
    {
        get
        {
            return _value;
        }
        set
        {
            if (EqualityComparer<string?>.Default.Equals(_value, value))
                return;

            _value = value;

            if (OnChange.HasDelegate)
                OnChange.InvokeAsync(_value);
        }
    }
    [Parameter] public EventCallback<string?> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string?>> ValueExpression { get; set; }
    [Parameter] public IDictionary<TKey, string>? SelectedItems { get; set; } = new Dictionary<TKey, string>();
    [Parameter] public EventCallback<IDictionary<TKey, string>> SelectedItemsChanged { get; set; }
    [Parameter] public Expression<Func<IDictionary<TKey, string>?>> SelectedItemsExpression { get; set; }
    [Parameter] public TKey? Key { get; set; }
    [Parameter] public EventCallback<TKey> KeyChanged { get; set; }
    [Parameter] public Expression<Func<TKey>> KeyExpression { get; set; }

    public ElementReference ElementReference { get; private set; }
    [Parameter] public EventCallback<string?> OnChange { get; set; }
    [Parameter] public EventCallback<string?> OnInput { get; set; }
    [Parameter] public bool DisplayArrow { get; set; }

    private MediaQueries MediaQueries { get; set; }

    private string DisplayClass => !_displayDatalist ? "hidden" : string.Empty;
    private string WithArrowCssClass => !DisplayArrow ? string.Empty : "with-arrow";
    private string OpenedArrowCssClass => !_displayDatalist ? string.Empty : "opened";
    private string ReadOnlyClass => !ReadOnly ? string.Empty : "disabled";
    private string SkipCssOverflowClass => !SkipCssOverflow ? "absolute" : "fixed";
    /// <summary>
    /// Setting it pushes the new text through Value (which raises OnChange), then ValueChanged for
    /// two-way binding, then tells the EditContext so validation and field CSS update; reading
    /// never returns null.
    /// </summary>
    private string CurrentValue
    {
        get => Value ?? string.Empty;
        set
        {
            if (!EqualityComparer<string?>.Default.Equals(value, Value))
            {
                Value = value;
                ValueChanged.InvokeAsync(Value);

                if (UseEditForm)
                    EditContext.NotifyFieldChanged(ValueFieldIdentifier);
            }
        }
    }
    /// <summary>
    /// Key counterpart of CurrentValue: a changed key raises KeyChanged and, inside an edit form,
    /// notifies the EditContext for the key field.
    /// </summary>
    private TKey? CurrentKey
    {
        get => Key == null && Key is string ? (TKey)(object)string.Empty : Key;
        set
        {
            if (!EqualityComparer<TKey?>.Default.Equals(value, Key))
            {
                Key = value;
                KeyChanged.InvokeAsync(Key);

                if (UseEditForm)
                    EditContext.NotifyFieldChanged(KeyFieldIdentifier);
            }
        }
    }
    private EditContext EditContext { get; set; }
    private FieldIdentifier ValueFieldIdentifier { get; set; }
    private FieldIdentifier KeyFieldIdentifier { get; set; }
    /// <summary>
    /// Merges the EditContext classes of the value and key fields. For example, value "modified
    /// valid" and key "invalid" give modified and invalid but not valid. Because "invalid" contains
    /// the substring "valid", the valid check must also exclude any "invalid" text.
    /// </summary>
    private string FieldClass
    {
        get
        {
            if (!UseEditForm)
                return string.Empty;

            var valueCss = EditContext.FieldCssClass(ValueFieldIdentifier);
            var keyCss = EditContext.FieldCssClass(KeyFieldIdentifier);

            StringBuilder sb = new();
            StringHelper.AddClassIf(sb, "modified", () => valueCss.Contains("modified") || keyCss.Contains("modified"));
            StringHelper.AddClassIf(sb, "invalid", () => valueCss.Contains("invalid") || keyCss.Contains("invalid"));
            StringHelper.AddClassIf(sb, "valid", () => (valueCss.Contains("valid") || keyCss.Contains("valid"))
                                                        && !valueCss.Contains("invalid") && !keyCss.Contains("invalid"));

            return sb.ToString();
        }
    }
    /// <summary>
    /// A non-empty caller class attribute is placed before the validation classes, e.g. "wide" with
    /// "modified valid" yields "wide modified valid".
    /// </summary>
    private string CssClass
    {
        get
        {
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var cssClass) && !string.IsNullOrEmpty(Convert.ToString(cssClass)))
                return $"{cssClass} {FieldClass}";

            return FieldClass;
        }
    }
    /// <summary>
    /// Hides the tile container when no items are selected or SelectedItems is null.
    /// </summary>
    private string MultipleSelectCssClass => SelectedItems?.Any() != true ? "hidden" : string.Empty;
    private string OptionWithCheckboxCssClass => !EnableMultipleChoices ? string.Empty : "with-checkbox";

    /// <summary>
    /// Returns identifiers for both bound expressions, key first, then value.
    /// </summary>
    protected override FieldIdentifier[] CreateFieldIdentifiers()
    {
        return new FieldIdentifier[]
        {
            FieldIdentifier.Create(KeyExpression),
            FieldIdentifier.Create(ValueExpression)
        };
    }

    /// <summary>
    /// Clears both the key and the text through the notifying setters, so bindings and the
    /// EditContext learn of the reset.
    /// </summary>
    public void Reset()
    {
        CurrentKey = default;
        CurrentValue = null;
        StateHasChanged();
    }

    /// <summary>
    /// Assigns the parameters directly, then calls the base with an empty view so the base does not
    /// assign them a second time. The edit-form checks run only until EditContext is captured;
    /// later calls only verify that the cascaded context is still the same instance. DataProvider
    /// is checked on every call and must never be null.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            if (EditContext == null)
            {
                if (CascadedEditContext == null)
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                        $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                        $"an {nameof(EditForm)}.");

                if (KeyExpression == null)
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'KeyExpression' " +
                        $"parameter. Normally this is provided automatically when using 'bind-Key'.");

                if (ValueExpression == null)
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'ValueExpression' " +
                        $"parameter. Normally this is provided automatically when using 'bind-Value'.");

                // Captured once; the field identifiers built here are the ones FieldClass and the
                // setters use for the rest of the component's life.
                EditContext = CascadedEditContext;
                ValueFieldIdentifier = FieldIdentifier.Create(ValueExpression);
                KeyFieldIdentifier = FieldIdentifier.Create(KeyExpression);
            }
            else if (CascadedEditContext != EditContext)
            {
                // Not allowed to change the EditContext dynamically - we should throw rather than logging a warning
                // since this is likely to result from a bug in the caller and might otherwise be hard to track down
                throw new InvalidOperationException($"{GetType()} does not support changing the " +
                    $"{nameof(EditContext)} dynamically.");
            }

            // Passes the additional-attribute dictionary by reference so the helper can change it
            // from the current validation state of the value field.
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext, ValueFieldIdentifier, ref _additionalAttributes);
        }

        if (DataProvider == null)
            throw new InvalidOperationException("Vous devez fournir un valeur au paramètre 'DataProvider'.");

        return base.SetParametersAsync(ParameterView.Empty);
    }

    /// <summary>
    /// Reads the initial layout before the first render, because BuildRenderTree branches on
    /// MediaQueries.IsMobile.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        KeyboardHandler.CtrlPressed += KeyboardHandler_CtrlPressed;
        KeyboardHandler.CtrlReleased += KeyboardHandler_CtrlReleased;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Runs once, after the elements exist in the page; the id registered is the one of the
        // input rendered for the current layout.
        if (firstRender)
        {
            _objRef = DotNetObjectReference.Create(this);

            (JSRuntime as IJSInProcessRuntime)
                .InvokeVoid("registerAutocompleteInput",
                    MediaQueries.IsMobile ? _mobileRandomId : _randomId);
        }
    }

    /// <summary>
    /// The sequence numbers are fixed per call site so Blazor's diff can match elements between
    /// renders. The scope constant is added as a bare attribute on each element so isolated CSS
    /// applies.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        const string cssScope = "b-ckr3e7nycx";

        // Mobile layout: the visible input only opens the full-screen menu on focus. Typing,
        // searching and option picking happen in the menu header and body, and the method returns
        // before the inline layout is built.
        if (MediaQueries.IsMobile)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "class", "discovery-input");
            builder.AddAttribute(3, cssScope);
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "text");
            builder.AddAttribute(6, "disabled", ReadOnly);
            builder.AddAttribute(7, "class", ReadOnlyClass + " " + CssClass);
            builder.AddAttribute(8, "id", _randomId);
            builder.AddAttribute(9, "placeholder", Label);
            builder.AddAttribute(10, "autocomplete", "no");
            builder.AddAttribute(11, "data-autocompleteinput", _randomId);
            builder.AddAttribute(12, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ShowMobileInput));
            builder.AddAttribute(13, "value", BindConverter.FormatValue(CurrentValue));
            builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => CurrentValue = value, CurrentValue));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(15, cssScope);
            builder.AddElementReferenceCapture(16, reference => ElementReference = reference);
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n\n        ");
            builder.OpenElement(18, "label");
            builder.AddAttribute(19, "for", _randomId);
            builder.AddAttribute(20, "class", ReadOnlyClass);
            builder.AddAttribute(21, cssScope);
            builder.AddContent(22, Label);
            builder.CloseElement();

            if (EnableMultipleChoices)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "multiple-select " + MultipleSelectCssClass);
                builder.AddAttribute(25, cssScope);

                if (SelectedItems != null)
                {
                    foreach (var item in SelectedItems)
                    {
                        builder.OpenComponent<DiscoveryFilterTile>(26);
                        // Each tile removes its own key from SelectedItems when clicked.
                        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create(this, () => OnTileDelete(item.Key)));
                        builder.AddAttribute(28, "TileText", item.Value);
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
            }

            if (IsLoading)
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "icon left");
                builder.AddAttribute(31, cssScope);
                builder.OpenComponent<Loader>(32);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(33, "\n    ");

            builder.OpenComponent<NavMenuMobile>(34);
            builder.AddAttribute(35, "Display", NavMenuDisplay.Fullscreen);
            builder.AddAttribute(36, "class", "mobile-page-ctn input");
            // Menu header with the real search input; its element reference is kept for
            // ShowMobileInput to focus.
            builder.AddAttribute(37, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(38, "div");
                headerBuilder.AddAttribute(39, "class", "discovery-input autocomplete");
                headerBuilder.AddAttribute(40, cssScope);
                headerBuilder.OpenElement(41, "input");
                headerBuilder.AddAttribute(42, "type", "text");
                headerBuilder.AddAttribute(43, "disabled", ReadOnly);
                headerBuilder.AddAttribute(44, "class", CssClass);
                headerBuilder.AddAttribute(45, "id", _mobileRandomId);
                headerBuilder.AddAttribute(46, "placeholder", Label);
                headerBuilder.AddAttribute(47, "autocomplete", "no");
                headerBuilder.AddAttribute(48, "data-autocompleteinput", _mobileRandomId);
                headerBuilder.AddAttribute(49, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, RefreshDataList));
                headerBuilder.AddAttribute(50, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
                headerBuilder.AddAttribute(51, "value", BindConverter.FormatValue(CurrentValue));
                headerBuilder.AddAttribute(52, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => CurrentValue = value, CurrentValue));
                headerBuilder.SetUpdatesAttributeName("value");
                headerBuilder.AddAttribute(53, cssScope);
                headerBuilder.AddElementReferenceCapture(54, reference => _mobileInputRef = reference);
                headerBuilder.CloseElement();
                headerBuilder.AddMarkupContent(55, "\n\n                ");
                headerBuilder.OpenElement(56, "label");
                headerBuilder.AddAttribute(57, "for", _mobileRandomId);
                headerBuilder.AddAttribute(58, cssScope);
                headerBuilder.AddContent(59, Label);
                headerBuilder.CloseElement();
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(60, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenElement(61, "div");
                bodyBuilder.AddAttribute(62, "class", DisplayClass + " datalist");
                bodyBuilder.AddAttribute(63, "data-autocompletedatalist", _mobileRandomId);
                bodyBuilder.AddAttribute(64, cssScope);

                if (_dataSource != null)
                {
                    var index = 0;
                    foreach (var item in _dataSource)
                    {
                        // Copies the loop counter so each handler keeps its own index; capturing
                        // index itself would give every handler the final count.
                        var itemIndex = index;

                        bodyBuilder.OpenElement(65, "div");
                        bodyBuilder.AddAttribute(66, "class", "option " + OptionWithCheckboxCssClass);
                        // Touch start and touch end bracket the pick: start highlights the option
                        // in script, end removes the highlight and applies the choice.
                        bodyBuilder.AddAttribute(67, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, _ => OnMobileItemPressed(itemIndex)));
                        bodyBuilder.AddAttribute(68, "ontouchend", EventCallback.Factory.Create<TouchEventArgs>(this, () => OnMobileItemReleased(itemIndex, item.Key, item.Value)));
                        bodyBuilder.AddAttribute(69, cssScope);

                        if (EnableMultipleChoices)
                        {
                            bodyBuilder.OpenComponent<DiscoveryInputCheckbox>(70);
                            bodyBuilder.AddAttribute(71, "UseEditContext", false);
                            bodyBuilder.AddAttribute(72, "Value", MultiSelectionCheckboxValue(itemIndex));
                            bodyBuilder.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<bool>(this, MultiSelectionCheckboxValueChanged(itemIndex)));
                            bodyBuilder.AddAttribute(74, "NoPointerEvents", true);
                            bodyBuilder.CloseComponent();
                        }

                        bodyBuilder.AddContent(75, FormatDataValue(item));
                        bodyBuilder.CloseElement();

                        index++;
                    }
                }

                bodyBuilder.CloseElement();
            }));
            builder.AddComponentReferenceCapture(76, component => _navMenuMobile = (NavMenuMobile)component);
            builder.CloseComponent();
            return;
        }

        // Inline layout: oninput feeds the debounced search, focus opens the list and blur closes
        // or keeps it according to the multiple-choice flags.
        builder.OpenElement(77, "div");
        builder.AddMultipleAttributes(78, AdditionalAttributes);
        builder.AddAttribute(79, "class", "discovery-input autocomplete " + WithArrowCssClass);
        builder.AddAttribute(80, cssScope);
        builder.OpenElement(81, "input");
        builder.AddAttribute(82, "type", "text");
        builder.AddAttribute(83, "disabled", ReadOnly);
        builder.AddAttribute(84, "class", ReadOnlyClass + " " + CssClass);
        builder.AddAttribute(85, "id", _randomId);
        builder.AddAttribute(86, "placeholder", Label);
        builder.AddAttribute(87, "autocomplete", "no");
        builder.AddAttribute(88, "data-autocompleteinput", _randomId);
        builder.AddAttribute(89, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, RefreshDataList));
        builder.AddAttribute(90, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        builder.AddAttribute(91, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.AddAttribute(92, "value", BindConverter.FormatValue(CurrentValue));
        builder.AddAttribute(93, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => CurrentValue = value, CurrentValue));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(94, cssScope);
        builder.AddElementReferenceCapture(95, reference => ElementReference = reference);
        builder.CloseElement();
        builder.AddMarkupContent(96, "\n\n        ");
        builder.OpenElement(97, "label");
        builder.AddAttribute(98, "for", _randomId);
        builder.AddAttribute(99, "class", ReadOnlyClass);
        builder.AddAttribute(100, cssScope);
        builder.AddContent(101, Label);
        builder.CloseElement();

        if (DisplayArrow)
        {
            builder.OpenComponent<IconComponent>(102);
            builder.AddAttribute(103, "IconStyle", IconStyle.Solid);
            builder.AddAttribute(104, "Icon", Icons.ChevronDown);
            builder.AddAttribute(105, "class", OpenedArrowCssClass);
            builder.CloseComponent();
        }

        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", DisplayClass + " " + SkipCssOverflowClass + " datalist");
        builder.AddAttribute(108, "data-autocompletedatalist", _randomId);
        builder.AddAttribute(109, cssScope);

        if (_dataSource != null)
        {
            var index = 0;
            foreach (var item in _dataSource)
            {
                var itemIndex = index;

                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "option " + OptionWithCheckboxCssClass);
                // Selection happens on mouse down, which the browser delivers before the input's
                // blur event, so the pick is applied before OnBlur hides the list.
                builder.AddAttribute(112, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, _ => UpdateInputValue(item.Key, item.Value)));
                builder.AddAttribute(113, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, DatalistItemReleased));
                builder.AddAttribute(114, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnMouseEnterItem(itemIndex)));
                builder.AddAttribute(115, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnMouseLeaveItem(itemIndex)));
                builder.AddAttribute(116, cssScope);

                if (EnableMultipleChoices)
                {
                    builder.OpenComponent<DiscoveryInputCheckbox>(117);
                    builder.AddAttribute(118, "UseEditContext", false);
                    builder.AddAttribute(119, "Value", MultiSelectionCheckboxValue(itemIndex));
                    builder.AddAttribute(120, "ValueChanged", EventCallback.Factory.Create<bool>(this, MultiSelectionCheckboxValueChanged(itemIndex)));
                    builder.AddAttribute(121, "MouseDown", EventCallback.Factory.Create(this, MultipleChoiceCheckBoxMouseDown));
                    builder.AddAttribute(122, "MouseUp", EventCallback.Factory.Create(this, MultipleChoiceCheckBoxMouseUp));
                    builder.CloseComponent();
                }

                builder.AddContent(123, FormatDataValue(item));
                builder.CloseElement();

                index++;
            }
        }

        builder.CloseElement();

        // Tiles for the current multiple-choice selection, rendered after the option list.
        if (EnableMultipleChoices)
        {
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "multiple-select " + MultipleSelectCssClass);
            builder.AddAttribute(126, cssScope);

            if (SelectedItems != null)
            {
                foreach (var item in SelectedItems)
                {
                    builder.OpenComponent<DiscoveryFilterTile>(127);
                    builder.AddAttribute(128, "OnClick", EventCallback.Factory.Create(this, () => OnTileDelete(item.Key)));
                    builder.AddAttribute(129, "TileText", item.Value);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        }

        if (IsLoading)
        {
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "icon left");
            builder.AddAttribute(132, cssScope);
            builder.OpenComponent<Loader>(133);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Starts a search for the current text and shows the list, then hands the .NET reference and
    /// the active input id to script for keyboard handling.
    /// </summary>
    private void OnFocus(FocusEventArgs a)
    {
        RefreshDataList(CurrentValue);

        _displayDatalist = true;

        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("onInputAutocompleteFocused",
                _objRef,
                MediaQueries.IsMobile ? _mobileRandomId : _randomId,
                SkipCssOverflow);

        StateHasChanged();
    }

    /// <summary>
    /// In multiple-choice mode, a blur caused by Ctrl or by clicking an option or checkbox puts
    /// focus back on the input and keeps the list open. Any other blur clears the key and the text
    /// before the list is hidden. In single-choice mode the list is simply hidden.
    /// </summary>
    private void OnBlur(FocusEventArgs a)
    {
        if (EnableMultipleChoices)
        {
            if (_ctrlKeyPressed || _duringMultipleChoiceCheckBoxClick || _duringMultipleChoiceItemClick)
            {
                (JSRuntime as IJSInProcessRuntime)
                    .InvokeVoid("focusInput", _randomId);

                return;
            }

            Reset();
        }

        HideDatalist();

        if (SkipCssOverflow)
        {
            (JSRuntime as IJSInProcessRuntime)
                .InvokeVoid("onInputAutocompleteBlured");
        }
    }

    /// <summary>
    /// Opens the full-screen menu, waits 500 ms, then focuses the header input that the menu
    /// renders.
    /// </summary>
    private async Task ShowMobileInput()
    {
        _navMenuMobile!.OpenMenu();

        await Task.Delay(500);
        await _mobileInputRef.FocusAsync();
    }

    private void KeyboardHandler_CtrlPressed()
    {
        _ctrlKeyPressed = true;
    }

    private void KeyboardHandler_CtrlReleased()
    {
        _ctrlKeyPressed = false;
    }

    private void OnMobileItemPressed(int itemIndex)
    {
        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("selectItem", itemIndex);
    }

    /// <summary>
    /// In multiple-choice mode the menu stays open for further picks and only the item-click flag
    /// is cleared; in single-choice mode the menu closes after the value is set.
    /// </summary>
    private async Task OnMobileItemReleased(int itemIndex, TKey key, string? value)
    {
        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("unselectItem", itemIndex);

        UpdateInputValue(key, value);

        if (EnableMultipleChoices)
            _duringMultipleChoiceItemClick = false;
        else
            await _navMenuMobile!.CloseMenu();
    }

    private void OnMouseEnterItem(int index)
    {
        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("onInputWithDataListMouseEnterItem", index);
    }

    private void OnMouseLeaveItem(int index)
    {
        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("onInputWithDataListMouseLeaveItem", index);
    }

    /// <summary>
    /// Stores the new layout and re-renders, which switches between the mobile and inline markup.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }


    /// <summary>
    /// Called from script when Enter is pressed on a highlighted option. The index is checked
    /// against the list and applied to the same enumeration order used for rendering; out-of-range
    /// values are ignored. The inline input is then blurred.
    /// </summary>
    [JSInvokable]
    public void OnDataListEnterKey(int dataListItemIndex)
    {
        if (dataListItemIndex < 0 || dataListItemIndex >= _dataSource.Count)
            return;

        var item = _dataSource.ElementAt(dataListItemIndex);
        InnerUpdateValue(item.Key, item.Value);

        (JSRuntime as IJSInProcessRuntime)
            .InvokeVoid("blurInput", _randomId);
    }

    private void RefreshDataList(ChangeEventArgs changeEventArgs)
    {
        RefreshDataList((string?)changeEventArgs.Value);
    }

    /// <summary>
    /// Text shorter than MinChar cancels any pending search and empties the list; e.g. with MinChar
    /// 2, "a" clears the options while "ab" raises OnInput and schedules a search.
    /// </summary>
    private void RefreshDataList(string? inputValue)
    {
        if ((inputValue?.Length ?? 0) < MinChar)
        {
            StopSearchTimer();
            _dataSource = EmptySource;
            return;
        }

        // async event to parent to update value with new input value
        if (OnInput.HasDelegate)
            OnInput.InvokeAsync(inputValue);

        StartSearchTimer(inputValue);
    }

    /// <summary>
    /// The flag is set before the value is applied, so in multiple-choice mode the early return is
    /// always taken and the list stays open. In single-choice mode the list is hidden after the
    /// pick.
    /// </summary>
    private void UpdateInputValue(TKey key, string? value)
    {
        _duringMultipleChoiceItemClick = true;

        InnerUpdateValue(key, value);

        if (EnableMultipleChoices)
        {
            if (_ctrlKeyPressed || _duringMultipleChoiceItemClick || _duringMultipleChoiceCheckBoxClick)
                return;
        }

        HideDatalist();
    }

    /// <summary>
    /// Single choice replaces Key and Value. Multiple choice toggles the pair in SelectedItems in
    /// place: a missing key is added and an existing key is removed, and the same dictionary
    /// instance is reported through SelectedItemsChanged.
    /// </summary>
    private void InnerUpdateValue(TKey key, string? value)
    {
        if (!EnableMultipleChoices)
        {
            CurrentKey = key;
            CurrentValue = value;
        }
        else if (!SelectedItems.ContainsKey(key))
        {
            SelectedItems.Add(key, value);
            if (SelectedItemsChanged.HasDelegate)
                SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
        else
        {
            SelectedItems.Remove(key);
            if (SelectedItemsChanged.HasDelegate)
                SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
    }

    /// <summary>
    /// Mouse up on an option ends the click window that OnBlur checks.
    /// </summary>
    private void DatalistItemReleased(MouseEventArgs a)
    {
        _duringMultipleChoiceItemClick = false;
    }

    /// <summary>
    /// Raises SelectedItemsChanged only when the key was actually present.
    /// </summary>
    private void OnTileDelete(TKey key)
    {
        if (SelectedItems.Remove(key))
        {
            if (SelectedItemsChanged.HasDelegate)
                SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
    }

    private void HideDatalist()
    {
        _displayDatalist = false;
        StateHasChanged();
    }

    /// <summary>
    /// Timer callback (through the dispatcher), so it is async void. Exceptions other than
    /// cancellation are not caught here.
    /// </summary>
    private async void RecomputeData(object? state)
    {
        // The timer state carries the text captured when the search was scheduled, not the input's
        // current text.
        string inputValue = state as string ?? string.Empty;
        
        try
        {
            _dataSource = await DataProvider(inputValue, ResultCount, _searchTimerCanceller!.Token);
        }
        catch (OperationCanceledException)
        {
            // A superseded or cancelled search keeps the previous options and skips the re-render.
            return;
        }
        if (!FilterValue || string.IsNullOrEmpty(inputValue))
            StateHasChanged();

        else
        {
            // Client-side filtering, only when FilterValue is set and the text is non-empty; the
            // result is cut again to ResultCount and rebuilt as a new dictionary.
            _dataSource = _dataSource
                .Where(w => ApplyFilter(w.Value, inputValue))
                .Take(ResultCount)
                .ToDictionary(k => k.Key, v => v.Value);

            StateHasChanged();
        }
    }

    /// <summary>
    /// Without CaseSensitive, both sides are lowered with the current culture before comparing.
    /// </summary>
    private string ApplyCaseSensitiveness(string value) => !CaseSensitive ? value.ToLower() : value;
    /// <summary>
    /// Contains and EndsWith are explicit; every other condition falls back to StartsWith. For
    /// example, with Contains and no case sensitivity, input "Par" becomes "par" and keeps "Paris"
    /// because "paris" contains it.
    /// </summary>
    private bool ApplyFilter(string dataSoureValue, string inputValue)
    {
        return FilterCondition switch
        {
            FilterCondition.Contains => ApplyCaseSensitiveness(dataSoureValue).Contains(ApplyCaseSensitiveness(inputValue)),
            FilterCondition.EndsWith => ApplyCaseSensitiveness(dataSoureValue).EndsWith(ApplyCaseSensitiveness(inputValue)),
            _ => ApplyCaseSensitiveness(dataSoureValue).StartsWith(ApplyCaseSensitiveness(inputValue)),
        };
    }

    /// <summary>
    /// Without a formatter, the option text is HTML-encoded before it becomes markup. A formatter's
    /// return value is inserted as markup exactly as returned.
    /// </summary>
    private MarkupString FormatDataValue(KeyValuePair<TKey, string> dataPair)
    {
        return new MarkupString(DataValueFormatter == null 
                                    ? WebUtility.HtmlEncode(dataPair.Value) 
                                    : DataValueFormatter(dataPair));
    }

    /// <summary>
    /// Checks whether the key of the option at this position is already selected; the index refers
    /// to the order of _dataSource.
    /// </summary>
    private bool MultiSelectionCheckboxValue(int index)
    {
        return SelectedItems!.ContainsKey(_dataSource.ElementAt(index).Key);
    }

    /// <summary>
    /// Builds a per-option callback: a checked box stores the pair through the indexer, which
    /// overwrites an existing key; an unchecked box removes it. Either way, the change is reported
    /// through SelectedItemsChanged.
    /// </summary>
    private EventCallback<bool> MultiSelectionCheckboxValueChanged(int index)
    {
        return EventCallback.Factory.Create<bool>(this, selected =>
        {
            var item = _dataSource.ElementAt(index);
            if (selected)
                SelectedItems![item.Key] = item.Value;
            else
                SelectedItems!.Remove(item.Key);

            if (SelectedItemsChanged.HasDelegate)
                SelectedItemsChanged.InvokeAsync(SelectedItems);
        });
    }

    private void MultipleChoiceCheckBoxMouseDown() => _duringMultipleChoiceCheckBoxClick = true;
    /// <summary>
    /// Clears the checkbox flag 20 ms after mouse up, so the focus and blur handling that follows
    /// the click still sees it set.
    /// </summary>
    private void MultipleChoiceCheckBoxMouseUp()
    {
        Task.Run(async () =>
        {
            await Task.Delay(20);
            _duringMultipleChoiceCheckBoxClick = false;
        });
    }

    /// <summary>
    /// Each call first stops the pending search, so only the last keystroke schedules one. For
    /// example, with SearchMillisSpan 300, typing "abc" quickly triggers a single DataProvider call
    /// with "abc", 300 ms after the "c".
    /// </summary>
    private void StartSearchTimer(string? inputValue)
    {
        StopSearchTimer();

        if ((inputValue?.Length ?? 0) < MinChar)
            return;

        // Checked outside and again inside the lock so a concurrent call cannot create a second
        // timer.
        if (!IsSearchTimerRunning())
        {
            lock (_syncRoot)
            {
                if (!IsSearchTimerRunning())
                {
                    _searchTimerCanceller = new CancellationTokenSource();
                    // A period of -1 makes the timer fire once. The input text travels as the
                    // timer state; the search runs on the renderer's dispatcher, as it re-renders.
                    _searchTimer = new Timer(state => InvokeAsync(() => RecomputeData(state)), inputValue, SearchMillisSpan, -1);
                }
            }
        }
    }

    /// <summary>
    /// Cancels the token first so an in-flight DataProvider call ends with
    /// OperationCanceledException. The timer is then disabled, disposed and set to null, which
    /// makes IsSearchTimerRunning false.
    /// </summary>
    private void StopSearchTimer()
    {
        if (IsSearchTimerRunning())
        {
            lock (_syncRoot)
            {
                if (IsSearchTimerRunning())
                {
                    _searchTimerCanceller!.Cancel();
                    _searchTimer!.Change(Timeout.Infinite, Timeout.Infinite);
                    _searchTimer.Dispose();
                    _searchTimer = null;
                }
            }
        }
    }

    private bool IsSearchTimerRunning() => _searchTimer != null;

    /// <summary>
    /// Runs the teardown once, guarded by _disposedValue. It unhooks the handlers registered in
    /// OnInitialized, stops any pending search, releases the script handle and unregisters the
    /// input id for the current layout.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (!_disposedValue)
        {
            if (disposing)
            {
                KeyboardHandler.CtrlPressed -= KeyboardHandler_CtrlPressed;
                KeyboardHandler.CtrlReleased -= KeyboardHandler_CtrlReleased;
                MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;

                StopSearchTimer();
                _objRef?.Dispose();

                (JSRuntime as IJSInProcessRuntime)
                .InvokeVoid("unregisterAutocompleteInput",
                    MediaQueries.IsMobile ? _mobileRandomId : _randomId);
            }

            _disposedValue = true;
        }
    }
}
