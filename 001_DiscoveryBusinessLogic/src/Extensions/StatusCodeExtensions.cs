namespace Discovery.BusinessLogic.Extensions;

public static class StatusCodeExtensions
{
    /// <summary>
    /// True for an HTTP status code of the 2xx family.
    /// </summary>
    public static bool IsSuccess(this int statusCode) => statusCode is >= 200 and <= 299;

    public static bool IsSuccess(this System.Net.HttpStatusCode statusCode) => ((int)statusCode).IsSuccess();
}
