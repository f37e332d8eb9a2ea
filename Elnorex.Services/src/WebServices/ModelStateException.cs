/*
 * Raised for a non-success answer whose body is a validation error {"Message", "ModelState"}.
 */
using System;
using System.Linq;
using System.Net;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Services.WebServices
{
    public class ModelStateException : Exception
    {
        public ModelStateException(HttpStatusCode statusCode, ModelStateError modelStateError)
            : base(getMessage(statusCode, modelStateError))
        {
            StatusCode = statusCode;
            ModelStateError = modelStateError;
        }

        public HttpStatusCode StatusCode { get; }

        public ModelStateError ModelStateError { get; }

        private static string getMessage(HttpStatusCode statusCode, ModelStateError modelStateError)
        {
            // Flattens the error lists of every ModelState entry; an entry whose Errors is null
            // counts as empty.
            var errors = modelStateError?.ModelState?.SelectMany(s => s.Errors ?? new string[0]).ToArray();
            if (errors != null && errors.Length > 0)
            {
                return string.Join(Environment.NewLine, errors);
            }

            // With no field errors, falls back to the body's Message, then to the status as number
            // and name, such as "400 BadRequest".
            return modelStateError?.Message ?? $"{(int)statusCode} {statusCode}";
        }
    }
}
