using System.Text.Json;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// JSON calls to the web API. The answer carries the status code, the error text of a failed call
/// and, for the generic forms, the deserialized body. Transport failures (no connection, timeout,
/// cancellation) and unreadable bodies throw, so that RunAsync can translate them.
/// </summary>
public interface IHttpService
{
    Task<ResponseMessage<T>> GetAsync<T>(string url, JsonSerializerOptions? options = null, CancellationToken cancellationToken = default);

    Task<ResponseMessage> PostJsonAsync(string url, object? content = null, JsonSerializerOptions? options = null);

    Task<ResponseMessage> PostJsonAsync(string url, object? content, CancellationToken cancellationToken, JsonSerializerOptions? options = null);

    /// <summary>
    /// POST without a body; the options only read the answer.
    /// </summary>
    Task<ResponseMessage<T>> PostJsonAsync<T>(string url, JsonSerializerOptions options);

    Task<ResponseMessage<T>> PostJsonAsync<T>(string url, object? content, JsonSerializerOptions? options = null);

    Task<ResponseMessage<T>> PostJsonAsync<T>(string url, object? content, CancellationToken cancellationToken, JsonSerializerOptions? options = null);

    Task<ResponseMessage> PutJsonAsync(string url, object? content = null, JsonSerializerOptions? options = null);

    Task<ResponseMessage<T>> PutJsonAsync<T>(string url, object? content, JsonSerializerOptions? options = null);

    Task<ResponseMessage> DeleteAsync(string url, object? content = null, JsonSerializerOptions? options = null);

    /// <summary>
    /// DELETE without a body; the options only read the answer.
    /// </summary>
    Task<ResponseMessage<T>> DeleteAsync<T>(string url, JsonSerializerOptions options);

    Task<ResponseMessage<T>> DeleteAsync<T>(string url, object? content, JsonSerializerOptions? options = null);
}
