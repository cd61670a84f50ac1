/*
 * Lists client folders for users who pass both plain authentication and the
 * UrlAuthorizationProfile policy. It sets its header through ViewBag. It then loads header
 * navigation links through the IWithHeaderPage default method under the page name
 * ExpertClientsList, passing PcfCodeClient as the href argument for three link keys. Folder
 * creation callbacks from the modal are forwarded to the referenced ClientFoldersList.
 */
using Privivan.Blazor.Components;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ConsoleSaas.ClientFoldersList;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages;

[Authorize, Authorize("UrlAuthorizationProfile")]
public partial class ClientFolders : IWithHeaderPage
{
    #region ReferedComponent
    /// <summary>
    /// Must be assigned before either modal callback runs, since both dereference it.
    /// </summary>
    private ClientFoldersList _clientFolderList = null!;
    #endregion

    #region Inject
    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;
    
    [Inject]
    private IStringLocalizer<ClientFolders> Loc { get; set; } = default!;
    
    [Inject]
    private ITierService TierService { get; set; } = default!;
	[Inject]
	public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = default!;

    #endregion

    #region Parameters

    [Parameter]
    public string? Page { get; set; }

    [Parameter]
    public string? Section { get; set; }

    [Parameter]
    public string? PcfCodeClient { get; set; }


	#endregion

	#region Life Cycle

	protected override void OnInitialized()
	{
        // Non-expert tiers on the "clients" page are redirected. NavigateTo does not end this
        // method, so the header is still set afterwards.
        if (!TierService.Tier.IsExpert && Page == "clients")
        {
            NavigationManager.NavigateTo(PageUrls.UserFiles);
        }

        base.OnInitialized();

		//set header
		ViewBag.Clear();
		ViewBag.Set("HeaderClass", "img");
		ViewBag.Set("TitleClass", "title-light");
		ViewBag.Set("ImageUrl", "/images/header-saas-console-png.jpg");
		ViewBag.Set("Title", Loc["PageTitle"].ToString());
		ViewBag.Refresh();
	}

	protected override async Task OnInitializedAsync()
    {
		await base.OnInitializedAsync();
		// The cast is required because SetupNavigationLinks is a default interface method,
		// callable only through the interface type.
		await ((IWithHeaderPage)this).SetupNavigationLinks();
	}

	#endregion

	#region Modal Callbacks
	public async Task OnCreateFolderSent(CreateFolderModel folder)
    {
        await _clientFolderList.CreateFolderRequestSent(folder);
    }

    public async Task OnCancelFolderCreation()
    {
        await _clientFolderList.CancelCreateFolderRequest();
    }
    #endregion


	public List<HeaderNavigationLink> NavigationLinks { get; set; } = default!;
	/// <summary>
	/// Used as the group key in the link service; a name with no group there yields an empty link
	/// list.
	/// </summary>
	public string PageName => "ExpertClientsList";
    /// <summary>
    /// first string is the link object key, the other string array is the arguments for the format string into link href
    /// </summary>
    /// <returns></returns>
	public Dictionary<string, object[]>? GetHeaderUrlArguments()
	{
		Dictionary<string, object[]> d = new();
        // Each value fills {0} in that link's href, so a PcfCodeClient of "C42" turns ".../{0}"
        // into ".../C42". A null code formats as an empty string.
        d["ExpertClientFiles"] = new object[] { PcfCodeClient! };
        d["MyFiles"] = new object[] { PcfCodeClient! };
        d["MyCollabs"] = new object[] { PcfCodeClient! };
		return d;
	}
	/// <summary>
	/// first string is the link object key, the other dictionary is the link additional attributes
	/// </summary>
	/// <returns></returns>
	public Dictionary<string, Dictionary<string, object>>? GetHeaderAttributes()
	{
		// Null means no link receives extra attributes.
		return null;
	}
}
