// Replaces the maker's common library: the answer of an HTTP call (status, error text, content).
using System.Net;

namespace Privivan.Common;

public class ResponseMessage
{
    public HttpStatusCode StatusCode { get; set; }

    public bool IsSuccess => (int)StatusCode is >= 200 and <= 299;

    public string? ErrorMessage { get; set; }
}

public class ResponseMessage<T> : ResponseMessage
{
    public T Content { get; set; } = default!;
}
