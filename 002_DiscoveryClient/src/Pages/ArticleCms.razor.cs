/*
 * Shows a CMS article chosen by the Categorie and Article route values, fetching a status code and
 * content pair from CmsService. The first fetch happens during initialization, and the route
 * values it used are remembered. Blazor keeps the same component instance when only route
 * parameters change, so later renders compare those values and fetch again when they differ. After
 * rendering, a 404 or 403 status sends the user to the not-found or unauthorized page. A .NET
 * reference is handed to JavaScript on the first render so that script can call
 * CmsMarketingOperationDownloadFile.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.CmsServices;
using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Discovery.Client.Pages;

[Route("/article/{Categorie}/{Article}")]
public partial class ArticleCms
{
    /// <summary>
    /// Created in OnInitialized and passed to the JavaScript SetArticleCmsDotNetObject function on
    /// the first render.
    /// </summary>
    private DotNetObjectReference<ArticleCms>? dotNetReference;

    #region Inject
    [Inject]
    private ICmsService CmsService { get; set; } = default!;
    [Inject]
    public INavigationService NavigationService { get; set; } = default!;
    [Inject]
    public IJSRuntime JSRuntime { get; set; } = default!;
    [Inject]
    public IMarketingOperationService MarketingOperationService { get; set; } = default!;
    [Inject]
    private IModalService ModalService { get; set; } = default!;
    
    [Inject]
    private IStringLocalizer<ArticleCms> Loc { get; set; } = default!;
    #endregion

    #region Parameters

    [Parameter]
    public string Categorie { get; set; } = default!;

    [Parameter]
    public string Article { get; set; } = default!;

    #endregion

    #region Private Properties
    //keep track of components url to force update from cms
    private string CurrentCategorie { get; set; }
    private string CurrentArticle { get; set; }
    private ArticleCmsModel? ArticleContent { get; set; }

    /// <summary>
    /// Status returned with the article; only 404 and 403 change behaviour, through the redirects
    /// in OnAfterRenderAsync.
    /// </summary>
    private int Code { get; set; }
    #endregion

    #region Life Cycle
    protected override void OnInitialized()
    {
        base.OnInitialized();
        //set header
        ViewBag.Clear();
        ViewBag.Set("ContentAdditionalClass", "home");
        ViewBag.Refresh();

        dotNetReference = DotNetObjectReference.Create(this);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        (Code, ArticleContent) = await CmsService.GeArticleByUrlAsync(Categorie, Article);

        CurrentCategorie = Categorie;
        CurrentArticle = Article;

        // Splitting on '#' puts the fragment in the second element, so ".../article/a/b#faq"
        // scrolls to "faq". These synchronous JS calls need the in-process runtime of Blazor
        // WebAssembly.
        var uri = NavigationService.Uri.Split("#");
        if (uri.Length > 1)
        {
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("ScrollToId", uri[1]);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        
        // The firstRender check registers the reference once per component instance.
        if(firstRender && dotNetReference is not null)
        {
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("SetArticleCmsDotNetObject", dotNetReference);
        }
        
        if (Code == 404)
        {
            await NavigationService.NavigateTo(PageUrls.NotFound);
        }
        else if (Code == 403)
        {
            await NavigationService.NavigateTo(PageUrls.Unauthorized);
        }
        // update component content if the references are modified
        if (CurrentCategorie != Categorie || CurrentArticle != Article)
        {
            (Code, ArticleContent) = await CmsService.GeArticleByUrlAsync(Categorie, Article);

            CurrentCategorie = Categorie;
            CurrentArticle = Article;
            //force reinit doc on page load
            StateHasChanged();
            var uri = NavigationService.Uri.Split("#");
            if (uri.Length > 1)
            {
                (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("ScrollToId", uri[1]);
            }
        }
    }

    /// <summary>
    /// Runs after every render, so anchors in newly loaded article markup are processed too.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
		(JSRuntime as IJSInProcessRuntime)!.InvokeVoid("ModifyHrefAnchor");
    }

    [JSInvokable("CmsMarketingOperationDownloadFile")]
    public async Task CmsMarketingOperationDownloadFile(string code, string fileName)
    {
        // An empty code ends the call without a modal or a download.
        if (!string.IsNullOrEmpty(code))
        {
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = $"Export-{DateTime.Now}";
            }

            byte[]? data = await MarketingOperationService.ExportMarketingOperationAsync(code);
            // A null export is reported through a localized error modal; otherwise the bytes go to
            // downloadFileFast as CSV under fileName.
            if (data is null)
            {
                await ModalService.ShowErrorModal(Loc["ExportErrorTitle"], Loc["ExportErrorMessage"]);
            }
            else
            {
                (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("downloadFileFast", fileName, "text/csv", data);
            }
        }
    }
    #endregion
}
