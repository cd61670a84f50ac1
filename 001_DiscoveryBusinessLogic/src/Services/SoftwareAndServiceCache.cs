/*
 * Keeps an in-memory list of software and service entries keyed by licence number. TryAddValue
 * refuses a licence that is already present, AddRange counts only the entries it accepts, and
 * lookups scan the list one entry at a time.
 */
using Discovery.BusinessLogic.Models;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services;

public class SoftwareAndServiceCache : ISoftwareAndServiceCache
{
    private readonly List<SoftwaresAndServicesModel> _cache = new List<SoftwaresAndServicesModel>();

    public bool IsEmpty()
    {
        return !_cache.Any();
    }

    public bool TryGetValue(int licence, [MaybeNullWhen(false)] out SoftwaresAndServicesModel model)
    {
        model = _cache.FirstOrDefault(f => f.License == licence);

        return model != null;
    }

    public bool TryAddValue(SoftwaresAndServicesModel model)
    {
        if (_cache.Any(a => a.License == model.License))
            return false;

        _cache.Add(model);
        return true;
    }

    public int AddRange(IEnumerable<SoftwaresAndServicesModel> models)
    {
        int counter = 0;
        foreach (var model in models)
        {
            // Duplicates are skipped, whether they repeat an entry inside models or one already
            // cached; e.g. licences 5, 5, 7 added to an empty cache return 2.
            if(TryAddValue(model))
            {
                counter++;
            }
        }
            
        return counter;
    }

    public void Clear()
    {
        _cache.Clear();
    }
}
