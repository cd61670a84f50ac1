namespace Discovery.BusinessLogic.Extensions;

public static class ListExtensions
{
    /// <summary>
    /// Sorts the list in place and returns it. The comparer may be a partial order (items it calls
    /// equal keep their order): each item goes before the first item it must precede. Whatever the
    /// comparer throws, e.g. on two conflicting items, is thrown here.
    /// </summary>
    public static List<T> SortReturn<T>(this List<T> list, IComparer<T> comparer)
    {
        var sorted = new List<T>(list.Count);

        foreach (var item in list)
        {
            var index = sorted.FindIndex(other => comparer.Compare(item, other) < 0);
            sorted.Insert(index < 0 ? sorted.Count : index, item);
        }

        list.Clear();
        list.AddRange(sorted);
        return list;
    }
}
