namespace Discovery.Client.Helpers;

/// <summary>
/// Base to handle error of a download.
/// </summary>
public abstract class BaseErrorDownloadFileParameters : IDownloadFileParameters
{
    public string DownloadFileUrl { get; }

    private readonly Func<IDownloadFileParameters, Task> _callback;
    private readonly List<DownloadErrorDelegate> _errorDelegates = new();

    protected BaseErrorDownloadFileParameters(string downloadFileUrl, Func<IDownloadFileParameters, Task> callback)
    {
        DownloadFileUrl = downloadFileUrl;
        _callback = callback;
    }

    /// <summary>
    /// The setup callback runs first, and it usually ends the download; the bound error delegates
    /// then run at the same time.
    /// </summary>
    public async Task InvokeAsync(params object[] args)
    {
        await _callback(this);

        if (_errorDelegates.Count > 0)
        {
            var tasks = new Task[_errorDelegates.Count];

            for (int i = 0; i < _errorDelegates.Count; i++)
            {
                tasks[i] = _errorDelegates[i]();
            }

            await Task.WhenAll(tasks);
        }
    }

    public void BindErrorEvent(DownloadErrorDelegate @delegate)
    {
        _errorDelegates.Add(@delegate);
    }

    public void UnbindErrorEvent(DownloadErrorDelegate @delegate)
    {
        _errorDelegates.Remove(@delegate);
    }
}

public sealed class JwtTokenErrorDownloadFileParameters : BaseErrorDownloadFileParameters
{
    public JwtTokenErrorDownloadFileParameters(string downloadFileUrl, Func<IDownloadFileParameters, Task> callback)
        : base(downloadFileUrl, callback) { }
}

public sealed class ErrorDownloadFileParameters : BaseErrorDownloadFileParameters
{
    public ErrorDownloadFileParameters(string downloadFileUrl, Func<IDownloadFileParameters, Task> callback)
        : base(downloadFileUrl, callback) { }
}

public sealed class AbortDownloadFileParameters : BaseErrorDownloadFileParameters
{
    public AbortDownloadFileParameters(string downloadFileUrl, Func<IDownloadFileParameters, Task> callback)
        : base(downloadFileUrl, callback) { }
}

public sealed class TimeoutDownloadFileParameters : BaseErrorDownloadFileParameters
{
    public TimeoutDownloadFileParameters(string downloadFileUrl, Func<IDownloadFileParameters, Task> callback)
        : base(downloadFileUrl, callback) { }
}

/// <summary>
/// Despite the base class, this also carries the success callback for code 200.
/// </summary>
public sealed class StatusCodeDownloadFileParameters : BaseErrorDownloadFileParameters
{
    /// <summary>
    /// The error code used to match what is not handled.
    /// </summary>
    public const int DefaultErrorStatusCode = 999;

    /// <summary>
    /// The status code associated to the event.
    /// </summary>
    public int StatusCode { get; }

    public StatusCodeDownloadFileParameters(string downloadFileUrl, int statusCode, Func<IDownloadFileParameters, Task> callback) : base(downloadFileUrl, callback)
    {
        StatusCode = statusCode;
    }

    /// <summary>
    /// Determines whether the given status code matches the status code given to the constructor.
    /// </summary>
    /// <param name="statusCode">Status code to match with the one given in the constructor.</param>
    /// <returns>True if the status code matches, false otherwise.</returns>
    public bool IsStatusCode(int statusCode)
    {
        if (statusCode == StatusCode)
        {
            return true;
        }

        // Also matches on the hundreds digit: a parameter built with 4 matches 404 and 499, not
        // 504. A parameter built with 0 (network failure) matches no answered request.
        if (statusCode / 100 == StatusCode)
        {
            return true;
        }

        // The 999 catch-all matches any code of 400 or more that no earlier parameter in the array
        // matched.
        return StatusCode == DefaultErrorStatusCode && statusCode >= 400;
    }
}

public sealed class ProgressDownloadFileParameters : IDownloadFileParameters
{
    public string DownloadFileUrl { get; }

    /// <summary>
    /// Total bytes count.
    /// </summary>
    public ulong TotalSize { get; }

    private readonly Func<ProgressDownloadFileParameters, ulong, ulong, Task>? _callback;
    private readonly List<DownloadProgressDelegate> _delegates = new();

    public ProgressDownloadFileParameters(
            string downloadFileUrl,
            Func<ProgressDownloadFileParameters, ulong, ulong, Task>? callback)
    {
        DownloadFileUrl = downloadFileUrl;
        _callback = callback;
    }

    public ProgressDownloadFileParameters(
        string downloadFileUrl,
        ulong totalSize,
        Func<ProgressDownloadFileParameters, ulong, ulong, Task>? callback
    ) : this(downloadFileUrl, callback)
    {
        TotalSize = totalSize;
    }

    public async Task InvokeAsync(params object[] args)
    {
        // JavaScript passes exactly two ulong values: loaded bytes, then total bytes.
        if (args.Length != 2 || !args.All(arg => arg is ulong))
        {
            throw new InvalidOperationException(
                $"{nameof(ProgressDownloadFileParameters)}.{nameof(InvokeAsync)} " +
                $"must be called with two argument of type {typeof(ulong)} " +
                $"([0] = loaded bytes, [1] = total bytes)."
            );
        }

        ulong currentBytes = (ulong)args[0];
        // A configured size of 0 means unknown, so the total reported by the request is used; a
        // nonzero configured size always wins.
        ulong totalBytes = TotalSize == 0 ? (ulong)args[1] : TotalSize;
        
        if (_callback is not null)
        {
            await _callback(this, currentBytes, totalBytes);
        }

        if (_delegates.Count > 0)
        {
            var tasks = new Task[_delegates.Count];

            for (int i = 0; i < _delegates.Count; i++)
            {
                tasks[i] = _delegates[i](currentBytes, totalBytes);
            }

            await Task.WhenAll(tasks);
        }
    }

    /// <summary>
    /// Binds a callback to the progress event.
    /// </summary>
    /// <param name="delegate">Callback to execute when the download progress increases.</param>
    public void BindProgressEvent(DownloadProgressDelegate @delegate)
    {
        _delegates.Add(@delegate);
    }

    public void UnbindProgressEvent(DownloadProgressDelegate @delegate)
    {
        _delegates.Remove(@delegate);
    }
}
