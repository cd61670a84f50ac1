/*
 * Passes upload progress reports to an optional callback and then to any bound delegates, each of
 * which receives the loaded and total byte counts.
 */
namespace Discovery.BusinessLogic.Helper
{
    public sealed class ProgressUploadFileParameters : IUploadFileParameters
    {
        private readonly List<UploadProgressDelegate> _delegates = new();
        private readonly Func<ProgressUploadFileParameters, ulong, ulong, Task>? _callback;

        public string UploadFileName { get; }

        public ProgressUploadFileParameters(string uploadFileName, Func<ProgressUploadFileParameters, ulong, ulong, Task>? callback)
        {
            UploadFileName = uploadFileName;
            _callback = callback;
        }

        public async Task InvokeAsync(params object[] args)
        {
            // Exactly two ulong arguments are required; any other count, or a boxed int, throws,
            // and the helper's dispatcher then ends the upload.
            if (args.Length != 2 || !args.All(arg => arg is ulong))
                throw new InvalidOperationException($"{nameof(ProgressUploadFileParameters)}.{nameof(InvokeAsync)} " +
                    $"must be called with two argument of type {typeof(ulong)} " +
                    $"([0] = loaded bytes, [1] = total bytes).");

            var currentBytes = (ulong)args[0];
            var totalBytes = (ulong)args[1];

            // The callback is awaited before any delegate starts. The helper's default progress
            // entry passes null here, so only bound delegates run.
            if (_callback != null)
                await _callback(this, currentBytes, totalBytes);

            // Call any bounded delegates...
            if (_delegates.Count > 0)
            {
                // All delegates are started before any is awaited, so they run concurrently.
                var tasks = new Task[_delegates.Count];
                for (var i = 0; i < _delegates.Count; i++)
                    tasks[i] = _delegates[i](currentBytes, totalBytes);

                await Task.WhenAll(tasks);
            }
        }

        public void BindProgressEvent(UploadProgressDelegate @delegate) => _delegates.Add(@delegate);

        public void UnbindProgressEvent(UploadProgressDelegate @delegate) => _delegates.Remove(@delegate);
    }
}
