using System.Globalization;
using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>One news item of the news list; its model comes through the view's Key.</summary>
public interface INewsViewModel : IViewModel<NewsModel>
{
    string? Category { get; }

    string PublicationDateDisplay { get; }

    string? Title { get; }

    string? ShortContent { get; }

    IReadOnlyList<NewsLink> Links { get; }
}

public class NewsViewModel : ViewModelBase<NewsModel>, INewsViewModel
{
    public string? Category => Model?.Category;

    /// <summary>The publication day in the short date format of the current culture (e.g. 05/03/2024).</summary>
    public string PublicationDateDisplay => Model is null ? string.Empty : Model.PublicationDate.ToString("d", CultureInfo.CurrentCulture);

    public string? Title => Model?.Title;

    public string? ShortContent => Model?.ShortContent;

    public IReadOnlyList<NewsLink> Links => (IReadOnlyList<NewsLink>?)Model?.Links ?? Array.Empty<NewsLink>();
}
