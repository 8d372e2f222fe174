using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// The application as the start command serves it: http://127.0.0.1:8080 and https://127.0.0.1:8443.
    /// </summary>
    public class HostTests
    {
        private const string Http = "http://127.0.0.1:8080/";
        private const string Https = "https://127.0.0.1:8443/";
        private static readonly HttpClient Client;

        static HostTests()
        {
            // The start command's certificate is self-signed.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true };
            Client = new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(3) };
            // The first request compiles the application and makes the database.
            for (var i = 0; i < 60 && Get(Http + "api/item/getpaymentmethods").StatusCode != HttpStatusCode.OK; i++)
            {
                Thread.Sleep(2000);
            }
        }

        private static HttpResponseMessage Get(string url, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return Client.SendAsync(request).Result;
        }

        private static HttpResponseMessage Token(string baseUrl, string password)
        {
            return Client.PostAsync(baseUrl + "api/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "username", "admin" }, { "password", password }
            })).Result;
        }

        [Fact]
        public void TheAdministratorGetsATokenOverHttpsAndCallsTheApiWithIt()
        {
            var granted = Token(Https, "Admin-123");
            Assert.Equal(HttpStatusCode.OK, granted.StatusCode);
            var token = (string)JObject.Parse(granted.Content.ReadAsStringAsync().Result)["access_token"];

            var users = Get(Https + "api/account/getusers", token);
            Assert.Equal(HttpStatusCode.OK, users.StatusCode);
            Assert.Contains("\"UserName\":\"admin\"", users.Content.ReadAsStringAsync().Result);

            Assert.Equal(HttpStatusCode.Unauthorized, Get(Https + "api/account/getusers").StatusCode);
            var refused = Token(Https, "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("invalid_grant", refused.Content.ReadAsStringAsync().Result);
            Assert.NotEqual(HttpStatusCode.OK, Token(Http, "Admin-123").StatusCode);
        }

        [Fact]
        public void PublicPagesOpenAndAdminPagesAskForSignIn()
        {
            var list = Get(Http + "car/list");
            Assert.Equal(HttpStatusCode.OK, list.StatusCode);
            Assert.Contains("<table", list.Content.ReadAsStringAsync().Result);
            Assert.Contains("Cash", Get(Http + "api/item/getpaymentmethods").Content.ReadAsStringAsync().Result);
            Assert.Equal("image/jpeg", Get(Http + "home/captcha").Content.Headers.ContentType.MediaType);

            var admin = Get(Http + "admin/item/published");
            Assert.Equal(HttpStatusCode.Redirect, admin.StatusCode);
            Assert.Contains("/account/login", admin.Headers.Location.ToString());
        }
    }
}
