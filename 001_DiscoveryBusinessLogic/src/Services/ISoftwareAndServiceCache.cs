using System.Diagnostics.CodeAnalysis;
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Caches SoftwaresAndServicesModel entries looked up by licence number; the model that TryGetValue
/// returns may be null only when the call returns false.
/// </summary>
public interface ISoftwareAndServiceCache
{
    bool IsEmpty();
    bool TryGetValue(int licence, [MaybeNullWhen(false)] out SoftwaresAndServicesModel model);
    bool TryAddValue(SoftwaresAndServicesModel model);
    int AddRange(IEnumerable<SoftwaresAndServicesModel> models);
    void Clear();
}
