/*
 * Loads every news excerpt once at initialization, sorts it newest first by publication date and
 * exposes that list through enumeration. Nothing here reloads it later.
 */
using System.Collections;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The latest news excerpts of the back office, newest first.</summary>
public interface INewsListViewModel : IViewModelList<NewsModel>
{
}

public class NewsListViewModel : ViewModelBase<NewsModel>, INewsListViewModel
{
    private readonly INewsService _newsService;
    private List<NewsModel> _news = new();

    public NewsListViewModel(INewsService newsService)
    {
        _newsService = newsService;
    }

    /// <summary>0 asks the service for every news item.</summary>
    protected override async Task InitializeCoreAsync()
    {
        var news = await _newsService.GetLatestNewsExcerptAsync(0);
        // A null reply becomes an empty list, so enumeration never fails. Items with equal dates
        // keep the service's order, since OrderByDescending is a stable sort.
        _news = (news ?? Array.Empty<NewsModel>())
            .OrderByDescending(n => n.PublicationDate)
            .ToList();
    }

    public IEnumerator<NewsModel> GetEnumerator() => _news.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
