// Replaces the maker's common library: one page of items and the count of all matching items.
namespace Privivan.Common.Paginate;

public class PaginatedResponse<T>
{
    public PaginatedResponse() { }

    public PaginatedResponse(IEnumerable<T> datas, int totalItems)
    {
        Datas = datas;
        TotalItems = totalItems;
    }

    public IEnumerable<T> Datas { get; set; } = Enumerable.Empty<T>();

    public int TotalItems { get; set; }
}
