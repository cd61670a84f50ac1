/*
 * A Blazor phone-number input with a country picker. It keeps the number in E.164 form and shows
 * it in national format. The country is either inferred from the typed number or picked from a
 * list. The Value, CurrentValue and CountryCode setters all lead to Update, which asks
 * PhoneService for the country code and the formatted number, raises ValueChanged and notifies the
 * EditContext. SetParametersAsync binds to a cascaded EditContext once when UseEditForm is true,
 * and OnInitialized loads the country dictionary and subscribes to media-query changes, which
 * Dispose undoes. BuildRenderTree draws a fullscreen NavMenuMobile picker on mobile and a
 * focus-driven dropdown list elsewhere.
 */
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services.PhoneService;
using Discovery.Client.Shared;
using Discovery.Dto;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components;
using Privivan.Common.Paginate;
using Fluxor.Blazor.Web.ReduxDevTools;
using IbanNet.DependencyInjection.ServiceProvider;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using PhoneNumbers;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs
{
	public class DiscoveryInputPhone : ComponentBase, IDisposable
	{
		/// <summary>
		/// Per-instance identifier written into the data-inputphone, data-inputphonelist and
		/// data-inputphoneinput attributes and passed to onInputPhoneFocused, so script can tell
		/// this instance's elements apart from other phone inputs on the same page.
		/// </summary>
		private readonly string _guid = Guid.NewGuid().ToString();

		[Inject] public IPhoneService PhoneService { get; set; }
		[Inject] private IMediaQueriesService MediaQueriesService { get; set; }
		[Inject]
		private Microsoft.Extensions.Localization.IStringLocalizer<DiscoveryInput> Loc { get; set; }

		[Inject] private IJSRuntime JSRuntime { get; set; }

		[Parameter]
		public bool UseEditForm { get; set; } = true;


		[CascadingParameter] private EditContext? CascadedEditContext { get; set; }

		/// <summary>
		/// True while the desktop country list is open: set from the focus handler, cleared on blur
		/// and after a selection, and read by DisplayClass and FocusClass.
		/// </summary>
		private bool _displayDatalist = false;

		/// <summary>
		/// Assigned once in SetParametersAsync from ValueExpression, then used for field CSS, for
		/// validation attributes and by NotifyFieldChanged in Update.
		/// </summary>
		private FieldIdentifier _valueIdentifier;

		private Dictionary<string, object> _additionalAttributes;


		private const string _defaultCountryCode = "fr";

		[Parameter(CaptureUnmatchedValues = true)]
		public Dictionary<string, object> AdditionalAttributes
		{
			get { return _additionalAttributes; }
			set { _additionalAttributes = value; }
		}

		/// <summary>
		/// Representing the linking of the input with a label
		/// </summary>
		[Parameter]
		public string Id { get; set; }
		/// <summary>
		/// Placeholder , but if set to null or empty string, input is considered has empty
		/// </summary>
		[Parameter]
		public string? Label { get; set; }

		[Parameter]
		public RenderFragment? TooltipTemplate { get; set; }

		/// <summary>
		/// If set to true, will fixed instead of absolutly the datalist for input which are hidden by main layout
		/// </summary>
		[Parameter]
		public bool SkipCssOverflow { get; set; } = false;

		/// <summary>
		/// Filled by the component reference capture in the mobile branch of BuildRenderTree, so it
		/// stays null until that branch has rendered at least once.
		/// </summary>
		private NavMenuMobile? _navMenuMobile;

		/// <summary>
		/// Written only by Update, and only with a non-empty code; the CountryCode getter replaces
		/// a null or empty value with the default.
		/// </summary>
		private string? _countryCode;

		private string? _value;


		[Parameter]
		public string? Value
		{
			get => _value;
			set
			{
				// Only a differing value is processed. Update stores the E.164 form rather than
				// the incoming text, so when a parent passes that formatted value back through the
				// binding it compares equal and no second update runs.
				if (!EqualityComparer<string?>.Default.Equals(value, _value))
				{
                    value = StringHelper.RemoveWhiteSpace(value);
                    Update(value);
                }
			}
		}

		[Parameter]
		public EventCallback<string?> ValueChanged { get; set; }

		[Parameter]
		public System.Linq.Expressions.Expression<Func<string?>> ValueExpression { get; set; }

		/// <summary>
		/// Setting a new country reformats the current national-format text under that country, so
		/// the stored E.164 value changes with the picker choice.
		/// </summary>
		public string? CountryCode
		{
			get
			{
				if (string.IsNullOrEmpty(_countryCode))
					_countryCode = _defaultCountryCode;

				return _countryCode;
			}
			set
			{
				if (!EqualityComparer<string?>.Default.Equals(value, _countryCode))
				{
					Update(CurrentValue, value);
				}
			}
		}

		private EditContext? CurrentEditContext { get; set; }

		private string FocusClass
		{
			get
			{
				if (_displayDatalist is false)
					return string.Empty;

				return "country-selected-focus";
			}
		}

		private string SkipCssOverflowClass
		{
			get
			{
				if (SkipCssOverflow == false)
					return "absolute";

				return "fixed";
			}
		}

		private MediaQueries MediaQueries { get; set; }

		[Parameter]
		public int MaxLenght { get; set; } = 15;

		/// <summary>
		/// Reduces the EditContext's field CSS to three tokens. "valid" also requires the absence
		/// of "invalid", because the string "invalid" contains "valid". This needs
		/// CurrentEditContext to be set, which SetParametersAsync guarantees whenever UseEditForm
		/// is true.
		/// </summary>
		private string FieldClass
		{
			get
			{
				if (UseEditForm)
				{
					var valueCss = CurrentEditContext.FieldCssClass(_valueIdentifier);

					var sb = new StringBuilder();
					sb.AddClassIf("modified", () => valueCss.Contains("modified"));
					sb.AddClassIf("invalid", () => valueCss.Contains("invalid"));
					sb.AddClassIf("valid", () => valueCss.Contains("valid") && !valueCss.Contains("invalid"));

					return sb.ToString();
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Only a real bool under the "disabled" key counts; a string such as "disabled" yields
		/// false here even though it is still rendered as an attribute.
		/// </summary>
		private bool Disabled
		{
			get
			{
				if (AdditionalAttributes is null)
					return false;

				if (!AdditionalAttributes.TryGetValue("disabled", out var v))
					return false;

				if (v is not bool disabled)
					return false;

				return disabled;
			}
		}

		private string Autocomplete
		{
			get
			{
				if (AdditionalAttributes is null)
					return string.Empty;

				if (!AdditionalAttributes.TryGetValue("autocomplete", out var autocomplete))
					return string.Empty;

				if (autocomplete is not string str)
					return string.Empty;

				return str;
			}
		}

		/// <summary>
		/// The caller's "class" attribute is appended after the validation classes, e.g. FieldClass
		/// "modified valid" and class "wide" give "modified valid  wide".
		/// </summary>
		private string CssClass
		{
			get
			{
				if (AdditionalAttributes is null)
					return FieldClass;

				if (!AdditionalAttributes.TryGetValue("class", out var cssClass))
					return FieldClass;

				if (cssClass is not string str)
					return FieldClass;

				return $"{FieldClass} {str}";
			}
		}

		/// <summary>
		/// The getter presents the stored value in national format for the current country, and the
		/// setter receives the text the user typed through the onchange binder.
		/// </summary>
		protected string CurrentValue
		{
			get =>
                PhoneService.GetFormattedPhoneNumber(Value, CountryCode, PhoneNumberFormat.NATIONAL);
			set
			{
				if (!EqualityComparer<string?>.Default.Equals(value, Value))
				{
                    value = StringHelper.RemoveWhiteSpace(value);
                    Update(value);
				}
			}
		}

		/// <summary>
		/// An explicit country wins; otherwise the country is inferred from the number. If
		/// inference gives null or empty, the previous country is kept, and the number is then
		/// formatted to E.164 under that country. ValueChanged is raised without being awaited, and
		/// the edit context is notified only when the form is in use.
		/// </summary>
		private void Update(string? phone, string? countryCode = null)
		{
			if (countryCode is null)
				countryCode = PhoneService.GetCountryCode(phone);

			_countryCode = !string.IsNullOrEmpty(countryCode) ? countryCode : _countryCode;
			_value = PhoneService.GetFormattedPhoneNumber(phone, _countryCode, PhoneNumberFormat.E164);

			ValueChanged.InvokeAsync(_value);

			if (UseEditForm && CurrentEditContext is not null)
			{
				CurrentEditContext.NotifyFieldChanged(_valueIdentifier);
			}
		}

		/// <summary>
		/// Looks the code up in lowercase, so the lookup only succeeds if Countries is keyed by
		/// lowercase codes; a miss yields null and the flag and dialing code render empty.
		/// </summary>
		protected CountryPhoneDto? CurrentCountry
		{
			get
			{
				Countries.TryGetValue(CountryCode?.ToLowerInvariant(), out var result);
				return result;
			}
		}

		private string DisplayClass
		{
			get
			{
				if (_displayDatalist is false)
					return "hidden";

				return string.Empty;
			}
		}


		public Dictionary<string, CountryPhoneDto> Countries { get; private set; }



		/// <summary>
		/// Parameters are assigned first so the edit-context checks see the current values. The
		/// base call gets ParameterView.Empty, so the parameters are not assigned twice, while the
		/// usual lifecycle and render still run.
		/// </summary>
		public override Task SetParametersAsync(ParameterView parameters)
		{
			parameters.SetParameterProperties(this);

			if (UseEditForm)
			{
				if (CurrentEditContext is null)
				{
					if (CascadedEditContext is null)
					{
						throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
							$"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
							$"an {nameof(EditForm)}.");
					}

					if (ValueExpression == null)
					{
						throw new InvalidOperationException($"{GetType()} requires a value for the 'ValueExpression' " +
							$"parameter. Normally this is provided automatically when using 'bind-Value'.");
					}

					CurrentEditContext = CascadedEditContext;
					_valueIdentifier = FieldIdentifier.Create(ValueExpression);
				}
				else if (CascadedEditContext != CurrentEditContext)
				{
					throw new InvalidOperationException($"{GetType()} does not support changing the " +
						$"{nameof(EditContext)} dynamically.");
				}

				// Runs on every parameter pass so that attributes reflect the latest validation
				// state of the field.
				DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(CurrentEditContext, _valueIdentifier, ref _additionalAttributes);
			}

			return base.SetParametersAsync(ParameterView.Empty);
		}

		/// <summary>
		/// Builds the flag class from a code, e.g. "FR" gives "flag-fr"; a blank code gives an
		/// empty string.
		/// </summary>
		public string GetCountryCss(string? countryCode)
		{
			if (string.IsNullOrWhiteSpace(countryCode))
				return string.Empty;

			return $"flag-{countryCode.ToLowerInvariant()}";
		}

		private void OnCountrySelected(string countryCode)
		{
			// Going through the CountryCode setter triggers Update, so the value is reformatted
			// and ValueChanged fires before the list is hidden.
			CountryCode = countryCode;

			_displayDatalist = false;
		}

		private async void OnCountrySelectedMobile(string countryCode)
		{
			// Applies the choice first, then closes the fullscreen menu opened by ShowMobileInput.
			OnCountrySelected(countryCode);

			await _navMenuMobile.CloseMenu();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			MediaQueries = MediaQueriesService.GetMediaQueries();
			MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

			// ToDictionary throws if the service returns two countries with the same code.
			Countries = PhoneService.GetCountriesForPhone()
				.ToDictionary(c => c.Code, v => v);
		}

		private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
		{
			MediaQueries = mediaQueries;
			// Re-renders so BuildRenderTree can switch between the mobile and desktop layouts when
			// the screen changes.
			StateHasChanged();
		}

		public void Dispose()
		{
			// Unsubscribing stops the service from keeping this component alive and calling
			// StateHasChanged on it after it has been removed.
			MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
		}

		private async Task ShowMobileInput()
		{
			// A disabled input does not open the picker; otherwise the menu opens and the task
			// then waits 500 ms before completing.
			if (Disabled is true)
				return;

			_navMenuMobile.OpenMenu();

			await Task.Delay(500);
		}

		private void OnFocus(FocusEventArgs a)
		{
			// Opens the list only when not disabled. With SkipCssOverflow the list is position
			// fixed, so the script call receives the guid to locate this instance's elements.
			_displayDatalist = !Disabled;

			if (SkipCssOverflow == true)
			{
				(JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputPhoneFocused", _guid);
				StateHasChanged();
			}
		}

		private void OnBlur(FocusEventArgs a)
		{
			// Hides the list and, in fixed mode, calls the matching script function.
			_displayDatalist = false;

			if (SkipCssOverflow == true)
			{
				(JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputPhoneBlured");
			}
		}

		/// <summary>
		/// The mobile branch uses sequence numbers 0–61 and the desktop branch 62–120, so the
		/// renderer treats the two layouts as separate subtrees when MediaQueries flips.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (MediaQueries.IsMobile)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "discovery-input discovery-input-with-country");

				builder.OpenElement(2, "div");
				builder.AddAttribute(3, "class", "country-datalist-container");

				builder.OpenElement(4, "div");
				builder.AddAttribute(5, "class", "country-selected");
				builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMobileInput));
				builder.OpenElement(7, "div");
				builder.AddAttribute(8, "class", "country-info");
				builder.OpenElement(9, "div");
				builder.AddAttribute(10, "class", "flag " + GetCountryCss(CurrentCountry?.Code));
				builder.CloseElement();
				builder.OpenElement(12, "div");
				builder.AddAttribute(13, "class", "international-countrycode");
				builder.AddContent(14, CurrentCountry?.InternationalIdentifierToDisplay);
				builder.CloseElement();
				builder.CloseElement();
				builder.OpenElement(16, "div");
				builder.AddAttribute(17, "class", "material-icons");
				builder.AddContent(18, IconsManager.GetSvg(Icons.ExpandMore));
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenComponent<NavMenuMobile>(20);
				builder.AddAttribute(21, "Display", NavMenuDisplay.Fullscreen);
				builder.AddAttribute(22, "class", "mobile-page-ctn input");
				builder.AddAttribute(23, "HeaderTemplate", new RenderFragment(headerBuilder =>
				{
					headerBuilder.OpenElement(24, "div");
					headerBuilder.AddContent(25, Loc["InputPhoneNavMobileTitle"].Value);
					headerBuilder.CloseElement();
				}));
				builder.AddAttribute(26, "BodyTemplate", new RenderFragment(bodyBuilder =>
				{
					bodyBuilder.OpenElement(27, "div");
					bodyBuilder.AddAttribute(28, "id", "items");
					bodyBuilder.AddAttribute(29, "class", "country-datalist");
					// Each iteration captures its own country variable, so every option's handler
					// selects its own key.
					foreach (var country in Countries)
					{
						bodyBuilder.OpenElement(30, "div");
						bodyBuilder.AddAttribute(31, "class", "option");
						bodyBuilder.AddAttribute(32, "value", country.Key);
						bodyBuilder.AddAttribute(33, "ontouchend", EventCallback.Factory.Create<TouchEventArgs>(this, e => OnCountrySelectedMobile(country.Key)));
						bodyBuilder.OpenElement(34, "div");
						bodyBuilder.AddAttribute(35, "class", "country-info");
						bodyBuilder.OpenElement(36, "div");
						bodyBuilder.AddAttribute(37, "class", "flag " + GetCountryCss(country.Key));
						bodyBuilder.CloseElement();
						bodyBuilder.OpenElement(39, "div");
						bodyBuilder.AddAttribute(40, "class", "country-name");
						bodyBuilder.AddContent(41, country.Value.Name);
						bodyBuilder.CloseElement();
						bodyBuilder.CloseElement();
						bodyBuilder.OpenElement(43, "div");
						bodyBuilder.AddAttribute(44, "class", "international-countrycode");
						bodyBuilder.AddContent(45, country.Value.InternationalIdentifierToDisplay);
						bodyBuilder.CloseElement();
						bodyBuilder.CloseElement();
					}
					bodyBuilder.CloseElement();
				}));
				builder.AddComponentReferenceCapture(46, reference => _navMenuMobile = (NavMenuMobile)reference);
				builder.CloseComponent();
				builder.CloseElement();

				builder.OpenElement(48, "input");
				// The captured attributes are spread first, so the explicit type, id, class,
				// placeholder and value added after them take precedence over same-named entries.
				builder.AddMultipleAttributes(49, AdditionalAttributes);
				builder.AddAttribute(50, "type", "tel");
				builder.AddAttribute(51, "id", Id);
				builder.AddAttribute(52, "class", CssClass);
				builder.AddAttribute(53, "placeholder", Label);
				builder.AddAttribute(54, "value", BindConverter.FormatValue(CurrentValue));
				// The binder writes edited text back through the CurrentValue setter.
				// SetUpdatesAttributeName marks "value" as changed by this event, which keeps the
				// DOM and render tree consistent.
				builder.AddAttribute(55, "onchange", EventCallback.Factory.CreateBinder(this, (string? newValue) => CurrentValue = newValue, CurrentValue));
				builder.SetUpdatesAttributeName("value");
				builder.CloseElement();

				builder.OpenElement(57, "label");
				builder.AddAttribute(58, "for", Id);
				builder.AddContent(59, Label);
				builder.CloseElement();

				builder.AddContent(61, TooltipTemplate);
				builder.CloseElement();
				return;
			}

			builder.OpenElement(62, "div");
			builder.AddAttribute(63, "class", "discovery-input discovery-input-with-country");

			builder.OpenElement(64, "div");
			builder.AddAttribute(65, "class", "country-datalist-container");

			builder.OpenElement(66, "div");
			builder.AddAttribute(67, "class", "country-selected " + FocusClass);
			builder.AddAttribute(68, "tabindex", "0");
			builder.AddAttribute(69, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
			builder.AddAttribute(70, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
			builder.AddAttribute(71, "data-inputphone", _guid);
			builder.OpenElement(72, "div");
			builder.AddAttribute(73, "class", "country-info");
			builder.OpenElement(74, "div");
			builder.AddAttribute(75, "class", "flag " + GetCountryCss(CurrentCountry?.Code));
			builder.CloseElement();
			builder.OpenElement(77, "div");
			builder.AddAttribute(78, "class", "international-countrycode");
			builder.AddContent(79, CurrentCountry?.InternationalIdentifierToDisplay);
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(81, "div");
			builder.AddAttribute(82, "class", "material-icons");
			builder.AddContent(83, IconsManager.GetSvg(Icons.ExpandMore));
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(85, "div");
			builder.AddAttribute(86, "id", "items");
			// Combines the visibility class, either hidden or empty, with the positioning class,
			// absolute or fixed.
			builder.AddAttribute(87, "class", DisplayClass + " " + SkipCssOverflowClass + " country-datalist");
			builder.AddAttribute(88, "data-inputphonelist", _guid);
			foreach (var country in Countries)
			{
				builder.OpenElement(89, "div");
				builder.AddAttribute(90, "class", "option");
				builder.AddAttribute(91, "value", country.Key);
				// Uses mousedown rather than click because mousedown fires before the selected box
				// loses focus, and OnBlur would otherwise hide the list before a click could land
				// on an option.
				builder.AddAttribute(92, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnCountrySelected(country.Key)));
				builder.OpenElement(93, "div");
				builder.AddAttribute(94, "class", "country-info");
				builder.OpenElement(95, "div");
				builder.AddAttribute(96, "class", "flag " + GetCountryCss(country.Key));
				builder.CloseElement();
				builder.OpenElement(98, "div");
				builder.AddAttribute(99, "class", "country-name");
				builder.AddContent(100, country.Value.Name);
				builder.CloseElement();
				builder.CloseElement();
				builder.OpenElement(102, "div");
				builder.AddAttribute(103, "class", "international-countrycode");
				builder.AddContent(104, country.Value.InternationalIdentifierToDisplay);
				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(106, "input");
			builder.AddMultipleAttributes(107, AdditionalAttributes);
			builder.AddAttribute(108, "type", "tel");
			builder.AddAttribute(109, "id", Id);
			builder.AddAttribute(110, "class", CssClass);
			builder.AddAttribute(111, "placeholder", Label);
			builder.AddAttribute(112, "data-inputphoneinput", _guid);
			builder.AddAttribute(113, "value", BindConverter.FormatValue(CurrentValue));
			// Same binding as the mobile input; the data-inputphoneinput attribute added above
			// lets script find this input by the instance guid.
			builder.AddAttribute(114, "onchange", EventCallback.Factory.CreateBinder(this, (string? newValue) => CurrentValue = newValue, CurrentValue));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();

			builder.OpenElement(116, "label");
			builder.AddAttribute(117, "for", Id);
			builder.AddContent(118, Label);
			builder.CloseElement();

			builder.AddContent(120, TooltipTemplate);
			builder.CloseElement();
		}
	}
}
