/*
 * Base class for typed HTTP services that holds an injected HttpClient, a permission service that
 * supplies the bearer token, and a logger. SetupHeaders copies the current token onto the client's
 * default headers. The Generate methods turn an HttpResponseMessage into a BaseServiceResponse in
 * the same way. Each starts from the caller's default value, sets Data on success or puts the raw
 * body in Message on failure, and copies the status code. Each then logs at Information or Error
 * level using GetLoggingStringFromReponse.
 */
using MELVATIA.Infrastructure.Dtos.Gateway;
using MELVATIA.Infrastructure.UserIdentity;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Text.Json;

namespace MELVATIA.Web.Common.Services
{
    public class BaseHttpService
    {
        protected readonly HttpClient httpClient;
        protected readonly UserPermissionService userPermissionService;
        protected readonly ILogger<BaseHttpService> logger;

        /// <summary>
        /// These options are static, so every instance shares them. They match property names
        /// case-insensitively when reading and write camelCase names.
        /// </summary>
        protected static JsonSerializerOptions DefaultJsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public BaseHttpService(HttpClient httpClient, UserPermissionService userPermissionService, ILogger<BaseHttpService> logger)
        {
            this.httpClient = httpClient;
            this.userPermissionService = userPermissionService;
            this.logger = logger;

        }

        /// <summary>
        /// The token is read at call time and stored in DefaultRequestHeaders. It therefore applies
        /// to every later request made through this HttpClient, not just the next one, until
        /// SetupHeaders is called again.
        /// </summary>
        protected void SetupHeaders()
        {
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userPermissionService.Token);
        }

        /// <summary>
        /// The body is read as a string once, then used either for deserialization or as the error
        /// message.
        /// </summary>
        protected async Task<MELVATIA.Infrastructure.BaseServiceResponse<T>> GenerateResponse<T>(HttpResponseMessage response, T defaultValue)
        {
            var stringResponse = await response.Content.ReadAsStringAsync()!;

            // The default value stays in Data when the response is not successful.
            MELVATIA.Infrastructure.BaseServiceResponse<T> result = new MELVATIA.Infrastructure.BaseServiceResponse<T>(defaultValue);

            if (response.IsSuccessStatusCode)
            {
                // Deserialization uses the shared camelCase, case-insensitive options.
                result.Data = TextJsonSerializer.DeserializeJson<T>(stringResponse, DefaultJsonSerializerOptions)!;
            }
            else
            {
                result.Message = stringResponse;
            }

            result.Status = response.StatusCode;

            logger.Log(response.IsSuccessStatusCode ? LogLevel.Information : LogLevel.Error, GetLoggingStringFromReponse(response, stringResponse));

            return result;
        }

        /// <summary>
        /// On success the body is not read as text, so the stream reaches the caller unconsumed.
        /// Because stringResponse stays empty, the success log line holds only the URL and status.
        /// </summary>
        protected async Task<MELVATIA.Infrastructure.BaseServiceResponse<T>> GenerateFileResponse<T>(HttpResponseMessage response, T defaultValue) where T : FileResponseDto
        {
            string stringResponse = "";

            MELVATIA.Infrastructure.BaseServiceResponse<T> result = new MELVATIA.Infrastructure.BaseServiceResponse<T>(defaultValue);

            if (response.IsSuccessStatusCode)
            {
                // The stream is handed on inside the result and is not disposed here.
                var streamData = await response.Content.ReadAsStreamAsync() ?? new MemoryStream();

                var contentDisposition = response.Content.Headers.ContentDisposition;

                // CreateInstance<T> needs T to have a public parameterless constructor, otherwise
                // it throws at runtime.
                result.Data = Activator.CreateInstance<T>();
                result.Data.Stream = streamData;
                // The encoded filename* value is preferred over the plain filename, with "file" as
                // the last fallback. The media type falls back to application/octet-stream.
                result.Data.FileName = contentDisposition?.FileNameStar ?? contentDisposition?.FileName ?? "file";
                result.Data.ContentType = response.Content.Headers.ContentType?.MediaType ?? "application/octet-stream";
            }
            else
            {
                stringResponse = await response.Content.ReadAsStringAsync()!;
                result.Message = stringResponse;
            }

            result.Status = response.StatusCode;

            logger.Log(response.IsSuccessStatusCode ? LogLevel.Information : LogLevel.Error, GetLoggingStringFromReponse(response, stringResponse));

            return result;
        }

        /// <summary>
        /// Meant for calls whose success carries no payload: Data becomes true for a success status
        /// and stays false otherwise.
        /// </summary>
        protected async Task<MELVATIA.Infrastructure.BaseServiceResponse<bool>> GenerateResponseByHttpStatusCode(HttpResponseMessage response)
        {
            var stringResponse = await response.Content.ReadAsStringAsync()!;

            var result = new Infrastructure.BaseServiceResponse<bool>(false);

            if (response.IsSuccessStatusCode)
            {
                result.Data = true;
            }
            else
            {
                result.Message = stringResponse;
            }

            result.Status = response.StatusCode;

            logger.Log(response.IsSuccessStatusCode ? LogLevel.Information : LogLevel.Error, GetLoggingStringFromReponse(response, stringResponse));

            return result;
        }

        /// <summary>
        /// The body is appended only for failures, giving for example "Url: &lt;request uri&gt;,
        /// status code: 404, stringResponse: &lt;body&gt;".
        /// </summary>
        public string GetLoggingStringFromReponse(HttpResponseMessage response, string stringResponse)
        {
            string toLog = $"Url: {response.RequestMessage?.RequestUri}, status code: {(int)(response.StatusCode)}";

            if (response.IsSuccessStatusCode)
                return toLog;

            toLog = $"{toLog}, stringResponse: {stringResponse}";

            return toLog;
        }
    }
}
