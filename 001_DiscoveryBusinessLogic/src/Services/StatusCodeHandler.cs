/*
 * Matches a response status code either exactly, when StatusCode is non-zero, or by the ranges of
 * the flags in StatusCodeCategory. A handler can also make RunAsync throw ThrownException after
 * any message has been shown.
 */
using System;

namespace Discovery.BusinessLogic.Services;

public class StatusCodeHandler : OptionHandler
{
    public int StatusCode { get; set; }

    public StatusCodeCategories StatusCodeCategory { get; set; }

    public Exception ThrownException { get; set; }

    public bool IsThrowException => ThrownException is not null;

    public Func<int, bool> IsHandledStatusCode { get; set; }

    public bool CanApply(int statusCode) => IsHandledStatusCode(statusCode); 

    public StatusCodeHandler()
    {
        // The lambda reads StatusCode and StatusCodeCategory when it is called, so values set by
        // an object initializer after this constructor take effect. For example, with
        // Code400|Code500 the codes 404 and 503 match and 302 does not; with StatusCode 0 and no
        // flags, nothing matches.
        IsHandledStatusCode = statusCode =>
        {
            if (StatusCode != default)
            {
                return statusCode == StatusCode;
            }

            bool result = false;
            if (StatusCodeCategory.HasFlag(StatusCodeCategories.Code100))
            {
                result |= statusCode >= 100 && statusCode < 200;
            }
            if (StatusCodeCategory.HasFlag(StatusCodeCategories.Code200))
            {
                result |= statusCode >= 200 && statusCode < 300;
            }
            if (StatusCodeCategory.HasFlag(StatusCodeCategories.Code300))
            {
                result |= statusCode >= 300 && statusCode < 400;
            }
            if (StatusCodeCategory.HasFlag(StatusCodeCategories.Code400))
            {
                result |= statusCode >= 400 && statusCode < 500;
            }
            if (StatusCodeCategory.HasFlag(StatusCodeCategories.Code500))
            {
                // Code500 has no upper bound, so a code such as 600 also matches.
                result |= statusCode >= 500;
            }
            return result;
        };
    }
}
