// Replaces MediaQueriesService of the maker's MVVM library.
using Microsoft.JSInterop;

namespace ZalnoMex.Blazor.MVVM.Services;

/// <summary>
/// Reads the viewport width through the page's JS function <c>registerMediaQueriesListener(dotNetRef)</c>,
/// which returns <c>window.innerWidth</c> and, on every window resize, calls
/// <c>dotNetRef.invokeMethodAsync('OnWidthChanged', window.innerWidth)</c>.
/// The first <see cref="GetMediaQueries"/> registers; in WebAssembly this happens synchronously, so the
/// first render already has the right layout.
/// </summary>
public sealed class MediaQueriesService : IMediaQueriesService, IDisposable
{
    public const string RegisterFunction = "registerMediaQueriesListener";

    private readonly IJSRuntime _jsRuntime;
    private DotNetObjectReference<MediaQueriesService>? _reference;
    private MediaQueries _current = new(0);
    private bool _registered;

    public MediaQueriesService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public event Action<MediaQueries>? MediaQueriesChanged;

    public MediaQueries GetMediaQueries()
    {
        if (!_registered)
        {
            Register();
        }
        return _current;
    }

    /// <summary>Called from JS with the new viewport width.</summary>
    [JSInvokable]
    public void OnWidthChanged(double width)
    {
        var next = new MediaQueries(width);
        var changed = !next.SameLayoutAs(_current);
        _current = next;
        if (changed)
        {
            MediaQueriesChanged?.Invoke(next);
        }
    }

    private void Register()
    {
        _registered = true;
        _reference = DotNetObjectReference.Create(this);
        try
        {
            if (_jsRuntime is IJSInProcessRuntime inProcess)
            {
                _current = new MediaQueries(inProcess.Invoke<double>(RegisterFunction, _reference));
            }
            else
            {
                _ = RegisterAsync();
            }
        }
        catch (Exception e) when (e is JSException or InvalidOperationException)
        {
            // No usable browser (yet): the layout stays desktop until JS reports a width.
        }
    }

    private async Task RegisterAsync()
    {
        try
        {
            OnWidthChanged(await _jsRuntime.InvokeAsync<double>(RegisterFunction, _reference));
        }
        catch (Exception e) when (e is JSException or InvalidOperationException or TaskCanceledException)
        {
        }
    }

    public void Dispose()
    {
        _reference?.Dispose();
    }
}
