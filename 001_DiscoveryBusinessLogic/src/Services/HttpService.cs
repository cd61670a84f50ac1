/*
 * Sends HTTP requests through the injected client: every public call funnels into one of two
 * private senders. The plain sender returns only the status and error text, and the generic one
 * also reads a typed body on success. Both build the request with CreateRequest, dispose the
 * response when done, and do not throw for a non-success status; failures come back in
 * ErrorMessage. Each overload decides through the hasBody flag, not the content's nullness,
 * whether a body is sent.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// IHttpService over the registered HttpClient (base address and bearer handler come with it).
/// Bodies are written and read with System.Text.Json; without options the web defaults apply
/// (camelCase names, case-insensitive reading).
/// </summary>
public class HttpService : IHttpService
{
    private readonly HttpClient _httpClient;

    public HttpService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public Task<ResponseMessage<T>> GetAsync<T>(string url, JsonSerializerOptions? options = null, CancellationToken cancellationToken = default)
        => SendAsync<T>(HttpMethod.Get, url, null, false, options, cancellationToken);

    public Task<ResponseMessage> PostJsonAsync(string url, object? content = null, JsonSerializerOptions? options = null)
        => SendAsync(HttpMethod.Post, url, content, options, default);

    public Task<ResponseMessage> PostJsonAsync(string url, object? content, CancellationToken cancellationToken, JsonSerializerOptions? options = null)
        => SendAsync(HttpMethod.Post, url, content, options, cancellationToken);

    /// <summary>
    /// Sends no request body; the options apply only to reading the answer.
    /// </summary>
    public Task<ResponseMessage<T>> PostJsonAsync<T>(string url, JsonSerializerOptions options)
        => SendAsync<T>(HttpMethod.Post, url, null, false, options, default);

    /// <summary>
    /// Always sends a body, so a null content is posted as JSON null, whereas the non-generic
    /// PostJsonAsync sends nothing for null.
    /// </summary>
    public Task<ResponseMessage<T>> PostJsonAsync<T>(string url, object? content, JsonSerializerOptions? options = null)
        => SendAsync<T>(HttpMethod.Post, url, content, true, options, default);

    public Task<ResponseMessage<T>> PostJsonAsync<T>(string url, object? content, CancellationToken cancellationToken, JsonSerializerOptions? options = null)
        => SendAsync<T>(HttpMethod.Post, url, content, true, options, cancellationToken);

    public Task<ResponseMessage> PutJsonAsync(string url, object? content = null, JsonSerializerOptions? options = null)
        => SendAsync(HttpMethod.Put, url, content, options, default);

    public Task<ResponseMessage<T>> PutJsonAsync<T>(string url, object? content, JsonSerializerOptions? options = null)
        => SendAsync<T>(HttpMethod.Put, url, content, true, options, default);

    public Task<ResponseMessage> DeleteAsync(string url, object? content = null, JsonSerializerOptions? options = null)
        => SendAsync(HttpMethod.Delete, url, content, options, default);

    /// <summary>
    /// No request body; the options are used only for the response.
    /// </summary>
    public Task<ResponseMessage<T>> DeleteAsync<T>(string url, JsonSerializerOptions options)
        => SendAsync<T>(HttpMethod.Delete, url, null, false, options, default);

    public Task<ResponseMessage<T>> DeleteAsync<T>(string url, object? content, JsonSerializerOptions? options = null)
        => SendAsync<T>(HttpMethod.Delete, url, content, true, options, default);

    /// <summary>
    /// Sends a body only when content is non-null, unlike the generic overloads that pass hasBody
    /// explicitly. The response is disposed before returning.
    /// </summary>
    private async Task<ResponseMessage> SendAsync(HttpMethod method, string url, object? content, JsonSerializerOptions? options, CancellationToken cancellationToken)
    {
        using var response = await _httpClient.SendAsync(CreateRequest(method, url, content, content is not null, options), cancellationToken);

        return new ResponseMessage
        {
            StatusCode = response.StatusCode,
            ErrorMessage = response.IsSuccessStatusCode ? null : await ReadErrorAsync(response, cancellationToken)
        };
    }

    /// <summary>
    /// On failure Content is left at its default, so it holds a value only when the status is a
    /// success.
    /// </summary>
    private async Task<ResponseMessage<T>> SendAsync<T>(HttpMethod method, string url, object? content, bool hasBody, JsonSerializerOptions? options, CancellationToken cancellationToken)
    {
        using var response = await _httpClient.SendAsync(CreateRequest(method, url, content, hasBody, options), cancellationToken);

        var result = new ResponseMessage<T> { StatusCode = response.StatusCode };

        if (!response.IsSuccessStatusCode)
        {
            result.ErrorMessage = await ReadErrorAsync(response, cancellationToken);
            return result;
        }

        result.Content = await ReadContentAsync<T>(response, options, cancellationToken);
        return result;
    }

    private static HttpRequestMessage CreateRequest(HttpMethod method, string url, object? content, bool hasBody, JsonSerializerOptions? options)
    {
        var request = new HttpRequestMessage(method, url);

        // A body given as null is still sent, as the JSON literal null.
        if (hasBody)
        {
            // The runtime type drives serialisation, so a derived object's own properties are
            // written, not only the declared type's; null falls back to object.
            request.Content = JsonContent.Create(content, content?.GetType() ?? typeof(object), options: options ?? JsonSerializerOptions.Web);
        }

        return request;
    }

    private static async Task<T> ReadContentAsync<T>(HttpResponseMessage response, JsonSerializerOptions? options, CancellationToken cancellationToken)
    {
        // A 204 gives default(T): null for reference types, zero or false for value types.
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return default!;
        }

        var text = await response.Content.ReadAsStringAsync(cancellationToken);

        // An empty body is treated like 204 instead of failing to deserialise.
        if (string.IsNullOrEmpty(text))
        {
            return default!;
        }

        // A plain-text answer is taken as is when a string is expected.
        if (typeof(T) == typeof(string) && response.Content.Headers.ContentType?.MediaType?.Contains("json", StringComparison.OrdinalIgnoreCase) != true)
        {
            // Example: a text/plain body hello gives hello; with a JSON media type the text goes
            // through the deserialiser instead, so a quoted "hello" loses its quotes.
            return (T)(object)text;
        }

        // Malformed JSON throws JsonException out to the caller; a JSON null gives null despite
        // the operator.
        return JsonSerializer.Deserialize<T>(text, options ?? JsonSerializerOptions.Web)!;
    }

    /// <summary>
    /// Falls back to the reason phrase, such as "Not Found", when the body is empty or blank.
    /// </summary>
    private static async Task<string?> ReadErrorAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        var text = await response.Content.ReadAsStringAsync(cancellationToken);

        if (string.IsNullOrWhiteSpace(text))
        {
            return response.ReasonPhrase;
        }

        // A message sent as a JSON string is unquoted; any other body is returned as it came.
        if (text.TrimStart().StartsWith('"'))
        {
            try
            {
                // Example: the body "Invalid code" with its quotes returns Invalid code without
                // them; a leading quote that is not valid JSON falls through to the raw text.
                return JsonSerializer.Deserialize<string>(text) ?? text;
            }
            catch (JsonException)
            {
            }
        }

        return text;
    }
}
