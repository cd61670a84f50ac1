/*
 * Holds the injected services and the state of the payment mode component: the registered card and
 * the IBAN, each null until known, a loading flag, and the text and enabled state of the RIB
 * button.
 */
using Discovery.BusinessLogic.Models.CreditCard;
using Discovery.BusinessLogic.Models.IBAN;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.CreditCard;
using Discovery.BusinessLogic.Services.IBAN;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.BillInformations;

public partial class PaymentMode
{
	/// <summary>
	/// Shown in the head of the registered card.
	/// </summary>
	private const string CreditCardIcon = "<span class=\"material-icons\">credit_card</span>";

	/// <summary>
	/// The null! defaults only silence the nullable checks; injection sets these properties before
	/// the component's lifecycle methods run, so they must not be read in a constructor.
	/// </summary>
	[Inject] private IStringLocalizer<PaymentMode> Loc { get; set; } = null!;
	[Inject] private IConfiguration Configuration { get; set; } = null!;
	[Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
	[Inject] private ICreditCardService CreditCardService { get; set; } = null!;
	[Inject] private IIbanService IbanService { get; set; } = null!;
	[Inject] public INavigationService NavigationService { get; set; } = null!;

	private MediaQueries MediaQueries { get; set; } = null!;
	private CreditCardModel? _creditCardModel;
	private IbanModel? _ibanModel;
	private bool _isLoading;
	private bool IsButtonRibDisabled { get; set; }
	private string ButtonRibText { get; set; } = string.Empty;
}
