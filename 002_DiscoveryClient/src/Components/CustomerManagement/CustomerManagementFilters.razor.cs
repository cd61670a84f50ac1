/*
 * Renders a block of customer filters (a location text box, a contract date range, and two
 * multi-select autocompletes whose options come from the customer management service at start-up)
 * and turns the inputs into Field filter descriptors for the parent. Applying sends a dictionary
 * where true marks a filter to apply with its value and false marks a previously applied filter to
 * drop. Resetting sends a list of the filters that were active. Four _has flags remember what the
 * parent last received, so only changes are sent and Any reports the applied state. The parent can
 * also call Clear or ResetFields directly, and media query updates choose between a full and an
 * icon-only reset button.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.CustomerManagement;

public partial class CustomerManagementFilters : ComponentBase, IDisposable
{
    [Inject] private IStringLocalizer<CustomerManagementFilters> Loc { get; set; } = default!;

    #region ServiceProvider

    [Inject] private ICustomerManagementService CustomerManagementService { get; set; }

    [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

    #endregion

    /// <summary>
    /// Receives only the entries that changed on apply: a true key carries a condition and value to
    /// apply, a false key names a filter to remove.
    /// </summary>
    [Parameter] public EventCallback<Dictionary<Field, bool>> OnFilteredButtonClick { get; set; }
    /// <summary>
    /// Receives one value-less Eq Field for each filter that was active when reset was pressed.
    /// </summary>
    [Parameter] public EventCallback<List<Field>> OnResetButtonClick { get; set; }

    #region Constants

    /// <summary>
    /// Field names shared by the apply, reset and AllFields descriptors; contract type selections
    /// are sent under ServiceId.
    /// </summary>
    public const string ZipCode = "CompanyZipCode";
    public const string ContractDate = "ContractDate";
    public const string ServiceId = "ServiceId";
    public const string FunctionalLevel = "FunctionalLevel";

    /// <summary>
    /// Holds one Field per filter name, each with Condition.Eq and no value, the same shape used
    /// for removal and reset entries.
    /// </summary>
    public static readonly List<Field> AllFields = new()
    {
        new Field(ZipCode, Condition.Eq), new Field(ContractDate, Condition.Eq), new Field(ServiceId, Condition.Eq),
        new Field(FunctionalLevel, Condition.Eq)
    };
  #endregion

    #region Fields

    /// <summary>
    /// Empty object used only as the Model of the EditForm around the date calendar, which is
    /// rendered with UseEditForm true and so sits inside that form's EditContext.
    /// </summary>
    private readonly object _root = new();

    private string _companyZipCode;

    /// <summary>
    /// Both ends must differ from default for a date filter to be sent; default means no date
    /// chosen.
    /// </summary>
    private DateTime _contractDateFrom;
    private DateTime _contractDateTo;

    /// <summary>
    /// Code-to-label maps filled in OnInitializedAsync and returned by the data source methods; the
    /// codes are what the filters send.
    /// </summary>
    private Dictionary<string, string> _contractTypes;
    private Dictionary<string, string> _functionalLevels;

    /// <summary>
    /// Each flag becomes true when its filter is sent as active and false when it is sent as
    /// removed, reset or cleared.
    /// </summary>
    private bool _hasZipCodeFilter;
    private bool _hasContractDateFilter;
    private bool _hasContractTypesFilter;
    private bool _hasFunctionalLevelsFilter;

    private MediaQueries MediaQueries { get; set; }

    /// <summary>
    /// Captured during render; ResetFields calls Reset on both, so they are only set after the
    /// first render.
    /// </summary>
    private DiscoveryInputAutocomplete<string> _inputContractType;
    private DiscoveryInputAutocomplete<string> _inputProduct;

    /// <summary>
    /// Selected items keyed by code; SelectedItemsChanged replaces these instances, and apply sends
    /// their keys.
    /// </summary>
    private IDictionary<string, string> SelectedContractTypes { get; set; } = new Dictionary<string, string>();
    private IDictionary<string, string> SelectedFunctionalLevels { get; set; } = new Dictionary<string, string>();

    #endregion

    #region Life cycle

    protected override void OnInitialized()
    {
        // Subscribing before reading the current value means later changes reach MediaQueries;
        // Dispose removes the handler.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    protected override async Task OnInitializedAsync()
    {
        // ToDictionary throws on a repeated key, so each contract type code from the service must
        // be unique; the same holds for functional level codes below.
        var contractTypes = await CustomerManagementService.GetContractTypeListAsync();
        _contractTypes =
            contractTypes.ToDictionary(key => key.ContractTypeCode, value => value.ContractTypeLabel);
        var functionalLevels = await CustomerManagementService.GetFunctionalLevelListAsync();
        _functionalLevels = functionalLevels.ToDictionary(key => key.FunctionalLevelCode,
            value => value.FunctionalLevelLabel);
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries obj)
    {
        // Only stores the new value; the desktop check in BuildRenderTree reads it at the next
        // render.
        MediaQueries = obj;
    }

    public void Dispose()
    {
        // Unsubscribing stops the service from holding this component and calling its handler
        // after disposal.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }
  #endregion

    #region Async Methods

    /// <summary>
    /// Returns the whole contract type map loaded at start-up, whatever filter text, count or token
    /// is passed.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, string>> ContractTypesAsDataSourceAsync(string filterValue,
        int resultCount, CancellationToken token)
    {
        return await Task.FromResult(_contractTypes);
    }

    /// <summary>
    /// Returns the whole functional level map loaded at start-up, whatever arguments are passed.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, string>> FunctionalLevelsAsDataSourceAsync(string filterValue,
        int resultCount, CancellationToken token)
    {
        return await Task.FromResult(_functionalLevels);
    }

  #endregion

    #region Methods

    /// <summary>
    /// Reports filters last sent as applied, not values typed but not yet applied.
    /// </summary>
    public bool Any()
    {
        return _hasZipCodeFilter || _hasContractDateFilter || _hasContractTypesFilter || _hasFunctionalLevelsFilter;
    }

    /// <summary>
    /// Resets the applied state and the bound values without notifying the parent; unlike
    /// ResetFields it sets the zip code to null and does not call Reset on the autocompletes.
    /// </summary>
    public void Clear()
    {
        _hasZipCodeFilter = _hasContractDateFilter = _hasContractTypesFilter = _hasFunctionalLevelsFilter = false;
        _companyZipCode = null;
        _contractDateFrom = _contractDateTo = default;
        SelectedContractTypes.Clear();
        SelectedFunctionalLevels.Clear();
        StateHasChanged();
    }

    /// <summary>
    /// Needs the two autocomplete references, which are only set once the component has rendered.
    /// Unlike Clear, it leaves the _has flags alone. It re-renders, so that a reset from the page
    /// (the mobile clear button) empties the fields shown.
    /// </summary>
    public void ResetFields()
    {
        // Empty string rather than the null that Clear uses; string.IsNullOrEmpty in apply treats
        // both the same.
        _companyZipCode = string.Empty;
        _contractDateFrom = default;
        _contractDateTo = default;
        _inputContractType.Reset();
        SelectedContractTypes.Clear();
        _inputProduct.Reset();
        SelectedFunctionalLevels.Clear();
        StateHasChanged();
    }

    /// <summary>
    /// Each filter yields at most one entry: a present value adds a true entry and sets its flag,
    /// an absent value with the flag set adds a false entry and clears it, otherwise nothing. For
    /// example, applying zip 75 sends ZipCode Contains 75 as true; clearing the box and applying
    /// again sends ZipCode Eq as false; a third apply builds nothing and no callback runs.
    /// </summary>
    private void OnFiltersApply()
    {
        // Without a bound handler the flags stay as they are, since nothing is computed.
        if (!OnFilteredButtonClick.HasDelegate)
            return;

        var dictOfFields = new Dictionary<Field, bool>();
        if (!string.IsNullOrEmpty(_companyZipCode))
        {
            // The zip code uses Condition.Contains with the typed text, while the other filters
            // use Eq.
            dictOfFields.Add(new Field(ZipCode, Condition.Contains, _companyZipCode), true);
            _hasZipCodeFilter = true;
        }
        else if (_hasZipCodeFilter)
        {
            // Removal entries carry no value, just the field name keyed to false.
            dictOfFields.Add(new Field(ZipCode, Condition.Eq), false);
            _hasZipCodeFilter = false;
        }

        if (_contractDateFrom != default && _contractDateTo != default)
        {
            // Moves the end to the last millisecond of its day so the whole To day is included: a
            // To at midnight becomes 23:59:59.999 of that date, while From stays at its own time.
            dictOfFields.Add(new Field(ContractDate, Condition.Between, new[] { _contractDateFrom,
                _contractDateTo.AddDays(1).AddMilliseconds(-1) }), true);
            _hasContractDateFilter = true;
        }
        else if (_hasContractDateFilter)
        {
            dictOfFields.Add(new Field(ContractDate, Condition.Eq), false);
            _hasContractDateFilter = false;
        }

        // The selected codes go out as an array under ServiceId with Condition.Eq; labels are not
        // sent.
        if (SelectedContractTypes?.Any() == true)
        {
            dictOfFields.Add(
                new Field(ServiceId, Condition.Eq, SelectedContractTypes.Select(c => c.Key).ToArray()),
                true);
            _hasContractTypesFilter = true;
        }
        else if (_hasContractTypesFilter)
        {
            dictOfFields.Add(new Field(ServiceId, Condition.Eq), false);
            _hasContractTypesFilter = false;
        }

        if (SelectedFunctionalLevels?.Any() == true)
        {
            // Same as contract types: the selected functional level codes go out as an array under
            // FunctionalLevel.
            dictOfFields.Add(
                new Field(FunctionalLevel, Condition.Eq,
                    SelectedFunctionalLevels.Select(c => c.Key).ToArray()), true);
            _hasFunctionalLevelsFilter = true;
        }
        else if (_hasFunctionalLevelsFilter)
        {
            dictOfFields.Add(new Field(FunctionalLevel, Condition.Eq), false);
            _hasFunctionalLevelsFilter = false;
        }

        // No callback when nothing changed since the last apply.
        if (dictOfFields.Any())
            OnFilteredButtonClick.InvokeAsync(dictOfFields);
    }

    /// <summary>
    /// Clears the inputs first, then reports and clears each flag that was set; this relies on
    /// ResetFields leaving the flags alone, since Clear would reset them and leave the list empty.
    /// </summary>
    private void OnFiltersReset()
    {
        if (!OnResetButtonClick.HasDelegate)
            return;

        var listOfFields = new List<Field>();
        ResetFields();
        if (_hasZipCodeFilter)
        {
            listOfFields.Add(new Field(ZipCode, Condition.Eq));
            _hasZipCodeFilter = false;
        }

        if (_hasContractDateFilter)
        {
            listOfFields.Add(new Field(ContractDate, Condition.Eq));
            _hasContractDateFilter = false;
        }

        if (_hasContractTypesFilter)
        {
            listOfFields.Add(new Field(ServiceId, Condition.Eq));
            _hasContractTypesFilter = false;
        }

        if (_hasFunctionalLevelsFilter)
        {
            listOfFields.Add(new Field(FunctionalLevel, Condition.Eq));
            _hasFunctionalLevelsFilter = false;
        }

        // No callback when no filter was active, even though the inputs were still emptied.
        if (listOfFields.Any())
            OnResetButtonClick.InvokeAsync(listOfFields);
    }
  #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are constants that let Blazor's diff match frames across renders; 33 to 41
    /// belong to RenderContractDateCalendar, so any new frame needs a number unused in both
    /// methods.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "filters-block");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "filters-zone");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "sub-filters-zone");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "filters-block-column");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "column-label");
        builder.AddContent(10, Loc["FiltersBlockClient"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n                <div class=\"line\"></div>\n                ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "client-column");
        builder.OpenComponent<DiscoveryInputText>(14);
        builder.AddAttribute(15, "UseEditForm", false);
        builder.AddAttribute(16, "Label", Loc["FiltersBlockLocationLabel"].Value);
        // Value, ValueChanged and ValueExpression make a two-way binding, so apply reads the text
        // as last typed.
        builder.AddAttribute(17, "Value", _companyZipCode);
        builder.AddAttribute(18, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _companyZipCode = value));
        builder.AddAttribute(19, "ValueExpression", (Expression<Func<string>>)(() => _companyZipCode));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n            ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "filters-block-column");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "column-label");
        builder.AddContent(25, Loc["FiltersBlockContrat"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(26, "\n                <div class=\"line\"></div>\n                ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "client-column");
        builder.OpenElement(29, "div");
        builder.OpenComponent<EditForm>(30);
        builder.AddAttribute(31, "Model", _root);
        // The EditContext argument is not used; the fragment only renders the calendar.
        builder.AddAttribute(32, "ChildContent",
            (RenderFragment<EditContext>)(context => RenderContractDateCalendar));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n                    ");
        builder.OpenComponent<DiscoveryInputAutocomplete<string>>(43);
        builder.AddAttribute(44, "EnableMultipleChoices", true);
        builder.AddAttribute(45, "Label", Loc["FiltersBlockContractTypeLabel"].Value);
        builder.AddAttribute(46, "UseEditForm", false);
        builder.AddAttribute(47, "DisplayArrow", true);
        // Passed as a delegate, so the autocomplete receives whatever _contractTypes holds when it
        // asks.
        builder.AddAttribute(48, "DataProvider",
            (Func<string, int, CancellationToken, Task<IReadOnlyDictionary<string, string>>>)ContractTypesAsDataSourceAsync);
        builder.AddAttribute(49, "MinChar", 0);
        builder.AddAttribute(50, "FilterValue", true);
        builder.AddAttribute(51, "FilterCondition", FilterCondition.Contains);
        // Passing the dictionary and taking back replacements keeps SelectedContractTypes in step
        // with the component's selection.
        builder.AddAttribute(52, "SelectedItems", SelectedContractTypes);
        builder.AddAttribute(53, "SelectedItemsChanged",
            EventCallback.Factory.Create<IDictionary<string, string>>(this, value => SelectedContractTypes = value));
        builder.AddAttribute(54, "SelectedItemsExpression",
            (Expression<Func<IDictionary<string, string>>>)(() => SelectedContractTypes));
        // Stores the instance so ResetFields can call Reset on it.
        builder.AddComponentReferenceCapture(55,
            component => _inputContractType = (DiscoveryInputAutocomplete<string>)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(56, "\n            ");

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "filters-block-column");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "column-label");
        builder.AddContent(61, Loc["FiltersBlockProduct"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(62, "\n                <div class=\"line\"></div>\n                ");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "client-column");
        builder.OpenComponent<DiscoveryInputAutocomplete<string>>(65);
        builder.AddAttribute(66, "EnableMultipleChoices", true);
        builder.AddAttribute(67, "Label", Loc["FiltersBlockLevelLabel"].Value);
        builder.AddAttribute(68, "UseEditForm", false);
        builder.AddAttribute(69, "DisplayArrow", true);
        // Same binding as the contract type input, but fed from the functional level map.
        builder.AddAttribute(70, "DataProvider",
            (Func<string, int, CancellationToken, Task<IReadOnlyDictionary<string, string>>>)FunctionalLevelsAsDataSourceAsync);
        builder.AddAttribute(71, "MinChar", 0);
        builder.AddAttribute(72, "FilterValue", true);
        builder.AddAttribute(73, "FilterCondition", FilterCondition.Contains);
        builder.AddAttribute(74, "SelectedItems", SelectedFunctionalLevels);
        builder.AddAttribute(75, "SelectedItemsChanged",
            EventCallback.Factory.Create<IDictionary<string, string>>(this, value => SelectedFunctionalLevels = value));
        builder.AddAttribute(76, "SelectedItemsExpression",
            (Expression<Func<IDictionary<string, string>>>)(() => SelectedFunctionalLevels));
        // Stores the instance so ResetFields can call Reset on it.
        builder.AddComponentReferenceCapture(77,
            component => _inputProduct = (DiscoveryInputAutocomplete<string>)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(78, "\n    ");

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "buttons-zone");
        builder.OpenComponent<CallToAction>(81);
        builder.AddAttribute(82, "CtaSize", CtaSize.Medium);
        builder.AddAttribute(83, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
        builder.AddAttribute(84, "CtaText", Loc["FiltersBlockApply"].Value);
        // The apply button is the same on every screen size; only the reset button varies.
        builder.AddAttribute(85, "OnClick", EventCallback.Factory.Create(this, () => OnFiltersApply()));
        builder.CloseComponent();
        // Desktop gets a medium reset button with text and icon, other sizes a small icon-only
        // one; both run OnFiltersReset.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenComponent<CallToAction>(86);
            builder.AddAttribute(87, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(88, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(89, "CtaIcon", (Icons?)Icons.Refresh);
            builder.AddAttribute(90, "CtaIconColor", (IconStyle?)IconStyle.Primary);
            builder.AddAttribute(91, "CtaText", Loc["FiltersBlockReset"].Value);
            builder.AddAttribute(92, "OnClick", EventCallback.Factory.Create(this, () => OnFiltersReset()));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<CallToAction>(93);
            builder.AddAttribute(94, "CtaType", CtaType.Icon);
            builder.AddAttribute(95, "CtaSize", CtaSize.Small);
            builder.AddAttribute(96, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(97, "CtaIcon", (Icons?)Icons.Refresh);
            builder.AddAttribute(98, "CtaIconColor", (IconStyle?)IconStyle.Primary);
            builder.AddAttribute(99, "CtaText", Loc["FiltersBlockReset"].Value);
            builder.AddAttribute(100, "OnClick", EventCallback.Factory.Create(this, () => OnFiltersReset()));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Rendered as the EditForm's ChildContent; its sequence numbers continue from 32 and stop
    /// before 42, which follows the form.
    /// </summary>
    private void RenderContractDateCalendar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DiscoveryInputCalendar>(33);
        builder.AddAttribute(34, "Label", Loc["FilterBlockContractDateLabel"].Value);
        builder.AddAttribute(35, "UseEditForm", true);
        // From and To are bound two-way so OnFiltersApply sees the range as chosen.
        builder.AddAttribute(36, "From", _contractDateFrom);
        builder.AddAttribute(37, "FromChanged",
            EventCallback.Factory.Create<DateTime>(this, value => _contractDateFrom = value));
        builder.AddAttribute(38, "FromExpression", (Expression<Func<DateTime>>)(() => _contractDateFrom));
        builder.AddAttribute(39, "To", _contractDateTo);
        builder.AddAttribute(40, "ToChanged",
            EventCallback.Factory.Create<DateTime>(this, value => _contractDateTo = value));
        builder.AddAttribute(41, "ToExpression", (Expression<Func<DateTime>>)(() => _contractDateTo));
        builder.CloseComponent();
    }

  #endregion
}
