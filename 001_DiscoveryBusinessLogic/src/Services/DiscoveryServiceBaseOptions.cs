/*
 * Holds the two handler lists and the null-result flag that RunAsync consults. Each constructor
 * stores a list as an array passed through SortReturn with the matching comparer, or as an empty
 * array when the list is null. RunAsync's first match therefore depends on the comparer order.
 * Join layers one set of options over another.
 */
using Discovery.BusinessLogic.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Discovery.BusinessLogic.Services;

public class DiscoveryServiceBaseOptions
{
    public DiscoveryServiceBaseOptions(params ExceptionHandler[] exceptionHandlers)
    {
        ExceptionHandlers = GetExceptionHandlersArray(exceptionHandlers);
        StatusCodeHandlers = Array.Empty<StatusCodeHandler>();
    }

    public DiscoveryServiceBaseOptions(IEnumerable<ExceptionHandler> exceptionHandlers)
    {
        ExceptionHandlers = GetExceptionHandlersArray(exceptionHandlers);
        StatusCodeHandlers = Array.Empty<StatusCodeHandler>();
    }

    public DiscoveryServiceBaseOptions(params StatusCodeHandler[] statusCodeHandlers)
    {
        ExceptionHandlers = Array.Empty<ExceptionHandler>();
        StatusCodeHandlers = GetStatusCodeHandlersArray(statusCodeHandlers);
    }

    public DiscoveryServiceBaseOptions(IEnumerable<StatusCodeHandler> statusCodeHandlers)
    {
        ExceptionHandlers = Array.Empty<ExceptionHandler>();
        StatusCodeHandlers = GetStatusCodeHandlersArray(statusCodeHandlers);
    }

    public DiscoveryServiceBaseOptions(IEnumerable<ExceptionHandler> exceptionHandlers, params StatusCodeHandler[] statusCodeHandlers)
    {
        ExceptionHandlers = GetExceptionHandlersArray(exceptionHandlers);
        StatusCodeHandlers = GetStatusCodeHandlersArray(statusCodeHandlers);
    }

    public DiscoveryServiceBaseOptions(IEnumerable<ExceptionHandler> exceptionHandlers, IEnumerable<StatusCodeHandler> statusCodeHandlers)
    {
        ExceptionHandlers = GetExceptionHandlersArray(exceptionHandlers);
        StatusCodeHandlers = GetStatusCodeHandlersArray(statusCodeHandlers);
    }

    public ExceptionHandler[] ExceptionHandlers { get; }

    public StatusCodeHandler[] StatusCodeHandlers { get; }

    /// <summary>
    /// Join does not carry this over, so CreateOptions copies it explicitly.
    /// </summary>
    public bool RaiseErrorOnNullResult { get; set; } = true;

    /// <summary>
    /// Keeps this instance's handlers that have no equal in other, according to the equality
    /// comparers, then appends all of other's handlers, and the constructor re-orders the result.
    /// For example, the defaults {503, 4xx|5xx} joined with {400, 409} give all four handlers.
    /// </summary>
    public DiscoveryServiceBaseOptions Join(DiscoveryServiceBaseOptions other)
        => new(ExceptionHandlers.Except(other.ExceptionHandlers, new ExceptionHandlerEqualityComparer()).Concat(other.ExceptionHandlers),
               StatusCodeHandlers.Except(other.StatusCodeHandlers, new StatusCodeHandlerEqualityComparer()).Concat(other.StatusCodeHandlers));

    /// <summary>
    /// The comparers throw InvalidOperationException when they compare two handlers with the same
    /// key, so duplicates in one list can make construction fail.
    /// </summary>
    private static ExceptionHandler[] GetExceptionHandlersArray(IEnumerable<ExceptionHandler> exceptionHandlers)
    {
        ExceptionHandler[] temp = exceptionHandlers?.ToList().SortReturn(new ExceptionHandlerComparer()).ToArray();

        return temp ?? Array.Empty<ExceptionHandler>();
    }

    private static StatusCodeHandler[] GetStatusCodeHandlersArray(IEnumerable<StatusCodeHandler> statusCodeHandlers)
    {
        StatusCodeHandler[] temp = statusCodeHandlers?.ToList().SortReturn(new StatusCodeHandlerComparer()).ToArray();

        return temp ?? Array.Empty<StatusCodeHandler>();
    }
}
