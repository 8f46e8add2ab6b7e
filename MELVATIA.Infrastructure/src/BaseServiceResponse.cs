using System.Net;

namespace MELVATIA.Infrastructure;

/// <summary>
/// A back-end reply: Data, the status, and the body as Message on failure.
/// </summary>
public class BaseServiceResponse<T>
{
    public BaseServiceResponse(T data)
    {
        Data = data;
    }

    public T Data { get; set; }
    public string? Message { get; set; }
    public HttpStatusCode Status { get; set; }
}
