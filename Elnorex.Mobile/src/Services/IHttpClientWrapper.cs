/*
 * An internal wrapper over HttpClient's BaseAddress and GetAsync, so that callers can depend on an
 * interface.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    internal interface IHttpClientWrapper
    {
        Uri BaseAddress { get; set; }
        Task<HttpResponseMessage> GetAsync(string requestUri);
    }
}
