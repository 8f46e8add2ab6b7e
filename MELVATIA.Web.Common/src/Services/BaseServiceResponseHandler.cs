/*
 * Base class for response handlers that share static JSON options (case-insensitive reading,
 * camelCase names). BuildJsonContent serializes any object into a UTF-8 application/json body
 * ready to send.
 */
using System.Text;
using System.Text.Json;

namespace MELVATIA.Web.Common.Services
{
    public class BaseServiceResponseHandler
    {
        protected static JsonSerializerOptions DefaultJsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public BaseServiceResponseHandler()
        {
        }

        public StringContent BuildJsonContent<T>(T obj)
        {

            return new StringContent(
                   TextJsonSerializer.SerializeJson(obj, DefaultJsonSerializerOptions)!,
                   Encoding.UTF8,
                   "application/json");
        }



    }
}
