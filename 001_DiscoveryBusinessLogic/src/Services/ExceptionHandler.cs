/*
 * Describes how RunAsync reacts to an exception: CanApply matches the exact ExceptionType or any
 * subclass of it, a non-zero TranslatedStatusCode turns the exception into a response with that
 * code, and Rethrow lets it propagate.
 */
using System;

namespace Discovery.BusinessLogic.Services;

public class ExceptionHandler : OptionHandler
{
    public bool Rethrow { get; set; }

    public Type ExceptionType { get; set; }

    public int TranslatedStatusCode { get; set; }

    /// <summary>
    /// Zero means no translation, so a TranslatedStatusCode of 0 can never be produced.
    /// </summary>
    public bool IsTranlateToStatusCode => TranslatedStatusCode != default;

    public bool CanApply(Exception exception)
    {
        if (exception is null)
        {
            throw new ArgumentNullException(nameof(exception));
        }

        Type exceptionType = exception.GetType();
        return exceptionType == ExceptionType || ExceptionType.IsAssignableFrom(exceptionType);
    }
}
