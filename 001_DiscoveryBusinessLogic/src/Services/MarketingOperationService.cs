/*
 * Downloads a marketing operation's export as a byte array over a dedicated HttpClient, returning
 * null when the stream is missing or any step throws.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services
{
    public class MarketingOperationService : DiscoveryServiceBase, IMarketingOperationService
    {
        private readonly HttpClient _exportHttpClient;

        public MarketingOperationService(ILoggerService loggerService, IErrorsService errorsService, HttpClient exportHttpClient)
            : base(loggerService, errorsService)
        {
            _exportHttpClient = exportHttpClient;
        }
        public async Task<byte[]> ExportMarketingOperationAsync(string opCode)
        {
            var url = $"/api/v1/marketing/exportOperationCsv/{opCode}";
            try
            {
                using var stream = await _exportHttpClient.GetStreamAsync(url);
                if (stream == null)
                {
                    return null;
                }
                // Bytes are read one at a time into a list sized for 32 KiB up front, which grows
                // past that as needed, then copied into the returned array.
                var fileByte = new List<byte>(32 * 1024);
                int j;
                while ((j = stream.ReadByte()) != -1)
                    fileByte.Add((byte)j);
                return fileByte.ToArray();
            }
            catch
            {
                // Any exception, including an HTTP error from GetStreamAsync, yields null.
                return null;
            }
        }
    }
}
