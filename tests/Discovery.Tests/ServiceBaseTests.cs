using System.Net;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Privivan.Common;
using Xunit;

namespace Discovery.Tests;

/// <summary>The rules RunAsync applies to every service call: null answers, status and exception handlers.</summary>
public class ServiceBaseTests
{
    /// <summary>RunAsync is protected: this subclass only exposes it, as a real service calls it.</summary>
    private sealed class ProbeService(ILoggerService logger, IErrorsService errors) : DiscoveryServiceBase(logger, errors)
    {
        public Task<ResponseMessage> Run(Func<Task<ResponseMessage>> call, DiscoveryServiceBaseOptions? options = null) => RunAsync(call, options!);
        public Task<ResponseMessage<T>> Run<T>(Func<Task<ResponseMessage<T>>> call, DiscoveryServiceBaseOptions? options = null) => RunAsync(call, options!);
    }

    private readonly List<IErrorReturn> _raised = new();
    private readonly ProbeService _service;

    public ServiceBaseTests()
    {
        var errors = new ErrorsService();
        errors.ErrorHappened += e => { _raised.Add(e); return Task.CompletedTask; };
        _service = new ProbeService(new LoggerService(NullLoggerFactory.Instance), errors);
    }

    private static string T(string key) => StringLocalizerProvider.GetTranslation(key, DiscoveryServiceBase.ErrorsResourcesQualifiedName);

    private static Func<Task<ResponseMessage>> Answer(HttpStatusCode code) => () => Task.FromResult(new ResponseMessage { StatusCode = code });

    private static Func<Task<ResponseMessage>> Throw(Exception e) => () => Task.FromException<ResponseMessage>(e);

    [Fact]
    public async Task Null_response_becomes_500_and_raises_the_generic_error_unless_told_not_to()
    {
        var result = await _service.Run(() => Task.FromResult<ResponseMessage>(null!));
        Assert.Equal(HttpStatusCode.InternalServerError, result.StatusCode);
        var error = Assert.Single(_raised);
        Assert.True(error.HasErrors);
        Assert.Equal(T("UndefinedErrorTitle"), Assert.IsType<ErrorReturn>(error).ErrorTitle);
        Assert.Equal(T("UndefinedError"), error.ErrorMessage);

        _raised.Clear();
        var silent = new DiscoveryServiceBaseOptions(Array.Empty<StatusCodeHandler>()) { RaiseErrorOnNullResult = false };
        var typed = await _service.Run(() => Task.FromResult<ResponseMessage<string>>(null!), silent);
        Assert.Equal(HttpStatusCode.InternalServerError, typed.StatusCode);
        Assert.Null(typed.Content);
        Assert.Empty(_raised);
    }

    [Fact]
    public async Task Status_handler_raises_its_message_or_not_and_can_throw_its_exception()
    {
        // Success passes untouched; an error code keeps its answer but raises the generic message.
        var ok = new ResponseMessage<int> { StatusCode = HttpStatusCode.OK, Content = 7 };
        Assert.Same(ok, await _service.Run(() => Task.FromResult(ok)));
        Assert.Empty(_raised);

        Assert.Equal(HttpStatusCode.NotFound, (await _service.Run(Answer(HttpStatusCode.NotFound))).StatusCode);
        Assert.Equal(T("UndefinedError"), Assert.Single(_raised).ErrorMessage);

        // A caller handler for the code replaces the default one: here it stays silent.
        _raised.Clear();
        var quiet = new DiscoveryServiceBaseOptions(new StatusCodeHandler { StatusCode = 404, RaiseErrorMessage = false });
        Assert.Equal(HttpStatusCode.NotFound, (await _service.Run(Answer(HttpStatusCode.NotFound), quiet)).StatusCode);
        Assert.Empty(_raised);

        // A throwing handler raises its message, then its exception passes through the exception handlers untouched.
        var thrown = new UnauthorizedAccessException("denied");
        var throwing = new DiscoveryServiceBaseOptions(new StatusCodeHandler
        {
            StatusCode = 401,
            ThrownException = thrown,
            ErrorTitleResourceKey = "T401",
            ErrorMessageResourceKey = "M401"
        });
        var caught = await Assert.ThrowsAsync<UnauthorizedAccessException>(() => _service.Run(Answer(HttpStatusCode.Unauthorized), throwing));
        Assert.Same(thrown, caught);
        Assert.Equal(T("M401"), Assert.Single(_raised).ErrorMessage);
    }

    [Fact]
    public async Task Exact_code_is_picked_before_a_category_and_only_one_message_is_raised()
    {
        Assert.NotEqual(T("ServiceUnavailable"), T("UndefinedError"));

        // Default 503 handler wins over the default 4xx/5xx category.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await _service.Run(Answer(HttpStatusCode.ServiceUnavailable))).StatusCode);
        Assert.Equal(T("ServiceUnavailable"), Assert.Single(_raised).ErrorMessage);

        // A caller's narrower 5xx category beats the default 4xx/5xx one, but not the exact 503.
        var options = new DiscoveryServiceBaseOptions(new StatusCodeHandler { StatusCodeCategory = StatusCodeCategories.Code500, ErrorMessageResourceKey = "Server5xx" });
        _raised.Clear();
        await _service.Run(Answer(HttpStatusCode.BadGateway), options);
        Assert.Equal(T("Server5xx"), Assert.Single(_raised).ErrorMessage);

        _raised.Clear();
        await _service.Run(Answer(HttpStatusCode.ServiceUnavailable), options);
        Assert.Equal(T("ServiceUnavailable"), Assert.Single(_raised).ErrorMessage);

        _raised.Clear();
        await _service.Run(Answer(HttpStatusCode.BadRequest), options);
        Assert.Equal(T("UndefinedError"), Assert.Single(_raised).ErrorMessage);
    }

    [Fact]
    public async Task Exception_handlers_translate_most_derived_first_or_rethrow()
    {
        // Defaults: transport failure is 503 with its own message, anything else 500 with the generic one.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await _service.Run(Throw(new HttpRequestException("down")))).StatusCode);
        Assert.Equal(T("ServiceUnavailable"), Assert.Single(_raised).ErrorMessage);

        _raised.Clear();
        var typed = await _service.Run(() => Task.FromException<ResponseMessage<string>>(new TimeoutException()));
        Assert.Equal(HttpStatusCode.InternalServerError, typed.StatusCode);
        Assert.Equal(T("UndefinedError"), Assert.Single(_raised).ErrorMessage);

        // A caller handler for a base type applies to derived exceptions, before the Exception catch-all.
        var options = new DiscoveryServiceBaseOptions(
            new ExceptionHandler { ExceptionType = typeof(ArgumentException), TranslatedStatusCode = 409, RaiseErrorMessage = false },
            new ExceptionHandler { ExceptionType = typeof(InvalidOperationException), Rethrow = true, ErrorMessageResourceKey = "Invalid" });
        _raised.Clear();
        Assert.Equal(HttpStatusCode.Conflict, (await _service.Run(Throw(new ArgumentNullException("x")), options)).StatusCode);
        Assert.Empty(_raised);

        // A handler without a translated code rethrows after raising its message.
        var invalid = new InvalidOperationException();
        Assert.Same(invalid, await Assert.ThrowsAsync<InvalidOperationException>(() => _service.Run(Throw(invalid), options)));
        Assert.Equal(T("Invalid"), Assert.Single(_raised).ErrorMessage);
    }
}
