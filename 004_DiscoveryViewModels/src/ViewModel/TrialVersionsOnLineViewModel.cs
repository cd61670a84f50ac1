using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.TrialVersions;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The online (SaaS) trial folders of the signed-in account, page by page, their creation from the
/// demo articles the account may still try, and their deletion.
/// </summary>
public interface ITrialVersionsOnLineViewModel : IViewModelList<TrialVersionsOnLineModel>
{
    int ItemsPerPage { get; set; }

    int TotalItems { get; }

    /// <summary>The demo articles the account can still create a trial folder of.</summary>
    List<SaasDemoArticleAvailableDto> AvailableDemoArticles { get; }

    /// <summary>
    /// One page of trial folders, latest first when no direction is given. <paramref name="filters"/>
    /// are the grid's raw filters; the query is made of <paramref name="fields"/>.
    /// </summary>
    Task<IEnumerable<TrialVersionsOnLineModel>> GetTrialVersionsOnLineAsync<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;

    /// <summary>Reads the available demo articles again (of one country, or of all when null).</summary>
    Task UpdateAvailableDemoArticles(string? countryCode);

    /// <summary>True when the trial folder was created.</summary>
    Task<bool> CreateTrialVersionsOnLineAsync(TrialVersionsOnLineCreateModel model, string? country);

    Task<bool> DeleteTrialVersionsOnLineAsync(TrialVersionsOnLineModel model);

    Task<bool> DeleteTrialsVersionsOnLineAsync(IEnumerable<TrialVersionsOnLineModel> models);
}

public class TrialVersionsOnLineViewModel : ViewModelBase<TrialVersionsOnLineModel>, ITrialVersionsOnLineViewModel
{
    private const string ArticleSeparator = "___";

    private readonly ITrialVersionsService _trialVersionsService;
    private readonly IUserService _userService;
    private List<TrialVersionsOnLineModel> _trialVersions = new();

    public TrialVersionsOnLineViewModel(ITrialVersionsService trialVersionsService, IUserService userService)
    {
        _trialVersionsService = trialVersionsService;
        _userService = userService;
        Model = new TrialVersionsOnLineModel();
    }

    public int ItemsPerPage { get; set; }

    public int TotalItems { get; private set; }

    public List<SaasDemoArticleAvailableDto> AvailableDemoArticles { get; private set; } = new();

    private string? PcfCode => _userService.PcfCode;

    private string? UserEmail => _userService.AuthentifiedUser?.Email;

    protected override Task InitializeCoreAsync() => LoadAvailableDemoArticlesAsync(null);

    public async Task<IEnumerable<TrialVersionsOnLineModel>> GetTrialVersionsOnLineAsync<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        var query = GridQuery.Create(skip, take, sortedColumn, sortDirection, ListSortDirection.Descending, fields);
        var response = await _trialVersionsService.GetTrialVersionsOnLineAsync(PcfCode!, query)
                       ?? new PaginatedResponse<TrialVersionsOnLineModel>();
        _trialVersions = response.Datas?.ToList() ?? new List<TrialVersionsOnLineModel>();
        TotalItems = response.TotalItems;
        return _trialVersions;
    }

    public async Task UpdateAvailableDemoArticles(string? countryCode)
    {
        await LoadAvailableDemoArticlesAsync(countryCode);
        StateHasChanged();
    }

    /// <summary>
    /// The model comes from the creation form: its article is "code___shortname"; the account and the
    /// user are those signed in. A short name without code takes the code of the available article of
    /// that name (of the country chosen, when there is one).
    /// </summary>
    public async Task<bool> CreateTrialVersionsOnLineAsync(TrialVersionsOnLineCreateModel model, string? country)
    {
        if (model is null)
        {
            return false;
        }

        model.PcfCode = PcfCode;
        model.UserEmail = UserEmail;
        if (!string.IsNullOrEmpty(model.ArticleCodeAndShortName))
        {
            var parts = model.ArticleCodeAndShortName.Split(ArticleSeparator);
            model.ArticleCode = string.IsNullOrEmpty(parts[0]) ? model.ArticleCode : parts[0];
            model.ArticleShortName = parts.Length > 1 && !string.IsNullOrEmpty(parts[1]) ? parts[1] : model.ArticleShortName;
        }
        if (string.IsNullOrEmpty(model.ArticleCode) && !string.IsNullOrEmpty(model.ArticleShortName))
        {
            var articles = AvailableDemoArticles.Where(a => a.ShortName == model.ArticleShortName).ToList();
            model.ArticleCode = (articles.FirstOrDefault(a => string.Equals(a.CountryCode, country, StringComparison.OrdinalIgnoreCase))
                                 ?? articles.FirstOrDefault())?.ArtCode;
        }
        model.ApplicationName ??= AvailableDemoArticles.FirstOrDefault(a => a.ArtCode == model.ArticleCode)?.Label;

        return await _trialVersionsService.CreateTrialVersionsOnLineAsync(model);
    }

    public Task<bool> DeleteTrialVersionsOnLineAsync(TrialVersionsOnLineModel model)
        => model is null ? Task.FromResult(false) : _trialVersionsService.DeleteTrialVersionsOnLineAsync(model, UserEmail!, PcfCode!);

    public Task<bool> DeleteTrialsVersionsOnLineAsync(IEnumerable<TrialVersionsOnLineModel> models)
    {
        var list = models?.ToList() ?? new List<TrialVersionsOnLineModel>();
        return list.Count == 0 ? Task.FromResult(false) : _trialVersionsService.DeleteTrialVersionsOnLineAsync(list, UserEmail!, PcfCode!);
    }

    /// <summary>A reseller tries the articles it sells (fromRetailer).</summary>
    private async Task LoadAvailableDemoArticlesAsync(string? countryCode)
    {
        if (string.IsNullOrEmpty(PcfCode))
        {
            AvailableDemoArticles = new List<SaasDemoArticleAvailableDto>();
            return;
        }

        var fromRetailer = _userService.Tier?.IsRetailer ?? false;
        AvailableDemoArticles = (await _trialVersionsService.GetAvailableSaasDemoArticleAsync(PcfCode, fromRetailer, countryCode!)
                                 ?? Enumerable.Empty<SaasDemoArticleAvailableDto>())
            .ToList();
    }

    public IEnumerator<TrialVersionsOnLineModel> GetEnumerator() => _trialVersions.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
