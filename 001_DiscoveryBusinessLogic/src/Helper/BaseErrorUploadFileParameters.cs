/*
 * Holds one callback for an upload event plus any number of extra error handlers, and runs them in
 * order when the event fires. The callback always runs first and is awaited. Bound handlers run
 * only after it completes, so a throwing callback skips them.
 */
namespace Discovery.BusinessLogic.Helper
{
    public abstract class BaseErrorUploadFileParameters : IUploadFileParameters
    {
        private readonly List<UploadErrorDelegate> _errorDelegates = new();
        private readonly Func<IUploadFileParameters, Task> _callback;

        public string UploadFileName { get; }

        protected BaseErrorUploadFileParameters(string uploadFileName, Func<IUploadFileParameters, Task> callback)
        {
            UploadFileName = uploadFileName;
            _callback = callback;
        }

        public async Task InvokeAsync(params object[] args)
        {
            await _callback.Invoke(this);

            if (_errorDelegates.Count > 0)
            {
                // Every bound handler is started before any is awaited, so they run concurrently,
                // and WhenAll surfaces a failure from any of them.
                var @delegates = new Task[_errorDelegates.Count];
                for (var i = 0; i < _errorDelegates.Count; i++)
                    @delegates[i] = _errorDelegates[i]();

                await Task.WhenAll(@delegates);
            }
        }

        public void BindErrorEvent(UploadErrorDelegate @delegate) => _errorDelegates.Add(@delegate);

        public void UnbindErrorEvent(UploadErrorDelegate @delegate) => _errorDelegates.Remove(@delegate);
    }
}
