using Microsoft.Extensions.Logging;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Asynchronous logging contract; arguments are formatted into the message and are strings only.
/// </summary>
public interface ILoggerService
{
    /// <summary>
    /// Ecrit un message dans le log
    /// </summary>
    /// <param name="level"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    Task LogAsync(LogLevel level, string message, params string[] args);

    /// <summary>
    /// Ecrit un message dans le log en paramétrant une excepetion
    /// </summary>
    /// <param name="level"></param>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    /// <param name="args"></param>
    Task LogAsync(LogLevel level, Exception exception, string message, params string[] args);
}
