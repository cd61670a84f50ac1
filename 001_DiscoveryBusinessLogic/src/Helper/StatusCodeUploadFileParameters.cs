/*
 * Ties an upload event callback to one exact HTTP status code, a status class, or the 999
 * catch-all for codes of 400 and above.
 */
namespace Discovery.BusinessLogic.Helper
{
    public sealed class StatusCodeUploadFileParameters : BaseErrorUploadFileParameters
    {
        public const int DefaultErrorStatusCode = 999;

        public int StatusCode { get; }

        public StatusCodeUploadFileParameters(string uploadFileName, int statusCode, Func<IUploadFileParameters, Task> callback)
            : base(uploadFileName, callback)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// Matching example: 404 matches an entry of 404, an entry of 4 (404 / 100), or the 999
        /// entry.
        /// </summary>
        public bool IsStatusCode(int statusCode)
        {
            if (statusCode == StatusCode)
                return true;

            // Integer division means an entry of 2 matches every code from 200 to 299.
            if (statusCode / 100 == StatusCode)
                return true;

            // The 999 entry never matches success, because 200 fails the >= 400 test.
            return StatusCode == DefaultErrorStatusCode && statusCode >= 400;
        }
    }
}
