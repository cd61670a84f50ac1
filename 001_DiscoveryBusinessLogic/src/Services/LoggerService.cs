/*
 * Wraps an ILogger, created for the service's runtime type, behind asynchronous methods that log
 * at once and return a task that has already completed.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services
{
    public class LoggerService : ILoggerService
    {
        private readonly ILogger _logger;

        public LoggerService(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger(GetType());
        }

        public async Task LogAsync(LogLevel level, string message, params string[] args)
        {
            // The args fill the message template's placeholders in order.
            _logger.Log(level, message, args);
            await Task.CompletedTask;
        }

        public async Task LogAsync(LogLevel level, Exception exception, string message, params string[] args)
        {
            _logger.Log(level, exception, message, args);
            await Task.CompletedTask;
        }
    }
}
