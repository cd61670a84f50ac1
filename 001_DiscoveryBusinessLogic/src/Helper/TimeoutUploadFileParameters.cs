namespace Discovery.BusinessLogic.Helper
{
    /// <summary>
    /// Handler called when the upload timed out.
    /// </summary>
    public sealed class TimeoutUploadFileParameters : BaseErrorUploadFileParameters
    {
        public TimeoutUploadFileParameters(string uploadFileName, Func<IUploadFileParameters, Task> callback)
            : base(uploadFileName, callback)
        {
        }
    }
}
