/*
 * Decides which default status code handler a caller's handler replaces in Join: two handlers that
 * both set codes compare by code, otherwise by category, so a caller's 503 handler replaces the
 * default 503 handler.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services;

public class StatusCodeHandlerEqualityComparer : IEqualityComparer<StatusCodeHandler>
{
    public bool Equals(StatusCodeHandler x, StatusCodeHandler y)
    {
        if (x.StatusCode != default && y.StatusCode != default)
        {
            return x.StatusCode == y.StatusCode;
        }
        
        return x.StatusCodeCategory == y.StatusCodeCategory;
    }

    public int GetHashCode([DisallowNull] StatusCodeHandler obj)
        => global::System.HashCode.Combine(obj.StatusCode, obj.StatusCodeCategory);
}
