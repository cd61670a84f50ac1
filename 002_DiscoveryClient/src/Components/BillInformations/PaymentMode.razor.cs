/*
 * Renders the recurring-payment page: a registered bank card and/or a registered IBAN with its
 * BIC, each with a module for changing it, or a prompt when neither exists. When a delivery
 * setting turns the page off, it renders only a link to an external card-management URL instead.
 * The constructor marks the page as loading. OnInitializedAsync fetches both models and clears
 * that flag, and BuildRenderTree reads the models through computed properties. The update
 * callbacks refetch the models after a change. A media-query subscription is added in
 * OnInitialized and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models.CreditCard;
using Discovery.BusinessLogic.Models.IBAN;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.CreditCard;
using Discovery.Client.Components.IBAN;
using Discovery.Client.Components.PaymentModes;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Components.BillInformations;

public partial class PaymentMode : ComponentBase, IWithBreadcrumbPage, IDisposable
{
	/// <summary>
	/// Added as a bare attribute, with no value, to every element this component builds, so that
	/// styles scoped to the component match them. Keep it on any new element.
	/// </summary>
	private const string CssScope = "b-usfc0aajgg";

	/// <summary>
	/// CurrentCulture.ToString() returns the full culture name, so only exactly "es" selects the
	/// Spanish key. A name such as "es-ES" falls back to the default key.
	/// </summary>
	private string ManageModifyCbUrl =>
		System.Globalization.CultureInfo.CurrentCulture.ToString().Equals("es") ? Configuration["ManageModifyCbUrlEs"] : Configuration["ManageModifyCbUrl"];

	private string CreditCardStatusCssClass => IsCreditCardActive ? "blue" : "expired";

	/// <summary>
	/// Parses a "MM/YY" or "MM/YYYY" string to the last second of that month. For example, "03/27"
	/// gives month 3 and year 27, which becomes 2027; 1 March 2027 plus one month minus one second
	/// is 31 March 2027 23:59:59. A missing value, a string without exactly one slash, or
	/// non-numeric parts yields DateTime.MinValue, which IsCreditCardActive treats as expired.
	/// </summary>
	private DateTime CreditCardExpiration
	{
		get
		{
			var expirationDateParts = (_creditCardModel?.ExpirationDate ?? string.Empty).Split('/');

			if (expirationDateParts.Length != 2)
			{
				return DateTime.MinValue;
			}

			if (!int.TryParse(expirationDateParts[0], out var month) || !int.TryParse(expirationDateParts[1], out var year))
			{
				return DateTime.MinValue;
			}

			// Two-digit years are taken as 20xx. A four-digit year is left as it is.
			if (year < 1000)
			{
				year += 2000;
			}

			var result = new DateTime(year, month, 1);
			result     = result.AddMonths(1);
			return result.AddSeconds(-1);
		}
	}

	/// <summary>
	/// Only null hides the card block. A model with an empty number still renders, with a blank
	/// number line.
	/// </summary>
	private bool CanDisplayCreditCard => _creditCardModel is not null;

	private bool CanDisplayRib => !string.IsNullOrEmpty(_ibanModel?.Iban);

	private string CreditCardDisplay => string.IsNullOrEmpty(_creditCardModel?.Number) ? string.Empty : string.Join("  ", SplitNumber(_creditCardModel.Number));

	private string IbanDisplay => string.IsNullOrEmpty(_ibanModel?.Iban) ? string.Empty : string.Join("  ", SplitNumber(_ibanModel.Iban));

	/// <summary>
	/// Cuts a string into 4-character groups, with a shorter last group when the length is not a
	/// multiple of 4. For example, "FR7630001" (length 9) gives limit 2 + 1 = 3 and yields "FR76",
	/// "3000", "1". An empty string yields nothing, but both callers check for empty first.
	/// </summary>
	private static IEnumerable<string> SplitNumber(string word)
	{
		var limit = word.Length / 4;

		if (word.Length % 4 != 0)
		{
			limit++;
		}

		for (var i = 0; i < limit; ++i)
		{
			var end = i * 4 + 4;

			if (end > word.Length)
			{
				end = word.Length;
			}

			yield return word[(i * 4)..end];
		}
	}

	/// <summary>
	/// Compares only the year and month with the current date, so a card stays active through the
	/// whole of its expiry month. For example, "03/27" is active until the end of March 2027.
	/// </summary>
	private bool IsCreditCardActive =>
		CreditCardExpiration.Year > DateTime.Now.Year || CreditCardExpiration.Year == DateTime.Now.Year && CreditCardExpiration.Month >= DateTime.Now.Month;

	private string CreditCardTitle => IsCreditCardActive ? Loc["RegisteredCreditCard"] : Loc["ExpiredCreditCard"];

	/// <summary>
	/// Set before the first render so that the loader is shown until OnInitializedAsync finishes
	/// fetching.
	/// </summary>
	public PaymentMode()
	{
		_isLoading = true;
	}

	protected override void OnInitialized()
	{
		// Paired with the unsubscribe in Dispose so the service holds no reference to the
		// component after it is removed.
		MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
		MediaQueries                            =  MediaQueriesService.GetMediaQueries();
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

		// The card and the IBAN are awaited one after the other. _isLoading is cleared only after
		// both calls and the button check succeed.
		_creditCardModel = await CreditCardService.GetCreditCardAsync();

		_ibanModel = await IbanService.GetIbanAsync(false);
		// CheckDateCreationRib also sets ButtonRibText, so the label and the disabled flag always
		// change together.
		IsButtonRibDisabled = CheckDateCreationRib(_ibanModel);

		_isLoading = false;
	}

	/// <summary>
	/// Disables RIB editing for one day after the RIB was created. For example, a RIB created
	/// yesterday at 10:00, checked today at 09:00, gives 10:00 today &gt;= now, so it is disabled.
	/// A null model or a null creation date leaves the button enabled with the "Modify" label.
	/// </summary>
	private bool CheckDateCreationRib(IbanModel ibanModel)
	{
		var isDisabled = ibanModel is {RibDateCreation: not null} && ibanModel.RibDateCreation.Value.AddDays(1) >= DateTime.Now;

		ButtonRibText = isDisabled ? Loc["RibModified"] : Loc["Modify"];

		return isDisabled;
	}

	private async Task OnCreditCardUpdateSuccess()
	{
		// Clearing the model and rendering hides the card block while it is refetched. If no RIB
		// exists either, the "no payment mode" block shows until the new card arrives.
		_creditCardModel = null;
		StateHasChanged();
		_creditCardModel = await CreditCardService.GetCreditCardAsync();
	}

	private async Task OnIbanUpdateSuccess()
	{
		// Called after a successful IBAN change; refreshes both the model and the button's
		// disabled state and label.
		_ibanModel = await IbanService.GetIbanAsync(true);
		IsButtonRibDisabled = CheckDateCreationRib(_ibanModel);
		StateHasChanged();
	}

	private void MediaQueriesService_MediaQueriesChanged(MediaQueries obj)
	{
		// Only stores the new value and does not request a render.
		MediaQueries = obj;
	}

	public void Dispose()
	{
		MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
	}

	/// <summary>
	/// These members supply this page's breadcrumb entry, its title and the parent pages allowed
	/// before it.
	/// </summary>
	public Task<string> Url => Task.FromResult(PageUrls.PaymentMode);
	public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);
	public IEnumerable<string> AllowedAncestorUrls
	{
		get
		{
			yield return PageUrls.BillInformations;
			yield return PageUrls.Home;
		}
	}

	/// <summary>
	/// The integer arguments are sequence numbers that Blazor uses to match the render tree between
	/// renders. Each call site keeps its own fixed, unique number, even across the helper methods.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HeadTitle>(0);
		builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
		builder.CloseComponent();

		// When this check fails, the page shows only the title and the external redirect. The
		// payment data loaded in OnInitializedAsync is then not displayed.
		if (!DeliveryHelper.CanDisplayCode(BatchSets.PaymentMode, Configuration, null))
		{
			BuildModifyCbRedirect(builder);
			return;
		}

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "sub-content");
		builder.AddAttribute(4, CssScope);

		builder.OpenElement(5, "h3");
		builder.AddAttribute(6, CssScope);
		builder.AddContent(7, Loc["ReccuringPaymentMode"].Value);
		builder.CloseElement();

		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "payment-modes");
		builder.AddAttribute(11, CssScope);

		if (_isLoading)
		{
			builder.OpenElement(12, "div");
			builder.AddAttribute(13, "class", "loader-wrapper");
			builder.AddAttribute(14, CssScope);
			builder.OpenComponent<Loader>(15);
			builder.CloseComponent();
			builder.CloseElement();
		}
		else
		{
			if (CanDisplayCreditCard)
			{
				BuildCreditCard(builder);
			}

			if (CanDisplayRib)
			{
				BuildRib(builder);
			}

			// The empty-state block appears only after loading has finished and neither payment
			// mode is present.
			if (!CanDisplayCreditCard && !CanDisplayRib)
			{
				BuildNoPaymentMode(builder);
			}
		}

		// Closes "payment-modes" and then "sub-content", in the reverse order they were opened.
		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildCreditCard(RenderTreeBuilder builder)
	{
		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "cb-ctn payment-ctn");
		builder.AddAttribute(18, CssScope);

		builder.OpenElement(19, "div");
		builder.AddAttribute(20, "class", "title");
		builder.AddAttribute(21, CssScope);

		// The warning icon, the "expired" class and the expired title all come from
		// IsCreditCardActive, so they stay consistent with each other.
		if (!IsCreditCardActive)
		{
			builder.OpenComponent<IconComponent>(22);
			builder.AddAttribute(23, "Icon", Icons.Warning);
			builder.AddAttribute(24, "IconStyle", IconStyle.Danger);
			builder.CloseComponent();
		}

		builder.OpenElement(25, "h4");
		builder.AddAttribute(26, "class", CreditCardStatusCssClass);
		builder.AddAttribute(27, CssScope);
		builder.AddContent(28, CreditCardTitle);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(30, "div");
		builder.AddAttribute(31, "class", "card " + CreditCardStatusCssClass);
		builder.AddAttribute(32, CssScope);

		builder.OpenElement(33, "article");
		builder.AddAttribute(34, CssScope);

		builder.OpenElement(35, "div");
		builder.AddAttribute(36, "class", "head");
		builder.AddAttribute(37, CssScope);
		// The icon markup is inserted as raw HTML, not as escaped text.
		builder.AddContent(38, new MarkupString(CreditCardIcon));
		builder.CloseElement();

		builder.OpenElement(40, "div");
		builder.AddAttribute(41, "class", "tail");
		builder.AddAttribute(42, CssScope);

		builder.OpenElement(43, "div");
		builder.AddAttribute(44, "class", "cb-number");
		builder.AddAttribute(45, CssScope);
		builder.AddContent(46, CreditCardDisplay);
		builder.CloseElement();

		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "cb-infos");
		builder.AddAttribute(50, CssScope);

		builder.OpenElement(51, "div");
		builder.AddAttribute(52, CssScope);
		builder.OpenElement(53, "div");
		builder.AddAttribute(54, CssScope);
		builder.AddContent(55, Loc["Owner"].Value);
		builder.CloseElement();
		// The owner name and the CVC are always shown as fixed asterisks. Only the grouped number
		// and the expiration text come from the model.
		builder.AddMarkupContent(57, $"<div {CssScope}>******** ********</div>");
		builder.CloseElement();

		builder.OpenElement(59, "div");
		builder.AddAttribute(60, CssScope);
		builder.OpenElement(61, "div");
		builder.AddAttribute(62, CssScope);
		builder.AddContent(63, Loc["CreditCardExpiration"].Value);
		builder.CloseElement();
		builder.OpenElement(65, "div");
		builder.AddAttribute(66, CssScope);
		// Shows the expiration string exactly as stored, not the date parsed by
		// CreditCardExpiration.
		builder.AddContent(67, _creditCardModel.ExpirationDate);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(69, "div");
		builder.AddAttribute(70, CssScope);
		builder.OpenElement(71, "div");
		builder.AddAttribute(72, CssScope);
		builder.AddContent(73, Loc["CreditCardCVC"].Value);
		builder.CloseElement();
		builder.AddMarkupContent(75, $"<div {CssScope}>***</div>");
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(77, "footer");
		builder.AddAttribute(78, CssScope);
		builder.OpenComponent<CreditCardUpdateModule>(79);
		builder.AddAttribute(80, "ButtonText", Loc["Modify"].Value);
		builder.AddAttribute(81, "ButtonSize", CtaSize.Small);
		builder.AddAttribute(82, "ButtonIcon", Icons.Edit);
		// Re-reads the card when the module reports a successful update.
		builder.AddAttribute(83, "UpdateSuccess", EventCallback.Factory.Create(this, OnCreditCardUpdateSuccess));
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildRib(RenderTreeBuilder builder)
	{
		builder.OpenElement(84, "div");
		builder.AddAttribute(85, "class", "rib-ctn payment-ctn");
		builder.AddAttribute(86, CssScope);

		builder.OpenElement(87, "div");
		builder.AddAttribute(88, "class", "title");
		builder.AddAttribute(89, CssScope);
		builder.OpenElement(90, "h4");
		builder.AddAttribute(91, CssScope);
		builder.AddContent(92, Loc["RegisteredRib"].Value);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(94, "div");
		builder.AddAttribute(95, "class", "card");
		builder.AddAttribute(96, CssScope);

		builder.OpenElement(97, "article");
		builder.AddAttribute(98, CssScope);

		builder.OpenElement(99, "div");
		builder.AddAttribute(100, "class", "head");
		builder.AddAttribute(101, CssScope);
		builder.AddContent(102, Loc["Rib"].Value);
		builder.CloseElement();

		builder.OpenElement(104, "div");
		builder.AddAttribute(105, "class", "tail");
		builder.AddAttribute(106, CssScope);

		builder.OpenElement(107, "div");
		builder.AddAttribute(108, "class", "iban");
		builder.AddAttribute(109, CssScope);
		builder.OpenElement(110, "div");
		builder.AddAttribute(111, "class", "key");
		builder.AddAttribute(112, CssScope);
		builder.AddContent(113, Loc["Iban"].Value);
		builder.AddContent(114, " :");
		builder.CloseElement();
		builder.OpenElement(116, "div");
		builder.AddAttribute(117, "class", "value");
		builder.AddAttribute(118, CssScope);
		builder.AddContent(119, IbanDisplay);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(121, "div");
		builder.AddAttribute(122, "class", "bic");
		builder.AddAttribute(123, CssScope);
		builder.OpenElement(124, "div");
		builder.AddAttribute(125, "class", "key");
		builder.AddAttribute(126, CssScope);
		builder.AddContent(127, Loc["Bic"].Value);
		builder.AddContent(128, " :");
		builder.CloseElement();
		builder.OpenElement(130, "div");
		builder.AddAttribute(131, "class", "value");
		builder.AddAttribute(132, CssScope);
		builder.AddContent(133, _ibanModel.Bic);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		// Removes the edit icon while editing is blocked by CheckDateCreationRib.
		Icons? ribButtonIcon = IsButtonRibDisabled ? null : Icons.Edit;

		builder.OpenElement(135, "footer");
		builder.AddAttribute(136, CssScope);
		builder.OpenComponent<IbanModule>(137);
		// Passes the space-grouped IBAN display string, not the raw value.
		builder.AddAttribute(138, "CurrentIban", IbanDisplay);
		builder.AddAttribute(139, "CurrentBic", _ibanModel.Bic);
		builder.AddAttribute(140, "ButtonText", ButtonRibText);
		builder.AddAttribute(141, "ButtonSize", CtaSize.Small);
		builder.AddAttribute(142, "ButtonIcon", ribButtonIcon);
		builder.AddAttribute(143, "UpdateSuccess", EventCallback.Factory.Create(this, OnIbanUpdateSuccess));
		builder.AddAttribute(144, "DisabledButton", IsButtonRibDisabled);
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildNoPaymentMode(RenderTreeBuilder builder)
	{
		builder.OpenElement(145, "div");
		builder.AddAttribute(146, "class", "no-payment-mode");
		builder.AddAttribute(147, CssScope);

		builder.OpenElement(148, "p");
		builder.AddAttribute(149, CssScope);
		// The localized text is rendered as raw markup, so it may contain HTML.
		builder.AddContent(150, new MarkupString(Loc["NoPaymentMode"].Value));
		builder.CloseElement();

		builder.OpenComponent<Spacer3>(152);
		builder.AddAttribute(153, "Vertical", true);
		builder.CloseComponent();

		builder.OpenComponent<ChangePaymentModeModule>(155);
		builder.AddAttribute(156, "ButtonText", Loc["ContactUs"].Value);
		builder.AddAttribute(157, "ButtonSize", CtaSize.Medium);
		builder.CloseComponent();

		builder.CloseElement();
	}

	private void BuildModifyCbRedirect(RenderTreeBuilder builder)
	{
		builder.OpenElement(158, "div");
		builder.AddAttribute(159, "class", "sub-content flex-col align-center");
		builder.AddAttribute(160, CssScope);

		builder.OpenElement(161, "p");
		builder.AddAttribute(162, CssScope);
		builder.AddContent(163, Loc["RedirectText"].Value);
		builder.CloseElement();

		builder.OpenComponent<Spacer2>(165);
		builder.AddAttribute(166, "Vertical", true);
		builder.CloseComponent();

		builder.OpenComponent<CallToAction>(168);
		builder.AddAttribute(169, "CtaIcon", Icons.ExternalLink);
		builder.AddAttribute(170, "CtaText", Loc["ModifyCB"].Value);
		builder.AddAttribute(171, "CtaStyle", CtaStyle.Primary);
		// Opens the external card-management page in a new tab; the target URL depends on the
		// current culture.
		builder.AddAttribute(172, "href", ManageModifyCbUrl);
		builder.AddAttribute(173, "id", "BillInformations_PaymentMode_ModifyCB");
		builder.AddAttribute(174, "target", "_blank");
		builder.CloseComponent();

		builder.CloseElement();
	}
}
