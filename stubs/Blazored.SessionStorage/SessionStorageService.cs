// Replaces SessionStorageService of the public Blazored.SessionStorage package.
using System.Text.Json;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

/// <summary><see cref="ISessionStorageService"/> over window.sessionStorage through IJSRuntime.</summary>
public class SessionStorageService : ISessionStorageService
{
    private readonly IJSRuntime _jsRuntime;

    public SessionStorageService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));

        var json = await _jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", cancellationToken, key);
        if (string.IsNullOrEmpty(json))
        {
            return default;
        }

        try
        {
            return JsonSerializer.Deserialize<T>(json);
        }
        catch (JsonException) when (typeof(T) == typeof(string))
        {
            // A plain string written by other code (not JSON-quoted) is returned as it stands.
            return (T)(object)json;
        }
    }

    /// <summary>
    /// Unlike Blazored.SessionStorage, which raises its Changing event (cancellable) and Changed
    /// event around a write, this stub writes at once and raises neither.
    /// </summary>
    public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));

        return _jsRuntime.InvokeVoidAsync("sessionStorage.setItem", cancellationToken, key, JsonSerializer.Serialize(data));
    }

    public ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));

        return _jsRuntime.InvokeVoidAsync("sessionStorage.removeItem", cancellationToken, key);
    }
}
