/*
 * Reads an internal service's response and returns the JSON deserialized into T on success.
 * Otherwise it throws an Exception whose message is the response body or a fallback text chosen by
 * status code.
 */
using System.Net;

namespace MELVATIA.Web.Common.Services
{
    public class InternalServiceResponseHandler : BaseServiceResponseHandler
    {
        public InternalServiceResponseHandler()
        {
        }

        public async Task<T?> HandleJsonResponse<T>(HttpResponseMessage responseMessage)
        {
            string? stringResponse = null;

            // When Content is null, stringResponse stays null.
            if (responseMessage.Content != null)
                stringResponse = await responseMessage.Content.ReadAsStringAsync();

            // A successful response needs readable content. Without it, execution continues to the
            // error path below.
            if (responseMessage.IsSuccessStatusCode && stringResponse != null)
            {
                return TextJsonSerializer.DeserializeJson<T>(stringResponse, DefaultJsonSerializerOptions);
            }

            // For 400, 409, 403 and 401 the body is kept, and a fixed text is used only when the
            // body is null or empty.
            switch (responseMessage.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    if (string.IsNullOrEmpty(stringResponse))
                        stringResponse = "Bad data";
                    break;
                case HttpStatusCode.Conflict:
                    if (string.IsNullOrEmpty(stringResponse))
                        stringResponse = "Conflict";
                    break;
                case HttpStatusCode.Forbidden:
                    if (string.IsNullOrEmpty(stringResponse))
                        stringResponse = "Forbidden";
                    break;
                // A 500 always replaces the body with a generic message, so server error details
                // do not reach the exception text.
                case HttpStatusCode.InternalServerError:
                    stringResponse = "An error occurred loading data.";
                    break;
                case HttpStatusCode.Unauthorized:
                    if (string.IsNullOrEmpty(stringResponse))
                        stringResponse = "Unauthorized";
                    break;
                // A 402, and any status not listed here, keeps the body as it is, which may be
                // null or empty.
                case HttpStatusCode.PaymentRequired:
                    break;
            }

            // Every path that does not return ends here, so callers must catch Exception to handle
            // failures.
            throw new Exception(stringResponse);
        }
    }
}
