// Replaces ISessionStorageService of the public Blazored.SessionStorage package.
namespace Blazored.SessionStorage;

/// <summary>Reads and writes the browser's sessionStorage; values are stored as JSON.</summary>
public interface ISessionStorageService
{
    ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default);

    ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default);

    ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default);
}
