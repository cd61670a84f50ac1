/*
 * Tracks browser uploads by name and routes script-side XHR events to handler objects stored for
 * each upload. A caller must run SetupUpload before StartUpload. Setup stores an array of handlers
 * under the name, and each JSInvokable method, called from script with that name, picks the first
 * matching handler and awaits it. The default success and error callbacks, StopUpload and any
 * handler exception all call EndUpload, which drops the entry so that later events for that name
 * are ignored. BindProgress and UnbindProgress attach delegates to the progress handler and to the
 * error handlers of an upload that is set up.
 */
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Helper
{
    public static class FileUploadHelper
    {
        /// <summary>
        /// Static, so it is shared by every caller and keyed by upload file name alone; two uploads
        /// with the same name share one entry.
        /// </summary>
        private static readonly Dictionary<string, IUploadFileParameters[]> _uploads = new();
        /// <summary>
        /// Codes of 400 and above match no other default entry and fall through to the 999 entry.
        /// For example, 404 is not 200, and 404 / 100 = 4 is not 200, so the 999 entry handles it.
        /// The progress entry has a null callback and only feeds bound delegates.
        /// </summary>
        private static IUploadFileParameters[] DefaultParameters(string uploadFileUrl, Func<IUploadFileParameters, Task> successCallback, Func<IUploadFileParameters, Task> errorCallback)
             => new IUploadFileParameters[]
             {
                new ProgressUploadFileParameters(uploadFileUrl, null),
                new StatusCodeUploadFileParameters(uploadFileUrl, 200, successCallback),
                new StatusCodeUploadFileParameters(uploadFileUrl, StatusCodeUploadFileParameters.DefaultErrorStatusCode, errorCallback),
                new AbortUploadFileParameters(uploadFileUrl, errorCallback),
                new ErrorUploadFileParameters(uploadFileUrl, errorCallback),
                new TimeoutUploadFileParameters(uploadFileUrl, errorCallback),
                new JwtTokenErrorUploadFileParameters(uploadFileUrl, errorCallback),
             };

        /// <summary>
        /// Removing the entry here does not stop the bound delegates, which run after this callback
        /// on the handler object already fetched.
        /// </summary>
        public static Task SuccessCallback(IUploadFileParameters parameters)
        {
            EndUpload(parameters.UploadFileName);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Behaves the same as the success callback; the two differ only in which default entries
        /// they are wired to.
        /// </summary>
        public static Task ErrorCallback(IUploadFileParameters parameters)
        {
            EndUpload(parameters.UploadFileName);

            return Task.CompletedTask;
        }

        public static void SetupUpload(string uploadFileName, params IUploadFileParameters[] parameters)
        {
            // A name that is already set up is left untouched, so the first setup wins until
            // EndUpload removes it.
            if (_uploads.ContainsKey(uploadFileName)) return;

            // The caller's entries come first in the Union, so they replace any defaults that the
            // comparer judges equal. A caller ErrorUploadFileParameters replaces the default one,
            // and a caller entry for 404 sits ahead of the 999 entry. Duplicates among the
            // caller's own entries are dropped too.
            _uploads[uploadFileName] = parameters.Union(DefaultParameters(uploadFileName, SuccessCallback, ErrorCallback), new UploadFileParametersEqualityComparer()).ToArray();
        }

        public static void SetupUpload(string uploadFileName, Func<IUploadFileParameters, Task> errorCallback)
        {
            // Keeps the default success callback, which only ends tracking.
            SetupUpload(uploadFileName, SuccessCallback, errorCallback);
        }

        public static void SetupUpload(string uploadFileName, Func<IUploadFileParameters, Task> successCallback, Func<IUploadFileParameters, Task> errorCallback)
        {
            if (_uploads.ContainsKey(uploadFileName)) return;

            _uploads[uploadFileName] = DefaultParameters(uploadFileName, successCallback, errorCallback);
        }

        /// <summary>
        /// jsRuntime must be an in-process runtime, because the call goes synchronously through
        /// IJSInProcessRuntime. The name passed to script is the key that later events come back
        /// with.
        /// </summary>
        public static void StartUpload(string uploadFileName, string uploadUrl, byte[] fileBlob, IJSRuntime jsRuntime, string oidcSessionStorageKey)
        {
            // Without setup, every event for this name would find no entry and be ignored.
            if (!_uploads.ContainsKey(uploadFileName))
                throw new InvalidOperationException($"The file '{uploadFileName}' is not setup. Call the '{nameof(SetupUpload)}' " +
                    $"before the call of the '{nameof(StartUpload)}' method.");

            (jsRuntime as IJSInProcessRuntime)!.InvokeVoid("uploadWithCredential", uploadUrl, fileBlob, uploadFileName, oidcSessionStorageKey);
        }

        public static void StopUpload(string uploadFileName, IJSRuntime jsRuntime)
        {
            (jsRuntime as IJSInProcessRuntime)!.InvokeVoid("stopUploadWithCredential", uploadFileName);

            // Tracking ends right after the stop request, so any event that script sends for this
            // name afterwards is ignored.
            EndUpload(uploadFileName);
        }

        public static void EndUpload(string uploadFileName)
        {
            _uploads.Remove(uploadFileName);
        }

        public static bool IsUploading(string uploadFileName)
        {
            return _uploads.ContainsKey(uploadFileName);
        }

        /// <summary>
        /// Does nothing when the name is not set up. The optional error delegate is bound to every
        /// entry that ErrorParameters selects, so it fires on whichever failure event arrives.
        /// </summary>
        public static void BindProgress(string uploadFileName, UploadProgressDelegate callback, UploadErrorDelegate? errorCallback = null)
        {
            if (!TryGetParameters<ProgressUploadFileParameters>(uploadFileName, out var parameters))
                return;

            parameters.BindProgressEvent(callback);

            if (errorCallback == null)
                return;

            foreach (var errorParameter in ErrorParameters(uploadFileName))
                errorParameter.BindErrorEvent(errorCallback);
        }

        /// <summary>
        /// Removal goes by delegate equality, so pass the same delegates that were bound.
        /// </summary>
        public static void UnbindProgress(string uploadFileName, UploadProgressDelegate callback, UploadErrorDelegate? errorCallback = null)
        {
            if (!TryGetParameters<ProgressUploadFileParameters>(uploadFileName, out var parameters))
                return;

            parameters.UnbindProgressEvent(callback);

            if (errorCallback == null)
                return;

            foreach (var errorParameter in ErrorParameters(uploadFileName))
                errorParameter.UnbindErrorEvent(errorCallback);
        }

        private static IEnumerable<BaseErrorUploadFileParameters> ErrorParameters(string uploadFileName)
        {
            if (!_uploads.TryGetValue(uploadFileName, out var parameters))
                return Enumerable.Empty<BaseErrorUploadFileParameters>();

            return parameters.Where(ErrorParametersPredicate).Cast<BaseErrorUploadFileParameters>();
        }

        /// <summary>
        /// The success entry also derives from the error base class, so status code entries are
        /// filtered by code first. 200 is excluded, while 999 and any caller code of 400 or more
        /// are kept. Progress entries fail both tests.
        /// </summary>
        private static bool ErrorParametersPredicate(IUploadFileParameters parameters)
        {
            if (parameters is StatusCodeUploadFileParameters statusCodeParameters)
                return statusCodeParameters.StatusCode >= 400;

            return parameters is BaseErrorUploadFileParameters;
        }

        /// <summary>
        /// Returns false when the name is not set up or its array holds no
        /// ProgressUploadFileParameters entry.
        /// </summary>
        private static bool TryGetParameters<TParameters>(string uploadFileName, [MaybeNullWhen(false)] out TParameters parameters)
            where TParameters : class, IUploadFileParameters
        {
            parameters = default;

            if (!_uploads.TryGetValue(uploadFileName, out var parametersArray))
                return false;

            var progressParameters = parametersArray.FirstOrDefault(f => f is ProgressUploadFileParameters);
            if (progressParameters is null)
                return false;

            parameters = (TParameters)progressParameters!;
            return true;
        }
        /// <summary>
        /// Called from script by method name; upload completion is dispatched as status 200.
        /// </summary>
        [JSInvokable]
        public static async Task OnXhrUploadFinished(string uploadFileName)
        {
            await OnXhrStatusCodeUploadEvent(uploadFileName, 200);
        }

        [JSInvokable]
        public static async Task OnXhrUploadStatusCodeError(string uploadFileName, int statusCode)
        {
            await OnXhrStatusCodeUploadEvent(uploadFileName, statusCode);
        }

        [JSInvokable]
        public static async Task OnXhrUploadJwtTokenError(string uploadFileName)
        {
            await OnXhrUploadEvent<JwtTokenErrorUploadFileParameters>(uploadFileName);
        }

        /// <summary>
        /// Loaded and total bytes are passed on as the two ulong arguments that the progress
        /// handler requires.
        /// </summary>
        [JSInvokable]
        public static async Task OnXhrUploadProgress(string uploadFileName, ulong loadedBytes, ulong totalBytes)
            => await OnXhrUploadEvent<ProgressUploadFileParameters>(uploadFileName, loadedBytes, totalBytes);

        [JSInvokable]
        public static async Task OnXhrUploadAbort(string uploadFileName)
        {
            await OnXhrUploadEvent<AbortUploadFileParameters>(uploadFileName);
        }

        [JSInvokable]
        public static async Task OnXhrUploadError(string uploadFileName)
        {
            await OnXhrUploadEvent<ErrorUploadFileParameters>(uploadFileName);
        }

        [JSInvokable]
        public static async Task OnXhrUploadTimeout(string uploadFileName)
        {
            await OnXhrUploadEvent<TimeoutUploadFileParameters>(uploadFileName);
        }

        /// <summary>
        /// Picks the first status code entry whose IsStatusCode accepts the code. For example, with
        /// defaults only, 503 skips the 200 entry and lands on 999. Unknown names and codes with no
        /// match are ignored.
        /// </summary>
        private static async Task OnXhrStatusCodeUploadEvent(string uploadFileName, int statusCode)
        {
            if (!_uploads.TryGetValue(uploadFileName, out var parameters))
                return;

            if (parameters.FirstOrDefault(f => f is StatusCodeUploadFileParameters scparameters && scparameters.IsStatusCode(statusCode)) is not { } uploadParameters)
                return;

            // An exception from the callback or its bound delegates ends tracking and is not
            // rethrown to script.
            try
            {
                await uploadParameters.InvokeAsync();
            }
            catch
            {
                EndUpload(uploadFileName);
            }
        }

        /// <summary>
        /// Dispatches by handler type: the first entry of type TParameters receives the raw
        /// arguments.
        /// </summary>
        private static async Task OnXhrUploadEvent<TParameters>(string uploadFileName, params object[] args)
            where TParameters : IUploadFileParameters
        {
            if (!_uploads.TryGetValue(uploadFileName, out var parameters))
                return;

            if (parameters.FirstOrDefault(f => f is TParameters) is not { } uploadParameters)
                return;

            try
            {
                await uploadParameters.InvokeAsync(args);
            }
            catch
            {
                EndUpload(uploadFileName);
            }
        }

        /// <summary>
        /// Treats status code entries as equal when their codes match, and other entries as equal
        /// when their runtime types hash alike. Only the Union in SetupUpload uses it.
        /// </summary>
        private class UploadFileParametersEqualityComparer : IEqualityComparer<IUploadFileParameters>
        {
            public bool Equals(IUploadFileParameters? x, IUploadFileParameters? y)
            {
                if (x == null) return y == null;
                if (y == null) return x == null;

                // Equality is decided through GetHashCode, so the two methods must stay
                // consistent.
                return GetHashCode(x) == GetHashCode(y);
            }

            public int GetHashCode([DisallowNull] IUploadFileParameters obj)
            {
                if (obj is StatusCodeUploadFileParameters statusCodeParameters)
                    return statusCodeParameters.StatusCode;

                return obj.GetType().GetHashCode();
            }
        }
    }
}
