/*
 * Tests of how WebServiceClient reports failed HTTP calls. Each test runs against a loopback
 * server that answers exactly one request with a chosen status and body. A 400 body carrying
 * ModelState must become a ModelStateException when the call asks for errors to be thrown. A plain
 * PUT must instead raise an HttpRequestException that carries the server's message. A failed GET
 * either returns null or throws, depending on ensureSuccess.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Elnorex.Services.WebServices;
using Xunit;

namespace Elnorex.Tests
{
    public class ServicesWebServiceClientTests
    {
        /// <summary>
        /// The validation body has a top-level message and one ModelState field, "Firmware",
        /// holding one error.
        /// </summary>
        const string ValidationError = "{\"Message\":\"The request is invalid.\",\"ModelState\":{\"Firmware\":[\"Update the controller firmware first.\"]}}";

        /// <summary>
        /// Answers one request on a free loopback port with the given status and body, and returns the client's result.
        /// </summary>
        static async Task<T> againstServer<T>(HttpStatusCode status, string body, Func<WebServiceClient, Task<T>> call)
        {
            // Port 0 makes the OS choose a free port. The probe is stopped at once so the
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            // The HttpListener prefix must end with "/", and it matches the base address given to
            // the client.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();

            // The one request is answered on a background task, so the client call below can run
            // on the test's own flow.
            var serve = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                // Closing the response sends it and ends the exchange for the client.
                context.Response.Close();
            });

            try
            {
                // The client's base address is the listener's prefix, so relative paths such as
                // "/api/..." reach this server.
                return await call(new WebServiceClient(new Uri($"http://127.0.0.1:{port}/"), "token", 5000));
            }
            finally
            {
                // Awaiting the server task in finally lets it finish, and surfaces its exceptions,
                // before the listener is disposed.
                await serve;
            }
        }

        /// <summary>
        /// These cases are the untyped POST, the typed POST&lt;TRequest, TResponse&gt; and PUT.
        /// Each asks for errors to be thrown.
        /// </summary>
        [Theory]
        [InlineData("post")]
        [InlineData("post-typed")]
        [InlineData("put")]
        public async Task ValidationErrorRaisesModelStateExceptionWithTheServersMessages(string verb)
        {
            var body = new { Name = "trigger" };

            // ThrowsAsync returns the caught exception, and againstServer passes it back to be
            // checked.
            var error = await againstServer(HttpStatusCode.BadRequest, ValidationError, client =>
                Assert.ThrowsAsync<ModelStateException>(() => verb == "post" ? client.Post(body, "/api/DeviceSensorTriggers", throwOnErrorResponse: true)
                    : verb == "put" ? client.Put(body, "/api/DeviceSensorTriggers/1", true)
                    : client.Post<object, object>(body, "/api/CropSteering/ShotConfiguration", throwOnErrorResponse: true)));

            Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
            Assert.Equal("The request is invalid.", error.ModelStateError.Message);
            var item = Assert.Single(error.ModelStateError.ModelState);
            Assert.Equal("Firmware", item.Name);
            Assert.Equal("Update the controller firmware first.", item.Errors.Single());
            // The exception's Message is the field's error, not the body's general "The request is
            // invalid.".
            Assert.Equal("Update the controller firmware first.", error.Message);
        }

        [Fact]
        public async Task PutRaisesHttpRequestExceptionOnARefusal()
        {
            // Without throwOnErrorResponse, a PUT refusal still throws, but as an
            // HttpRequestException rather than a ModelStateException.
            var error = await againstServer(HttpStatusCode.BadRequest, ValidationError, client => Assert.ThrowsAsync<HttpRequestException>(() => client.Put(new { Name = "" }, "/api/Modules/1")));

            // The server's field message must still appear in the exception text.
            Assert.Contains("Update the controller firmware first.", error.Message);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task FailedGetGivesNothingOrThrowsWhenSuccessIsRequired(bool ensureSuccess)
        {
            if (ensureSuccess)
            {
                // A 404 with an empty body throws when success is required.
                await againstServer(HttpStatusCode.NotFound, "", client => Assert.ThrowsAsync<HttpRequestException>(() => client.GetResponse<object>("/api/Controllers", ensureSuccess: true)));
            }
            else
            {
                // Otherwise the same 404 yields null instead of an exception.
                Assert.Null(await againstServer(HttpStatusCode.NotFound, "", client => client.GetResponse<object>("/api/Controllers")));
            }
        }
    }
}
