/*
 * Adds a PATCH extension to HttpClient. It wraps the given content in a request whose method is
 * built from the string PATCH, sends it through SendAsync with the caller's cancellation token,
 * and returns the response as received.
 */
namespace Elnorex.Services.IotHubApi
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public static class HttpClientExtensions
    {
        public static async Task<HttpResponseMessage> PatchAsync(this HttpClient client, string requestUri, HttpContent iContent, CancellationToken cancellationToken)
        {
            var method = new HttpMethod("PATCH");

            // new Uri with a single string requires an absolute address, so a relative requestUri
            // throws here before anything is sent.
            var request = new HttpRequestMessage(method, new Uri(requestUri))
            {
                Content = iContent
            };

            var response = new HttpResponseMessage();
            try
            {
                response = await client.SendAsync(request, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                throw;
            }

            return response;
        }
    }
}
