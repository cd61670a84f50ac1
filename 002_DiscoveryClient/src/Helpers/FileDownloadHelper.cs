using System.Diagnostics.CodeAnalysis;
using Discovery.BusinessLogic.Options;
using Microsoft.JSInterop;

namespace Discovery.Client.Helpers;

/// <summary>
/// Keeps one parameter set per download URL in a static dictionary, so one URL can have only one
/// download in flight at a time.
/// </summary>
public static class FileDownloadHelper
{
    /// <summary>
    /// Treats two parameters as equal when their hash codes match: status-code parameters match on
    /// their code, all others on their runtime type.
    /// </summary>
    private class DownloadFileParametersEqualityComparer : IEqualityComparer<IDownloadFileParameters>
    {
        public bool Equals(IDownloadFileParameters? x, IDownloadFileParameters? y)
        {
            if (ReferenceEquals(x, null))
            {
                return ReferenceEquals(y, null);
            }

            if (ReferenceEquals(y, null))
            {
                return ReferenceEquals(x, null);
            }
            // Equality rests only on the hash, so two different status-code parameters with the
            // same code count as duplicates.
            return GetHashCode(x) == GetHashCode(y);
        }

        public int GetHashCode([DisallowNull] IDownloadFileParameters obj)
        {
            if (obj is StatusCodeDownloadFileParameters scdfp)
            {
                return scdfp.StatusCode;
            }

            // Every instance of the same non-status-code type gets the same hash, so Union keeps
            // just one of each such type.
            return obj.GetType().GetHashCode();
        }
    }
    
    /// <summary>
    /// Not synchronized; this relies on the single-threaded browser runtime.
    /// </summary>
    private static readonly Dictionary<string, IDownloadFileParameters[]> _downloads = new();

    /// <summary>
    /// Creates default callbacks to fill to process a download.
    /// </summary>
    /// <remarks>
    /// They should not be used as is and include at least a progress and a success callback.
    /// A progress callback is always included bacause it is needed to communicate the total number
    /// of bytes when the downloaded file is not stored with a length in the ajax response.
    /// </remarks>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="successCallback">Callback to define the actions to take when the download succeeds.</param>
    /// <param name="errorCallback">Callback to define the actions to take when the download fails.</param>
    /// <param name="totalBytes">Size in bytes of the file to download.</param>
    /// <returns></returns>
    private static IDownloadFileParameters[] DefaultParameters(
        string downloadFileUrl,
        Func<IDownloadFileParameters, Task> successCallback,
        Func<IDownloadFileParameters, Task> errorCallback,
        ulong totalBytes = 0)
    {
        return new IDownloadFileParameters[]
        {
            new ProgressDownloadFileParameters(downloadFileUrl, totalBytes, null),
            new StatusCodeDownloadFileParameters(downloadFileUrl, 200, successCallback),
            new StatusCodeDownloadFileParameters(
                downloadFileUrl,
                StatusCodeDownloadFileParameters.DefaultErrorStatusCode,
                errorCallback
            ),
            new AbortDownloadFileParameters(downloadFileUrl, errorCallback),
            new ErrorDownloadFileParameters(downloadFileUrl, errorCallback),
            new TimeoutDownloadFileParameters(downloadFileUrl, errorCallback),
            new JwtTokenErrorDownloadFileParameters(downloadFileUrl, errorCallback),
        };
    }

    /// <summary>
    /// The <see cref="successCallback"/> used to end the download.
    /// </summary>
    public static Task SuccessCallback(IDownloadFileParameters parameters)
    {
        EndDownload(parameters.DownloadFileUrl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The <see cref="errorCallback"/> used to end the download.
    /// </summary>
    public static Task ErrorCallback(IDownloadFileParameters parameters)
    {
        EndDownload(parameters.DownloadFileUrl);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Setups a download.
    /// </summary>
    /// <remarks>
    /// The parameters, if setup legit events, will override the default parameters setup
    /// without trigger the default actions associated to these parameters.
    /// </remarks>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="totalBytes">Size in bytes of the file to download.</param>
    /// <param name="parameters">Configuration of the download.</param>
    public static void SetupDownload(
        string downloadFileUrl,
        ulong totalBytes = 0,
        params IDownloadFileParameters[] parameters)
    {
        // A URL that is already set up is left as it is, so a second setup call never replaces the
        // callbacks already registered.
        if (_downloads.ContainsKey(downloadFileUrl))
        {
            return;
        }
        
        // Union keeps the first of each duplicate, so caller parameters come first and override
        // the default of the same kind, for example a caller status code 200 over the default
        // success.
        _downloads[downloadFileUrl] = parameters
            .Union(
                DefaultParameters(downloadFileUrl, SuccessCallback, ErrorCallback, totalBytes),
                new DownloadFileParametersEqualityComparer()
            )
            .ToArray();
    }

    /// <summary>
    /// Setups a download with basic parameters.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="errorCallback">Callback to execute when the download fails.</param>
    /// <param name="totalBytes">Size in bytes of the file to download.</param>
    public static void SetupDownload(
        string downloadFileUrl,
        Func<IDownloadFileParameters, Task> errorCallback,
        ulong totalBytes = 0)
    {
        SetupDownload(downloadFileUrl, SuccessCallback, errorCallback, totalBytes);
    }

    /// <summary>
    /// Setups a download with basic parameters.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="successCallback">Callback to execute when the download succeeds.</param>
    /// <param name="errorCallback">Callback to execute when the download fails.</param>
    /// <param name="totalBytes">Size in bytes of the file to download.</param>
    public static void SetupDownload(
        string downloadFileUrl,
        Func<IDownloadFileParameters, Task> successCallback,
        Func<IDownloadFileParameters, Task> errorCallback,
        ulong totalBytes = 0)
    {
        // The first setup of a URL wins and later calls are ignored.
        if (_downloads.ContainsKey(downloadFileUrl))
        {
            return;
        }
        
        _downloads[downloadFileUrl] = DefaultParameters(
            downloadFileUrl,
            successCallback,
            errorCallback,
            totalBytes
        );
    }

    /// <summary>
    /// Starts a download that has to be configured.
    /// </summary>
    /// <see cref="SetupDownload(string,ulong,IDownloadFileParameters[])"/>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="jsRuntime">Service to call the javascript function.</param>
    /// <param name="oidcOptions">Configuration options for the oidc thrift this application.</param>
    /// <param name="fileName">
    /// The name of the downloaded file with its extension.
    /// If not defined, forge the name from the current time.
    /// </param>
    /// <exception cref="InvalidOperationException">If the file hasn't been configured in any way.</exception>
    public static void StartDownload(
        string downloadFileUrl,
        IJSRuntime jsRuntime,
        OpenIdConnectOptions oidcOptions,
        string fileName = "")
    {
        // A URL must be registered before it starts, so that the JavaScript events can find its
        // callbacks.
        if (!_downloads.ContainsKey(downloadFileUrl))
        {
            throw new InvalidOperationException(

                $"The file '{downloadFileUrl}' is not setup. Call the " +
                $"'{nameof(SetupDownload)}' " +
                $"before the call of the '{nameof(StartDownload)}' method."
            );
        }

        if (string.IsNullOrWhiteSpace(fileName))
        {
            // Example: on 5 March 2024 at 14:07:09 local time this gives
            // backup_2024-03-05_14-07-09.zip.
            fileName = $"backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.zip";
        }

        (jsRuntime as IJSInProcessRuntime)!.InvokeVoid(
            "downloadWithCredential", downloadFileUrl, fileName, oidcOptions.SessionStorageKey());
    }

    /// <summary>
    /// Stops a download that has been configured.
    /// </summary>
    /// <remarks>
    /// This leads to an <see cref="AbortDownloadFileParameters"/> error.
    /// </remarks>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="jsRuntime">Service to call the javascript function.</param>
    public static void StopDownload(string downloadFileUrl, IJSRuntime jsRuntime)
    {
        (jsRuntime as IJSInProcessRuntime)!.InvokeVoid("stopDownloadWithCredential", downloadFileUrl);
        // The entry is removed right away, so the abort event that the JavaScript side may raise
        // afterwards finds no parameters and runs no callbacks.
        EndDownload(downloadFileUrl);
    }

    /// <summary>
    /// Ends the download of the file.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    public static void EndDownload(string downloadFileUrl)
    {
        _downloads.Remove(downloadFileUrl);
    }

    /// <summary>
    /// Determines whether the file is downloading.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <returns>True if the file is downloading, false otherwise.</returns>
    public static bool IsDownloading(string downloadFileUrl)
    {
        return _downloads.ContainsKey(downloadFileUrl);
    }

    /// <summary>
    /// Subscribes a callback to the progress of a download.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="callback">
    /// Callback to execute when the progress event is raised including 
    /// the count of loaded bytes and this of totals bytes.
    /// </param>
    /// <param name="errorCallback">Callback to execute when the download fails.</param>
    public static void BindProgress(
        string downloadFileUrl,
        DownloadProgressDelegate callback,
        DownloadErrorDelegate? errorCallback = null)
    {
        // Does nothing when the URL is not set up, so binding before setup or after the end is
        // ignored silently.
        if (!TryGetParameters(downloadFileUrl, out ProgressDownloadFileParameters? dfp))
        {
            return;
        }
        
        dfp.BindProgressEvent(callback);

        if (errorCallback is null)
        {
            return;
        }

        // Binds to every error parameter, including status codes of 400 and up and the default
        // 999, so one failure notifies the callback once.
        foreach (var parameters in ErrorParameters(downloadFileUrl))
        {
            parameters.BindErrorEvent(errorCallback);
        }
    }

    /// <summary>
    /// Unsubscribes a callback from the progress of a download.
    /// </summary>
    /// <param name="downloadFileUrl">Url of the file to download.</param>
    /// <param name="callback">Callback to unbind.</param>
    /// <param name="errorCallback">Error callback to unbind.</param>
    public static void UnbindProgress(
        string downloadFileUrl,
        DownloadProgressDelegate callback,
        DownloadErrorDelegate? errorCallback = null)
    {
        if (!TryGetParameters(downloadFileUrl, out ProgressDownloadFileParameters? dfp))
        {
            return;
        }
        
        dfp.UnbindProgressEvent(callback);

        if (errorCallback is null)
        {
            return;
        }

        foreach (var parameters in ErrorParameters(downloadFileUrl))
        {
            parameters.UnbindErrorEvent(errorCallback);
        }
    }

    private static IEnumerable<BaseErrorDownloadFileParameters> ErrorParameters(string downloadFileUrl)
    {
        if (!_downloads.TryGetValue(downloadFileUrl, out IDownloadFileParameters[]? parameters))
        {
            return Enumerable.Empty<BaseErrorDownloadFileParameters>();
        }

        // The cast holds because the predicate keeps only types derived from
        // BaseErrorDownloadFileParameters.
        return parameters.Where(ErrorParametersPredicate).Cast<BaseErrorDownloadFileParameters>();
    }

    private static bool ErrorParametersPredicate(IDownloadFileParameters parameters)
    {
        if (parameters is StatusCodeDownloadFileParameters scdfp)
        {
            // The success parameter (200) is excluded here, so error delegates are not run when a
            // download completes.
            return scdfp.StatusCode >= 400;
        }

        return parameters is BaseErrorDownloadFileParameters;
    }

    private static bool TryGetParameters<TParameters>(
            string downloadFileUrl,
            [NotNullWhen(true)] out TParameters? parameters)
        where TParameters : class, IDownloadFileParameters
    {
        parameters = default;

        if (!_downloads.TryGetValue(downloadFileUrl, out IDownloadFileParameters[]? dfps))
        {
            return false;
        }

        // Always looks up the progress parameter whatever TParameters is, so the cast below
        // expects TParameters to be ProgressDownloadFileParameters.
        IDownloadFileParameters? f = dfps.FirstOrDefault(f => f is ProgressDownloadFileParameters);

        if (f is null)
        {
            return false;
        }

        parameters = (TParameters)f;
        return true;
    }

    [JSInvokable]
    public static async Task OnXhrDownloadFinished(string downloadFileUrl)
    {
        // A finished download goes through the 200 status-code parameter, which by default removes
        // the entry.
        await OnXhrStatusCodeDownloadEvent(downloadFileUrl, 200);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadStatusCodeError(string downloadFileUrl, int statusCode)
    {
        await OnXhrStatusCodeDownloadEvent(downloadFileUrl, statusCode);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadJwtTokenError(string downloadFileUrl)
    {
        await OnXhrDownloadEvent<JwtTokenErrorDownloadFileParameters>(downloadFileUrl);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadProgress(string downloadFileUrl, ulong loadedBytes, ulong totalBytes)
    {
        await OnXhrDownloadEvent<ProgressDownloadFileParameters>(downloadFileUrl, loadedBytes, totalBytes);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadAbort(string downloadFileUrl)
    {
        await OnXhrDownloadEvent<AbortDownloadFileParameters>(downloadFileUrl);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadError(string downloadFileUrl)
    {
        await OnXhrDownloadEvent<ErrorDownloadFileParameters>(downloadFileUrl);
    }

    [JSInvokable]
    public static async Task OnXhrDownloadTimeout(string downloadFileUrl)
    {
        await OnXhrDownloadEvent<TimeoutDownloadFileParameters>(downloadFileUrl);
    }

    private static async Task OnXhrStatusCodeDownloadEvent(string downloadFileUrl, int statusCode)
    {
        if (!_downloads.TryGetValue(downloadFileUrl, out IDownloadFileParameters[]? dfps))
        {
            return;
        }

        // Takes the first match in array order, so a code that is matched exactly or by its last
        // two digits is found before the 999 catch-all further down.
        IDownloadFileParameters? f = dfps.FirstOrDefault(f =>
            f is StatusCodeDownloadFileParameters scdfp && scdfp.IsStatusCode(statusCode));
        
        if (f is null)
        {
            return;
        }

        try
        {
            await f.InvokeAsync();
        }
        catch
        {
            // Any callback failure ends the download, so its entry does not stay registered after
            // an exception.
            EndDownload(downloadFileUrl);
        }
    }

    private static async Task OnXhrDownloadEvent<TParameters>(
            string downloadFileUrl, params object[] args)
        where TParameters : IDownloadFileParameters
    {
        if (!_downloads.TryGetValue(downloadFileUrl, out IDownloadFileParameters[]? dfps))
        {
            return;
        }

        // Takes the first parameter of the exact type; after the Union there is only one of each.
        IDownloadFileParameters? f = dfps.FirstOrDefault(f => f is TParameters);
        
        if (f is null)
        {
            return;
        }

        try
        {
            await f.InvokeAsync(args);
        }
        catch
        {
            // Failures are swallowed here after the entry is removed, so JavaScript callers get no
            // exception back.
            EndDownload(downloadFileUrl);
        }
    }
}
