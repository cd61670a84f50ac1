/*
 * Wraps service calls in shared error handling for derived services. PrepareAsync runs synchronous
 * checks and turns any exception into a generic user-facing error plus a critical log entry.
 * RunAsync awaits an HTTP call and reacts to its status code or exception through ordered handler
 * lists. CreateOptions layers per-call options over the static defaults, so a call keeps each
 * default unless it supplies a handler with the same key. Every user-facing error goes through
 * LaunchError, which localizes resource keys from the Errors resource and passes the result to the
 * IErrorsService instance.
 */
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services.Logs;
using Privivan.Common;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public abstract class DiscoveryServiceBase
{
    public const string ErrorsResourcesQualifiedName = "Errors.Errors";

    protected DiscoveryServiceBase(ILoggerService loggerService, IErrorsService errorsService)
    {
        LoggerService = loggerService;
        ErrorsService = errorsService;
    }

    protected ILoggerService LoggerService { get; }
    protected IErrorsService ErrorsService { get; }

    /// <summary>
    /// Returns false instead of propagating when the action throws, so callers can use it as a
    /// guard and return their own empty result; CallerMemberName fills in the caller's name for the
    /// log.
    /// </summary>
    protected async Task<bool> PrepareAsync(Action action, [CallerMemberName] string callerMethodName = "")
    {
        try
        {
            action.Invoke();
            return true;
        }
        catch (Exception e)
        {
            // Logs
			await LaunchError("UndefinedErrorTitle", "UndefinedError");
            // In this path the user only ever sees the generic error, while the exception detail
            // goes to the log together with the caller and concrete type names.
            await LoggerService.LogAsync(LogLevel.Critical, e, string.Format(LogMessages.ServiceMethodCritical, callerMethodName, GetType().Name));
            return false;
        }
    }

    /// <summary>
    /// Returns the response itself, a response carrying a translated status code, or a bare 500
    /// response; an exception leaves only when a handler throws or rethrows. Each handler list is
    /// tried in array order and only the first match acts.
    /// </summary>
    protected async Task<ResponseMessage> RunAsync(
        Func<Task<ResponseMessage>> func,
        DiscoveryServiceBaseOptions options = null)
    {
        bool statusCodeHasThrowException = false;
        // Resolved per call; when options is null this is the shared static default instance
        // itself.
        DiscoveryServiceBaseOptions innerOptions = CreateOptions(options);

        try
        {
            ResponseMessage response = await func.Invoke();

            // A null response is reported as a 500 so callers can read StatusCode without a null
            // check; RaiseErrorOnNullResult only decides whether the user also sees the generic
            // error.
            if (response is null)
            {
                if (innerOptions.RaiseErrorOnNullResult)
                {
                    await LaunchError("UndefinedErrorTitle", "UndefinedError");
                }
				
				return new ResponseMessage { StatusCode = HttpStatusCode.InternalServerError };
            }

            // With the default handlers in comparer order, a 503 response shows the
            // service-unavailable message, any other 4xx or 5xx shows the generic error, and 2xx
            // or 3xx matches nothing; the response is returned unchanged in each of these cases.
            foreach (StatusCodeHandler statusCodeHandler in innerOptions.StatusCodeHandlers)
            {
                if (statusCodeHandler.CanApply((int)response.StatusCode))
                {
                    if (statusCodeHandler.RaiseErrorMessage)
                    {
                        await LaunchError(statusCodeHandler.ErrorTitleResourceKey, statusCodeHandler.ErrorMessageResourceKey, statusCodeHandler.ErrorMessageResourceParams);
                    }

                    if (statusCodeHandler.IsThrowException)
                    {
                        // The flag lets the catch block below recognize this deliberate throw and
                        // rethrow it untouched instead of passing it through the exception
                        // handlers.
                        statusCodeHasThrowException = true;
                        throw statusCodeHandler.ThrownException;
                    }
                    else
                    {
                        // Stopping at the first match keeps a broader category handler further
                        // down from raising a second message for the same response.
                        break;
                    }
                }
            }

            return response;
        }
        catch (Exception ex)
        {
            if (statusCodeHasThrowException)
            {
                throw;
            }

            // With the default handlers, an HttpRequestException becomes a 503 response with the
            // service-unavailable message, and any other exception becomes a 500 response with the
            // generic error.
            foreach (ExceptionHandler exceptionHandler in innerOptions.ExceptionHandlers)
            {
                if (exceptionHandler.CanApply(ex))
                {
                    if (exceptionHandler.RaiseErrorMessage)
                    {
                        await LaunchError(exceptionHandler.ErrorTitleResourceKey, exceptionHandler.ErrorMessageResourceKey, exceptionHandler.ErrorMessageResourceParams);
                    }

                    // Translation is checked before Rethrow, so a handler with a non-zero
                    // TranslatedStatusCode returns a response even when Rethrow is also set.
                    if (exceptionHandler.IsTranlateToStatusCode)
                    {
                        return new ResponseMessage { StatusCode = (HttpStatusCode)exceptionHandler.TranslatedStatusCode };
                    }

                    if (exceptionHandler.Rethrow)
                    {
                        throw;
                    }

                    break;
                }
            }

            // Reached when no handler matches, or when the matching one neither translates nor
            // rethrows.
            return new ResponseMessage { StatusCode = HttpStatusCode.InternalServerError };
        }
    }

    /// <summary>
    /// Same flow as the non-generic RunAsync, for responses that carry typed Content; the fallback
    /// responses created here leave Content unset.
    /// </summary>
    protected async Task<ResponseMessage<T>> RunAsync<T>(
        Func<Task<ResponseMessage<T>>> func,
        DiscoveryServiceBaseOptions options = null)
    {
        bool statusCodeHasThrowException = false;
        DiscoveryServiceBaseOptions innerOptions = CreateOptions(options);

        try
        {
            ResponseMessage<T> response = await func.Invoke();

            if (response is null)
            {
                if (innerOptions.RaiseErrorOnNullResult)
                {
                    await LaunchError("UndefinedErrorTitle", "UndefinedError");
                }

				return new ResponseMessage<T> { StatusCode = HttpStatusCode.InternalServerError };
            }

            foreach (StatusCodeHandler statusCodeHandler in innerOptions.StatusCodeHandlers)
            {
                if (statusCodeHandler.CanApply((int)response.StatusCode))
                {
                    if (statusCodeHandler.RaiseErrorMessage)
                    {
                        await LaunchError(statusCodeHandler.ErrorTitleResourceKey, statusCodeHandler.ErrorMessageResourceKey, statusCodeHandler.ErrorMessageResourceParams);
                    }

                    if (statusCodeHandler.IsThrowException)
                    {
                        statusCodeHasThrowException = true;
                        throw statusCodeHandler.ThrownException;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return response;
        }
        catch (Exception ex)
        {
            if (statusCodeHasThrowException)
            {
                throw;
            }

            foreach (ExceptionHandler exceptionHandler in innerOptions.ExceptionHandlers)
            {
                if (exceptionHandler.CanApply(ex))
                {
                    if (exceptionHandler.RaiseErrorMessage)
                    {
                        await LaunchError(exceptionHandler.ErrorTitleResourceKey, exceptionHandler.ErrorMessageResourceKey, exceptionHandler.ErrorMessageResourceParams);
                    }

                    if (exceptionHandler.IsTranlateToStatusCode)
                    {
                        return new ResponseMessage<T> { StatusCode = (HttpStatusCode)exceptionHandler.TranslatedStatusCode };
                    }

                    if (exceptionHandler.Rethrow)
                    {
                        throw;
                    }

                    break;
                }
            }

            return new ResponseMessage<T> { StatusCode = HttpStatusCode.InternalServerError };
        }
    }

    /// <summary>
    /// Default handlers that every RunAsync call starts from. Neither default exception handler
    /// sets Rethrow and neither status code handler sets ThrownException, so the defaults alone
    /// never rethrow.
    /// </summary>
    private static readonly DiscoveryServiceBaseOptions _baseOptions = new(
        exceptionHandlers:
            new[]
            {
                new ExceptionHandler
                {
                    // Matches any exception through IsAssignableFrom and keeps the default error
                    // keys from OptionHandler, so the user sees the generic error.
                    ExceptionType = typeof(Exception),
                    TranslatedStatusCode = 500
                },

                new ExceptionHandler
                {
                    ExceptionType = typeof(HttpRequestException),
                    TranslatedStatusCode = 503,
					ErrorTitleResourceKey = "ServiceUnavailableTitle",
					ErrorMessageResourceKey = "ServiceUnavailable",
                },
            },
        statusCodeHandlers:
            new[]
            {
                new StatusCodeHandler
                {
                    // Sets no StatusCode, so it matches by category: any code from 400 upward,
                    // raising the generic error from the OptionHandler defaults.
                    StatusCodeCategory = StatusCodeCategories.Code400 | StatusCodeCategories.Code500
                },

                new StatusCodeHandler
                {
                    StatusCode = 503,
                    ErrorTitleResourceKey = "ServiceUnavailableTitle",
                    ErrorMessageResourceKey = "ServiceUnavailable"
                }

            });

	private static DiscoveryServiceBaseOptions CreateOptions(DiscoveryServiceBaseOptions options)
	{
		// Join returns a new instance, so caller options never modify the shared defaults; a
		// caller handler with the same key as a default replaces it.
		DiscoveryServiceBaseOptions result = options is null ? _baseOptions : _baseOptions.Join(options);

		if (options is not null) 
		{ 
			// Join builds its result with RaiseErrorOnNullResult at its default of true, so the
			// caller's setting is copied across here.
			result.RaiseErrorOnNullResult = options.RaiseErrorOnNullResult; 
		}

		return result;
    }

    /// <summary>
    /// Looks up both keys in the Errors resource, fills the message placeholders from
    /// messageResourceParams with string.Format, and reports the result through ErrorsService;
    /// string.Format throws if the translated message has more placeholders than there are
    /// parameters.
    /// </summary>
    private async Task LaunchError(string titleResourceKey, string messageResourceKey, params string[] messageResourceParams)
    {
        string title = StringLocalizerProvider.GetTranslation(titleResourceKey, ErrorsResourcesQualifiedName);
        string message = string.Format(StringLocalizerProvider.GetTranslation(messageResourceKey, ErrorsResourcesQualifiedName), messageResourceParams);

        await ErrorsService.OnViewModelError(new ErrorReturn { ErrorTitle = title, ErrorMessage = message, HasErrors = true });
    }
}
