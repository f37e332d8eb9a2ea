/*
 * Handles the OAuth2 steps against the home service: it builds the login URL, exchanges an
 * authorization code for an AccessToken, and revokes a token. One client is created on the first
 * Instance call and kept for the life of the process, so its product id and secret are fixed from
 * then on. Both requests go through the inherited Post and Delete with access-token appending
 * turned off.
 */
namespace Elnorex.Services.NestApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Elnorex.Services.NestApi.Models;
    using global::Elnorex.Services.WebServices;

    public class NestAuthorizationApiClient : WebServiceClient
    {
        private static NestAuthorizationApiClient _client;
        private static object _lock = new object();

        private readonly string _productId;
        private readonly string _productSecret;

        /// <summary>
        /// The base gets an empty access token; the code exchange sends the product id and secret
        /// as key-value pairs instead.
        /// </summary>
        private NestAuthorizationApiClient(string productId, string productSecret, int timeout) : base(new Uri($"https://api.home.nest.com/"), string.Empty, timeout)
        {
            _productId = productId;
            _productSecret = productSecret;
        }

        public static NestAuthorizationApiClient Instance(string productId, string productSecret, int timeout = 10000)
        {
            // This is a double-checked lock. Later calls return the first client and ignore their
            // own arguments, even a different id, secret or timeout.
            if (_client == null)
            {
                lock (_lock)
                {
                    if (_client == null)
                    {
                        _client = new NestAuthorizationApiClient(productId, productSecret, timeout);
                    }
                }
            }

            return _client;
        }

        public async Task DeleteAccessToken(string accessToken)
        {
            await Delete($"/oauth2/access_tokens/{accessToken}", false);
        }

        public string GetAuthorizationUrl()
        {
            // The state parameter is the fixed text STATE, not a value generated per request.
            return $"https://home.nest.com/login/oauth2?client_id={_productId}&state=STATE";
        }

        public async Task<AccessToken> PostAuthorizationCode(string authorizationCode)
        {
            var clientId = new KeyValuePair<string, string>("client_id", _productId);
            var clientSecret = new KeyValuePair<string, string>("client_secret", _productSecret);
            var code = new KeyValuePair<string, string>("code", authorizationCode);
            var grantType = new KeyValuePair<string, string>("grant_type", "authorization_code");

            // Groups the product id, secret, code and the authorization_code grant type, posts
            // them to the token path, and deserializes the reply into AccessToken.
            var keyValuePairs = new KeyValuePair<string, string>[] { clientId, clientSecret, code, grantType };

            return await Post<AccessToken>(keyValuePairs, $"/oauth2/access_token", appendAccessToken: false);
        }
    }
}
