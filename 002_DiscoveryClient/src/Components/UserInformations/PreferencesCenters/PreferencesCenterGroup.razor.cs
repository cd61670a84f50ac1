/*
 * Code-behind for a preferences group view built on ViewBase. It takes a subscription category and
 * a read-only flag, and passes the category to its view model during initialization.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using SubscriptionsDtos;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.UserInformations.PreferencesCenters;

// ReSharper disable once PartialTypeWithSinglePart
public partial class PreferencesCenterGroup : ViewBase<IPreferencesCenterGroupViewModel, PreferencesCenterNodeModel>
{
	[Inject]
	private IStringLocalizer<PreferencesCenter> Loc { get; set; }
	
	[Parameter]
	public SubscriptionCategory GroupKey { get; set; }
	[Parameter]
	public bool Readonly { get; set; }

	protected override void OnInitialized()
	{
		// Assigned before the base call, so the view model holds GroupKey once base initialization
		// runs. Only OnInitialized copies it, so a later GroupKey change does not reach the view
		// model.
		ViewModel.Category = GroupKey;
		base.OnInitialized();
	}
}
