/*
 * Treats two handlers as the same when they target the same ExceptionType, which lets Join replace
 * a default handler with a caller's handler for that type.
 */
using System.Collections.Generic;

namespace Discovery.BusinessLogic.Services;

public class ExceptionHandlerEqualityComparer : IEqualityComparer<ExceptionHandler>
{
    public bool Equals(ExceptionHandler x, ExceptionHandler y)
        => x?.ExceptionType == y?.ExceptionType;

    /// <summary>
    /// Hashes by type name only, so same-named types in different namespaces collide and Equals
    /// tells them apart.
    /// </summary>
    public int GetHashCode(ExceptionHandler obj)
        => global::System.HashCode.Combine(obj?.ExceptionType.Name);
}
